/*
 * Stores a list's sort column and direction in XML, with the column as an attribute and the
 * direction as the element text, for example column="1" with the text ascending.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using PandA.Utils;

namespace PandA.Config.App
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a defined order.
    /// </summary>
    public enum SortOrder : byte
    {
        [XmlRepresentation("ascending")] Ascending = 1,
        [XmlRepresentation("descending")] Descending = 2
    }

    [Serializable]
    public sealed class SortConfig
    {
        [XmlAttribute("column")] public int Column { get; set; } = 1;

        [XmlText]
        public string OrderStr
        {
            get => CustomAttributeManager.ToString<XmlRepresentationAttribute>(Order);
            set => Order = CustomAttributeManager.ToEnum<SortOrder, XmlRepresentationAttribute>(value);
        }

        [XmlIgnore] internal SortOrder Order { get; set; } = SortOrder.Ascending;

        public SortConfig() { }

        internal SortConfig(SortOrder order, int column)
        {
            Column = column;
            Order = order;
        }
    }
}
