/*
 * Holds the saved tab layout and finds entries by display order, by name, or by the TabPage whose
 * Tag holds that name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace PandA.Config.App
{
    /// <summary>
    /// Represents a collection of <see cref="TabArrangement"/>.
    /// </summary>
    [System.Serializable]
    public sealed class TabArrangementCollection : List<TabArrangement>
    {
        /// <summary>
        /// Searches by the Order value, not by list position. It returns the first match, or null
        /// when no entry has that order.
        /// </summary>
        public TabArrangement this[int index]
        {
            get
            {
                foreach (var item in this) if (item.Order == index) return item;
                return null;
            }
        }

        internal TabArrangement this[string name]
        {
            get
            {
                foreach (var item in this) if (item.Name == name) return item;
                return null;
            }
        }

        /// <summary>
        /// The page's Tag must hold the name as a string, otherwise the cast throws.
        /// </summary>
        internal TabArrangement this[TabPage page] => this[(string)page.Tag];

        public TabArrangementCollection()
        {

        }

        public new void Add(TabArrangement item)
        {
            // A visible item first replaces any entry with the same order, so each non-negative
            // order appears at most once. When nothing matches, Remove is passed null. Hidden
            // items are added without this check.
            if (item.Visible) Remove(this[item.Order]);
            base.Add(item);
        }
    }
}
