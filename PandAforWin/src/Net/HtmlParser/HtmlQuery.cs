/*
 * Extension methods that search an HtmlTag tree depth-first in pre-order: each child is tested,
 * then its descendants, before the next sibling. The single-result methods stop at the first match
 * and return null when none is found. The plural methods are lazy iterators, so nothing is
 * searched until they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using PandA.Net.HtmlBuilders;

namespace PandA.Net.HtmlParser
{
    internal static class HtmlQuery
    {
        /// <summary>
        /// Compares only descendants, never the starting tag itself.
        /// </summary>
        internal static HtmlTag GetElementById(this HtmlTag @this, string id)
        {
            foreach (HtmlTag child in @this.Children)
            {
                if (child.Id == id) return child;
                HtmlTag result = child.GetElementById(id);
                if (result != null) return result;
            }
            return null;
        }

        internal static HtmlTag GetElementByTagName(this HtmlTag @this, string name, bool recursive = true)
        {
            foreach (HtmlTag child in @this.Children)
            {
                // Tag names are compared case-insensitively by upper-casing both sides.
                if (child.Tag.ToUpper() == name.ToUpper()) return child;
                if (recursive)
                {
                    HtmlTag result = child.GetElementByTagName(name);
                    if (result != null) return result;
                }
            }
            return null;
        }

        internal static IEnumerable<HtmlTag> GetElementsByTagName(this HtmlTag @this, string name, bool recursive = true)
        {
            foreach (HtmlTag child in @this.Children)
            {
                if (child.Tag.ToUpper() == name.ToUpper()) yield return child;
                // The nested call leaves recursive at its default of true. With recursive false,
                // only direct children are checked.
                if (recursive) foreach (HtmlTag result in child.GetElementsByTagName(name)) yield return result;
            }
        }

        /// <summary>
        /// Uses the same traversal order as GetElementsByTagName, testing each child's Class with
        /// Contains.
        /// </summary>
        internal static IEnumerable<HtmlTag> GetElementsByClassName(this HtmlTag @this, string klass, bool recursive = true)
        {
            foreach (HtmlTag child in @this.Children)
            {
                if (child.Class.Contains(klass)) yield return child;
                if (recursive) foreach (HtmlTag result in child.GetElementsByClassName(klass)) yield return result;
            }
        }
    }
}
