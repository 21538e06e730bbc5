/*
 * Lists every reservation held by AutoJoinManager in the same LinkTableRow grid used for meeting
 * links. Each row has buttons to open the meeting or cancel its reservation, and one form button
 * cancels all rows currently shown. The grid is rebuilt only by UpdateTable, which runs once at
 * construction and again on each ReservationsChanged event; the cancel handlers change the manager
 * and never touch rows themselves. A search box filters rows by MeetingSearchWord, and the window
 * title reports how many rows are visible.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using PandA.Utils;
using PandA.Properties;
using PandA.Zoom;

namespace PandA.Controls.Zoom
{
    [DesignerCategory("Code")]
    sealed class ReservationsForm : Form
    {
        private const int WIDTH_TIME = 115;
        private const int WIDTH_ID = 80;
        private const int WIDTH_JOIN = 50;
        internal ReservationsForm()
        {
            this.Text = "予約一覧";
            this.MinimumSize = this.Size = new Size(860, 620);
            this.Icon = Resources.Icon;

            this.table = new DataGridView
            {
                Top = 20,
                Left = 20,
                Size = new Size(700, 500),
                ScrollBars = ScrollBars.Both,
                AllowUserToAddRows = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                RowHeadersWidth = 30,
                AutoGenerateColumns = false,
                EnableHeadersVisualStyles = false,
                Parent = this,
            };

            this.table.CellContentClick += this.Join;

            {
                var column0 = new DataGridViewTextBoxColumn
                {
                    Name = "開始時刻",
                    DataPropertyName = "StartTime",
                    Width = WIDTH_TIME,
                    Resizable = DataGridViewTriState.False,
                    ValueType = typeof(DateTime),
                    ReadOnly = true,
                };
                column0.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                column0.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
                this.table.Columns.Add(column0);

                var column1 = new DataGridViewTextBoxColumn
                {
                    Name = "トピック",
                    DataPropertyName = "Topic",
                    ValueType = typeof(string),
                    ReadOnly = true,
                };
                this.table.Columns.Add(column1);

                var column2 = new DataGridViewTextBoxColumn
                {
                    Name = "終了予定時刻",
                    DataPropertyName = "EndTime",
                    Width = WIDTH_TIME,
                    Resizable = DataGridViewTriState.False,
                    ValueType = typeof(DateTime),
                    ReadOnly = true,
                };
                column2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                column2.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
                this.table.Columns.Add(column2);

                var column3 = new DataGridViewTextBoxColumn
                {
                    Name = "ミーティングID",
                    DataPropertyName = "Id",
                    Width = WIDTH_ID,
                    Resizable = DataGridViewTriState.False,
                    ValueType = typeof(string),
                    ReadOnly = true,
                };
                this.table.Columns.Add(column3);

                var column4 = new DataGridViewButtonColumn
                {
                    Name = "参加",
                    DataPropertyName = "Join",
                    Resizable = DataGridViewTriState.False,
                    UseColumnTextForButtonValue = true,
                    MinimumWidth = WIDTH_JOIN,
                    Text = "参加",
                };
                this.table.Columns.Add(column4);

                var column5 = new DataGridViewButtonColumn
                {
                    Name = "取消",
                    DataPropertyName = "Cancel",
                    Resizable = DataGridViewTriState.False,
                    UseColumnTextForButtonValue = true,
                    MinimumWidth = WIDTH_JOIN,
                    Text = "取消",
                };
                this.table.Columns.Add(column5);
            }

            this.lb_search = new Label
            {
                Text = "検索",
                Top = 47,
                Left = 730,
                Width = 150,
                Parent = this,
            };
            this.tb_search = new SearchBox<MeetingSearchWord>
            {
                Top = 70,
                Left = 725,
                Width = WIDTH_TIME,
                Parent = this,
            };
            // Filtering runs on DelayedTextChanged rather than on every TextChanged.
            this.tb_search.DelayedTextChanged += this.ApplyFilter;

            this.close = new Button
            {
                Text = "閉じる",
                Size = new Size(WIDTH_ID, 40),
                Top = 530,
                Left = 640,
                Parent = this,
            };
            this.close.Click += (sender, e) => this.Close();
            this.CancelButton = this.close;

            this.cancelAll = new Button
            {
                Text = "予約取消",
                Size = new Size(WIDTH_ID, 40),
                Top = 530,
                Left = 540,
                Parent = this,
            };
            this.cancelAll.Click += this.CancelAll;

            // The event is reached through the type, so the subscription would keep this form
            // referenced after closing; OnClosed removes it.
            AutoJoinManager.ReservationsChanged += this.UpdateTable;
            this.UpdateTable();

            // Applies column widths now that the table exists, since the Size set above ran
            // OnSizeChanged while table was still null.
            this.OnSizeChanged(EventArgs.Empty);

            ResizeHandler.RegisterControls(this);
        }

        [ResizeMode(ResizeType.AdjustSize)]
        private readonly DataGridView table;
        [ResizeMode(ResizeType.AdjustLeft)]
        private readonly Label lb_search;
        [ResizeMode(ResizeType.AdjustLeft)]
        private readonly SearchBox<MeetingSearchWord> tb_search;
        [ResizeMode(ResizeType.AdjustPosition)]
        private readonly Button close;
        [ResizeMode(ResizeType.AdjustPosition)]
        private readonly Button cancelAll;

        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.table == null)
                return;

            this.table.Columns[0].Width = WIDTH_TIME;
            // Topic width is the window width minus 603: the same 410 pixels of fixed columns as
            // in LinksForm plus 193. The extra 110 over LinksForm matches this form's
            // 110-pixel-wider minimum, so at 860 the topic gets 257, as there.
            this.table.Columns[1].Width = this.Width - 603;
            this.table.Columns[2].Width = WIDTH_TIME;
            this.table.Columns[3].Width = WIDTH_ID;
            this.table.Columns[4].Width = WIDTH_JOIN;
            this.table.Columns[5].Width = WIDTH_JOIN;

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Unsubscribing pairs with the constructor's subscription, so reservation changes no
        /// longer rebuild this table after it closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            AutoJoinManager.ReservationsChanged -= this.UpdateTable;
        }

        private void ApplyFilter(object sender, EventArgs e) => this.ApplyFilter();

        /// <summary>
        /// Sets each row's visibility from the current words, then titles the window with the total
        /// and visible counts. For example, 5 rows with 2 matching give "予約一覧 (5件中2件を表示)".
        /// </summary>
        private void ApplyFilter()
        {
            var words = this.tb_search.Words;
            foreach (LinkTableRow row in this.table.Rows)
                row.Filter(words);

            int count = this.table.Rows.Count;
            int valid = this.table.Rows.Cast<LinkTableRow>().Count(row => row.Visible);
            this.Text = string.Format("予約一覧 ({0}件中{1}件を表示)", count, valid);
        }

        private void UpdateTable(object sender, EventArgs e) => this.UpdateTable();

        /// <summary>
        /// Clears the rows through a Promise call, refills them from AutoJoinManager.Links, then
        /// reapplies the current search so new rows follow the filter and the title count stays
        /// current.
        /// </summary>
        private void UpdateTable()
        {
            var collection = this.table.Rows;
            new Promise<DataGridViewRowCollection>(in collection)
            .Invoke(rows => rows.Clear());

            foreach (ZoomLink link in AutoJoinManager.Links)
            {
                this.table.Rows.Add(new LinkTableRow(this.table, link));
            }
            this.ApplyFilter();
        }

        /// <summary>
        /// Column 4 opens the meeting and column 5 cancels the reservation; clicks in other columns
        /// do nothing.
        /// </summary>
        private void Join(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 4)
                this.Join(e.RowIndex);
            else if (e.ColumnIndex == 5)
                Cancel(e.RowIndex);
        }

        private void Join(int index)
        {
            // Header clicks arrive with a negative row index.
            if (index < 0)
                return;

            var row = (LinkTableRow)this.table.Rows[index];
            ZoomUtils.OpenMeeting(row.Link);
        }

        private void Cancel(int index)
        {
            if (index < 0)
                return;

            var row = (LinkTableRow)this.table.Rows[index];
            // Only the manager is changed here; the grid itself changes only when UpdateTable
            // runs.
            AutoJoinManager.Remove(row.Link);
        }

        private void CancelAll(object sender, EventArgs e)
        {
            // Only visible rows, those passing the current search, are cancelled. The query is
            // deferred: Count() runs it once, and Remove receives the query itself, which reads
            // the rows again when it enumerates them.
            var validLinks = this.table.Rows
                             .Cast<LinkTableRow>()
                             .Where(row => row.Visible)
                             .Select(row => row.Link);

            int count = validLinks.Count();
            // With no rows shown the button does nothing, not even a prompt. Otherwise the user
            // first confirms the number of reservations shown.
            if (count == 0)
                return;

            if (MessageBox.Show(string.Format("表示中の{0}件の予約を取り消しますか。", count),
                                "予約一覧",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            AutoJoinManager.Remove(validLinks);
        }
    }
}
