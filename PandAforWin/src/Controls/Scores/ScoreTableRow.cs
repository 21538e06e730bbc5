/*
 * A grid row built from one Score. It keeps the title, lecture, score and percentage text, and it
 * can hide itself according to a set of filters and search words.
 */
namespace PandA.Controls.Scores
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using PandA.Score;

    internal sealed class ScoreTableRow : TableRow
    {
        internal string Title { get; }

        internal string Lecture { get; }

        internal Score Score { get; }

        internal string PercentageAsString { get; }

        internal ScoreTableRow(
            DataGridView table,
            Score score)
        {
            this.Title = score.Title;
            this.Lecture = score.Lecture;
            this.Score = score;
            this.PercentageAsString = score.PercentageAsString;

            // Cell values follow ScoreTable's column order. The Score object itself goes into the
            // third cell, and the table's sort casts it back to Score.
            this.CreateCells(table,
                this.Title,
                this.Lecture,
                this.Score,
                this.PercentageAsString);
        }

        internal void Filter(
            ScoreFilterItem<ScoreFilterType> filter_score,
            ScoreFilterItem<TermFilterType> filter_term,
            IEnumerable<ScoreSearchWord> words)
        {
            // If either filter rejects the score, the row is hidden. Otherwise every search word
            // must match, so an empty word list leaves the row visible.
            if (!filter_score.ScoreFilter(this.Score) ||
                !filter_term.ScoreFilter(this.Score))
            {
                this.Visible = false;
            }
            else
            {
                bool selector(ScoreSearchWord word) => word.Matches(this.Title, this.Lecture, this.Score);
                this.Visible = words.All(selector);
            }
        }
    }
}
