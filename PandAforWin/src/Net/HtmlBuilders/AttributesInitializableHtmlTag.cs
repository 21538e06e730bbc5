/*
 * Base class for tags built with collection-initializer syntax. Implementing IEnumerable and
 * providing Add(key, value) lets code such as new Meta { { "charset", "utf-8" } } fill the
 * attributes.
 */
using System.Collections;
using System.Collections.Generic;

namespace PandA.Net.HtmlBuilders
{
    internal abstract class AttributesInitializableHtmlTag : HtmlTag, IEnumerable
    {
        internal AttributesInitializableHtmlTag(string tag, bool isSingle) : base(tag, isSingle) { }
        IEnumerator IEnumerable.GetEnumerator() => attributes.GetEnumerator();
        internal void Add(string key, string value) => attributes.Add(key, value);
    }
}
