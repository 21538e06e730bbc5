/*
 * Defines the term filter choices, each with an XML name and a display label.
 */
using PandA.Utils;

namespace PandA.Controls.Assignments
{

  public enum TermFilterType : byte
  {
    [XmlRepresentation("all")]
    [DisplayRepresentation("全学期")]
    AllTerms,
    [XmlRepresentation("current")]
    [DisplayRepresentation("今学期")]
    CurrentTerm
  }
}
