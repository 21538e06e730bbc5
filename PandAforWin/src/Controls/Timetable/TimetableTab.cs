/*
 * Shows the current term's lectures as a 5×5 grid of clickable cells, together with a detail pane
 * for the selected lecture and its unsubmitted assignments. The grid is rebuilt from
 * Lecture.LectureTime and ConfigManager whenever lecture times, the layout setting or the
 * assignments change. Clicking a cell stores the lecture id, which the four lecture buttons then
 * use to fetch links or lists through Client. It also builds a due-time-sorted list of that
 * lecture's unsubmitted assignments, which the previous and next buttons page through by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PandA.Utils;
using PandA.Lectures;
using PandA.Assignment;
using PandA.Config;
using PandA.Net;
using PandA.Content;
using PandA.Announcement;
using PandA.Controls.Resource;
using PandA.Controls.Announcements;

namespace PandA.Controls.Timetable
{
    /// <summary>
    /// Tab page implementing IUpdateable; UpdatePage clears the selection and redraws the grid.
    /// </summary>
    internal sealed class TimetableTab : TabPage, IUpdateable
    {
        private readonly Label term;

        /// <summary>
        /// Column header labels across the top; depending on the layout they show weekdays or
        /// period numbers.
        /// </summary>
        private readonly Label[] days;
        private static readonly string[] day_labels = { "月", "火", "水", "木", "金" };
        /// <summary>
        /// Row header labels down the left side, showing whichever label set the columns do not.
        /// </summary>
        private readonly Label[] periods;
        private static readonly string[] period_labels = { "1", "2", "3", "4", "5" };
        /// <summary>
        /// Indexed as [column, row], since the first index sets Left and the second sets Top.
        /// </summary>
        private readonly LectureCell[,] cells;

        private readonly GroupBox gb_layout;
        private readonly Label lb_name;
        private readonly Label lb_period;
        private readonly Button open_assignment;
        private readonly Button open_announcements;
        private readonly Button open_resources;
        private readonly Button open_zoom;

        private readonly GroupBox gb_unsubmitted;
        private readonly Button submit;
        private readonly Label lb_unsubmitted_name;
        private readonly Label lb_unsubmitted_due;
        private readonly Label lb_unsubmitted_remain;
        private readonly TextBox lb_unsubmitted_instructions;
        private readonly Button previous;
        private readonly Button next;

        /// <summary>
        /// Id of the selected lecture, or null when nothing is selected; the async button handlers
        /// return early on null or empty.
        /// </summary>
        private string id;

        /// <summary>
        /// Position in unsubmittedList; the previous and next buttons are enabled only while it can
        /// move and stay in range.
        /// </summary>
        private int unsubmittedIndex;
        /// <summary>
        /// The selected lecture's unsubmitted assignments, earliest due time first.
        /// </summary>
        private List<Assignment.Assignment> unsubmittedList;

        internal TimetableTab() : base()
        {
            Text = "時間割";

            term = new Label() { Top = 20, Left = 55, Width = 395, TextAlign = ContentAlignment.MiddleCenter, Parent = this };

            days = new Label[5];
            for (var i = 0; i < 5; i++)
                days[i] = new Label() { Top = 50, Left = i * 80 + 55, Width = 75, Height = 30, TextAlign = ContentAlignment.MiddleCenter, Parent = this };

            periods = new Label[5];
            for (var i = 0; i < 5; i++)
                periods[i] = new Label() { Top = i * 80 + 85, Left = 20, Width = 30, Height = 75, TextAlign = ContentAlignment.MiddleCenter, Parent = this };

            cells = new LectureCell[5, 5];
            for (var x = 0; x < 5; x++)
                for (var y = 0; y < 5; y++)
                {
                    // Cells sit on an 80 px pitch but are 75 px wide, leaving 5 px gaps; for
                    // example x = 2, y = 1 gives Left 215 and Top 165.
                    cells[x, y] = new LectureCell() { Top = y * 80 + 85, Left = x * 80 + 55, Size = new Size(75, 75), Parent = this };
                    cells[x, y].Click += ShowLectureInformation;
                }

            gb_layout = new GroupBox() { Text = "配置", Top = 495, Left = 55, Size = new Size(180, 55), Parent = this };
            new RadioButton() { Text = CustomAttributeManager.ToString<DisplayRepresentationAttribute>(TimetableLayout.Normal), Checked = (ConfigManager.TimetableLayout is TimetableLayout.Normal), Top = 20, Left = 20, Width = 60, Tag = TimetableLayout.Normal, Parent = gb_layout }.CheckedChanged += UpdateLayout;
            new RadioButton() { Text = CustomAttributeManager.ToString<DisplayRepresentationAttribute>(TimetableLayout.Kulasis), Checked = (ConfigManager.TimetableLayout == TimetableLayout.Kulasis), Top = 20, Left = 90, Width = 80, Tag = TimetableLayout.Kulasis, Parent = gb_layout }.CheckedChanged += UpdateLayout;
            // Reads whichever radio button in the group is checked, not the sender, and stores its
            // Tag as the layout setting.
            void UpdateLayout(object sender, EventArgs e) => ConfigManager.TimetableLayout = (TimetableLayout)gb_layout.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked).Tag;

            new Label() { Text = "科目名:", Top = 55, Left = 500, Width = 80, Parent = this };
            lb_name = new Label() { Text = "-", Top = 55, Left = 580, Width = 350, Parent = this };
            new Label() { Text = "開講時限:", Top = 85, Left = 500, Width = 80, Parent = this };
            lb_period = new Label() { Text = "-", Top = 85, Left = 580, Width = 350, Parent = this };

            open_assignment = new Button() { Text = "課題", Enabled = false, Top = 115, Left = 500, Size = new Size(80, 30), Parent = this };
            open_assignment.Click += OpenAssignmentsPage;
            open_announcements = new Button() { Text = "お知らせ", Enabled = false, Top = 115, Left = 600, Size = new Size(80, 30), Parent = this };
            open_announcements.Click += ShowAnnouncementsList;
            open_resources = new Button() { Text = "授業資料", Enabled = false, Top = 115, Left = 700, Size = new Size(80, 30), Parent = this };
            open_resources.Click += ShowResourcesList;
            open_zoom = new Button() { Text = "Zoom", Enabled = false, Top = 115, Left = 800, Size = new Size(80, 30), Parent = this };
            open_zoom.Click += OpenZoomSchedule;

            gb_unsubmitted = new GroupBox() { Text = "未提出課題", Top = 180, Left = 500, Size = new Size(425, 400), Parent = this };
            previous = new Button() { Text = "< 前", Enabled = false, Top = 28, Left = 20, Size = new Size(50, 25), Parent = gb_unsubmitted };
            // No bounds check is needed here, because SetLeastAssignment disables this button at
            // index 0.
            previous.Click += (sender, e) =>
            {
                unsubmittedIndex--;
                SetLeastAssignment();
            };
            lb_unsubmitted_name = new Label() { Text = "-", Top = 30, Left = 80, Width = 265, TextAlign = ContentAlignment.MiddleCenter, Parent = gb_unsubmitted };
            next = new Button() { Text = "次 >", Enabled = false, Top = 28, Left = 350, Size = new Size(50, 25), Parent = gb_unsubmitted };
            // Paired with the enabled state set in SetLeastAssignment, so the index never passes
            // the last item.
            next.Click += (sender, e) =>
            {
                unsubmittedIndex++;
                SetLeastAssignment();
            };
            submit = new Button() { Text = "提出済みにする", Enabled = false, Top = 80, Left = 300, Size = new Size(100, 40), Parent = gb_unsubmitted };
            submit.Click += SetSubmit;
            new Label() { Text = "締切:", Top = 80, Left = 20, Width = 60, Parent = gb_unsubmitted };
            lb_unsubmitted_due = new Label() { Text = "-", Top = 80, Left = 80, Width = 200, Parent = gb_unsubmitted };
            new Label() { Text = "残り時間:", Top = 110, Left = 20, Width = 60, Parent = gb_unsubmitted };
            lb_unsubmitted_remain = new Label() { Text = "-", Top = 110, Left = 80, Width = 200, Parent = gb_unsubmitted };
            new Label() { Text = "課題内容:", Top = 140, Left = 20, Width = 60, Parent = gb_unsubmitted };
            lb_unsubmitted_instructions = new TextBox() { Text = "-", Top = 140, Left = 80, Multiline = true, ReadOnly = true, BackColor = BackColor, BorderStyle = BorderStyle.FixedSingle, ScrollBars = ScrollBars.Vertical, Size = new Size(320, 230), Parent = gb_unsubmitted };

            // The offsets reproduce the designed sizes at a 955×605 tab: 955 − 530 = 425 for the
            // group width, 955 − 690 = 265 for the name, 955 − 755 = 200 for due and remain, 955 −
            // 635 = 320 for the instructions, and 605 − 205 = 400 for the group height.
            SizeChanged += (sender, e) =>
            {
                gb_unsubmitted.Width = Width - 530;
                gb_unsubmitted.Height = Height - 205;
                lb_unsubmitted_name.Width = Width - 690;
                lb_unsubmitted_due.Width = lb_unsubmitted_remain.Width = Width - 755;
                lb_unsubmitted_instructions.Width = Width - 635;
                lb_unsubmitted_instructions.Height = Height - 375;
                next.Left = Width - 605;
                submit.Left = Width - 655;
            };

            // Any change to lecture times, the layout or the assignments triggers a full redraw;
            // assignment changes also clear the selection so the pane shows no stale assignment.
            Lecture.LectureTimeUpdated += MakeTable;
            ConfigManager.TimetableLayoutChanged += MakeTable;
            ConfigManager.AssignmentsUpdated += ClearState;
            ConfigManager.AssignmentsUpdated += MakeTable;

            // Does nothing until lecture times are loaded; the LectureTimeUpdated subscription
            // fills the grid later.
            MakeTable();
        }

        private void ClearState(object sender, EventArgs e) => ClearState();
        /// <summary>
        /// Returns the detail pane to its empty state and disables the buttons that need a selected
        /// lecture.
        /// </summary>
        private void ClearState()
        {
            id = null;
            lb_name.Text = "-";
            lb_period.Text = "-";
            open_assignment.Enabled = open_announcements.Enabled = open_resources.Enabled = open_zoom.Enabled = false;
            ResetNearest();
        }

        private void MakeTable(object sender, EventArgs e) => MakeTable();
        /// <summary>
        /// Rebuilds every cell from the lecture times, keeping only the current term's weekday
        /// lectures in periods 1–5.
        /// </summary>
        private void MakeTable()
        {
            if (Lecture.LectureTime is null) return;
            DebugAssist.DebugPrint("Making timetable.");

            string[] day_label;
            string[] period_label;
            // In the non-Normal layout the label sets swap, so columns list periods and rows list
            // weekdays.
            if (ConfigManager.TimetableLayout is TimetableLayout.Normal)
            {
                day_label = day_labels;
                period_label = period_labels;
            }
            else
            {
                day_label = period_labels;
                period_label = day_labels;
            }
            for (var i = 0; i < 5; i++)
            {
                days[i].Text = day_label[i];
                periods[i].Text = period_label[i];
                // Every cell is reset before filling, so a lecture that has moved or left the term
                // does not stay on screen.
                for (var j = 0; j < 5; j++) cells[i, j].Reset();
            }

            // Only lectures whose year and term match this object are placed.
            var term_object = LecturePeriod.CurrentTermObject;

            term.Text = term_object.ToString();
            var year = term_object.Year;
            var currentTerm = term_object.Term;

            var now = DateTime.UtcNow;

            foreach (var pair in Lecture.LectureTime)
            {
                var id = pair.Key;
                var lp = pair.Value;
                if (lp.Year != year || (Terms)lp.Term != currentTerm) continue;

                int day;
                // Shifts the day value to zero-based; only 0 to 4 fits a column, so a value of 1
                // lands in the first column and values of 0 or 6 are skipped.
                if ((day = (int)lp.OpenDayOfWeek.Value - 1) is < 0 or >= 5) continue;

                int period;
                // Period 1 becomes row 0; period 6 and later gives 5 or more and is skipped.
                if ((period = lp.Period - 1) is < 0 or >= 5) continue;

                // Swaps the indexes to match the swapped header labels, so period 2 on day index 0
                // goes to cells[1, 0] in the other layout.
                LectureCell lecture = ConfigManager.TimetableLayout is TimetableLayout.Normal ? cells[day, period] : cells[period, day];
                lecture.Id = id;
                lecture.Text = Lecture.LectureNames[id];

                // A null result means no unsubmitted assignment is pending; otherwise the
                // remaining time, negative once the due time has passed, sets the cell colour and
                // tooltip.
                var pressing_time = ConfigManager.Assignments.GetPressing(id);
                if (pressing_time is null) Kernel.SetToolTip(lecture, "未提出課題なし");
                else
                {
                    var remain_time = pressing_time.DueTime - now;
                    lecture.SetPressingColor(remain_time);
                    Kernel.SetToolTip(lecture, new RemainItem(remain_time).ToString());
                }
            }
        }

        public void UpdatePage()
        {
            ClearState();
            MakeTable();
        }

        private void ShowLectureInformation(object sender, EventArgs e)
        {
            // Cells without a lecture pass their Id through, and the overload below returns on
            // null.
            if (sender is LectureCell cell) ShowLectureInformation(cell.Id);
        }
        private void ShowLectureInformation(string id)
        {
            if (id == null) return;
            if (Lecture.LectureNames is null) return;

            // Saved for the lecture buttons, which read the field after awaiting.
            this.id = id;

            open_assignment.Enabled = open_announcements.Enabled = open_resources.Enabled = open_zoom.Enabled = true;

            // A lecture without a timetable period (added by the user, or an intensive course) is not in the tables.
            var name = Lecture.LectureNames.TryGetValue(id, out var lectureName) ? lectureName : ConfigManager.Assignments.First(assignment => assignment.Lecture.Id == id).Lecture.Name;
            // Lectures without a time entry leave time null, so the period label ends up empty.
            Lecture.LectureTime.TryGetValue(id, out var time);

            lb_name.Text = name;
            lb_period.Text = time?.ToString();

            // Sorting by due time puts the nearest deadline at index 0, which is shown first.
            unsubmittedList = ConfigManager.Assignments.Where(assignment => assignment.Lecture.Id == id).Where(assignment => !assignment.Submitted).OrderBy(assignment => assignment.DueTime).ToList();
            if (unsubmittedList.Count > 0)
            {
                unsubmittedIndex = 0;
                submit.Enabled = true;
                SetLeastAssignment();
            }
            else ResetNearest();
        }

        private void SetLeastAssignment()
        {
            // The counter is one-based, so index 1 of 3 items reads (2/3).
            gb_unsubmitted.Text = $"未提出課題 ({unsubmittedIndex + 1}/{unsubmittedList.Count()})";

            var assignment = unsubmittedList[unsubmittedIndex];
            lb_unsubmitted_name.Text = assignment.Name;
            lb_unsubmitted_due.Text = assignment.DueTime.ToLocalTime().ToString();
            lb_unsubmitted_remain.Text = new RemainItem(assignment.DueTime - DateTime.UtcNow).ToString();
            lb_unsubmitted_instructions.Text = assignment.Instructions?.PlainText;

            // With 3 items at index 2, previous is enabled and next is disabled.
            previous.Enabled = unsubmittedIndex > 0;
            next.Enabled = unsubmittedList.Count > unsubmittedIndex + 1;
        }

        /// <summary>
        /// Marks the displayed assignment by its Guid; the pane itself is refreshed through the
        /// assignment update handlers, not here.
        /// </summary>
        private void SetSubmit(object sender, EventArgs e) => ConfigManager.SetAssignmentSubmitted(unsubmittedList[unsubmittedIndex].Guid);

        private void ResetNearest(object sender, EventArgs e) => ResetNearest();
        /// <summary>
        /// Also callable from outside the tab to empty the assignment pane.
        /// </summary>
        internal void ResetNearest()
        {
            gb_unsubmitted.Text = "未提出課題 (0/0)";
            lb_unsubmitted_name.Text = "-";
            lb_unsubmitted_due.Text = "-";
            lb_unsubmitted_remain.Text = "-";
            lb_unsubmitted_instructions.Text = "-";
            previous.Enabled = next.Enabled = submit.Enabled = false;
        }

        /// <summary>
        /// Selects the assignment's lecture, which rebuilds unsubmittedList from index 0, then
        /// jumps to the given assignment; a submitted one is not in the list, so the nearest one
        /// stays shown.
        /// </summary>
        internal void ShowAssignmentInformation(Guid guid)
        {
            var assignment = ConfigManager.Assignments[guid];

            ShowLectureInformation(assignment.Lecture.Id);

            var index = unsubmittedList.FindIndex(assignment => assignment.Guid == guid);
            if (index < 0) return;

            unsubmittedIndex = index;
            SetLeastAssignment();
        }

        private void OpenAssignmentsPage(object sender, EventArgs e) => OpenAssignmentsPage();
        /// <summary>
        /// The event wrapper discards the returned Task, so nothing awaits its completion.
        /// </summary>
        async private Task OpenAssignmentsPage()
        {
            if (string.IsNullOrEmpty(id)) return;

            var assignmentsLink = await Client.GetAssignmentsLink(id);
            if (string.IsNullOrEmpty(assignmentsLink)) return;

            Kernel.OpenBrowser(assignmentsLink);
        }

        private void ShowAnnouncementsList(object sender, EventArgs e) => ShowAnnouncementsList();
        async private Task ShowAnnouncementsList()
        {
            if (string.IsNullOrEmpty(id)) return;

            var announcements = await Client.GetAnnouncements(id);
            // With no announcements a message box is shown instead, using the lecture name as its
            // caption.
            if (announcements.AnnouncementList.Count == 0)
            {
                MessageBox.Show("お知らせはありません。", Lecture.LectureNames[id], MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Invoke runs the form creation on the control's UI thread, since this code resumes
            // after an await.
            Invoke(new Action(() => new AnnouncementsForm(announcements) { Text = Lecture.LectureNames[id] }.Show()));
        }

        private void ShowResourcesList(object sender, EventArgs e) => ShowResourcesList();
        async private Task ShowResourcesList()
        {
            if (string.IsNullOrEmpty(id)) return;

            var files = await Client.GetResources(id);
            if (files.Files.Count is 0)
            {
                MessageBox.Show("授業資料はありません。", Lecture.LectureNames[id], MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Same pattern as the announcements list: the form is created through Invoke and
            // titled with the lecture name.
            Invoke(new Action(() => new ContentsForm(files) { Text = Lecture.LectureNames[id] }.Show()));
        }

        private void OpenZoomSchedule(object sender, EventArgs e) => OpenZoomSchedule();
        async private Task OpenZoomSchedule()
        {
            if (string.IsNullOrEmpty(id)) return;

            var assignmentsLink = await Client.GetZoomLink(id);
            // An empty or null link does nothing, so no browser is opened.
            if (string.IsNullOrEmpty(assignmentsLink)) return;

            Kernel.OpenBrowser(assignmentsLink);
        }
    }
}
