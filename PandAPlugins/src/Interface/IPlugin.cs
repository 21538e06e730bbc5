using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// プラグインで必ず実装する<see langword="interface" />です。
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// プラグインの名前。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// プラグインの概要。
        /// </summary>
        string Description { get; }

        /// <summary>
        /// プラグインから追加する<see cref="ToolStripMenuItem"/>。
        /// </summary>
        IEnumerable<ToolStripItem> Menu { get; }

        /// <summary>
        /// プラグインを示す<see cref="System.Drawing.Icon"/>。
        /// </summary>
        Icon Icon { get; }

        /// <summary>
        /// アプリケーションが起動し、プラグインがロードされた時に呼ばれます。
        /// </summary>
        void Initialize();

        /// <summary>
        /// アプリケーションが終了する時に呼ばれます。
        /// </summary>
        void Terminate();
    }
}
