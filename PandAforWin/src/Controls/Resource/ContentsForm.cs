/*
 * Lists a ResourceFiles collection in a grid. Each file can be saved alone through its row's
 * button, or the checked rows can be saved together into one folder. Each row carries its
 * ResourceFile in a hidden last column, which both download paths read back by cell index 6.
 * Downloads run on a new thread that first logs in through Client and then reports the outcome
 * with Kernel notifications. The size column holds FileSizeItem values so that sorting compares
 * byte counts rather than formatted text.
 */
using PandA.Config;
using PandA.Content;
using PandA.Net;
using PandA.Properties;
using PandA.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
namespace PandA.Controls.Resource
{
    internal sealed class ContentsForm : Form
    {
        private readonly DataGridView table;
        /// <summary>
        /// Widths for the four narrow columns; the resize handler sets the checkbox and save widths
        /// again.
        /// </summary>
        private const int WIDTH_SELECT = 45;
        private const int WIDTH_TYPE = 70;
        private const int WIDTH_SIZE = 70;
        private const int WIDTH_DOWNLOAD = 45;

        internal ContentsForm(ResourceFiles files)
        {
            MinimumSize = Size = new(650, 620);
            Icon = PandA.Properties.Resources.Icon;
            table = new DataGridView() { Top = 20, Left = 20, Size = new(600, 500), ScrollBars = ScrollBars.Both, AllowUserToAddRows = false, ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing, RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersWidth = 30, AutoGenerateColumns = false, Parent = this };
            table.SortCompare += TableSortCompare;
            table.CellContentClick += DownloadFile;
            DataGridViewCheckBoxColumn selectColumn = new() { Name = "選択", DataPropertyName = "Select", MinimumWidth = WIDTH_SELECT, Resizable = DataGridViewTriState.False };
            table.Columns.Add(selectColumn);
            DataGridViewTextBoxColumn nameColumn = new() { Name = "ファイル名", DataPropertyName = "Name", ValueType = typeof(string), ReadOnly = true };
            table.Columns.Add(nameColumn);
            DataGridViewTextBoxColumn typeColumn = new() { Name = "種類", DataPropertyName = nameof(ResourceFile.Type), ValueType = typeof(string), Width = WIDTH_TYPE, ReadOnly = true };
            table.Columns.Add(typeColumn);
            DataGridViewTextBoxColumn sizeColumn = new() { Name = "サイズ", DataPropertyName = nameof(ResourceFile.Size), ValueType = typeof(FileSizeItem), Width = WIDTH_SIZE, ReadOnly = true };
            sizeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            table.Columns.Add(sizeColumn);
            DataGridViewTextBoxColumn modifiedColumn = new() { Name = "更新日時", DataPropertyName = nameof(ResourceFile.Modified), ValueType = typeof(DateTime), ReadOnly = true };
            modifiedColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            modifiedColumn.DefaultCellStyle.Format = "yyyy/MM/dd HH:mm:ss";
            table.Columns.Add(modifiedColumn);
            DataGridViewButtonColumn downloadColumn = new() { Name = "保存", DataPropertyName="Download", Resizable = DataGridViewTriState.False, UseColumnTextForButtonValue = true, MinimumWidth = WIDTH_DOWNLOAD, Text = "保存" };
            table.Columns.Add(downloadColumn);
            // Hidden column holding the row's ResourceFile. The order in which columns are added
            // fixes the indexes used elsewhere: 0 is select, 3 is size, 5 is the save button and 6
            // is this object.
            DataGridViewTextBoxColumn intColumn = new() { Name = "internal", Visible = false, ReadOnly = true, ValueType = typeof(ResourceFile) };
            table.Columns.Add(intColumn);
            table.Columns[0].Width = WIDTH_SELECT;
            table.Columns[2].Width = WIDTH_TYPE;
            table.Columns[3].Width = WIDTH_SIZE;
            table.Columns[5].Width = WIDTH_DOWNLOAD;

            Button downloadAll = new() { Text = "一括ダウンロード", Size = new(120, 40), Top = 530, Left = 410, Parent = this };
            downloadAll.Click += DownloadAll;
            Button close = new() { Text = "閉じる", Size = new(80, 40), Top = 530, Left = 540, Parent = this };
            close.Click += (sender, e) => Close();

            foreach (ResourceFile file in files.Files)
            {
                // Shows the MIME type's short name, looked up together with plugin-defined MIME
                // types; when no short name is found, "その他" is shown.
                string typeStr = MimeType.FromMimeType(file.Type, Plugins.PluginManager.CustomMimes)?.ShortName ?? "その他";
                // Values follow the column order. Every row starts checked, the save cell is null
                // because the button shows its column text, and times are converted to local time.
                table.Rows.Add(true, file.Title, typeStr, new FileSizeItem(file.Size), file.Modified.ToLocalTime(), null, file);
            }
            // Keeps the grid 50 px narrower and 120 px shorter than the form, and keeps both
            // buttons at the same distance from the bottom-right corner.
            SizeChanged += (sender, e) =>
            {
                table.Width = Width - 50;
                table.Height = Height - 120;
                table.Columns[0].Width = WIDTH_SELECT;
                table.Columns[5].Width = WIDTH_DOWNLOAD;
                downloadAll.Left = Width - 240;
                close.Left = Width - 110;
                downloadAll.Top = close.Top = Height - 90;
            };
        }

        /// <summary>
        /// Only clicks in column 5, the save button column, start a download.
        /// </summary>
        private void DownloadFile(object? sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 5) DownloadFile(e.RowIndex);
        }

