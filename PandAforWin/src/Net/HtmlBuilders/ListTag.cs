/*
 * Base class for list elements. Add wraps each tag in a ListItem, so a collection initializer
 * yields one <li> per entry, and enumeration walks the children.
 */
using System.Collections;

namespace PandA.Net.HtmlBuilders
{
    internal abstract class ListTag : HtmlTag, IEnumerable
    {
        internal ListTag(string tag) : base(tag) { }
        public IEnumerator GetEnumerator() => children.GetEnumerator();
        internal void Add(HtmlTag tag) => AddChild(new ListItem(tag));
    }
}
