/*
 * Declares the Windows shell virtual desktop COM interface, so managed code can check, read and
 * move a top-level window's desktop.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static PandA.Utils.NativeMethods;

namespace PandA.Utils
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("a5cd92ff-29be-454c-8d04-d82879fb3f1b")]
	[ComVisible(true)]
	public interface IVirtualDesktopManager
	{
		/// <summary>
		/// Methods must stay in COM vtable order, and a failing HRESULT surfaces as an exception.
		/// </summary>
		bool IsWindowOnCurrentVirtualDesktop([In] IntPtr topLevelWindow);

		Guid GetWindowDesktopId([In] IntPtr topLevelWindow);

		void MoveWindowToDesktop([In] IntPtr topLevelWindow, ref Guid desktopId);
	}
}
