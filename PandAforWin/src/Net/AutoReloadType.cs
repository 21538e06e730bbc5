/*
 * Automatic reload interval, where each value equals its hour count and None is 0, each with XML
 * and display strings.
 */
using PandA.Utils;

namespace PandA.Net
{
    public enum AutoReloadType
    {
        [XmlRepresentation("none"), DisplayRepresentation("なし")] None = 0,
        [XmlRepresentation("6hrs"), DisplayRepresentation("6時間")] H6 = 6,
        [XmlRepresentation("8hrs"), DisplayRepresentation("8時間")] H8 = 8,
        [XmlRepresentation("12hrs"), DisplayRepresentation("12時間")] H12 = 12,
        [XmlRepresentation("24hrs"), DisplayRepresentation("24時間")] H24 = 24
    }
}
