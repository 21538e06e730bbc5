/*
 * Lists announcements in a grid with title, local creation time and a Detail button, and opens an
 * AnnouncementForm for a row when its button is clicked. The columns are defined by hand, and the
 * rows are filled from AnnouncementList in order. Each row also keeps its Announcement object in a
 * hidden fourth column, which ShowDetail reads back to open the detail window. Columns are
 * addressed by index, so the order in which they are added matters.
 */
using PandA.Announcement;
using PandA.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Controls.Announcements
{
    internal sealed class AnnouncementsForm : Form
    {
        /// <summary>
        /// Kept as a field because ShowDetail reads the clicked row's hidden cell.
        /// </summary>
        private readonly DataGridView table;

        internal AnnouncementsForm(Announcement.Announcements announcements)
        {
            MinimumSize = new Size(450, 620);
            Size = MinimumSize;
            Icon = Resources.Icon;

            table = new DataGridView();
            table.Top = 20;
            table.Left = 20;
            table.Size = new Size(400, 500);
            table.ScrollBars = ScrollBars.Both;
            table.AllowUserToAddRows = false;
            table.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            table.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            // Fill makes the columns share the grid's width as the window resizes.
            table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            table.RowHeadersWidth = 30;
            // Stops the grid from creating columns of its own if a data source is set, so only the
            // columns added below exist.
            table.AutoGenerateColumns = false;
            table.Parent = this;

            // CellContentClick fires for clicks on a cell's content, such as the button in the
            // Detail column.
            table.CellContentClick += new DataGridViewCellEventHandler(ShowDetail);

            var title = new DataGridViewTextBoxColumn()
            {
                Name = "タイトル",
                DataPropertyName = "Title",
                ValueType = typeof(string),
                ReadOnly = true,
            };
            table.Columns.Add(title);
            var modified = new DataGridViewTextBoxColumn()
            {
                Name = "更新日時",
                DataPropertyName = "Modified",
                ValueType = typeof(DateTime),
                ReadOnly = true,
            };
            modified.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            modified.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
            table.Columns.Add(modified);
            // UseColumnTextForButtonValue makes every button show this column's Text, so rows pass
            // null for this cell.
            var detail = new DataGridViewButtonColumn()
            {
                Name = "詳細",
                DataPropertyName = "Detail",
                Resizable = DataGridViewTriState.False,
                UseColumnTextForButtonValue = true,
                MinimumWidth = 50,
                Text = "詳細",
            };
            table.Columns.Add(detail);
            // Hidden column at index 3 that holds the Announcement object itself. ShowDetail casts
            // this cell's value back.
            var @internal = new DataGridViewTextBoxColumn()
            {
                Name = "internal",
                Visible = false,
                ReadOnly = true,
                ValueType = typeof(Announcement.Announcement),
            };
            table.Columns.Add(@internal);
            // Index 2 is the Detail button column.
            table.Columns[2].Width = 50;

            Button close = new Button();
            close.Text = "閉じる";
            close.Size = new Size(80, 40);
            close.Top = 530;
            close.Left = 340;
            close.Click += (_, __) => Close();
            close.Parent = this;

            foreach (Announcement.Announcement announcement in announcements.AnnouncementList)
            {
                // The values follow column order: title, local time, null for the button, and the
                // announcement for the hidden column.
                table.Rows.Add(new object[] { announcement.Title, announcement.CreatedOn.ToLocalTime(), null, announcement });
            }

            // The offsets match the initial layout at 450 by 620: the table is 400 by 500, and the
            // close button sits at left 340 and top 530.
            SizeChanged += (_, __) =>
            {
                table.Width = Width - 50;
                table.Height = Height - 120;
                close.Left = Width - 110;
                close.Top = Height - 90;
            };
        }

        private void ShowDetail(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks in the Detail column open a window.
            if (e.ColumnIndex == 2)
            {
                ShowDetail(e.RowIndex);
            }
        }

        private void ShowDetail(int index)
        {
            // Guards the header row, whose index is -1.
            if (index < 0)
            {
                return;
            }

            // Show is modeless, so several detail windows can be open at once, each independent of
            // this list.
            new AnnouncementForm((Announcement.Announcement)table.Rows[index].Cells[3].Value).Show();
        }
    }
}
