using System;

using PandA.Contents;

namespace PandA.Controls.Resource
{
	/// <summary>
	/// BookRoll PDF のノードを表現するコントロールです。
	/// </summary>
	internal sealed class BookRollNode : ContentNode
	{
		/// <summary>
		/// このノードに対応するコンテンツを返します。
		/// </summary>
		internal ContentBookRoll Content { get; }

		/// <summary>
		/// <seealso cref="BookRollNode"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="content">対応するコンテンツ。</param>
		internal BookRollNode(ContentBookRoll content)
			: base(content.Title, "PDF (BookRoll)", string.Empty, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"))
		{
			this.Name = content.Title;
			this.Content = content;
		}
	}
}
