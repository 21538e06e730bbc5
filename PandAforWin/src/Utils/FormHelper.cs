/*
 * Brings a WinForms window in front of the user through Win32 calls and the Windows virtual
 * desktop manager. The COM object for IVirtualDesktopManager is created from its CLSID once, when
 * the class is first initialized, and every desktop helper goes through it with the form's window
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PandA.Utils
{
	internal static class FormHelper
	{
		private const int SW_RESTORE = 9;
		private static readonly IVirtualDesktopManager desktopManager =
			(IVirtualDesktopManager)Activator.CreateInstance(
				Type.GetTypeFromCLSID(new Guid("aa509086-5ca9-4c25-8f95-589d3c07b48a"))
			);

		[DllImport("User32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);
		[DllImport("User32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
		[DllImport("User32.dll")]
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
		[DllImport("User32.dll")]
		private static extern IntPtr GetForegroundWindow();
		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("User32.dll")]
		private static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);

		internal static void ForceActive(Form window)
		{
			IntPtr hWnd = window.Handle;
			// A minimized window is restored first, since bringing an iconic window to the
			// foreground would leave it minimized.
			if (IsIconic(hWnd))
				ShowWindowAsync(hWnd, SW_RESTORE);

			// GetWindowThreadProcessId returns a thread id, so both locals hold thread ids.
			// Attaching the window's input to the foreground thread lets SetForegroundWindow take
			// focus where Windows would otherwise refuse it, and the input is detached again right
			// after.
			int foreground = GetWindowThreadProcessId(GetForegroundWindow(), out _);
			int panda = GetWindowThreadProcessId(hWnd, out _);
			AttachThreadInput(panda, foreground, true);
			SetForegroundWindow(hWnd);
			AttachThreadInput(panda, foreground, false);
		}

		internal static bool IsWindowOnCurrentVirtualDesktop(Form window) => desktopManager.IsWindowOnCurrentVirtualDesktop(window.Handle);
		internal static Guid GetWindowDesktopId(Form window) => desktopManager.GetWindowDesktopId(window.Handle);
		internal static void MoveWindowToDesktop(Form window, Guid desktopId) => desktopManager.MoveWindowToDesktop(window.Handle, ref desktopId);

		internal static void MoveWindowToCurrentVirtualDesktop(Form window)
		{
			if (IsWindowOnCurrentVirtualDesktop(window))
				return;

			// The target desktop is the one that holds the current foreground window, which is
			// taken to be the desktop the user is looking at.
			var desktopId = desktopManager.GetWindowDesktopId(GetForegroundWindow());
			MoveWindowToDesktop(window, desktopId);
		}
	}
}
