/*
 * Score filter choice, either every score or only valid ones, with XML and display strings.
 */
using PandA.Utils;

namespace PandA.Controls.Scores
{
    public enum ScoreFilterType : byte
    {
        [XmlRepresentation("all"), DisplayRepresentation("すべて")]
        All,

        [XmlRepresentation("only-valid"), DisplayRepresentation("返却済み")]
        OnlyValid
    }
}
