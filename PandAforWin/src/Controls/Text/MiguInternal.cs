/*
 * Loads embedded font bytes into one shared PrivateFontCollection and hands out Font objects from
 * it at any size. FontProvider builds the Migu1M entry on first access and reuses it afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using PandA.Properties;

namespace PandA.Controls.Text
{
	internal class FontData
	{
		private static readonly PrivateFontCollection pfc = new PrivateFontCollection();

		private static int pfc_counter = 0;

		/// <summary>
		/// Taken from the static counter, so the first FontData gets 0 and the second 1; the
		/// indexer reads Families at this position.
		/// </summary>
		private readonly int index;

		/// <summary>
		/// フォントリソースをGDI+(.NET Frameworkの描画部分)に登録する
		/// </summary>
		[DllImport("gdi32.dll", ExactSpelling = true)]
		private static extern IntPtr AddFontMemResourceEx(Byte[] pbFont, int cbFont, IntPtr pdv, out UInt32 pcFonts);

		/// <summary>
		/// Fontのプロパティを返す
		/// </summary>
		internal Font this[float size] => new Font(pfc.Families[index], size);

		/// <summary>
		/// The bytes go to GDI through AddFontMemResourceEx and, as an unmanaged copy, to the
		/// collection; the counter advances only if neither step throws.
		/// </summary>
		internal FontData(byte[] fontBuf)
		{
			IntPtr fontPtr = IntPtr.Zero;

			try
			{
				//フォントデータ分のメモリを確保
				fontPtr = Marshal.AllocCoTaskMem(fontBuf.Length);

				//フォントのデータをコピー
				Marshal.Copy(fontBuf, 0, fontPtr, fontBuf.Length);

				uint dummy;

				//フォントリソースをGDI+に登録する
				AddFontMemResourceEx(fontBuf, fontBuf.Length, IntPtr.Zero, out dummy);

				//コピーしたフォントから作成
				pfc.AddMemoryFont(fontPtr, fontBuf.Length);

				//indexをインクリメント
				index = pfc_counter++;
			}
			catch
			{
				// 登録できた場合は、コレクションが使う間メモリを保持する
				Marshal.FreeCoTaskMem(fontPtr);
				throw;
			}
		}
	}

	internal static class FontProvider
	{
		private static FontData migu1m;
		internal static FontData Migu1M => migu1m ?? (migu1m = new FontData(Resources.Migu1M));
	}
}
