/*
 * A content node for a hyperlink, holding its address in a privately set Url.
 */
using PandA.Contents;

namespace PandA.Controls.Resource
{
    /// <summary>
    /// ハイパーリンクのノードを表現するコントロールです。
    /// </summary>
    internal sealed class UrlNode : ContentNode
    {
        #region Properties
        internal string Url { get; private set; }
        #endregion
    }
}
