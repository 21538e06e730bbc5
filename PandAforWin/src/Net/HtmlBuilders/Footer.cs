/*
 * A <footer> element. It adds nothing to HtmlTag beyond its tag name.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Footer : HtmlTag
    {
        internal Footer() : base("footer") { }
    }
}
