/*
 * Brackets a stretch of work on a control. Construction sends window message 0x000B to the
 * control's handle with a zero first parameter. Terminate sends the same message with 1, then
 * calls Invalidate and Refresh so the control repaints. The first send runs on the caller's
 * thread, while the ending step is marshalled through ControlExtensions.Invoke, which drops an
 * InvalidOperationException.
 */
namespace PandA.Controls
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using PandA.Utils;

    internal sealed class ControlDrawingSuspender : SuspenderBase
    {
        private readonly Control _control;

        internal ControlDrawingSuspender(Control control)
        {
            this._control = control;
            BeginControlUpdate(control);
        }

        protected override void Terminate()
        {
            EndControlUpdate(this._control);
        }

        internal static void BeginControlUpdate(Control control)
        {
            // Reading Handle creates the window handle if the control has none yet.
            var handleRef = new HandleRef(control, control.Handle);
            _ = Win32Api.SendMessage(handleRef, 0x000B, IntPtr.Zero, IntPtr.Zero);
        }

        internal static void EndControlUpdate(Control control)
        {
            Action method = delegate
            {
                var handleRef = new HandleRef(control, control.Handle);
                _ = Win32Api.SendMessage(handleRef, 0x000B, new IntPtr(1), IntPtr.Zero);
                control.Invalidate();
                control.Refresh();
            };
            ControlExtensions.Invoke(control, method);
        }
    }
}
