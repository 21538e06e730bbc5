/*
 * Provides a compact year-and-term picker that acts as a layout anchor: its year spinner, caption
 * label and term drop-down are attached to the selector's own parent, not to the selector itself.
 * They are then placed by hand, in the parent's coordinates, whenever the selector moves. A change
 * in either input raises TermChanged, and Term reads or writes both inputs as one TermObject
 * value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PandA.Controls.CustomControls;
using PandA.Lectures;

namespace PandA.Controls.Timetable {
    [DesignerCategory("Code")]
    internal sealed class TermSelector : Control {
        private readonly CustomNumericUpDown year;
        private readonly Label label;
        private readonly EnumComboBox<Terms> term;

        private void OnTermChanged(EventArgs e) => TermChanged?.Invoke(this, e);
        internal event EventHandler TermChanged;

        /// <summary>
        /// Each get builds a fresh TermObject. A set writes the year first, so one assignment can
        /// raise TermChanged twice, and the first handler sees the new year paired with the old
        /// term.
        /// </summary>
        internal TermObject Term {
            get => new TermObject(year.ValueAsInt, term.SelectedValue);
            set {
                year.ValueAsInt = value.Year;
                term.SelectedValue = value.Term;
            }
        }

        internal TermSelector() {
            // Parent is still null while the constructor runs, so these children only land in a
            // real container once OnParentChanged runs.
            year = new CustomNumericUpDown { Minimum = 1897, Maximum = 9999, Increment = 1, ScrollIncrement = 1, Width = 60, Parent = Parent };
            year.ValueChanged += (sender, e) => OnTermChanged(EventArgs.Empty);
            label = new Label { Text = "年度", Width = 40, TextAlign = ContentAlignment.MiddleCenter, Parent = Parent };
            term = new EnumComboBox<Terms> { Width = 60, Parent = Parent };
            term.SelectedIndexChanged += (sender, e) => OnTermChanged(EventArgs.Empty);
        }

        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            label.Parent = term.Parent = year.Parent = Parent;
        }

        protected override void OnLocationChanged(EventArgs e) {
            base.OnLocationChanged(e);
            // The fixed offsets follow the widths set in the constructor: the year spinner runs
            // 0–60, the label 60–100 and the term box 100–160, so resizing a child means changing
            // these numbers too.
            label.Top = term.Top = year.Top = Top;
            year.Left = Left;
            label.Left = Left + 60;
            term.Left = Left + 100;
        }
    }
}
