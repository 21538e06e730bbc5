/*
 * A <head> element. HtmlBuilder fills it with meta tags and a title.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Head : HtmlTag
    {
        internal Head() : base("head") { }
    }
}
