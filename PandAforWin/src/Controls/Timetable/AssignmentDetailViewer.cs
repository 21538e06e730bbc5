/*
 * Shows one assignment inside a fixed-layout group box: previous and next buttons flank the title,
 * a mark-as-submitted button sits on the right, and captioned value labels plus a read-only rich
 * text box for instructions run down the left. The viewer holds no assignment of its own. The
 * owner calls SetDetail to fill the fields or ResetDetail to blank them, and must set HasPrevious
 * and HasNext itself. Button clicks go out only through the three events, so the owner decides
 * what navigating or submitting means.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PandA.Assignments;
using PandA.Controls.CustomControls;
using PandA.NUI;
using PandA.Utils;

namespace PandA.Controls.Timetable {
    [DesignerCategory("Code")]
    [InitialSize(Width = 425, Height = 400)]
    internal sealed class AssignmentDetailViewer : GroupBox {
        #region フィールド

        private readonly Button previous;
        [ResizeMode(ResizeType.AdjustLeft)]
        private readonly Button next;
        [ResizeMode(ResizeType.AdjustLeft)]
        private readonly Button submit;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_name;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_due;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_remain;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_submission;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_grade;
        [ResizeMode(ResizeType.AdjustWidth)]
        private readonly Label lb_comment;
        [ResizeMode(ResizeType.AdjustSize)]
        private readonly CustomRichTextBox lb_instructions;

        /// <summary>
        /// These map straight onto the buttons' Enabled flags. SetDetail never touches them, so
        /// after a navigation the owner must update both.
        /// </summary>
        internal bool HasPrevious { get => previous.Enabled; set => previous.Enabled = value; }
        internal bool HasNext { get => next.Enabled; set => next.Enabled = value; }

        #endregion

        internal AssignmentDetailViewer() {
            previous = new Button {
                Text = "< 前",
                Enabled = false,
                Top = 28,
                Left = 20,
                Size = new Size(50, 25),
                Parent = this
            };
            previous.Click += (sender, e) => OnPreviousButtonClicked(e);
            next = new Button {
                Text = "次 >",
                Enabled = false,
                Top = 28,
                Left = 350,
                Size = new Size(50, 25),
                Parent = this
            };
            next.Click += (sender, e) => OnNextButtonClicked(e);
            lb_name = new Label {
                Text = "-",
                Top = 30,
                Left = 80,
                Width = 265,
                TextAlign = ContentAlignment.MiddleCenter,
                Parent = this
            };
            submit = new Button {
                Text = "提出済みにする",
                Enabled = false,
                Top = 80,
                Left = 300,
                Size = new Size(100, 40),
                Parent = this
            };
            submit.Click += (sender, e) => OnSubmitButtonClicked(e);
            // Caption labels are kept alive only by being parented to the group box; no field
            // refers to them, so they cannot be changed later.
            new Label {
                Text = "締切:",
                Top = 80,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_due = new Label {
                Text = "-",
                Top = 80,
                Left = 80,
                Width = 200,
                Parent = this
            };
            new Label {
                Text = "残り時間:",
                Top = 110,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_remain = new Label {
                Text = "-",
                Top = 110,
                Left = 80,
                Width = 200,
                Parent = this
            };
            new Label {
                Text = "提出方法:",
                Top = 140,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_submission = new Label {
                Text = "-",
                Top = 140,
                Left = 80,
                Width = 200,
                Parent = this
            };
            new Label {
                Text = "採点方法:",
                Top = 170,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_grade = new Label {
                Text = "-",
                Top = 170,
                Left = 80,
                Width = 200,
                Parent = this
            };
            new Label {
                Text = "メモ:",
                Top = 200,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_comment = new Label {
                Text = "-",
                Top = 200,
                Left = 80,
                Width = 200,
                Parent = this
            };
            new Label {
                Text = "課題内容:",
                Top = 230,
                Left = 20,
                Width = 60,
                Parent = this
            };
            lb_instructions = new CustomRichTextBox {
                Text = "-",
                Top = 230,
                Left = 80,
                ReadOnly = true,
                BackColor = this.BackColor,
                BorderStyle = BorderStyle.FixedSingle,
                Size = new Size(320, 140),
                DetectUrls = true,
                Parent = this
            };
            // The text of the clicked link goes directly to Kernel.OpenBrowser; no handler the
            // owner supplies sees it first.
            lb_instructions.LinkClicked += (sender, e) => Kernel.OpenBrowser(e.LinkText);
            // Called after every child exists and has its final starting bounds, so all of them
            // are covered by this single registration.
            ResizeHandler.RegisterControls(this);
        }

        /// <summary>
        /// Fills every field from the given assignment, which must not be null because its members
        /// are read without a check. An assignment already submitted gets a disabled button
        /// captioned as submitted, so it cannot be marked twice.
        /// </summary>
        internal void SetDetail(Assignment assignment) {
            submit.Enabled = !assignment.Submitted;
            submit.Text = assignment.Submitted ? "提出済み" : "提出済みにする";
            lb_name.Text = assignment.Name;
            lb_due.Text = assignment.DueTimeStr;
            // Remaining time is worked out once, when the method is called, and never refreshed.
            // For example, a DueTime three hours after the current UTC time passes a three-hour
            // TimeSpan to RemainItem.Format, and the label keeps that value until the next
            // SetDetail call.
            lb_remain.Text = RemainItem.Format(assignment.DueTime - DateTime.UtcNow);
            lb_submission.Text = CustomAttributeManager.ToString<DisplayRepresentationAttribute>(assignment.Submission);
            lb_grade.Text = CustomAttributeManager.ToString<DisplayRepresentationAttribute>(assignment.GradeScale);
            lb_comment.Text = assignment.Comment;
            // Missing instructions become an empty document rather than keeping the previous
            // assignment's text.
            lb_instructions.HtmlContent = assignment.Instructions?.HtmlString ?? string.Empty;
            // Clears any selection and puts the caret at the very start of the freshly loaded
            // text.
            lb_instructions.Select(0, 0);
        }

        internal void ResetDetail() {
            // Unlike SetDetail, this also disables navigation, so an empty viewer offers no way to
            // move and nothing to submit.
            previous.Enabled = next.Enabled = submit.Enabled = false;
            // The instructions are blanked through plain Text, not HtmlContent, so they show the
            // same "-" as the other fields.
            lb_name.Text = lb_due.Text = lb_remain.Text = lb_submission.Text = lb_grade.Text = lb_comment.Text = lb_instructions.Text = "-";
            submit.Text = "提出済みにする";
        }

        internal event EventHandler PreviousButtonClicked;
        internal event EventHandler NextButtonClicked;
        internal event EventHandler SubmitButtonClicked;

        /// <summary>
        /// The sender passed on is the button itself, not the viewer, so handlers can tell the
        /// three events apart by sender.
        /// </summary>
        private void OnPreviousButtonClicked(EventArgs e) => PreviousButtonClicked?.Invoke(previous, e);
        private void OnNextButtonClicked(EventArgs e) => NextButtonClicked?.Invoke(next, e);
        private void OnSubmitButtonClicked(EventArgs e) => SubmitButtonClicked?.Invoke(submit, e);
    }
}
