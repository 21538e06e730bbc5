/*
 * A tab page with year and month pickers, a day grid, a start-day choice and an event viewer.
 * UpdatePage fetches all calendar events. SetCurrentMonth keeps the shown month's events, enables
 * and outlines each day that has any, adds a count tooltip and clears the viewer. Clicking a day
 * collects that day's events ordered by start time, and the previous and next buttons step through
 * them with detailIndex. Year, month and start-day changes go to CalendarBody, and its DaysUpdated
 * event re-marks the month.
 */
namespace PandA.Controls.Calendar
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using PandA.Calendar;
    using PandA.Controls.CustomControls;
    using PandA.Net;

    [DesignerCategory("Code")]
    internal sealed class CaldendarTab : TabPage, IUpdateable
    {
        private readonly CustomNumericUpDown year;
        private readonly CustomNumericUpDown month;
        private readonly CalendarBody calendar;
        private readonly EventDetailViewer eventDetail;

        /// <summary>
        /// day is -1 while no day is shown; detailIndex points into currentDayEvents.
        /// </summary>
        private int day;
        private int detailIndex;
        /// <summary>
        /// allEvents stays null until the first non-null fetch. The other two lists are rebuilt
        /// from it on each month change and each day click.
        /// </summary>
        private List<CalendarEvent>? allEvents;
        private List<CalendarEvent>? currentMonthEvents;
        private List<CalendarEvent>? currentDayEvents;

        internal CaldendarTab()
        {
            this.Text = "カレンダー";
            this.Tag = "caldendar";

            var current = DateTime.Now;
            this.year = new CustomNumericUpDown
            {
                Minimum = Kernel.SUPPORT_START,
                Maximum = Kernel.SUPPORT_END,
                Value = current.Year,
                TextAlign = HorizontalAlignment.Right,
                Increment = 1,
                ScrollIncrement = 1,
                Size = new Size(70, 25),
                Top = 30,
                Left = 100,
                Parent = this,
            };

            this.year.ValueChanged += (sender, e) => this.calendar.Year = this.year.ValueAsInt;

            var y = new Label
            {
                Text = "年",
                TextAlign = ContentAlignment.MiddleCenter,
                Size = new Size(25, 25),
                Top = 30,
                Left = 170,
                Parent = this,
            };

            // The range goes one past each end, so stepping beyond January or December yields 0 or
            // 13, which MonthChanged turns into a year change.
            this.month = new CustomNumericUpDown
            {
                Minimum = 0,
                Maximum = 13,
                Value = current.Month,
                TextAlign = HorizontalAlignment.Right,
                Increment = 1,
                ScrollIncrement = 1,
                Size = new Size(50, 25),
                Top = 30,
                Left = 200,
                Parent = this,
            };

            this.month.ValueChanged += this.MonthChanged;

            var m = new Label
            {
                Text = "月",
                TextAlign = ContentAlignment.MiddleCenter,
                Size = new Size(25, 25),
                Top = 30,
                Left = 250,
                Parent = this,
            };

            this.calendar = new CalendarBody
            {
                Top = 75,
                Left = 30,
                Parent = this,
            };

            // Day clicks open that day's events, and DaysUpdated re-marks the month whenever the
            // calendar raises it.
            this.calendar.CellClicked += this.ShowEvent;
            this.calendar.DaysUpdated += this.SetCurrentMonth;

            // Every day starts disabled with a zero count until events are loaded.
            this.ResetCells();

            var gb = new GroupBox
            {
                Text = "表示形式",
                Size = new Size(150, 100),
                Top = 450,
                Left = 30,
                Parent = this,
            };
            var r1 = new RadioButton
            {
                Text = "月曜始まり",
                Checked = true,
                Size = new Size(120, 25),
                Top = 25,
                Left = 20,
                Tag = (int)CalendarBody.StartDay.Monday,
                Parent = gb,
            };
            var r2 = new RadioButton
            {
                Text = "日曜始まり",
                Checked = false,
                Size = new Size(120, 25),
                Top = 55,
                Left = 20,
                Tag = (int)CalendarBody.StartDay.Sunday,
                Parent = gb,
            };

            // Each radio button's Tag holds a CalendarBody.StartDay as an int. Both handlers read
            // whichever button in the group is checked.
            r1.CheckedChanged += (sender, e) => this.calendar.Start = (int)gb.GetChecked()!.Tag;
            r2.CheckedChanged += (sender, e) => this.calendar.Start = (int)gb.GetChecked()!.Tag;

            this.eventDetail = new EventDetailViewer
            {
                Text = "予定",
                Top = 30,
                Left = 450,
                Size = new Size(425, 200),
                Parent = this,
            };

            this.eventDetail.PreviousButtonClicked += this.ShowPrevious;
            this.eventDetail.NextButtonClicked += this.ShowNext;
        }

        private void ResetCells()
        {
            // Days 1 to 31 are always reset, whatever the month's length. Tag holds the event
            // count, so zero means no events.
            for (var i = 1; i <= 31; i++)
            {
                var cell = this.calendar[i];
                cell.Enabled = false;
                cell.Tag = 0;
                cell.SetToolTip(null);
            }
        }

        private void MonthChanged(object? sender, EventArgs e)
        {
            // Out-of-range values only rewrite month and year; the calendar is given a month only
            // from the in-range branch below. Example: stepping up from December 2021 gives 13,
            // which becomes January 2022. At 2020 and 2200 the month is put back to 1 or 12
            // instead of leaving the year range.
            if (this.month.ValueAsInt < 1)
            {
                if (this.year.ValueAsInt != Kernel.SUPPORT_START)
                {
                    this.month.ValueAsInt = 12;
                    this.year.ValueAsInt--;
                }
                else
                {
                    this.month.ValueAsInt = 1;
                }
            }
            else if (this.month.ValueAsInt > 12)
            {
                if (this.year.ValueAsInt != Kernel.SUPPORT_END)
                {
                    this.month.ValueAsInt = 1;
                    this.year.ValueAsInt++;
                }
                else
                {
                    this.month.ValueAsInt = 12;
                }
            }
            else
            {
                this.calendar.Month = this.month.ValueAsInt;
            }
        }

        public void UpdatePage()
        {
            // The task is not awaited, so UpdatePage returns before the events arrive.
            _ = this.UpdateCalendar();
        }

        private async Task UpdateCalendar()
        {
            var events = await Client.GetCalendarEvents();
            if (events is null)
            {
                return;
            }

            this.allEvents = events;
            this.SetCurrentMonth();
        }

        private void SetCurrentMonth(object? sender, EventArgs e)
        {
            this.SetCurrentMonth();
        }

        private void SetCurrentMonth()
        {
            if (this.allEvents is null)
            {
                return;
            }

            // The query is deferred and runs twice, once in the loop and once in the List below,
            // each time against the current year and month. Event times are compared in local
            // time.
            var e = from c in this.allEvents
                    where c.StartTime.ToLocalTime().Year == this.year.ValueAsInt
                    where c.StartTime.ToLocalTime().Month == this.month.ValueAsInt
                    select c;

            this.ResetCells();

            foreach (var c in e)
            {
                var cell = this.calendar[c.StartTime.ToLocalTime().Day];
                // Tag counts this day's events; three events give n = 3 and the tooltip "3件の予定".
                var n = (int)cell.Tag + 1;

                cell.Tag = n;

                cell.SetToolTip($"{n}件の予定");
                cell.Enabled = true;
                cell.FlatStyle = FlatStyle.Flat;
                cell.FlatAppearance.BorderSize = 2;
                cell.FlatAppearance.BorderColor = Color.Black;
            }

            this.currentMonthEvents = new List<CalendarEvent>(e);
            // Changing the month always clears the shown day and its details.
            this.ResetEventDetail();
        }

        private void ShowEvent(object? sender, CellClickEventArgs e)
        {
            this.ShowEvent(e.Day);
        }

        private void ShowEvent(int day)
        {
            this.day = day;
            // Orders the day's events by start time. currentMonthEvents must already have been set
            // by SetCurrentMonth.
            this.currentDayEvents = new List<CalendarEvent>(from c in this.currentMonthEvents
                                                            where c.StartTime.ToLocalTime().Day == day
                                                            orderby c.StartTime
                                                            select c);

            if (this.currentDayEvents.Count > 0)
            {
                this.detailIndex = 0;
                this.SetEventDetail();
            }
            else
            {
                this.ResetEventDetail();
            }
        }

        private void SetEventDetail()
        {
            // Example: April 12 showing the second of three events gives "4月12日の予定 (2/3)", with
            // both previous and next enabled.
            this.eventDetail.Text = $"{this.month.ValueAsInt}月{this.day}日の予定 ({this.detailIndex + 1}/{this.currentDayEvents!.Count})";

            var c = this.currentDayEvents[detailIndex];
            this.eventDetail.SetDetail(c);

            this.eventDetail.HasPrevious = this.detailIndex > 0;
            this.eventDetail.HasNext = this.currentDayEvents.Count > (this.detailIndex + 1);
        }

        private void ResetEventDetail()
        {
            this.day = -1;
            this.eventDetail.Text = "予定 (0/0)";
            this.eventDetail.ResetDetail();
        }

        private void ShowPrevious(object? sender, EventArgs e)
        {
            // Moves one event back; SetEventDetail sets HasPrevious to false once index 0 is
            // reached.
            this.detailIndex--;
            this.SetEventDetail();
        }

        private void ShowNext(object? sender, EventArgs e)
        {
            // Moves one event forward; HasNext turns false on the day's last event.
            this.detailIndex++;
            this.SetEventDetail();
        }
    }
}
