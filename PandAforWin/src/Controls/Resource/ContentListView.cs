/*
 * Shows lecture resources as a TreeListView whose rows get small shell icons chosen by node kind
 * and extension. GetNodeBitmap maps each ContentNode to a made-up file name and derives a cache
 * key from it. On a cache miss it asks the shell through GetIcon for the icon that name would
 * have. Double-clicking raises NodeDoubleClicked for the focused content node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using PandA.Contents;
using PandA.Controls.TreeList;
using PandA.Utils;


namespace PandA.Controls.Resource
{
	/// <summary>
	/// 講義資料の一覧を表現するコントロールです。
	/// </summary>
	internal sealed class ContentListView : TreeListView
	{
		#region Win32-API
		[DllImport("Shell32.dll")]
		private static extern IntPtr SHGetFileInfo(
			string pszPath,
			uint dwFileAttributes,
			ref SHFILEINFO psfi,
			int cbFileInfo,
			uint uFlags);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool DestroyIcon(IntPtr handle);

		private const int SHGFI_ICON = 0x000000100;
		private const int SHGFI_SMALLICON = 0x000000001;
		private const int SHGFI_USEFILEATTRIBUTES = 0x000000010;
		private const int FILE_ATTRIBUTE_NORMAL = 0x000000080;

		private struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string szDisplayName;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Keyed by an extension such as ".pdf", or by the whole name when it has none, such as
		/// "folder"; static, so every list shares it.
		/// </summary>
		private static readonly Dictionary<string, Bitmap> iconCache = new Dictionary<string, Bitmap>();
		#endregion

		#region Methods
		/// <summary>
		/// With SHGFI_USEFILEATTRIBUTES the shell chooses the icon from the name and attributes
		/// alone, so the file need not exist. The bitmap is made before the native icon handle is
		/// destroyed; null means the shell gave no icon.
		/// </summary>
		private static Bitmap GetIcon(string filename, bool isFolder = false)
		{
			var info = new SHFILEINFO { };
			_ = SHGetFileInfo(
				filename,
				(uint)(isFolder ? SHGFI_USEFILEATTRIBUTES : FILE_ATTRIBUTE_NORMAL),
				ref info,
				Marshal.SizeOf(info),
				SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);

			if (info.hIcon == IntPtr.Zero)
			{
				return null;
			}
			else
			{
				var icon = Icon.FromHandle(info.hIcon).ToBitmap();
				DestroyIcon(info.hIcon);
				return icon;
			}
		}

		protected override Image GetNodeBitmap(Node node)
		{
			string GetExtension(object n)
			{
				switch (n)
				{
					case FileNode f: return $"file{f.File.Extension}";
					case BookRollNode _: return "bookroll.pdf";
					case DirectoryNode _: return "folder";
				}

				return null;
			}

			if (!(node is ContentNode cn))
			{
				return null;
			}

			var ext = GetExtension(cn);
			if (ext is null)
			{
				return null;
			}

			// "bookroll.pdf" yields ".pdf", while "folder" has no extension, so the key becomes
			// "folder" itself.
			var extension = Path.GetExtension(ext);
			if (extension.Length == 0)
			{
				extension = ext;
			}

			if (extension.Length > 0 && iconCache.TryGetValue(extension, out var icon))
			{
				return icon;
			}

			return new Utils.Promise<string>(ext)
				.Then(s => GetIcon(s, cn is DirectoryNode))
				.Except(default(Bitmap))
				.Value;
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);

			if (this.FocusedNode is ContentNode n)
			{
				this.NodeDoubleClicked?.Invoke(this, new NodeEventArgs(n));
			}
		}
		#endregion

		#region Events
		internal event NodeEventHandler NodeDoubleClicked;
		#endregion
	}
}
