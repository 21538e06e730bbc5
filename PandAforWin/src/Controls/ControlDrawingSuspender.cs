/*
 * Brackets a stretch of work on a control. Construction turns the control's redrawing off through
 * Kernel.BeginControlUpdate. Terminate turns it back on through Kernel.EndControlUpdate, which
 * also repaints the control. The first step runs on the caller's thread, while the ending step
 * is marshalled through ControlExtensions.Invoke, which drops an InvalidOperationException.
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
            Kernel.BeginControlUpdate(control);
        }

        internal static void EndControlUpdate(Control control)
        {
            Action method = () => Kernel.EndControlUpdate(control);
            ControlExtensions.Invoke(control, method);
        }
    }
}
