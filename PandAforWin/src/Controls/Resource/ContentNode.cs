/*
 * Defines the abstract base for resource tree rows, which passes its column values straight to
 * Node, and the event data that carries the ContentNode involved, as ContentListView sends on a
 * double-click.
 */
using System;
using PandA.Controls.TreeList;

namespace PandA.Controls.Resource
{
    /// <summary>
    /// リソースの各ノードを表現するコントロールです。
    /// </summary>
    internal abstract class ContentNode : Node
    {
        #region Properties
        /// <summary>
        /// このコンテンツに対応するテキストを取得または設定します。
        /// </summary>
        internal string Name { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// <see cref="ContentNode"/> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="fields">フィールド情報</param>
        internal ContentNode(params object[] fields)
            : base(fields)
        {
        }
        #endregion
    }

    #region Event processing
    /// <summary>
    /// The node is fixed at construction, since Node has no setter.
    /// </summary>
    internal class NodeEventArgs : EventArgs
    {
        internal ContentNode Node { get; }

        internal NodeEventArgs(ContentNode node)
        {
            this.Node = node;
        }
    }
    #endregion
}
