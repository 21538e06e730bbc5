/*
 * A tab page that shows the scores from Client.GetScores in a grid the user can sort, filter by
 * grading state and term, and search by words. UpdatePage rebuilds the rows, sorts them again by
 * the column whose header shows a glyph, and then filters them. The chosen sort column and order
 * and both radio choices are written to ConfigManager when they change, and they are read back
 * when the tab is built. The grade column holds the Score object itself, which the filters, the
 * search words and the sort comparison all read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using PandA.Net;
using System.Text;
using System.Threading.Tasks;
using PandA.Score;
using PandA.Config;
using PandA.Lectures;

namespace PandA.Controls.Scores
{
    internal sealed class ScoreTab : TabPage, IUpdateable
    {
        private readonly DataGridView scoreTable;
        private readonly GroupBox gb_score, gb_term;
        private readonly SearchBox<ScoreSearchWord> tb_search;
        /// <summary>
        /// Held while rows are cleared and refilled, so two refreshes cannot mix their rows.
        /// </summary>
        private readonly object tableLock = new();

        internal ScoreTab()
        {
            Text = "成績簿";
            {
                scoreTable = new DataGridView() { Top = 20, Left = 20, Size = new(800, 565), ScrollBars = ScrollBars.Both, AllowUserToAddRows = false, ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing, RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, RowHeadersWidth = 30, Parent = this };
                scoreTable.SortCompare += TableSortCompare;
                // Mono raises no CellContentClick for column headers: the sort is saved once it is done.
                scoreTable.Sorted += (sender, e) => SaveSort(sender, new DataGridViewCellEventArgs(0, -1));
                scoreTable.CellContentClick += SaveSort;
                // Records in ConfigManager the column whose header shows a sort glyph, together
                // with its direction.
                void SaveSort(object sender, DataGridViewCellEventArgs e)
                {
                    // Clicks on data cells are ignored; only row index -1, a header, triggers a
                    // save.
                    if (e.RowIndex != -1) return;
                    foreach (DataGridViewColumn column in scoreTable.Columns)
                    {
                        var sortOrder = column.HeaderCell.SortGlyphDirection;
                        if (sortOrder != SortOrder.None)
                        {
                            ConfigManager.ScoreSortColumn = column.Index;
                            // Stored as the config's own SortOrder type. The constructor casts it
                            // back when it sets the glyph.
                            ConfigManager.ScoreSortOrder = (Config.App.SortOrder)sortOrder;
                        }
                    }
                }

                DataGridViewTextBoxColumn column1 = new() { Name = "タイトル", ReadOnly = true }; scoreTable.Columns.Add(column1);
                DataGridViewTextBoxColumn column2 = new() { Name = "科目", ReadOnly = true }; scoreTable.Columns.Add(column2);
                // Holds the Score object rather than text, so the filters, search and custom sort
                // can read Grade directly.
                DataGridViewTextBoxColumn column3 = new() { Name = "得点", ValueType = typeof(PandA.Score.Score), ReadOnly = true }; scoreTable.Columns.Add(column3);
                // Percentage as text; sorting parses it back into a number.
                DataGridViewTextBoxColumn column4 = new() { Name = "100点換算", ReadOnly = true }; scoreTable.Columns.Add(column4);


                gb_score = new() { Text = "得点", Top = 20, Left = 840, Size = new(100, 85), Parent = this };
                // Each Tag pairs a test on a Score with the enum value that is saved when the
                // button is checked. The initial check comes from the saved value.
                new RadioButton() { Text = "すべて", Width = 70, Top = 20, Left = 15, Checked = ConfigManager.ScoreFilter == ScoreFilterType.All, Tag = new ScoreFilterItem<ScoreFilterType>(_ => { return true; }, ScoreFilterType.All), Parent = gb_score }.CheckedChanged += ApplyFilter;
                new RadioButton() { Text = "採点済み", Width = 70, Top = 50, Left = 15, Checked = ConfigManager.ScoreFilter == ScoreFilterType.OnlyValid, Tag = new ScoreFilterItem<ScoreFilterType>(score => { return !float.IsNaN(score.Grade); }, ScoreFilterType.OnlyValid), Parent = gb_score }.CheckedChanged += ApplyFilter;

                gb_term = new() { Text = "開講学期", Top = 110, Left = 840, Size = new(100, 85), Parent = this };
                new RadioButton() { Text = "すべて", Width = 70, Top = 20, Left = 15, Checked = ConfigManager.ScoreTermFilter == TermFilterType.AllTerms, Tag = new ScoreFilterItem<TermFilterType>(_ => { return true; }, TermFilterType.AllTerms), Parent = gb_term }.CheckedChanged += ApplyFilter;
                // Current term means the lecture ID is found in Lecture.LectureTime and its
                // TermInfo equals CurrentTermObject. Scores whose lecture is not found are
                // excluded.
                new RadioButton() { Text = "今学期", Width = 70, Top = 50, Left = 15, Checked = ConfigManager.ScoreTermFilter == TermFilterType.CurrentTerm, Tag = new ScoreFilterItem<TermFilterType>(score => { return PandA.Lectures.Lecture.LectureTime.TryGetValue(score.LectureId, out LecturePeriod? lecture) && lecture.TermInfo == LecturePeriod.CurrentTermObject; }, TermFilterType.CurrentTerm), Parent = gb_term }.CheckedChanged += ApplyFilter;

                Label lb_search = new() { Text = "検索", Top = 227, Left = 840, Width = 150, Parent = this };
                tb_search = new SearchBox<ScoreSearchWord>() { Top = 250, Left = 835, Width = 115, Parent = this };
                tb_search.TextChanged += ApplyFilter;

                // Only the glyph is restored here. The actual ordering happens in Sort after rows
                // are loaded.
                scoreTable.Columns[ConfigManager.ScoreSortColumn].HeaderCell.SortGlyphDirection = (SortOrder)ConfigManager.ScoreSortOrder;
                // Keeps the grid 145 px narrower than the tab and moves the search label and box
                // with the right edge.
                SizeChanged += (sender, e) =>
                {
                    scoreTable.Width = Width - 145;
                    scoreTable.Height = Height - 40;
                    lb_search.Left = Width - (85 + 30);
                    tb_search.Left = Width - (80 + 40);
                };
            }
        }

        private void ApplyFilter(object? sender, EventArgs e) => ApplyFilter();

        /// <summary>
        /// Reads the checked button in each group and saves both choices. A row is hidden if either
        /// radio test fails. Otherwise it is shown only when every search word matches, so with no
        /// words every row that passes both radio tests is shown.
        /// </summary>
        private void ApplyFilter()
        {
            var words = tb_search.Words;
            var radioFilter = ((ScoreFilterItem<ScoreFilterType>)gb_score.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked)!.Tag).ScoreFilter;
            ConfigManager.ScoreFilter = ((ScoreFilterItem<ScoreFilterType>)gb_score.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked)!.Tag).FilterType;

            var termFilter = ((ScoreFilterItem<TermFilterType>)gb_term.Controls.OfType<RadioButton>().FirstOrDefault(x => x.Checked)!.Tag).ScoreFilter;
            ConfigManager.ScoreTermFilter = ((ScoreFilterItem<TermFilterType>)gb_term.Controls.OfType<RadioButton>().FirstOrDefault(x=>x.Checked)!.Tag).FilterType;
            foreach (DataGridViewRow row in scoreTable.Rows)
            {
                // Uses the same NFKC form as ScoreSearchWord.Word, so width variants of a
                // character match each other.
                string title = ((string)row.Cells[0].Value).Normalize(NormalizationForm.FormKC);
                string lecture = ((string)row.Cells[1].Value).Normalize(NormalizationForm.FormKC);
                Score.Score score = (Score.Score)row.Cells[2].Value;

                if (!radioFilter(score) || !termFilter(score))
                {
                    row.Visible = false;
                    continue;
                }

                bool visible = true;
                foreach (ScoreSearchWord word in words)
                    visible &= word.Matches(title, lecture, score);
                row.Visible = visible;
            }
        }

        /// <summary>
        /// Sorts by the first column that shows a glyph. Without one, rows keep their load order.
        /// </summary>
        private void Sort()
        {
            var columns = scoreTable.Columns.Cast<DataGridViewColumn>().Where(column => column.HeaderCell.SortGlyphDirection != SortOrder.None);
            if (!columns.Any()) return;

            var column = columns.First();
            // SortOrder values Ascending 1 and Descending 2 minus one give ListSortDirection
            // Ascending 0 and Descending 1.
            scoreTable.Sort(column, (ListSortDirection)(column.HeaderCell.SortGlyphDirection - 1));
        }

        private async Task UpdateTable()
        {
            // Awaited before taking the lock, because await is not allowed inside a lock block.
            var scores = await Client.GetScores();
            lock (tableLock)
            {
                Kernel.BeginControlUpdate(scoreTable);

                try
                {
                    scoreTable.Rows.Clear();
                }
                catch
                {
                }

                foreach (Score.Score score in scores)
                {
                    // Cell order matches the four columns: title, lecture, the Score object and
                    // the percentage text.
                    scoreTable.Rows.Add(score.Title, score.Lecture, score, score.PercentageAsString);
                }
                // The saved sort and the current filters are applied again to the new rows.
                Sort();
                ApplyFilter();

                Kernel.EndControlUpdate(scoreTable);
            }
        }

        /// <summary>
        /// Starts the refresh and returns without waiting for the scores to arrive.
        /// </summary>
        public void UpdatePage() => UpdateTable();

        /// <summary>
        /// Gives a numeric order to the grade column, display index 2, and the percentage column,
        /// index 3. Negative infinity marks any other column and hands it back to the default
        /// comparison. Because float.CompareTo places NaN below every number, ungraded rows come
        /// first in ascending order.
        /// </summary>
        internal static void TableSortCompare(object? sender, DataGridViewSortCompareEventArgs e)
        {
            var (v1, v2) = e.Column.DisplayIndex switch
            {
                2 => (((Score.Score)e.CellValue1).Grade, ((Score.Score)e.CellValue2).Grade),
                3 => (ParseFloat(e.CellValue1), ParseFloat(e.CellValue2)),
                _ => (float.NegativeInfinity, float.NegativeInfinity),
            };
            if (float.IsNegativeInfinity(v1) || float.IsNegativeInfinity(v2))
            {
                e.Handled = false;
                return;
            }
            e.SortResult = v1.CompareTo(v2);
            e.Handled = true;
        }
        /// <summary>
        /// Text that does not parse becomes NaN, which sorts below every number.
        /// </summary>
        internal static float ParseFloat(object o) => float.TryParse(o.ToString(), out float f) ? f : float.NaN;
    }
}
