using System.Collections.Generic;
using PandA.Plugins.Data;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// プラグインに新規課題の通知機能を実装するための<see langword="interface" />です。
    /// </summary>
    public interface INewAssignmentNotifyer
    {
        /// <summary>
        /// 課題が変更するときに呼ばれます。
        /// </summary>
        /// <param name="assignments">新規の課題の一覧。</param>
        void Notify(IEnumerable<Assignment> assignments);
    }
}
