/*
 * One flat, square day button of the calendar grid that reports its Day number through CellClick
 * and CellDoubleClick. Reset blanks and hides the cell and Set shows a day, so the grid owner can
 * reuse the same buttons for each month.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Controls.Calendar
{
    [DesignerCategory("Code")]
    internal sealed class CalendarCell : Button
    {
        /// <summary>
        /// Width and height in pixels; CalendarBody lays cells out at a 51-pixel stride around this
        /// size.
        /// </summary>
        internal const int CELL_SIZE = 50;

        internal int Day { get; set; }

        internal event CellClickEventHandler CellClick;
        internal event CellClickEventHandler CellDoubleClick;

        internal CalendarCell()
        {
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderColor = Color.Black;
            this.BackColor = Color.White;
            this.Size = new Size(CELL_SIZE, CELL_SIZE);
            // DoubleClicksを使う場合に必要
            this.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Passes the stored Day rather than the button text, so handlers get the number
            // directly.
            this.CellClick?.Invoke(this, new CellClickEventArgs(this.Day));
        }
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            this.CellDoubleClick?.Invoke(this, new CellClickEventArgs(this.Day));
        }

        /// <summary>
        /// Restores the look a grid refresh expects: no text, white fill, black one-pixel border,
        /// hidden.
        /// </summary>
        internal void Reset()
        {
            this.Text = String.Empty;
            this.BackColor = Color.White;
            this.Visible = false;
            this.FlatAppearance.BorderColor = Color.Black;
            this.FlatAppearance.BorderSize = 1;
        }

        internal void Set(int day)
        {
            this.Day = day;
            this.Text = this.Day.ToString();
            this.Visible = true;
        }

        /// <summary>
        /// Arrow keys pressed without Alt count as input keys, so the button receives them in
        /// OnKeyDown instead of the form using them to move focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if ((keyData & Keys.Alt) != Keys.Alt)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                        return true;
                }
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
    }
}
