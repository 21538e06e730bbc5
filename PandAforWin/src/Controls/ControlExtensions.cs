/*
 * Extension helpers for Windows Forms controls. They add items to menus and tool strips, find the
 * checked radio button in a group box, and run delegates on a control's thread. They also break a
 * control's text at bracket or hyphen separators so that each line fits the control's width.
 */
namespace PandA.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    internal static class ControlExtensions
    {
        internal static int Add(this ToolStripMenuItem @this, ToolStripItem item)
        {
            return @this.DropDownItems.Add(item);
        }

        internal static void Add(this ToolStripMenuItem @this, IEnumerable<ToolStripItem> items)
        {
            if (items is null)
            {
                return;
            }

            foreach (var item in items)
            {
                _ = @this.DropDownItems.Add(item);
            }
        }

        internal static int Add(this ToolStrip @this, ToolStripItem item)
        {
            return @this.Items.Add(item);
        }

        internal static RadioButton GetChecked(this GroupBox @this)
        {
            bool func(RadioButton rb) => rb.Checked;
            // Looks only at the group box's direct children and returns the first checked
            // RadioButton, or null when none is checked.
            return @this.Controls
                .OfType<RadioButton>()
                .FirstOrDefault(func);
        }

        internal static void Invoke(this Control @this, Action action)
        {
            // Always goes through Control.Invoke, even on the UI thread. An
            // InvalidOperationException, such as the one raised when the control has no window
            // handle, is caught and the action is skipped.
            try
            {
                _ = @this.Invoke(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal static T Invoke<T>(this Control @this, Func<T> action)
        {
            // Unlike the Action overload, this calls the function directly when no marshalling is
            // needed and lets exceptions propagate.
            return @this.InvokeRequired
                ? (T)@this.Invoke(action)!
                : action();
        }

        internal static void ApplyAppropriateWordWrap(this Control @this, float padding = 0)
        {
            var separators = new[] { "(", "[", "［", "-" };
            var text = @this.Text;
            // Full-width parentheses become ASCII ones before measuring, so the "(" separator
            // matches them too.
            text = text.Replace("（", "(").Replace("）", ")");

            var width = @this.Width;
            var font = @this.Font;

            if (@this.Handle == IntPtr.Zero)
            {
                return;
            }

            var g = @this.Invoke<Graphics>(@this.CreateGraphics);

            string[] SplitText(string s)
            {
                var length = g.MeasureString(s, font).Width + (padding * 2);
                if (length <= width)
                {
                    return new[] { s };
                }

                foreach (var target in separators)
                {
                    // A separator at index 0 is ignored, so every split takes off a non-empty head
                    // and the remainder shrinks, which ends the loop below. Example: if "Intro
                    // (Part 1) - Notes" is too wide, it splits into "Intro " and "(Part 1) -
                    // Notes". In the remainder the "(" at index 0 is skipped and "-" gives "(Part
                    // 1) " and "- Notes".
                    var index = s.IndexOf(target);
                    if (index > 0)
                    {
                        return new[] { s.Substring(0, index), s.Substring(index) };
                    }
                }

                return new[] { s };
            }

            var result = new List<string>();
            string[] buffer;
            try
            {
                if (g is null)
                {
                    return;
                }

                while ((buffer = SplitText(text)).Length > 1)
                {
                    result.Add(buffer[0]);
                    text = buffer[1];
                }

                result.Add(buffer[0]);
                @this.Text = string.Join("\n", result.ToArray());
            }
            finally
            {
                g?.Dispose();
            }
        }
    }
}
