/*
 * Pairs a ScoreFilter test with the enum value that names it; ScoreTab keeps one in each filter
 * radio button's Tag.
 */
using PandA.Config;
using System;

namespace PandA.Controls.Scores
{
    internal sealed class ScoreFilterItem<T> where T : Enum
    {
        internal ScoreFilter ScoreFilter { get; set; }
        internal T FilterType { get; set; }

        internal ScoreFilterItem(ScoreFilter scoreFilter, T filterType)
        {
            this.ScoreFilter = scoreFilter;
            this.FilterType = filterType;
        }
    }
}
