/*
 * A content node for an uploaded file, exposing the ContentFile whose Extension picks its icon.
 */
using PandA.Contents;

namespace PandA.Controls.Resource
{
	/// <summary>
	/// アップロードされたファイルのノードを表現するコントロールです。
	/// </summary>
	internal sealed class FileNode : ContentNode
	{
		#region Properties
		internal ContentFile File { get; private set; }
		#endregion
	}
}
