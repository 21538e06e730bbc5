/*
 * Shows the stored assignments as an editable grid tab that is rebuilt from
 * ConfigManager.Assignments whenever the store reports a change, with filters, search, manual
 * adding, CSV export and submission sync. Each row carries its assignment's Guid in a hidden last
 * column, and the handlers that touch the store map a row back to its assignment through it. Edits
 * to the submitted, reminder and memo cells are written back through CellValueChanged, which is
 * detached while a rebuild fills rows so filling writes nothing. After each rebuild the saved sort
 * column is applied again and then the filters, so order and visibility are recomputed from
 * scratch. Several handlers and branches run only on Mono, where the grid raises fewer or
 * different events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PandA.Assignment;
using PandA.Config;
using PandA.Controls.Calendar;
using PandA.Lectures;
using PandA.Net;
using PandA.Reminder;
using PandA.Utils;

using static PandA.Config.ConfigManager;

namespace PandA.Controls.Assignments
{
    using Assignment = PandA.Assignment.Assignment;

    /// <summary>
    /// Cell indexes 0 to 7 are fixed by the order in which the constructor adds the columns. Every
    /// Cells[n] access below depends on that order, and so does the value order in UpdateTable's
    /// Rows.Add.
    /// </summary>
    internal sealed class AssignmentTab : TabPage, IUpdateable, ISynchronizable, ICsvExportable
    {
        /// <summary>
        /// Fixed pixel widths for the columns that do not stretch. SizeChanged sets these columns
        /// again after each resize. WIDTH_DEADLINE also gives the width of the side text boxes and
        /// the right-edge offset of the side labels.
        /// </summary>
        private const int WIDTH_SUBMITTED = 45;
        private const int WIDTH_DEADLINE = 115;
        private const int WIDTH_REMAIN = 110;
        private const int WIDTH_REMIND = 60;

        private readonly DataGridView assignmentTable;

        private readonly GroupBox gb_submission;
        private readonly GroupBox gb_term;
        private readonly SearchBox<AssignmentSearchWord> tb_search;

        /// <summary>
        /// Held for a whole rebuild, so another thread cannot start clearing and refilling rows
        /// midway through one.
        /// </summary>
        private readonly object tableLock = new object();

        /// <summary>
        /// True when the OS platform reports Unix; the code treats that as running on Mono and
        /// turns on the workarounds below.
        /// </summary>
        private static readonly bool mono = Environment.OSVersion.Platform == PlatformID.Unix;

        /// <summary>
        /// Deadline picked for a new assignment, kept in UTC: it is compared with DateTime.UtcNow
        /// and shown through ToLocalTime. DateTimeSelector.InvalidDate means none is picked, which
        /// keeps the add button disabled.
        /// </summary>
        private DateTime time_add = DateTimeSelector.InvalidDate;

        internal AssignmentTab()
        {
            Text = "課題";

            // Rebuilds the rows whenever the stored assignments change. The (object, EventArgs)
            // overload checks InvokeRequired and moves the rebuild to the UI thread.
            ConfigManager.AssignmentsUpdated += UpdateTable;

            // set up table

            #region assignmentTable

            assignmentTable = new DataGridView()
            {
                Top = 20,
                Left = 20,
                Size = new Size(800, 565),
                ScrollBars = ScrollBars.Both,
                AllowUserToAddRows = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                RowHeadersWidth = 30,
                AutoGenerateColumns = false,
                Parent = this,
            };
            // Only the 残り時間 column gets a custom comparison; every other column falls back to the
            // grid's default comparison.
            assignmentTable.SortCompare += TableSortCompare;
            assignmentTable.CellValueChanged += CellValueChanged;
            // Header clicks save the current sort to the config; clicks on body cells are ignored.
            assignmentTable.CellContentClick += CellContentClicked;
            // Mono raises no SortCompare and orders 残り時間 by its text: the rows are put in TableSortCompare's order.
            assignmentTable.Sorted += (sender, e) => { if (mono && assignmentTable.SortedColumn?.Index == 4) SortByRemainTime(); };
            // Mono raises no CellContentClick for column headers: the sort is saved once it is done.
            assignmentTable.Sorted += (sender, e) => CellContentClicked(sender, new DataGridViewCellEventArgs(0, -1));
            // Double-clicking a title opens that assignment's details.
            assignmentTable.CellContentDoubleClick += CellContentDoubleClicked;
            // Mono raises no CellContentDoubleClick for a text cell.
            if (mono) assignmentTable.CellDoubleClick += CellContentDoubleClicked;

            #region 提出

            // Editable check box; toggling it saves through CellValueChanged together with that
            // row's reminder and memo.
            DataGridViewCheckBoxColumn column_submitted = new DataGridViewCheckBoxColumn()
            {
                Name = "提出",
                DataPropertyName = nameof(Assignment.Submitted),
                Width = WIDTH_SUBMITTED,
                Resizable = DataGridViewTriState.False,
            };
            assignmentTable.Columns.Add(column_submitted);

            #endregion

            #region タイトル

            DataGridViewTextBoxColumn column_name = new DataGridViewTextBoxColumn()
            {
                Name = "タイトル",
                DataPropertyName = nameof(Assignment.Name),
                ValueType = typeof(string),
                ReadOnly = true,
            };
            assignmentTable.Columns.Add(column_name);

            #endregion

            #region 科目

            DataGridViewTextBoxColumn column_lecture = new DataGridViewTextBoxColumn()
            {
                Name = "科目",
                DataPropertyName = nameof(Assignment.Lecture),
                ValueType = typeof(Lecture),
                ReadOnly = true,
            };
            assignmentTable.Columns.Add(column_lecture);

            #endregion

            #region 締切

            // The cell holds the due time already converted to local time, as UpdateTable fills
            // it; SetReminder turns it back into UTC.
            DataGridViewTextBoxColumn column_dueTime = new DataGridViewTextBoxColumn()
            {
                Name = "期限",
                DataPropertyName = nameof(Assignment.DueTime),
                Width = WIDTH_DEADLINE,
                Resizable = DataGridViewTriState.False,
                ValueType = typeof(DateTime),
                ReadOnly = true,
            };
            column_dueTime.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            column_dueTime.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
            assignmentTable.Columns.Add(column_dueTime);

            #endregion

            #region 残り時間

            // Holds a RemainItem built from the due time minus the UtcNow captured at the start of
            // the rebuild that made the row.
            DataGridViewTextBoxColumn column_remainTime = new DataGridViewTextBoxColumn()
            {
                Name = "残り時間",
                DataPropertyName = nameof(AssignmentTableRow.RemainTime),
                Width = WIDTH_REMAIN,
                ValueType = typeof(RemainItem),
                ReadOnly = true,
            };
            column_remainTime.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            assignmentTable.Columns.Add(column_remainTime);

            #endregion

            #region リマインダー

            // Lookup for the reminder combo: each RemindTime value as an int, shown by its
            // DisplayRepresentation text. The cell's value is that int, and the handlers cast it
            // back to RemindTime.
            DataTable remindTable = new DataTable();
            remindTable.Columns.Add("display", typeof(string));
            remindTable.Columns.Add("value", typeof(int));
            foreach (RemindTime time in Enum.GetValues(typeof(RemindTime)))
            {
                remindTable.Rows.Add(CustomAttributeManager.ToString<DisplayRepresentationAttribute>(time), (int)time);
            }

            DataGridViewComboBoxColumn column_remind = new DataGridViewComboBoxColumn()
            {
                Name = "リマインド",
                DataPropertyName = nameof(Assignment.Remind),
                Width = WIDTH_REMIND,
                Resizable = DataGridViewTriState.False,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
                ValueMember = "value",
                ValueType = typeof(int),
                DisplayMember = "display",
                DataSource = remindTable,
            };
            column_remind.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            if (mono)
            {
                // Mono's combo cell shows and commits the text of its items, not a DataSource's DisplayMember and
                // ValueMember: there the items are the values. It also commits an empty text when it first
                // makes its editing control; that error leaves the value as it was.
                column_remind.DataSource = null;
                column_remind.Items.AddRange(remindTable.Rows.Cast<DataRow>().Select(row => row["value"].ToString()).ToArray());
                assignmentTable.DataError += (sender, e) => { };
            }
            assignmentTable.Columns.Add(column_remind);

            #endregion

            #region メモ

            DataGridViewTextBoxColumn column_comment = new DataGridViewTextBoxColumn()
            {
                Name = "メモ",
                DataPropertyName = nameof(Assignment.Comment),
            };
            assignmentTable.Columns.Add(column_comment);

            #endregion

            #region internal

            // Hidden carrier of each row's assignment Guid and user-added flag; it is how rows map
            // back to ConfigManager.Assignments.
            DataGridViewTextBoxColumn column_internal = new DataGridViewTextBoxColumn()
            {
                Name = "internal",
                Visible = false,
                ReadOnly = true,
                ValueType = typeof(InternalAssignmentItem),
            };
            assignmentTable.Columns.Add(column_internal);

            #endregion

            #endregion

            // In each group, every radio button's Tag pairs a predicate with the filter type to
            // persist, and ApplyFilter reads the Tag of whichever button is checked. The initial
            // check comes from the saved filter settings.
            gb_submission = new GroupBox()
            {
                Text = "提出状況",
                Top = 20,
                Left = 840,
                Size = new Size(100, 115),
                Parent = this,
            };

            RadioButton rb_all_submitted = new RadioButton()
            {
                Text = "すべて",
                Width = 70,
                Top = 20,
                Left = 15,
                Checked = AssignmentSubmissionFilter == SubmissionFilterType.All,
            };
            rb_all_submitted.Tag = new AssignmentFilterItem<SubmissionFilterType>(x => true, SubmissionFilterType.All);
            rb_all_submitted.Parent = gb_submission;
            // Switching buttons raises CheckedChanged on both the old and the new button, so
            // ApplyFilter runs twice; each run reads only the button that is checked.
            rb_all_submitted.CheckedChanged += ApplyFilter;
            Kernel.SetToolTip(rb_all_submitted, "すべての課題を表示します。");

            RadioButton rb_submitted = new RadioButton()
            {
                Text = "提出済み",
                Width = 70,
                Top = 50,
                Left = 15,
                Checked = AssignmentSubmissionFilter == SubmissionFilterType.Submitted,
            };
            rb_submitted.Tag = new AssignmentFilterItem<SubmissionFilterType>(assignment => assignment.Submitted, SubmissionFilterType.Submitted);
            rb_submitted.Parent = gb_submission;
            rb_submitted.CheckedChanged += ApplyFilter;
            Kernel.SetToolTip(rb_submitted, "提出済み課題のみを表示します。");

            RadioButton rb_unsubmitted = new RadioButton()
            {
                Text = "未提出",
                Width = 70,
                Top = 80,
                Left = 15,
                Checked = AssignmentSubmissionFilter == SubmissionFilterType.Unsubmitted,
            };
            rb_unsubmitted.Tag = new AssignmentFilterItem<SubmissionFilterType>(x => !x.Submitted, SubmissionFilterType.Unsubmitted);
            rb_unsubmitted.Parent = gb_submission;
            rb_unsubmitted.CheckedChanged += ApplyFilter;
            Kernel.SetToolTip(rb_unsubmitted, "未提出課題のみを表示します。");

            gb_term = new GroupBox()
            {
                Text = "開講学期",
                Top = 140,
                Left = 840,
                Size = new Size(100, 85),
                Parent = this,
            };

            RadioButton rb_all_terms = new RadioButton()
            {
                Text = "すべて",
                Width = 70,
                Top = 20,
                Left = 15,
                Checked = AssignmentTermFilter == TermFilterType.AllTerms,
            };
            rb_all_terms.Tag = new AssignmentFilterItem<TermFilterType>(x => true, TermFilterType.AllTerms);
            rb_all_terms.Parent = gb_term;
            rb_all_terms.CheckedChanged += ApplyFilter;
            Kernel.SetToolTip(rb_all_terms, "全学期の課題を表示します。");

            RadioButton rb_current_terms = new RadioButton()
            {
                Text = "今学期",
                Width = 70,
                Top = 50,
                Left = 15,
                Checked = AssignmentTermFilter == TermFilterType.CurrentTerm,
            };
            // Compares the lecture's term with LecturePeriod.CurrentTermObject. A null Lecture or
            // Lecture.Time throws NullReferenceException here, which ApplyFilter catches, leaving
            // that row's visibility unchanged.
            rb_current_terms.Tag = new AssignmentFilterItem<TermFilterType>(assignment => assignment.Lecture.Time.TermInfo == LecturePeriod.CurrentTermObject, TermFilterType.CurrentTerm);
            rb_current_terms.Parent = gb_term;
            rb_current_terms.CheckedChanged += ApplyFilter;
            Kernel.SetToolTip(rb_current_terms, "今学期の課題のみを表示します。");

            // set up tb_search

            Label lb_search = new Label()
            {
                Text = "検索",
                Top = 237,
                Left = 840,
                Width = 150,
                Parent = this,
            };
            tb_search = new SearchBox<AssignmentSearchWord>()
            {
                Top = 260,
                Left = 835,
                Width = WIDTH_DEADLINE,
                Parent = this,
            };
            // Search reruns the same filter pass as the radio buttons, through the box's
            // DelayedTextChanged event.
            tb_search.DelayedTextChanged += ApplyFilter;

            // set up inputs

            Label lb_add = new Label()
            {
                Text = "課題を追加",
                Top = 310,
                Left = 840,
                Width = 150,
                Parent = this,
            };

            // Shows the chosen deadline in local time, or the placeholder that ResetInputs puts
            // back.
            Label lb_add_time = new Label()
            {
                Top = 330,
                Left = 835,
                Width = 120,
                TextAlign = ContentAlignment.MiddleCenter,
                Parent = this,
            };

            Button btn_selectDate = new Button()
            {
                Text = "選択",
                Size = new Size(60, 30),
                Top = 355,
                Left = 865,
                Parent = this,
            };

            Label lb_add_lecture = new Label()
            {
                Text = "科目:",
                Top = 402,
                Left = 840,
                Width = 100,
                Parent = this,
            };

            TextBox tb_add_lecture = new TextBox()
            {
                Top = 425,
                Left = 835,
                Width = WIDTH_DEADLINE,
                Parent = this,
            };

            Label lb_add_assignment = new Label()
            {
                Text = "課題:",
                Top = 457,
                Left = 840,
                Width = 100,
                Parent = this,
            };

            TextBox tb_add_assignment = new TextBox()
            {
                Top = 480,
                Left = 835,
                Width = WIDTH_DEADLINE,
                Parent = this,
            };

            Button btn_add = new Button()
            {
                Text = "追加",
                Size = new Size(60, 30),
                Top = 515,
                Left = 865,
                Enabled = false,
                Parent = this,
            };
            btn_add.Click += (sender, e) =>
            {
                // A deadline already past is refused. OK keeps the inputs for another try and
                // Cancel clears them; neither adds anything.
                if (time_add < DateTime.UtcNow)
                {
                    if (MessageBox.Show("締切を現在時刻より前に設定することはできません。", "PandA for Win", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                    {
                        ResetInputs();
                    }
                    return;
                }
                // Only the store is changed here; the new row appears once UpdateTable next
                // rebuilds from ConfigManager.Assignments.
                AddAssignment(tb_add_lecture.Text, tb_add_assignment.Text);
                ResetInputs();
            };

            // Local function shared by the add handler and the constructor. It also puts time_add
            // back to InvalidDate, so the add button stays off until a new deadline is picked.
            void ResetInputs()
            {
                lb_add_time.Text = "(締切を選択)";
                time_add = DateTimeSelector.InvalidDate;
                tb_add_lecture.Text = string.Empty;
                tb_add_assignment.Text = string.Empty;
                btn_add.Enabled = false;
            }
            ResetInputs();

            void CheckForInputs(object sender, EventArgs e)
            {
                // Enables adding only when both texts are non-empty and a deadline is picked. The
                // product of the lengths is zero if either box is empty, e.g. 5 × 0 = 0.
                btn_add.Enabled = tb_add_assignment.TextLength * tb_add_lecture.TextLength > 0 && time_add != DateTimeSelector.InvalidDate;
            }
            tb_add_lecture.TextChanged += CheckForInputs;
            tb_add_assignment.TextChanged += CheckForInputs;

            btn_selectDate.Click += (sender, e) =>
            {
                DateTime newDate;
                // With no deadline yet, the dialog opens on the date seven days ahead, built from
                // year, month and day only; e.g. picking on the 3rd of a month opens on the 10th.
                // Otherwise it reopens on the current choice in local time.
                if (time_add == DateTimeSelector.InvalidDate)
                {
                    DateTime defaultDate = DateTime.Now.AddDays(7);
                    newDate = new DateTimeSelector(defaultDate.Year, defaultDate.Month, defaultDate.Day).ShowDialog();
                }
                else
                {
                    newDate = new DateTimeSelector(time_add.ToLocalTime()).ShowDialog();
                }
                // InvalidDate from the dialog means nothing was chosen, so the previous deadline
                // stays.
                if (newDate == DateTimeSelector.InvalidDate) return;
                time_add = newDate;
                lb_add_time.Text = newDate.ToLocalTime().ToString("yyyy/MM/dd HH'時'mm'分'");
                // Re-checks the add button, since otherwise only text changes would do so.
                CheckForInputs(sender, e);
            };

            // formatting

            this.SizeChanged += (sender, e) =>
            {
                // The grid stretches with the tab and leaves a strip at the right for the side
                // controls. After that, the four narrow columns are set back to their constant
                // widths.
                assignmentTable.Width = Width - 145;
                assignmentTable.Height = Height - 40;

                assignmentTable.Columns[0].Width = WIDTH_SUBMITTED;
                assignmentTable.Columns[3].Width = WIDTH_DEADLINE;
                assignmentTable.Columns[4].Width = WIDTH_REMAIN;
                assignmentTable.Columns[5].Width = WIDTH_REMIND;

                // Side controls sit at fixed offsets from the right edge: labels and group boxes
                // at Width − 115, text boxes at Width − 120 and buttons at Width − 90. e.g. a
                // 1000-pixel tab puts the labels at x = 885.
                gb_submission.Left = gb_term.Left = Width - WIDTH_DEADLINE;
                lb_search.Left = Width - WIDTH_DEADLINE;
                tb_search.Left = Width - 120;
                lb_add.Left = Width - WIDTH_DEADLINE;
                lb_add_time.Left = Width - 120;
                btn_selectDate.Left = Width - 90;
                lb_add_lecture.Left = Width - WIDTH_DEADLINE;
                tb_add_lecture.Left = Width - 120;
                lb_add_assignment.Left = Width - WIDTH_DEADLINE;
                tb_add_assignment.Left = Width - 120;
                btn_add.Left = Width - 90;
            };

            // update

            assignmentTable.Columns[AssignmentSortColumn].HeaderCell.SortGlyphDirection = (SortOrder)AssignmentSortOrder;
            // Sort finds the glyph set just above on the saved column, so the first fill restores
            // the saved sort.
            UpdateTable();
        }

        /// <summary>
        /// Orders 残り時間 by the RemainItem's TimeSpan instead of by cell text. So an overdue −1 day
        /// sorts before 2 hours, and 2 hours before 3 days.
        /// </summary>
        static void TableSortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.DisplayIndex != 4)
            {
                e.Handled = false;  // let the table sort by internal item comparison
                return;
            }

            TimeSpan a = ((RemainItem)e.CellValue1).Time;
            TimeSpan b = ((RemainItem)e.CellValue2).Time;
            e.SortResult = TimeSpan.Compare(a, b);
            e.Handled = true;
        }

        /// <summary>
        /// Used on Mono after any sort of column 4. It orders the rows ascending by TimeSpan with a
        /// stable OrderBy and reverses the array for a descending sort. It then clears the grid and
        /// adds the same row objects back.
        /// </summary>
        private void SortByRemainTime()
        {
            var rows = assignmentTable.Rows.Cast<DataGridViewRow>().OrderBy(row => ((RemainItem)row.Cells[4].Value).Time).ToArray();
            if (assignmentTable.SortOrder == SortOrder.Descending) Array.Reverse(rows);
            assignmentTable.Rows.Clear();
            assignmentTable.Rows.AddRange(rows);
        }

        /// <summary>
        /// Writes one row's editable state back to the store. The handler is detached while
        /// UpdateTable fills rows, so filling does not write back.
        /// </summary>
        private void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = assignmentTable.Rows[e.RowIndex];
            // Column 5 is the reminder: it is registered before saving, and a refused time is
            // rolled back.
            if (e.ColumnIndex == 5)
            {
                // remind column
                bool ok = SetReminder(e.RowIndex);
                // SetReminder returns false when RemindManager refuses the time, which the message
                // reports as a time already past.
                if (!ok)
                {
                    MessageBox.Show("リマインド時刻を現在時刻よりも前に設定することはできません。この変更は無視されます。", "PandA for Win", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // 元のリマインドに戻し、それを登録し直します
                    int stored = (int)ConfigManager.Assignments[((InternalAssignmentItem)row.Cells[7].Value).Guid].Remind;
                    // Setting the stored value raises this handler again, which registers and
                    // saves that value. Equals on the boxed ints skips the write when the cell
                    // already holds the stored value, so the rollback does not repeat. e.g. cell
                    // 3, stored 1: the cell becomes 1, the nested call registers and saves 1, and
                    // this call returns.
                    if (!Equals(row.Cells[5].Value, stored)) row.Cells[5].Value = stored;
                    return;
                }
            }
            // All three editable cells are saved together, whichever one changed.
            Guid guid = ((InternalAssignmentItem)row.Cells[7].Value).Guid;
            bool submitted = (bool)row.Cells[0].Value;
            RemindTime remind = (RemindTime)row.Cells[5].Value;
            string comment = (string)row.Cells[6].Value;
            UpdateAssignmentInfo(guid, submitted, remind, comment);
        }

        /// <summary>
        /// Acts on header clicks (row −1), including the synthetic one sent from Sorted; clicks on
        /// rows return at once.
        /// </summary>
        private void CellContentClicked(object sender, DataGridViewCellEventArgs e)
        {
            // データを並び替えする直前に保存しています。

            if (e.RowIndex != -1)
            {
                return;
            }

            // The sorted column is the one whose glyph is not None. Its index and direction go to
            // the config, with the direction cast by number between the two SortOrder enums.
            foreach (DataGridViewColumn column in assignmentTable.Columns)
            {
                var sortOrder = column.HeaderCell.SortGlyphDirection;
                if (sortOrder == SortOrder.None)
                {
                    continue;
                }
                AssignmentSortColumn = column.Index;
                AssignmentSortOrder = (Config.App.SortOrder)sortOrder;
            }
        }

        private void CellContentDoubleClicked(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            // Only the title column opens details, and only for an unsubmitted assignment.
            if (e.ColumnIndex == 1)
            {
                DataGridViewRow row = assignmentTable.Rows[e.RowIndex];
                if ((bool)row.Cells[0].Value)
                {
                    return;
                }
                Guid guid = ((InternalAssignmentItem)row.Cells[7].Value).Guid;
                Kernel.ShowAssignmentInformation(guid);
            }
        }

        /// <summary>
        /// Reads the title, lecture, due time and chosen reminder from the row. The displayed local
        /// due time is turned back into UTC for RemindManager, and AddReminder's result is returned
        /// unchanged.
        /// </summary>
        private bool SetReminder(int rowIndex)
        {
            DataGridViewRow row = assignmentTable.Rows[rowIndex];
            Guid guid = ((InternalAssignmentItem)row.Cells[7].Value).Guid;
            string lecture = ((Lecture)row.Cells[2].Value).Name;
            string name = (string)row.Cells[1].Value;
            DateTime dueTime = ((DateTime)row.Cells[3].Value).ToUniversalTime();
            RemindTime time = (RemindTime)row.Cells[5].Value;
            return RemindManager.AddReminder(guid, lecture, name, dueTime, time);
        }

        /// <summary>
        /// Creates a user assignment that starts open and unsubmitted, with a fresh Guid and the
        /// UTC deadline from time_add.
        /// </summary>
        private void AddAssignment(string lecture, string assignment)
        {
            // The lecture id is the name's hash code in hex, so equal names get one id within a
            // run: a hash of 255 gives "FF", and −1 gives "FFFFFFFF".
            ConfigManager.AddAssignment(new Assignment()
            {
                Guid = Guid.NewGuid(),
                IsUserAssigned = true,
                IsOpen = true,
                Submitted = false,
                Name = assignment,
                Lecture = new Lecture(lecture.GetHashCode().ToString("X"), lecture),
                DueTime = time_add,
            });
        }

        private void ApplyFilter(object sender, EventArgs e) => ApplyFilter();
        /// <summary>
        /// Recomputes every row's visibility and saves the two chosen filter types to the config.
        /// </summary>
        private void ApplyFilter()
        {
            var words = tb_search.Words;
            var sub = (AssignmentFilterItem<SubmissionFilterType>)gb_submission.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked).Tag;
            AssignmentSubmissionFilter = sub.FilterType;
            var term = (AssignmentFilterItem<TermFilterType>)gb_term.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked).Tag;
            AssignmentTermFilter = term.FilterType;
            // A row is hidden when either radio predicate rejects its stored assignment. Otherwise
            // it shows only if each search word's Matches accepts its title, lecture name and
            // memo. Words therefore combine with AND, and a row shows when there are no words.
            foreach (DataGridViewRow row in assignmentTable.Rows)
            {
                // A NullReferenceException anywhere in a row, such as a lecture without Time in
                // the term predicate, leaves that row's visibility as it was and moves on to the
                // next row.
                try
                {
                    Guid guid = ((InternalAssignmentItem)row.Cells[7].Value).Guid;
                    PandA.Assignment.Assignment assignment = ConfigManager.Assignments[guid];

                    if (!sub.AssignmentFilter(assignment) || !term.AssignmentFilter(assignment))
                    {
                        row.Visible = false;
                        continue;
                    }

                    // NFKC folds compatibility forms before matching, e.g. full-width "ＡＢＣ１２"
                    // becomes "ABC12"; a null memo becomes an empty string.
                    string name = ((string)row.Cells[1].Value).Normalize(NormalizationForm.FormKC);
                    string lecture = ((Lecture)row.Cells[2].Value).Name.Normalize(NormalizationForm.FormKC);
                    string comment = row.Cells[6].Value?.ToString().Normalize(NormalizationForm.FormKC) ?? string.Empty;

                    bool res = true;

                    foreach (var word in words)
                    {
                        res &= word.Matches(name, lecture, comment);
                    }

                    row.Visible = res;
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        /// <summary>
        /// Re-sorts by the first column whose header shows a glyph, in that direction; rows added
        /// by UpdateTable stay unsorted until this runs. Sorting raises Sorted, which saves the
        /// order again and, on Mono, reorders 残り時間.
        /// </summary>
        private void Sort()
        {
            foreach (DataGridViewColumn column in assignmentTable.Columns)
            {
                SortOrder sortOrder = column.HeaderCell.SortGlyphDirection;
                if (sortOrder == SortOrder.None)
                {
                    continue;
                }
                assignmentTable.Sort(column, sortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                return;
            }
        }

        private void UpdateTable()
        {
            lock (tableLock)
            {
                // BeginControlUpdate and EndControlUpdate bracket the whole rebuild.
                Kernel.BeginControlUpdate(this);
                // Mono raises CellValueChanged for each cell that Rows.Add fills.
                assignmentTable.CellValueChanged -= CellValueChanged;

                // Exceptions from clearing are swallowed so the refill still runs.
                try
                {
                    assignmentTable.Rows.Clear();
                }
                catch (Exception) { }

                // One UtcNow for all rows, so every remaining time is measured from the same
                // instant; an overdue assignment gets a negative span.
                DateTime now = DateTime.UtcNow;
                foreach (Assignment a in ConfigManager.Assignments)
                {
                    TimeSpan remainItem = a.DueTime - now;
                    // Values go in column order 0–7, and the due time is stored in local time for
                    // display.
                    assignmentTable.Rows.Add(a.Submitted, a.Name, a.Lecture, a.DueTime.ToLocalTime(), new RemainItem(remainItem), (int)a.Remind, a.Comment, new InternalAssignmentItem(a.Guid, a.IsUserAssigned));
                }

                assignmentTable.CellValueChanged += CellValueChanged;
                // Sort before filter: sorting settles the row order first, then ApplyFilter sets
                // visibility on the final rows.
                Sort();
                ApplyFilter();

                Kernel.EndControlUpdate(this);
            }
        }

        private void UpdateTable(object sender, EventArgs e)
        {
            // Invoke needs a window handle, which the hidden main window does not have before it is first shown.
            if (InvokeRequired) Invoke(new Action(UpdateTable));
            // Mono moves the current cell after it commits an edit, through the rows as they were: they are rebuilt after that.
            else if (mono && assignmentTable.IsCurrentCellInEditMode) BeginInvoke(new Action(UpdateTable));
            else UpdateTable();
        }

        /// <summary>
        /// Only asks Client for the assignments; this method does not touch the table.
        /// </summary>
        public void UpdatePage() => Client.GetAssignments();

        /// <summary>
        /// Writes the rows in their current order and skips hidden ones, so the file matches the
        /// filtered view; the reminder and hidden columns are left out.
        /// </summary>
        public void SaveAsCsv()
        {
            using (SaveFileDialog sfd = new SaveFileDialog()
            {
                Title = "CSVとして保存",
                Filter = "CSVファイル|*.csv|すべてのファイル|*.*",
            })
            {
                if (sfd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    using (CsvWriter csv = new CsvWriter(sfd.FileName))
                    {
                        csv.AddRow("提出", "タイトル", "科目", "期限", "残り時間", "メモ");
                        foreach (DataGridViewRow row in assignmentTable.Rows)
                        {
                            if (!row.Visible)
                            {
                                continue;
                            }

                            // Submission is written as 1 or 0.
                            string submitted = (bool)row.Cells[0].Value ? "1" : "0";
                            string name = (string)row.Cells[1].Value;
                            string lecture = ((Lecture)row.Cells[2].Value).Name;

                            #region 締切

                            string dueTime;
                            DateTime time = (DateTime)row.Cells[3].Value;
                            time = time.ToLocalTime();
                            dueTime = time.ToString("yyyy/MM/dd HH:mm:ss");

                            #endregion

                            #region 残り時間

                            // Remaining time is the RemainItem's text as of the last rebuild; it
                            // is not recomputed at save time.
                            string remainTime = ((RemainItem)row.Cells[4].Value).ToString();

                            #endregion

                            string comment = row.Cells[6].Value?.ToString() ?? string.Empty;

                            csv.AddRow(submitted, name, lecture, dueTime, remainTime, comment);
                        }

                        // A notification with the file name confirms the save.
                        Kernel.ShowNotification(sfd.FileName, "保存完了", ToolTipIcon.Info, 3 * 1000);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening or writing the file is reported in a dialog
                    // instead of being thrown.
                    MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        public void Synchronize()
        {
            SynchronizeSubmissionStates();
        }

        /// <summary>
        /// Fetches submission states from each course site's assignment pages and stores them for
        /// the visible rows. The user confirms first because the run may take a while.
        /// </summary>
        private async void SynchronizeSubmissionStates()
        {
            // Deferred query: it reads the grid's visible rows again each time it is enumerated,
            // for the count, the lecture ids and the skipped count.
            var guids = from DataGridViewRow row in assignmentTable.Rows
                        where row.Visible
                        select ((InternalAssignmentItem)row.Cells[7].Value).Guid;

            var cnt = guids.Count();
            if (cnt == 0)
            {
                return;
            }

            if (MessageBox.Show($"現在表示されている{cnt}件の課題の提出状況を同期しますか。\n(この処理には時間がかかることがあります。)", "提出状況同期", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
            {
                return;
            }

            DebugAssist.DebugPrint("Synchronizing submission status.");
            // The lecture ids of the visible assignments decide which sites are fetched. A
            // user-added assignment's hash id matches only a site with an equal id; otherwise that
            // assignment is counted as skipped.
            HashSet<string> lectures = new HashSet<string>();
            foreach (Guid guid in guids)
            {
                lectures.Add(ConfigManager.Assignments[guid].Lecture.Id);
            }

            var sites = from info in (await PandA.Net.Client.GetSitesInformation()).SiteInformationList
                        where lectures.Contains(info.Id)
                        select info;

            // Finds the src of the named iframe on the assignment page, without its "?panel=Main"
            // query. Newlines are removed from the pages first because "." does not match a
            // newline in these patterns.
            System.Text.RegularExpressions.Regex re_url = new System.Text.RegularExpressions.Regex("<iframe\tname=\".+?src=\"(.+?)\\?panel=Main\">");

            // For each table row, group 2 is the last path segment after /assignment/<a>/<b>/,
            // read as the assignment Guid, and group 3 is the text of the status cell.
            System.Text.RegularExpressions.Regex re_assignment = new System.Text.RegularExpressions.Regex("<tr>.+?<a href=\".+?\\?(assignmentReference|submissionId)=/assignment/.+?/.+?/([^&/]+).+?\">.+?<td headers=\"status\">(.+?)</td>.+?</tr>");

            Dictionary<Guid, bool> list = new Dictionary<Guid, bool>(cnt);
            int update = 0;

            foreach (PandA.SiteInfo.SiteInformation info in sites)
            {
                var pageInfo = info.AssignmentPage;
                if (pageInfo == null)
                {
                    DebugAssist.DebugPrint($"Assignment page of {info.Title} ({info.Id}) not found.");
                    continue;
                }
                // Two downloads per site: the assignment page, then the page its iframe points to,
                // where the table is parsed. A null download becomes an empty string.
                var res = await Client.DownloadPage(pageInfo.Url, false);
                res = res?.Replace("\n", string.Empty) ?? string.Empty;
                var resUrl = await Client.DownloadPage(re_url.Match(res).Groups[1].Value, false);
                resUrl = resUrl?.Replace("\n", string.Empty) ?? string.Empty;
                var matches = re_assignment.Matches(resUrl);
                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    Guid guid = new Guid(match.Groups[2].Value);
                    // A status that starts with 提出 or equals 返却されました counts as submitted; anything
                    // else counts as unsubmitted.
                    bool submitted = match.Groups[3].Value.Trim().StartsWith("提出") || match.Groups[3].Value.Trim() == "返却されました";
                    DebugAssist.DebugPrint($"{guid} {(submitted ? "submitted" : "unsubmitted")}.");
                    // update counts matches whose state differs from the stored one; the indexer
                    // on list keeps the last state when the same Guid appears twice.
                    if (ConfigManager.Assignments[guid].Submitted != submitted)
                    {
                        update++;
                    }
                    list[guid] = submitted;
                }
            }
            // Counts visible assignments with no match on any page; e.g. 10 visible and 7 matched
            // gives 3 skipped.
            int skipped = guids.Where(guid => !list.ContainsKey(guid)).Count();
            MessageBox.Show($"提出状況の取得が完了しました。\n(更新: {update}, スキップ: {skipped})", "提出状況同期", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // States are stored only after the summary dialog is closed, in one call for every
            // matched Guid.
            SetAssignmentSubmissionStates(list);
        }
    }
}
