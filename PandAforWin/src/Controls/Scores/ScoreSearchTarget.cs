/*
 * The high nibble groups the target (0 for text, 1 for score, 2 for percentage) and the low nibble
 * picks the comparison; for example, ScoreLessThan is 0x13 and PercentageLessThan is 0x23.
 */
using PandA.Lectures;

namespace PandA.Controls.Scores
{
    internal enum ScoreSearchTarget : byte
    {
        All,
        Title,
        Lecture,

        ScoreEqualTo = 0x10,
        ScoreGreaterThan,
        ScoreGreaterThanOrEqualTo,
        ScoreLessThan, 
        ScoreLessThanOrEqualTo,

        PercentageEqualTo = 0x20,
        PercentageGreaterThan,
        PercentageGreaterThanOrEqualTo,
        PercentageLessThan,
        PercentageLessThanOrEqualTo
    }
}
