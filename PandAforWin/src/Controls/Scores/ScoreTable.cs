/*
 * Shows fetched scores in four read-only columns and keeps ties in a predictable order.
 * UpdateTable fetches the scores, replaces every row with a ScoreTableRow, records each row's
 * position and raises Updated. OnSortCompare orders rows by the clicked column and breaks ties by
 * that recorded position, so equal rows keep their previous order. The sort column and direction
 * are restored from ConfigManager at construction and saved back when a header is clicked.
 */
namespace PandA.Controls.Scores
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using PandA.Config;
    using PandA.Net;
    using PandA.Score;
    using PandA.Utils;

    [DesignerCategory("Code")]
    internal sealed class ScoreTable : DataGridView
    {
        internal event EventHandler? Updated;

        private readonly object tableLock = new();

        internal ScoreTable()
        {
            this.ScrollBars = ScrollBars.Both;
            this.AllowUserToAddRows = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.RowHeadersWidth = 30;

            var c1 = new DataGridViewTextBoxColumn
            {
                Name = "タイトル",
                ReadOnly = true,
            };
            _ = this.Columns.Add(c1);

            var c2 = new DataGridViewTextBoxColumn
            {
                Name = "科目",
                ReadOnly = true,
            };
            _ = this.Columns.Add(c2);

            var c3 = new DataGridViewTextBoxColumn
            {
                Name = "得点",
                ValueType = typeof(Score),
                ReadOnly = true,
            };
            _ = this.Columns.Add(c3);

            var c4 = new DataGridViewTextBoxColumn
            {
                Name = "100点換算",
                ReadOnly = true,
            };
            _ = this.Columns.Add(c4);

            // ScoreSortColumn must be a valid index among the four columns added above, or this
            // indexer throws.
            this.Columns[ConfigManager.ScoreSortColumn].HeaderCell.SortGlyphDirection = (SortOrder)ConfigManager.ScoreSortOrder;
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);

            // RowIndex -1 means a column header was clicked. Any other click re-records every
            // row's current position as the tie-break order.
            if (e.RowIndex != -1)
            {
                this.SetRowIndices();
            }
            else
            {
                // If several headers carry a glyph, the last one in column order is the one saved.
                foreach (DataGridViewColumn column in this.Columns)
                {
                    var direction = column.HeaderCell.SortGlyphDirection;
                    if (direction != SortOrder.None)
                    {
                        ConfigManager.ScoreSortColumn = column.Index;
                        ConfigManager.ScoreSortOrder = (PandA.Config.App.SortOrder)direction;
                    }
                }
            }
        }

        protected override void OnSortCompare(DataGridViewSortCompareEventArgs e)
        {
            e.Handled = true;

            float ParseToFloat(object obj)
            {
                return float.TryParse(obj.ToString(), out var result) ? result : float.NaN;
            }

            // Columns 0 and 1 compare as text, column 2 by Score.Grade, and column 3 by the number
            // parsed from the cell. Text that does not parse becomes NaN, which float comparison
            // puts below every number, so "abc" sorts before "80".
            var (c1, c2) = e.Column.DisplayIndex switch
            {
                0 => ((IComparable)(string)e.CellValue1, (IComparable)(string)e.CellValue2),
                1 => ((IComparable)(string)e.CellValue1, (IComparable)(string)e.CellValue2),
                2 => (((Score)e.CellValue1).Grade as IComparable, ((Score)e.CellValue2).Grade as IComparable),
                3 => (ParseToFloat(e.CellValue1) as IComparable, ParseToFloat(e.CellValue2) as IComparable),
                _ => ((IComparable?)null, (IComparable?)null),
            };

            // A null first key or an unknown column counts as a tie and falls through to the
            // recorded row positions.
            var num = c1?.CompareTo(c2) ?? 0;
            if (num != 0)
            {
                e.SortResult = num;
                return;
            }

            var row1 = this.Rows[e.RowIndex1] as ScoreTableRow;
            var row2 = this.Rows[e.RowIndex2] as ScoreTableRow;
            e.SortResult = row1!.RowIndex.CompareTo(row2!.RowIndex);
        }

        private void Sort()
        {
            bool isSorted(DataGridViewColumn column) => column.HeaderCell.SortGlyphDirection != SortOrder.None;
            var sortedColumns = this.Columns
                .Cast<DataGridViewColumn>()
                .Where(isSorted);

            // With no header carrying a glyph, the recorded positions are left as they were.
            if (!sortedColumns.Any())
            {
                return;
            }

            var column = sortedColumns.First();
            this.Sort(column, (ListSortDirection)(column.HeaderCell.SortGlyphDirection - 1));
            this.SetRowIndices();
        }

        private void SetRowIndices()
        {
            // Each row is cast to ScoreTableRow here, so any other row type in the grid would
            // throw.
            foreach (ScoreTableRow row in this.Rows)
            {
                row.SetRowIndex();
            }
        }

        internal async Task UpdateTable()
        {
            var scores = await Client.GetScores();

            // A null result leaves the table unchanged and raises no Updated event.
            if (scores is null)
            {
                return;
            }

            void action()
            {
                var rows = this.Rows;
                _ = new Promise<DataGridViewRowCollection>(rows).Invoke(rows => rows.Clear());
                foreach (Score score in scores)
                {
                    _ = this.Rows.Add(new ScoreTableRow(this, score));
                }

                this.Sort();
            }

            // The whole replace-and-record step runs under tableLock, so two overlapping
            // UpdateTable calls cannot interleave their row changes.
            lock (this.tableLock)
            {
                action();
            }

            this.OnUpdated(EventArgs.Empty);
        }

        private void OnUpdated(EventArgs e)
        {
            this.Updated?.Invoke(this, e);
        }
    }
}
