/*
 * Draws a six-by-seven month grid of CalendarCell buttons under a row of weekday labels and keeps
 * it in step with Year, Month and Start. Each of those setters leads to SetDays. SetDays clears
 * every cell, works out the column of the 1st, fills and colours the month's days and then raises
 * DaysUpdated. The labels and cells are moved onto this control's parent, so OnParentChanged and
 * OnLocationChanged place them at this control's offset in parent coordinates. Cell clicks and
 * double clicks are forwarded as CellClicked and CellDoubleClicked, carrying the day number.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PandA.Utils;

namespace PandA.Controls.Calendar
{
    internal static class CalendarUtils
    {
        internal const int SUNDAY = 0;
        internal const int MONDAY = 1;
        /// <summary>
        /// Labels follow DayOfWeek order, with index 0 being Sunday like SUNDAY, so (i + start) % 7
        /// picks the label for column i.
        /// </summary>
        internal static readonly string[] dayLabels = { "日", "月", "火", "水", "木", "金", "土" };
    }

    [DesignerCategory("Code")]
    internal class CalendarBody : Control
    {
        private int year;
        private int month;
        /// <summary>
        /// First weekday shown in column 0, as a DayOfWeek number; it is Monday unless Start is
        /// set.
        /// </summary>
        private int start = CalendarUtils.MONDAY;
        /// <summary>
        /// Column of the 1st in row 0, from 0 to 6, recomputed by SetDays and read by the day
        /// indexer.
        /// </summary>
        private int first;
        private readonly CalendarCell[,] cells;
        private readonly Label[] days;

        internal event EventHandler DaysUpdated;
        internal event CellClickEventHandler CellClicked;
        internal event CellClickEventHandler CellDoubleClicked;

        internal int Start
        {
            get => this.start;
            set
            {
                this.start = value;
                this.OnStartChanged(EventArgs.Empty);
            }
        }

        internal int Year
        {
            get => this.year;
            set
            {
                this.year = value;
                this.OnYearChanged(EventArgs.Empty);
            }
        }

        internal int Month
        {
            get => this.month;
            set
            {
                this.month = value;
                this.OnMonthChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Maps a day of the month to its cell at row (day + first - 1) / 7 and column (day + first
        /// + 6) % 7, which equals (day + first - 1) % 7. With first = 2, day 1 lands at [0, 2] and
        /// day 6 at [1, 0]. The result only fits the current month after SetDays has set first.
        /// </summary>
        internal CalendarCell this[int day] => cells[(day + first - 1) / 7, (day + first + 6) % 7];

        internal CalendarBody()
        {
            var today = DateTime.Now;
            this.year = today.Year;
            this.month = today.Month;

            // Header labels are 50 wide at a 51-pixel stride, matching the cell size plus a
            // one-pixel gap.
            IterateHelper.For(days = new Label[7], i =>
            {
                days[i] = new Label()
                {
                    TextAlign = ContentAlignment.BottomCenter,
                    Size = new Size(50, 25),
                    Top = 0,
                    Left = 51 * i,
                    Parent = this,
                };
            });

            // Six rows hold any month: the latest case, day 31 with first = 6, falls in row (31 +
            // 6 - 1) / 7 = 5.
            foreach (var (i, j) in IterateHelper.Range(cells = new CalendarCell[6, 7]))
            {
                cells[i, j] = new CalendarCell()
                {
                    Top = 30 + 51 * i,
                    Left = 51 * j,
                    Parent = this,
                };
                cells[i, j].CellClick += (sender, e) => OnCellClicked(e);
                cells[i, j].CellDoubleClick += (sender, e) => OnCellDoubleClicked(e);

                cells[i, j].Reset();
            }

            // Fills the grid for the year and month taken from DateTime.Now above.
            this.SetDays();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            // After OnParentChanged the children belong to the parent, so their positions are this
            // control's Top and Left plus the same offsets used in the constructor.
            foreach (var (i, day) in IterateHelper.Enumerate(this.days))
            {
                day.Top = this.Top;
                day.Left = this.Left + 51 * i;
            }

            foreach (var (i, j, cell) in IterateHelper.Enumerate(this.cells))
            {
                cell.Top = this.Top + 30 + 51 * i;
                cell.Left = this.Left + 51 * j;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Moves every label and cell out of this control onto its parent, making them siblings
            // of this control.
            foreach (var day in days)
                day.Parent = this.Parent;

            var upper0 = cells.GetUpperBound(0);
            var upper1 = cells.GetUpperBound(1);
            for (var i = cells.GetLowerBound(0); i <= upper0; i++)
            {
                for (var j = cells.GetLowerBound(1); j <= upper1; j++)
                {
                    cells[i, j].Parent = this.Parent;
                }
            }
        }

        protected virtual void OnStartChanged(EventArgs e)
        {
            this.SetDays();
        }

        protected virtual void OnYearChanged(EventArgs e)
        {
            this.SetDays();
        }

        protected virtual void OnMonthChanged(EventArgs e)
        {
            // Out-of-range months roll the year: 0 becomes December of the previous year and 13
            // becomes January of the next. At Kernel.SUPPORT_START and SUPPORT_END the month is
            // clamped to 1 or 12 instead. Setting Month here re-enters this handler with an
            // in-range value, which calls SetDays. The following Year change then calls SetDays
            // again for the new year.
            if (this.Month < 1)
            {
                if (this.Year == Kernel.SUPPORT_START)
                {
                    this.Month = 1;
                }
                else
                {
                    this.Month = 12;
                    this.Year--;
                }
            }
            else if (this.Month > 12)
            {
                if (this.Year == Kernel.SUPPORT_END)
                {
                    this.Month = 12;
                }
                else
                {
                    this.Month = 1;
                    this.Year++;
                }
            }
            else
            {
                this.SetDays();
            }
        }

        protected virtual void OnDaysUpdated(EventArgs e)
        {
            this.DaysUpdated?.Invoke(this, e);
        }

        protected virtual void OnCellClicked(CellClickEventArgs e)
        {
            this.CellClicked?.Invoke(this, e);
        }
        protected virtual void OnCellDoubleClicked(CellClickEventArgs e)
        {
            CellDoubleClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Being async void, callers continue before any awaited holiday lookup finishes;
        /// DaysUpdated is raised only after every day has been filled and coloured.
        /// </summary>
        private async void SetDays()
        {
            // Drawing stays suspended until the whole method, including its awaits, completes.
            using var _ = new ControlDrawingSuspender(this);

            for (var i = 0; i < 7; i++)
            {
                this.days[i].Text = CalendarUtils.dayLabels[(i + this.start) % 7];
            }

            foreach (var cell in cells)
            {
                cell.Reset();
            }

            // Gives the column of the 1st relative to start, with +7 keeping the difference
            // non-negative. A month beginning on Wednesday (3) with start Monday (1) gives (3 - 1
            // + 7) % 7 = 2.
            this.first = ((int)new DateTime(this.year, this.month, 1).DayOfWeek - this.start + 7) % 7;
            for (var day = 1; day <= DateTime.DaysInMonth(this.year, this.month); day++)
            {
                this[day].Set(day);

                var date = new DateTime(this.year, this.month, day, 0, 0, 0, DateTimeKind.Local);
                // Sundays and any date HolidayCollection matches get a pink tint. The Sunday test
                // short-circuits, so no lookup is awaited for Sundays.
                if (date.DayOfWeek == DayOfWeek.Sunday || await PandA.Utils.Holidays.HolidayCollection.MatchesAny(date))
                {
                    this[day].BackColor = Color.LavenderBlush;
                }
                else if (date.DayOfWeek == DayOfWeek.Saturday)
                {
                    // Saturdays that are not holidays get a blue tint; other days keep the white
                    // set by Reset.
                    this[day].BackColor = Color.AliceBlue;
                }
            }

            this.OnDaysUpdated(EventArgs.Empty);
        }

    }
}
