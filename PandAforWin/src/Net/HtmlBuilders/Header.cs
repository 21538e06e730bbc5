/*
 * A <header> element. It adds nothing to HtmlTag beyond its tag name.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Header : HtmlTag
    {
        internal Header() : base("header") { }
    }
}
