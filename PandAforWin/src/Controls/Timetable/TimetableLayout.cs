/*
 * Timetable layout choice, with each value paired with its XML token and display label.
 */
using PandA.Utils;

namespace PandA.Controls.Timetable
{
    public enum TimetableLayout : byte
    {
        [XmlRepresentation("normal"), DisplayRepresentation("標準")] Normal,
        [XmlRepresentation("kulasis"), DisplayRepresentation("KULASIS")]
        Kulasis
    }
}
