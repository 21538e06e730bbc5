/*
 * Group box showing one calendar event's title with its type, lecture name and local start and end
 * times, placed between previous and next buttons. SetDetail fills the labels from a
 * CalendarEvent, and ResetDetail puts back the dash placeholders and disables both buttons. The
 * owner enables stepping through HasPrevious and HasNext and listens to PreviousButtonClicked and
 * NextButtonClicked to pick another event. OnSizeChanged stretches the labels and keeps the next
 * button at the right edge.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PandA.Calendar;
using PandA.Utils;

namespace PandA.Controls.Calendar
{
    [DesignerCategory("Code")]
    internal sealed class EventDetailViewer : GroupBox
    {
        private readonly Button previous;
        private readonly Button next;
        private readonly Label lb_name;
        private readonly Label lb_lecture;
        private readonly Label lb_start;
        private readonly Label lb_end;

        /// <summary>
        /// Backed directly by the button's Enabled state, so setting it enables or disables the
        /// button with no separate field.
        /// </summary>
        internal bool HasPrevious
        {
            get => this.previous.Enabled;
            set => this.previous.Enabled = value;
        }
        internal bool HasNext
        {
            get => this.next.Enabled;
            set => this.next.Enabled = value;
        }

        internal event EventHandler PreviousButtonClicked;
        internal event EventHandler NextButtonClicked;

        internal EventDetailViewer()
        {
            this.previous = new Button()
            {
                Text = "< 前",
                Enabled = false,
                Top = 28,
                Left = 20,
                Size = new Size(50, 25),
                Parent = this,
            };
            this.previous.Click += (sender, e) => this.OnPreviousButtonClicked(e);

            this.next = new Button()
            {
                Text = "次 >",
                Enabled = false,
                Top = 28,
                Left = 350,
                Size = new Size(50, 25),
                Parent = this,
            };
            this.next.Click += (sender, e) => this.OnNextButtonClicked(e);

            // The title sits between the two buttons: 80 + 265 = 345, leaving a 5-pixel gap before
            // next at 350.
            this.lb_name = new Label()
            {
                Text = "-",
                Top = 30,
                Left = 80,
                Width = 265,
                TextAlign = ContentAlignment.MiddleCenter,
                Parent = this,
            };

            var lb_lecture_label = new Label();
            lb_lecture_label.Text = "科目:";
            lb_lecture_label.Top = 80;
            lb_lecture_label.Left = 20;
            lb_lecture_label.Width = 60;
            lb_lecture_label.Parent = this;
            this.lb_lecture = new Label()
            {
                Text = "-",
                Top = 80,
                Left = 80,
                Width = 200,
                Parent = this,
            };

            var lb_start_label = new Label();
            lb_start_label.Text = "開始時刻:";
            lb_start_label.Top = 110;
            lb_start_label.Left = 20;
            lb_start_label.Width = 60;
            lb_start_label.Parent = this;
            this.lb_start = new Label()
            {
                Text = "-",
                Top = 110,
                Left = 80,
                Width = 200,
                Parent = this,
            };

            var lb_end_label = new Label();
            lb_end_label.Text = "終了時刻:";
            lb_end_label.Top = 140;
            lb_end_label.Left = 20;
            lb_end_label.Width = 60;
            lb_end_label.Parent = this;
            this.lb_end = new Label()
            {
                Text = "-",
                Top = 140,
                Left = 80,
                Width = 200,
                Parent = this,
            };
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Size can change before the constructor has assigned the labels, so nothing is laid
            // out until lb_name exists.
            if (this.lb_name == null)
                return;

            // Keeps the fixed left offsets and right margins. At Width 420 the title is 260 wide
            // and ends at 340, the value labels are 195 wide, and next sits at 345.
            this.lb_name.Width = this.Width - 160;
            this.lb_lecture.Width = this.lb_start.Width = this.lb_end.Width = this.Width - 225;
            this.next.Left = this.Width - 75;
        }

        internal void SetDetail(CalendarEvent calendarEvent)
        {
            // The title reads as the display text of the event type in brackets, followed by the
            // event title.
            this.lb_name.Text = $"[{CustomAttributeManager.ToString<DisplayRepresentationAttribute>(calendarEvent.Type)}] {calendarEvent.Title}";
            this.lb_lecture.Text = calendarEvent.Lecture.Name;
            // Times are converted to local before formatting; ddd gives the abbreviated day name
            // of the current culture.
            this.lb_start.Text = calendarEvent.StartTime.ToLocalTime().ToString("yyyy/MM/dd(ddd) HH:mm:ss");
            this.lb_end.Text = calendarEvent.EndTime.ToLocalTime().ToString("yyyy/MM/dd(ddd) HH:mm:ss");
        }

        internal void ResetDetail()
        {
            // Puts back the constructor's placeholders and disables stepping until the owner sets
            // HasPrevious or HasNext again.
            this.lb_name.Text = this.lb_lecture.Text = this.lb_start.Text = this.lb_end.Text = "-";
            this.previous.Enabled = this.next.Enabled = false;
        }

        private void OnPreviousButtonClicked(EventArgs e)
        {
            // Raised with the button, not this viewer, as sender.
            this.PreviousButtonClicked?.Invoke(this.previous, e);
        }

        private void OnNextButtonClicked(EventArgs e)
        {
            this.NextButtonClicked?.Invoke(this.next, e);
        }
    }
}