        private void DownloadFile(int index)
        {
            // A header click arrives with row index -1 and has no file behind it.
            if (index < 0) return;
            ResourceFile file = (ResourceFile)table.Rows[index].Cells[6].Value;
            string? mimeType = MimeType.FromMimeType(file.Type, Plugins.PluginManager.CustomMimes)?.FullName;
            // Offers the type's full name with the file's extension first, then an all-files
            // entry. With FullName F and Extension E the filter is "F|*E|すべてのファイル|*.*". When no
            // full name is known, only the all-files entry is offered.
            string filter = string.IsNullOrEmpty(mimeType) ? "すべてのファイル|*.*" : mimeType + "|*" + file.Extension + "|すべてのファイル|*.*";
            using SaveFileDialog sfd = new() { Title = "保存", FileName = file.Title, Filter = filter };
            if (sfd.ShowDialog() != DialogResult.OK) return;
            // Login and download run off the UI thread. A failed login shows a message box and
            // stops before any download.
            new Thread(async () =>
            {
                string dst = sfd.FileName;
                if (!await Client.Login())
                {
                    MessageBox.Show("PandAにログインできませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Both success and failure show a 3-second notification that names the file and
                // its destination.
                if (await Client.DownloadFile(file.Url, dst, false)) Kernel.ShowNotification(file.Title + "\n(保存先: " + dst + ")", "ダウンロード完了", ToolTipIcon.Info, 3000);
                else Kernel.ShowNotification(file.Title + "\n(保存先: " + dst + ")", "ダウンロード失敗", ToolTipIcon.Info, 3000);
            }).Start();
        }

        private void DownloadAll(object? sender, EventArgs e) => DownloadAll();

        private void DownloadAll()
        {
            // Lazy query over the grid that takes rows whose checkbox cell is true and maps each
            // to the ResourceFile in column 6. When nothing is selected, no folder dialog is
            // shown.
            IEnumerable<ResourceFile> list = table.Rows.Cast<DataGridViewRow>().Where(row => (bool)row.Cells[0].Value).Select(row => (ResourceFile)row.Cells[6].Value);
            if (!list.Any()) return;
            using FolderBrowserDialog cfd = new() { Description = "フォルダを選択" };
            if (cfd.ShowDialog() != DialogResult.OK) return;
            string dstDir = cfd.SelectedPath;
            if (!System.IO.Directory.Exists(dstDir)) System.IO.Directory.CreateDirectory(dstDir);
            // Copying into an array fixes the selection at this point, so the background thread
            // does not run the query against the grid again.
            ResourceFile[] files = new ResourceFile[list.Count()];
            list.ToList().CopyTo(files);
            new Thread(async () =>
            {
                bool failed = false;
                if (!await Client.Login())
                {
                    MessageBox.Show("PandAにログインできませんでした。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                foreach (ResourceFile file in files)
                {
                    string path = System.IO.Path.Combine(dstDir, file.Title);
                    // A title that resolves outside dstDir, such as "..\a.txt", counts as a
                    // failure. The || skips its download.
                    if (!IsInsideDirectory(dstDir, path) || !await Client.DownloadFile(file.Url, path, false))
                    {
                        failed = true;
                        Kernel.ShowNotification("ファイル名: " + file.Title + "\n保存先: " + path, "ダウンロード失敗", ToolTipIcon.Error, 3000);
                    }
                }
                // Each failure has already raised its own notification. The completion notice for
                // the folder appears only when there were none.
                if (!failed) Kernel.ShowNotification(dstDir, "ダウンロード完了", ToolTipIcon.Info, 3000);
            }).Start();
        }

        /// <summary>
        /// Tells whether path, once made absolute, lies under dir. Any exception from resolving
        /// either path gives false.
        /// </summary>
        private static bool IsInsideDirectory(string dir, string path)
        {
            try
            {
                // Appending a single separator after trimming stops prefix matches on sibling
                // folders. For dir C:\out, C:\out\a.txt passes but C:\outer\a.txt does not. Case
                // is ignored in the comparison.
                string baseDir = System.IO.Path.GetFullPath(dir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                return System.IO.Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the size column, display index 3, gets a custom order. Every other column falls
        /// back to the grid's default comparison.
        /// </summary>
        private void TableSortCompare(object? sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.Column.DisplayIndex != 3)
            {
                e.Handled = false;
                return;
            }
            // Comparing raw byte counts puts "900 B" before "1.00 KB", which text order would
            // reverse.
            int val1 = ((FileSizeItem)e.CellValue1).Value;
            int val2 = ((FileSizeItem)e.CellValue2).Value;
            e.SortResult = val1.CompareTo(val2);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Wraps a byte count for the grid; ToString chooses the unit.
    /// </summary>
    internal struct FileSizeItem
    {
        internal int Value { get; set; }
        internal FileSizeItem(int value)
        {
            Value = value;
        }
        public override string ToString()
        {
            // Uses the largest unit the value reaches, with two decimals: 1536 gives "1.50 KB",
            // 3145728 gives "3.00 MB", and 1023 gives "1023 B".
            if (Value >= 1024 * 1024 * 1024) return string.Format("{0:f2} GB", Value / (1024f * 1024 * 1024));
            if (Value >= 1024 * 1024) return string.Format("{0:f2} MB", Value / (1024f * 1024));
            if (Value >= 1024) return string.Format("{0:f2} KB", Value / 1024f);
            return string.Format("{0} B", Value);
        }
    }
}
