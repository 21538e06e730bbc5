/*
 * Stores how the assignment list is sorted as an XML element. The element's text is the order word
 * and its column attribute is the column index, defaulting to ascending on column 4.
 */
using System;
using System.Xml.Serialization;
using PandA.Utils;

namespace PandA.Config.App
{
  /// <summary>
  /// No member has the value 0, so the type's default value is not a named order.
  /// </summary>
  public enum AssignmentSortOrder : byte
  {
    [XmlRepresentation("ascending")]
    Ascending = 1, // asc
    [XmlRepresentation("descending")]
    Descending = 2, // desc
  }

  [Serializable]
  public sealed class AssignmentSortConfig
  {
    [XmlText]
    public string OrderStr
    {
      // Conversion both ways goes through the XmlRepresentation names, so the text is "ascending"
      // or "descending".
      get { return CustomAttributeManager.ToString<XmlRepresentationAttribute>(Order); }
      set { Order = CustomAttributeManager.ToEnum<AssignmentSortOrder, XmlRepresentationAttribute>(value); }
    }
    [XmlIgnore]
    internal AssignmentSortOrder Order { get; set; } = AssignmentSortOrder.Ascending;

    [XmlAttribute("column")]
    public int Column { get; set; } = 4;

    public AssignmentSortConfig()
    {

    }

    internal AssignmentSortConfig(AssignmentSortOrder order, int column)
    {
      Column = column;
      Order = order;
    }
  }
}
