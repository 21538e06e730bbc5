/*
 * A grid of assignments with fixed columns for submission, title, lecture, due time, remaining
 * time, reminder and memo, filled with AssignmentTableRow objects. UpdateTable rebuilds all rows
 * from ConfigManager.Assignments and reapplies the sort shown by the column header glyphs.
 * OnCellContentClick saves that sort to ConfigManager, and the constructor restores it. Edits to
 * the check box, reminder or memo cells go through OnCellValueChanged, which registers reminders
 * and saves the row to ConfigManager. The visible rows can also be written to a CSV file or have
 * their submission states refreshed from the course sites.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PandA.Assignments;
using PandA.Config;
using PandA.Net;
using PandA.Reminder;
using PandA.SiteInfo;
using PandA.Toast;
using PandA.Utils;

namespace PandA.Controls.Assignments
{
    /// <summary>
    /// オリジナルの <see cref="DataGridView"/> クラスを提供します。
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    sealed class AssignmentTable : DataGridView
    {
        /// <summary>
        /// 「提出」列の幅を表します。
        /// </summary>
        const int WIDTH_SUBMITTED = 45;

        /// <summary>
        /// 「期限」列の幅を表します。
        /// </summary>
        const int WIDTH_DEADLINE = 115;

        /// <summary>
        /// 「残り時間」列の幅を表します。
        /// </summary>
        const int WIDTH_REMAIN = 110;

        /// <summary>
        /// 「リマインド列」の幅を表します。
        /// </summary>
        const int WIDTH_REMIND = 60;

        /// <summary>
        /// このテーブルに含まれる行を順次取得します。
        /// </summary>
        internal IEnumerable<AssignmentTableRow> AssignmentRows
        {
            get
            {
                // Rows only ever receives AssignmentTableRow objects, since UpdateTable is the
                // only place that adds rows and user row adding is off, so the cast in this loop
                // holds.
                foreach (AssignmentTableRow row in Rows)
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// テーブルを更新するときに使用する排他制御のための情報を提供します。
        /// </summary>
        readonly object tableLock = new object();

        /// <summary>
        /// <see cref="AssignmentTable"/> の新しいインスタンスを構築します。
        /// </summary>
        internal AssignmentTable()
        {
            // AutoGenerateColumns is off, so only the seven columns added below exist, at indices
            // 0 to 6 in the order they are added. OnSizeChanged, OnSortCompare, OnCellValueChanged
            // and OnCellContentDoubleClick refer to the columns by these numbers.
            ScrollBars = ScrollBars.Both;
            AllowUserToAddRows = false;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            RowHeadersWidth = 30;
            AutoGenerateColumns = false;

            // 提出列
            DataGridViewCheckBoxColumn submittedColumn = new DataGridViewCheckBoxColumn
            {
                Name = "提出",
                DataPropertyName = "Submitted",
                Width = WIDTH_SUBMITTED,
                Resizable = DataGridViewTriState.False,
            };
            Columns.Add(submittedColumn);

            // タイトル列
            DataGridViewTextBoxColumn titleColumn = new DataGridViewTextBoxColumn()
            {
                Name = "タイトル",
                DataPropertyName = "Name",
                ValueType = typeof(string),
                ReadOnly = true,
            };
            Columns.Add(titleColumn);

            // 科目列
            DataGridViewTextBoxColumn lectureColumn = new DataGridViewTextBoxColumn()
            {
                Name = "科目",
                DataPropertyName = "Lecture",
                ValueType = typeof(Lectures.Lecture),
                ReadOnly = true,
            };
            Columns.Add(lectureColumn);

            // 期限列
            DataGridViewTextBoxColumn dueDateColumn = new DataGridViewTextBoxColumn()
            {
                Name = "期限",
                DataPropertyName = "DueTime",
                Width = WIDTH_DEADLINE,
                Resizable = DataGridViewTriState.False,
                ValueType = typeof(DateTime),
                ReadOnly = true,
            };
            dueDateColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            dueDateColumn.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
            Columns.Add(dueDateColumn);

            // 残り時間列
            DataGridViewTextBoxColumn remainTimeColumn = new DataGridViewTextBoxColumn()
            {
                Name = "残り時間",
                DataPropertyName = "RemainTime",
                Width = WIDTH_REMAIN,
                ValueType = typeof(PandA.Assignments.RemainItem),
                ReadOnly = true,
            };
            remainTimeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            Columns.Add(remainTimeColumn);

            // The reminder combo column gets its choices from this table, which pairs each
            // RemindTime's display text with its integer value, so each cell stores an int while
            // showing the text.
            DataTable reminderTable = new DataTable();
            reminderTable.Columns.Add("display", typeof(string));
            reminderTable.Columns.Add("value", typeof(int));

            foreach (RemindTime remind in Enum.GetValues(typeof(RemindTime)))
            {
                reminderTable.Rows.Add(new object[] { remind.ToString<DisplayRepresentationAttribute>(), (int)remind });
            }

            // リマインド列
            DataGridViewComboBoxColumn remindTimeColumn = new DataGridViewComboBoxColumn
            {
                Name = "リマインド",
                DataPropertyName = "Remind",
                Width = WIDTH_REMIND,
                Resizable = DataGridViewTriState.False,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
                ValueMember = "value",
                ValueType = typeof(int),
                DisplayMember = "display",
                DataSource = reminderTable,
            };
            remindTimeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            Columns.Add(remindTimeColumn);

            // メモ
            DataGridViewTextBoxColumn commentColumn = new DataGridViewTextBoxColumn
            {
                Name = "メモ",
                DataPropertyName = "Comment"
            };
            Columns.Add(commentColumn);

            // Only the saved header glyph is restored here; the rows are actually ordered when
            // UpdateTable calls Sort. The stored order is cast straight to SortOrder, so its
            // numbering must match None, Ascending and Descending.
            Columns[ConfigManager.AssignmentSortColumn].HeaderCell.SortGlyphDirection = (SortOrder)ConfigManager.AssignmentSortOrder;
        }

        /// <summary>
        /// このコントロールのサイズが変化したときに実行する処理を定義します。幅を固定する項目の隙間があったら埋めます。
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Fill mode spreads spare width over all columns, so the fixed-width columns
            // (submitted, due, remaining and reminder) are reset before the base resize lays out
            // the rest.
            Columns[0].Width = WIDTH_SUBMITTED;
            Columns[3].Width = WIDTH_DEADLINE;
            Columns[4].Width = WIDTH_REMAIN;
            Columns[5].Width = WIDTH_REMIND;
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// 列ごとにソートするための比較処理を独自で実行します。
        /// </summary>
        protected override void OnSortCompare(DataGridViewSortCompareEventArgs e)
        {
            // Handled is set at the start so every return uses this comparison, except the branch
            // below that hands non-comparable or null values back to the grid's default
            // comparison.
            e.Handled = true;
            IComparable val1, val2;
            // Display position 4 is the remaining-time column, whose RemainItem cells are compared
            // by their Time values instead of by the cells themselves.
            if (e.Column.DisplayIndex != 4)
            {
                val1 = e.CellValue1 as IComparable;
                val2 = e.CellValue2 as IComparable;
                if (val1 == null || val2 == null)
                {
                    e.Handled = false;
                    return;
                }
            }
            else
            {
                val1 = ((RemainItem)e.CellValue1).Time;
                val2 = ((RemainItem)e.CellValue2).Time;
            }
            var ret = val1.CompareTo(val2);
            if (ret != 0)
            {
                e.SortResult = ret;
                return;
            }
            // Equal keys fall back to comparing the rows' RowIndex values, so ties keep a fixed
            // relative order. Sort calls SetRowIndices just before sorting, and so does a header
            // click.
            var row1 = Rows[e.RowIndex1] as AssignmentTableRow;
            var row2 = Rows[e.RowIndex2] as AssignmentTableRow;

            e.SortResult = row1.RowIndex.CompareTo(row2.RowIndex);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            var row = Rows[e.RowIndex] as AssignmentTableRow;
            // Column 5 is the reminder column. If the reminder cannot be registered, the user is
            // told, the cell goes back to the stored reminder and nothing else is saved.
            if (e.ColumnIndex == 5)         // 通知設定の変更時
            {
                // リマインダーを登録
                if (!SetReminder(e.RowIndex))
                {
                    MessageBox.Show("リマインド時刻を現在時刻よりも前に設定することはできません。この変更は無視されます。",
                                    "PandA for Win",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                    // 元のリマインドに戻し、それを登録し直す
                    var stored = (int)ConfigManager.Assignments[row.Guid].Remind;
                    if (!Equals(Rows[e.RowIndex].Cells[5].Value, stored)) Rows[e.RowIndex].Cells[5].Value = stored;
                    return;
                }
            }
            // 設定項目をすべて保存する
            var guid = row.Guid;
            var submitted = row.Submitted;
            var remind = row.Remind;
            var comment = row.Comment;
            ConfigManager.UpdateAssignmentInfo(guid, submitted, remind, comment);
            // 提出済みにしたときにリマインド・「新しい課題」通知履歴を削除する
            if (submitted)
            {
                ToastNotificationManager.ClearHistory(guid.ToString(), "assignment-reminder");
                ToastNotificationManager.ClearHistory(guid.ToString(), "assignment-new");
            }
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);
            // A negative row index means the header row; clicking it refreshes every row's stored
            // index, so the tie-break in OnSortCompare reflects the current order.
            if (e.RowIndex < 0)
            {
                SetRowIndices();
            }
            // ソートのために列ヘッダーの状態を記録
            foreach (DataGridViewColumn column in Columns)
            {
                var sort = column.HeaderCell.SortGlyphDirection;
                if (sort != SortOrder.None)
                {
                    ConfigManager.AssignmentSortColumn = column.Index;
                    ConfigManager.AssignmentSortOrder = (PandA.Config.App.SortOrder)sort;
                }
            }
        }

        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentDoubleClick(e);
            if (e.RowIndex < 0)
            {
                return;
            }
            // Only the title column opens the details, and submitted rows are ignored while the
            // config lists only unsubmitted assignments.
            if (e.ColumnIndex == 1)
            {
                var row = Rows[e.RowIndex] as AssignmentTableRow;
                if (row.Submitted && ConfigManager.ListAssignments == PandA.Config.App.ListAssignments.Unsubmitted)
                {
                    return;
                }
                Kernel.ShowAssignmentInformation(row.Guid);
            }
        }

        protected override void OnCellContextMenuStripNeeded(DataGridViewCellContextMenuStripNeededEventArgs e)
        {
            base.OnCellContextMenuStripNeeded(e);
        }

        /// <summary>
        /// 指定した行のリマインダーを設定します。
        /// </summary>
        /// <returns>設定に成功した場合は <see langword="true"/>、失敗した場合は <see langword="false"/></returns>
        private bool SetReminder(int rowIndex)
        {
            var row = Rows[rowIndex] as AssignmentTableRow;
            var guid = row.Guid;
            var lecture = row.Lecture.Name;
            var title = row.Title;
            // The due time is converted to UTC before the reminder is registered; a false result
            // from AddReminder is returned to OnCellValueChanged, which shows the past-time
            // message.
            var deadline = row.DueTime.ToUniversalTime();
            var remindTime = row.Remind;
            return RemindManager.AddReminder(guid, lecture, title, deadline, remindTime);
        }

        /// <summary>
        /// 列をソートします。
        /// </summary>
        private void Sort()
        {
            // The first column showing a glyph defines the sort; if no column shows one, the rows
            // stay in the order they were added.
            var columns = Columns.Cast<DataGridViewColumn>().Where(column => column.HeaderCell.SortGlyphDirection != SortOrder.None);
            if (!columns.Any())
            {
                return;
            }
            var sortedColumn = columns.First();
            SetRowIndices();
            // SortOrder and ListSortDirection differ by one: Ascending (1) becomes 0, which is
            // ListSortDirection.Ascending, and Descending (2) becomes 1, which is Descending. None
            // never arrives here because such columns were filtered out.
            Sort(sortedColumn, (ListSortDirection)(sortedColumn.HeaderCell.SortGlyphDirection - 1));
        }

        /// <summary>
        /// 行に並び順を示す情報を設定します。
        /// </summary>
        private void SetRowIndices()
        {
            foreach (AssignmentTableRow row in Rows)
            {
                row.SetRowIndex();
            }
        }

        /// <summary>
        /// テーブルに含む行を更新します。
        /// </summary>
        internal void UpdateTable()
        {
            // The lock keeps two rebuilds from interleaving their clear and add steps on the same
            // rows.
            lock (tableLock)
            {
                DebugAssist.DebugPrint("Updating assignment table.", LogLevel.Debug);
                // Every row is rebuilt from the current config after this clear, so any row state
                // that was not saved to ConfigManager is dropped here.
                new Promise<DataGridViewRowCollection>(Rows).Invoke(rows => rows.Clear());
                // One timestamp serves every row, so all remaining times are measured from the
                // same instant; for example, a due time three hours later gives a three-hour
                // TimeSpan, and a past due time gives a negative one.
                DateTime currentTime = DateTime.UtcNow;
                foreach (var assignment in ConfigManager.Assignments)
                {
                    TimeSpan remain = assignment.DueTime - currentTime;
                    Rows.Add(new AssignmentTableRow(this, assignment, remain));
                }
                // Sorting after all rows are added applies the header glyph's order to the new
                // rows.
                Sort();
                Kernel.SelectAssignmentTab();
            }
        }

        /// <summary>
        /// 課題一覧 CSV ファイルを出力します。
        /// </summary>
        /// <param name="filename">書き出すパス</param>
        internal void SaveAsCsv(string filename)
        {
            // Any exception from creating or writing the file ends in the warning box below, and
            // then no completion toast is shown.
            try
            {
                using (var sr = new CsvWriter(filename))
                {
                    // ヘッダー
                    sr.AddRow(new string[]
                    {
                        "提出", "タイトル", "科目", "期限", "残り時間", "メモ"
                    });

                    foreach (var row in AssignmentRows)
                    {
                        // Only rows visible at export time are written. The submitted state
                        // becomes 1 or 0, and a null memo becomes an empty field.
                        if (row.Visible)
                        {
                            var submitted = row.Submitted ? "1" : "0";
                            var title = row.Title;
                            var lecture = row.Lecture.Name;
                            var duedate = row.DueTime.ToString("yyyy/MM/dd HH:mm:ss");
                            var remain = row.RemainTime.ToString();
                            var comment = row.Comment?.ToString() ?? string.Empty;
                            sr.AddRow(new string[]
                            {
                                submitted, title, lecture, duedate, remain, comment
                            });
                        }
                    }
                    ToastNotificationManager.ShowToast(new ToastBuilder("保存完了", filename));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// <see cref="bool"/> 値の提出状況を同期させます。
        /// </summary>
        internal async void SynchronizeSubmissionStates()
        {
            // Only rows visible at this moment are synchronized; the query is deferred, so each
            // later use walks the rows again.
            var guids = AssignmentRows.Where(row => row.Visible).Select(row => row.Guid);
            int cnt = guids.Count();
            if (cnt == 0)
            {
                return;
            }
            // Cancel is the default button, so pressing Enter aborts the possibly long
            // synchronization.
            if (MessageBox.Show($"現在表示されている{cnt}件の課題の提出状況を同期しますか。\n(この処理には時間がかかることがあります。)",
                "提出状況同期",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
                DebugAssist.DebugPrint("Synchronizing submission status.", LogLevel.Info);
                SiteInformationCollection sites = await Client.GetSitesInformation();
                // The HashSet collapses duplicate sites, so a site reached through several visible
                // assignments is added once and its assignment page fetched once.
                HashSet<SiteInformation> visibleSites = new HashSet<SiteInformation>();
                foreach (var guid in guids)
                {
                    visibleSites.Add(sites[ConfigManager.Assignments[guid].Lecture.Id]);
                }

                var submissionStates = new Dictionary<Guid, bool>(cnt);
                int updatedCnt = 0;
                foreach (var site in visibleSites)
                {
                    var assignmentPage = site.AssignmentPage;
                    // Sites without an assignment page are logged and skipped, and their
                    // assignments then show up in the skipped count.
                    if (assignmentPage == null)
                    {
                        DebugAssist.DebugPrint($"Assignment page of {site.Title} ({site.Id}) not found.", LogLevel.Warning);
                        continue;
                    }

                    foreach (var assignment in (await AssignmentPage.FromUrl(assignmentPage.Url)).Assignments)
                    {
                        var guid = assignment.Guid;
                        var submitted = assignment.Submitted;
                        DebugAssist.DebugPrint(assignment.ToString(), LogLevel.Info);
                        // Every assignment on a fetched page is counted, including ones not
                        // visible in the table, and each one whose state differs from the config
                        // adds one to the updated count.
                        updatedCnt += (ConfigManager.Assignments[guid].Submitted == submitted) ? 0 : 1;
                        submissionStates[guid] = submitted;
                    }
                }

                // The skipped count is the number of visible assignments that no fetched page
                // listed.
                int skippedCnt = guids.Where(guid => !submissionStates.ContainsKey(guid)).Count();
                MessageBox.Show($"提出状況の取得が完了しました。\n(更新: {updatedCnt}, スキップ: {skippedCnt})", "提出状況同期", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The states are applied only after the modal summary box has been closed.
                ConfigManager.SetAssignmentSubmissionStates(submissionStates);
            }
        }
    }
}
