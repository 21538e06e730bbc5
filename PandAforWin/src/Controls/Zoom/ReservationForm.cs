/*
 * Collects one meeting reservation by hand: start and end times picked through DateTimeSelector
 * dialogs, an 11-digit meeting ID, a password and an optional topic. Reserve turns these into a
 * ZoomLink for AutoJoinManager. Every input, including the two time labels, has TextChanged wired
 * to ValidateForm, so each edit or newly chosen time re-evaluates FormIsValid and enables or
 * disables the reserve button. Reset clears all state, and clearing or closing asks for
 * confirmation unless the form is already empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using PandA.Controls.Calendar;
using PandA.Controls.Text;
using PandA.Zoom;

namespace PandA.Controls.Zoom
{
    [DesignerCategory("Code")]
    sealed class ReservationForm : Form
    {
        internal ReservationForm()
        {
            this.Text = "Zoom参加予約";
            this.MinimumSize = this.MaximumSize = this.Size = new Size(420, 380);
            this.MaximizeBox = false;

            {
                // Each AddInput call places a row at context.top and advances it by 30, so the
                // five rows sit at 20, 50, 80, 110 and 140. The select buttons at 12 and 42 line
                // up with the first two rows.
                LayoutContext context;
                context.top = 20;

                // The readonly fields can be passed by ref only because this runs inside the
                // constructor.
                this.AddInput("開始時刻", ref lb_start, width: 200, ref context);
                this.AddInput("終了時刻", ref lb_end, width: 200, ref context);

                var b_start = new Button { Text = "選択", Top = 12, Left = 340, Size = new Size(50, 25), Parent = this };
                var b_end = new Button { Text = "選択", Top = 42, Left = 340, Size = new Size(50, 25), Parent = this };
                b_start.Click += SetStartTime;
                b_end.Click += SetEndTime;

                this.AddInput("ミーティングID", ref tb_id, width: 200, ref context);
                this.AddInput("パスワード", ref tb_passwd, width: 200, ref context);
                this.AddInput("トピック", ref tb_topic, width: 200, ref context);
            }

            var b_reset = new Button { Text = "クリア", Top = 300, Left = 60, Size = new Size(80, 40), Parent = this };
            // reserve must exist before any input text changes, because ValidateForm sets its
            // Enabled state.
            reserve = new Button { Text = "予約", Top = 300, Left = 160, Size = new Size(80, 40), Parent = this };
            close = new Button { Text = "閉じる", Top = 300, Left = 260, Size = new Size(80, 40), Parent = this };
            b_reset.Click += this.Reset;
            reserve.Click += this.Reserve;
            close.Click += (sender, e) => this.Close();
            this.CancelButton = close;

            tb_id.Mask = "000-0000-0000";
            tb_id.PromptChar = '_';
            // With literals and prompts excluded, Text holds only the digits. An empty box
            // therefore reads as empty in FormIsEmpty, and the ID is stored without hyphens.
            tb_id.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;

            tb_id.Font = FontProvider.Migu1M[tb_id.Font.Size];

            this.Reset();
        }

        private readonly MaskedTextBox tb_id;
        private readonly TextBox tb_passwd;
        private readonly TextBox tb_topic;
        private readonly Label lb_start;
        private readonly Label lb_end;
        private readonly Button reserve;
        private readonly Button close;

        private DateTime start = DateTimeSelector.InvalidDate;
        private DateTime end = DateTimeSelector.InvalidDate;

        /// <summary>
        /// The form is valid only with a chosen start, an end not before the start, all 11 ID
        /// digits and a non-empty password; the topic may be blank.
        /// </summary>
        private bool FormIsValid
        {
            get
            {
                if (this.start == DateTimeSelector.InvalidDate)
                    return false;
                if (this.end < this.start)
                    return false;
                if (this.tb_id.MaskCompleted == false)
                    return false;
                if (this.tb_passwd.TextLength == 0)
                    return false;

                return true;
            }
        }

        private bool FormIsEmpty
        {
            get
            {
                if (this.start != DateTimeSelector.InvalidDate)
                    return false;
                if (this.tb_id.Text.Length > 0)
                    return false;
                if (this.tb_passwd.TextLength > 0)
                    return false;
                if (this.tb_topic.TextLength > 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Closing asks for confirmation only when something has been entered, and any answer but
        /// Yes keeps the form open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.FormIsEmpty && MessageBox.Show("変更を破棄してフォームを閉じますか。", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                e.Cancel = true;
            else
                base.OnClosing(e);
        }

        private void Reset(object sender, EventArgs e)
        {
            if (!this.FormIsEmpty && MessageBox.Show("入力内容を破棄しますか。", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            this.Reset();
        }

        private void Reset()
        {
            this.start = this.end = DateTimeSelector.InvalidDate;
            this.lb_start.Text = this.lb_end.Text = "(日時を選択)";
            this.tb_id.Text = this.tb_passwd.Text = this.tb_topic.Text = string.Empty;
            // Setting the label texts above already runs ValidateForm, but the reserve button is
            // also disabled here explicitly.
            this.reserve.Enabled = false;
        }

        private void ValidateForm(object sender, EventArgs e)
        {
            this.reserve.Enabled = this.FormIsValid;
        }

        private void SetStartTime(object sender, EventArgs e)
        {
            DateTime time;
            // The dialog opens at the current time, or at the chosen start in local time. An
            // InvalidDate result leaves the form unchanged.
            if (this.start == DateTimeSelector.InvalidDate)
                time = new DateTimeSelector(DateTime.Now).ShowDialog();
            else
                time = new DateTimeSelector(this.start.ToLocalTime()).ShowDialog();

            if (time == DateTimeSelector.InvalidDate)
                return;

            this.SetStartTime(time);
        }

        private void SetStartTime(DateTime time)
        {
            this.start = time;
            this.lb_start.Text = time.ToLocalTime().ToString("yyyy/MM/dd HH'時'mm'分'");

            // Picking a start with no end yet sets the end 90 minutes later, so a 10:00 start
            // gives an 11:30 end.
            if (this.end == DateTimeSelector.InvalidDate)
                this.SetEndTime(time.AddMinutes(90));
        }

        private void SetEndTime(object sender, EventArgs e)
        {
            DateTime time;
            if (this.end == DateTimeSelector.InvalidDate)
                time = new DateTimeSelector(DateTime.Now).ShowDialog();
            else
                time = new DateTimeSelector(this.end.ToLocalTime()).ShowDialog();

            if (time == DateTimeSelector.InvalidDate)
                return;

            this.SetEndTime(time);
        }

        private void SetEndTime(DateTime time)
        {
            this.end = time;
            this.lb_end.Text = time.ToLocalTime().ToString("yyyy/MM/dd HH'時'mm'分'");
        }

        private void Reserve(object sender, EventArgs e)
        {
            if (this.start == DateTimeSelector.InvalidDate)
                return;

            // An end already in the past shows a warning. OK returns with the input kept, and
            // Cancel clears the form.
            if (this.end < DateTime.UtcNow)
            {
                if (MessageBox.Show("終了時刻を現在時刻より前に設定することはできません。",
                                    "PandA for Win",
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Warning) == DialogResult.Cancel)
                    this.Reset();

                return;
            }

            // Duration is stored as whole minutes with the fraction truncated, so a 90.5-minute
            // span becomes 90.
            AutoJoinManager.Add(
                new ZoomLink(
                    this.tb_id.Text,
                    this.tb_passwd.Text,
                    this.start,
                    (int)(this.end - this.start).TotalMinutes,
                    this.tb_topic.Text
                )
            );
            // After a reservation the form is cleared without asking, so closing it next needs no
            // confirmation.
            this.Reset();
        }

        /// <summary>
        /// Creates a label at x 20 and a control of type T at x 100 on the current row, stores the
        /// control through input and hooks its TextChanged to ValidateForm.
        /// </summary>
        private void AddInput<T>(string label, ref T input, int width, ref LayoutContext b) where T : Control, new()
        {
            var lb = new Label
            {
                Text = label,
                Top = b.top,
                Left = 20,
                Width = 80,
                Parent = this,
            };
            input = new T
            {
                Top = b.top,
                Left = 100,
                Width = width,
                Parent = this,
            };
            input.TextChanged += this.ValidateForm;

            b.top += 30;
        }

        private struct LayoutContext
        {
            public int top;
        }
    }
}
