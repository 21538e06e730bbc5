/*
 * An <li> element that may wrap one child tag. ListTag.Add creates these.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class ListItem : HtmlTag
    {
        internal ListItem() : base("li") { }
        internal ListItem(HtmlTag tag) : this() => AddChild(tag);
    }
}
