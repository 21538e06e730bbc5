/*
 * Shows Zoom meeting links in a grid, one LinkTableRow per link. Each row has buttons to open the
 * meeting or reserve it for automatic joining, and one form button reserves every row.
 * LinkTableRow wraps a ZoomLink, supplies the cell values, colors the row by how soon the meeting
 * starts and can hide itself when search words do not match. Column widths are fixed except the
 * topic column, which OnSizeChanged resizes to take up the rest of the window width.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using PandA.Controls.Widgets;
using PandA.Plugins;
using PandA.Properties;
using PandA.Zoom;

namespace PandA.Controls.Zoom
{
    [DesignerCategory("Code")]
    sealed class LinksForm : Form
    {
        private const int WIDTH_TIME = 115;
        private const int WIDTH_ID = 80;
        private const int WIDTH_JOIN = 50;
        internal LinksForm(ZoomLinkCollection links)
        {
            // Setting Size here raises OnSizeChanged before the table exists, which is why that
            // override returns early on a null table.
            this.MinimumSize = this.Size = new Size(750, 620);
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

            // One handler serves both button columns and dispatches on the column index.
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
                    Name = "予約",
                    DataPropertyName = "Reserve",
                    Resizable = DataGridViewTriState.False,
                    UseColumnTextForButtonValue = true,
                    MinimumWidth = WIDTH_JOIN,
                    Text = "予約",
                };
                this.table.Columns.Add(column5);
            }

            this.reserveAll = new Button
            {
                Text = "一括予約",
                Size = new Size(WIDTH_ID, 40),
                Top = 530,
                Left = 540,
                Parent = this,
            };
            this.reserveAll.Click += ReserveAll;

            this.close = new Button
            {
                Text = "閉じる",
                Size = new Size(WIDTH_ID, 40),
                Top = 530,
                Left = 640,
                Parent = this
            };
            this.close.Click += (sender, e) => this.Close();
            this.CancelButton = this.close;

            foreach (ZoomLink link in links)
            {
                this.table.Rows.Add(new LinkTableRow(this.table, link));
            }
            // SortGlyphDirection only draws the ascending arrow on the start-time header and does
            // not sort, so rows keep the order in which the link collection yields them.
            this.table.Columns[0].HeaderCell.SortGlyphDirection = SortOrder.Ascending;

            // Applies the column widths now that the table exists, since the size change earlier
            // in the constructor returned before touching it.
            this.OnSizeChanged(EventArgs.Empty);

            ResizeHandler.RegisterControls(this);
        }

        [ResizeMode(ResizeType.AdjustSize)]
        private readonly DataGridView table;
        [ResizeMode(ResizeType.AdjustPosition)]
        private readonly Button reserveAll;
        [ResizeMode(ResizeType.AdjustPosition)]
        private readonly Button close;

        /// <summary>
        /// Topic width is the window width minus 493. That is the 410 pixels of the five fixed
        /// columns (115 + 115 + 80 + 50 + 50) plus 83 more, so at the 750-pixel minimum the topic
        /// column gets 257.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.table == null)
                return;

            this.table.Columns[0].Width = WIDTH_TIME;
            this.table.Columns[1].Width = this.Width - 493;
            this.table.Columns[2].Width = WIDTH_TIME;
            this.table.Columns[3].Width = WIDTH_ID;
            this.table.Columns[4].Width = WIDTH_JOIN;
            this.table.Columns[5].Width = WIDTH_JOIN;

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// CellContentClick fires for content clicks in any column. Only column 4 (join) and column
        /// 5 (reserve) act; clicks in other columns are ignored.
        /// </summary>
        private void Join(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 4)
                this.Join(e.RowIndex);
            else if (e.ColumnIndex == 5)
                this.Reserve(e.RowIndex);
        }

        private void Join(int index)
        {
            // Header clicks arrive with a negative row index, so there is no row to act on.
            if (index < 0)
                return;

            var row = (LinkTableRow)this.table.Rows[index];
            ZoomUtils.OpenMeeting(row.Link);
        }

        private void Reserve(int index)
        {
            if (index < 0)
                return;

            var row = (LinkTableRow)this.table.Rows[index];
            // Queues the link in AutoJoinManager, then confirms with a fading message naming the
            // topic and the start time converted to local time.
            AutoJoinManager.Add(row.Link);
            FadingMessageBox.Show(string.Format("{0} ({1}開始)を予約しました",
                                                row.Topic,
                                                row.StartTime.ToLocalTime()),
                                  0.8,
                                  2000,
                                  75, 0.05,
                                  owner: this);
        }

        private void ReserveAll(object sender, EventArgs e)
        {
            // Reserves every row, including any hidden by a filter, and the message counts all
            // rows through RowCount.
            foreach (LinkTableRow row in this.table.Rows)
                AutoJoinManager.Add(row.Link);

            FadingMessageBox.Show(string.Format("{0}件予約しました", this.table.RowCount),
                                  0.8,
                                  2000,
                                  75, 0.05,
                                  owner: this);
        }
    }

    /// <summary>
    /// A grid row bound to one ZoomLink, with properties that forward to the link. EndTime is
    /// derived as the start plus Duration minutes, so a 10:00 start with Duration 90 ends at 11:30.
    /// </summary>
    sealed class LinkTableRow : DataGridViewRow
    {
        private readonly ZoomLink zoomLink;
        private readonly static TimeSpan hour1 = TimeSpan.FromHours(1);
        private readonly static TimeSpan day1 = TimeSpan.FromDays(1);
        private readonly static TimeSpan day7 = TimeSpan.FromDays(7);

        internal ZoomLink Link => this.zoomLink;
        internal string Id => this.zoomLink.Id;
        internal string Password => this.zoomLink.Password;
        internal string Topic => this.zoomLink.Topic;
        internal DateTime StartTime => this.zoomLink.StartTime;
        internal DateTime EndTime => this.StartTime.AddMinutes(this.Duration);
        internal string Url => this.zoomLink.Url;
        internal int Duration => this.zoomLink.Duration;

        /// <summary>
        /// Splits an ID of at least 11 characters into groups of 3, 4 and 4, so "12345678901"
        /// becomes "123 4567 8901". Characters after the eleventh are dropped, and shorter IDs are
        /// shown unchanged.
        /// </summary>
        private static string FormatId(string id)
        {
            if (id.Length < 11) return id;
            string part1 = id.Substring(0, 3);
            string part2 = id.Substring(3, 4);
            string part3 = id.Substring(7, 4);
            return part1 + " " + part2 + " " + part3;
        }

        internal LinkTableRow(DataGridView table, ZoomLink link)
        {
            this.zoomLink = link;

            {
                // StartTime is compared with UtcNow here and shown through ToLocalTime below, so
                // it is treated as UTC. The bands are under one hour (including meetings already
                // started), under one day and under seven days; a meeting 3 hours away takes band
                // 1. A plugin color getter, when set and returning a value, picks the color for
                // the band index; otherwise the listed defaults apply. Meetings seven or more days
                // away keep the default style.
                var timeUntilStart = this.StartTime - DateTime.UtcNow;
                if (timeUntilStart < hour1)
                    this.DefaultCellStyle.BackColor = PluginManager.BackColorGetter?.Invoke(0) ?? Color.LavenderBlush;
                else if (timeUntilStart < day1)
                    this.DefaultCellStyle.BackColor = PluginManager.BackColorGetter?.Invoke(1) ?? Color.Ivory;
                else if (timeUntilStart < day7)
                    this.DefaultCellStyle.BackColor = PluginManager.BackColorGetter?.Invoke(2) ?? Color.Honeydew;
            }

            // Values fill columns 0 to 4 in order, with the ID shown grouped. The join cell gets
            // null and the reserve column gets no value because button columns show their column
            // text.
            this.CreateCells(table, new object[] { this.StartTime.ToLocalTime(),
                                                   this.Topic,
                                                   this.EndTime.ToLocalTime(),
                                                   FormatId(this.Id),
                                                   null });
        }

        /// <summary>
        /// Hides the row unless every search word matches, each word being checked against topic,
        /// ID, start and end. With no words All returns true, so the row is shown.
        /// </summary>
        internal void Filter(IEnumerable<MeetingSearchWord> words)
        {
            this.Visible = words.All(word => word.Matches(this.Topic, this.Id, this.StartTime, this.EndTime));
        }
    }
}
