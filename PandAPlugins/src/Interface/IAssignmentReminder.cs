using System.Collections.Generic;
using PandA.Plugins.Data;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// プラグインに課題の一覧を取得する機能を実装するための<see langword="interface" />です。
    /// </summary>
    public interface IAssignmentReminder
    {
        /// <summary>
        /// 課題の一覧を取得するときに呼ばれます。
        /// </summary>
        /// <param name="assignments">課題の一覧。</param>
        void Remind(IEnumerable<Assignment> assignments);
    }
}
