/*
 * Filters assignments by submission state; each value carries an XML token and a Japanese display
 * label.
 */
using PandA.Lectures;
using PandA.Utils;

namespace PandA.Controls.Assignments
{
    public enum SubmissionFilterType : byte
    {
        [XmlRepresentation("all"), DisplayRepresentation("すべて")]
        All,

        [XmlRepresentation("submitted"), DisplayRepresentation("提出済み")]
        Submitted,

        [XmlRepresentation("unsubmitted"), DisplayRepresentation("未提出")]
        Unsubmitted
    }
}
