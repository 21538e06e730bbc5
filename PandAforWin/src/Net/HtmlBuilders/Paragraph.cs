/*
 * A <p> element that holds its text through HtmlTextTag.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Paragraph : HtmlTextTag
    {
        internal Paragraph(string text) : base("p", text) { }
    }
}
