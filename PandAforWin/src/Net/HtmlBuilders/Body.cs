/*
 * A <body> element. HtmlBuilder adds the header, main and footer to it.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Body : HtmlTag
    {
        internal Body() : base("body") { }
    }
}
