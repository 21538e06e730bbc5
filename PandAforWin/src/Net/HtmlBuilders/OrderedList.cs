/*
 * An <ol> element whose items come from ListTag's collection initializer.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class OrderedList : ListTag
    {
        internal OrderedList() : base("ol") { }
    }
}
