/*
 * The <main> element, where HtmlBuilder.AddChild places page content.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Main : HtmlTag
    {
        internal Main() : base("main") { }
    }
}
