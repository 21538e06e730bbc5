/*
 * Predicate that returns true for a score entry to keep.
 */
using PandA.Score;

namespace PandA.Controls.Scores
{
    internal delegate bool ScoreFilter(Score.Score score);
}
