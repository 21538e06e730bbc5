/*
 * The two terms, first and second, each with XML and display strings.
 */
using PandA.Utils;

namespace PandA.Lectures
{
    public enum Terms : byte
    {
        [XmlRepresentation("first"), DisplayRepresentation("前期")]
        First,

        [XmlRepresentation("second"), DisplayRepresentation("後期")]
        Second
    }
}
