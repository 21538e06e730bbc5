/*
 * Replaces the grid's sort with a two-way bubble sort over the chosen column. It only exchanges
 * neighbouring rows whose values are strictly out of order, so rows with equal values keep their
 * relative order. Exchanges go through a non-public DataGridViewRowCollection method found by
 * reflection. The whole sort runs inside a ControlDrawingSuspender.
 */
namespace PandA.Controls
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;

    [DesignerCategory("Code")]
    internal class StableDataGridView : DataGridView
    {
        private static readonly MethodInfo? mi_swap;

        /// <summary>
        /// Scans the loaded assemblies for the type that holds SwapSortedRows and keeps the first
        /// match; Swap relies on this lookup.
        /// </summary>
        static StableDataGridView()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType("System.Windows.Forms.DataGridViewRowCollection");
                if (type != null)
                {
                    mi_swap = type.GetMethod("SwapSortedRows", BindingFlags.NonPublic | BindingFlags.Instance);
                    break;
                }
            }
        }

        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            using var suspender = new ControlDrawingSuspender(this);
            for (var i = 0; i < this.ColumnCount; i++)
            {
                this.Columns[i].HeaderCell.SortGlyphDirection = SortOrder.None;
            }

            // ListSortDirection Ascending (0) and Descending (1) map to SortOrder Ascending (1)
            // and Descending (2), so adding one converts between them.
            dataGridViewColumn.HeaderCell.SortGlyphDirection = (SortOrder)direction + 1;
            var index = dataGridViewColumn.Index;
            var sign = direction == ListSortDirection.Descending ? -1 : 1;
            var start = 0;
            var end = this.RowCount - 1;
            do
            {
                var last = start;
                for (var j = start; j < end; j++)
                {
                    // A cell whose value is not IComparable is compared by its formatted text
                    // instead.
                    if (this[index, j].Value is not IComparable left)
                    {
                        left = (string)this[index, j].FormattedValue;
                    }

                    if (this[index, j + 1].Value is not IComparable right)
                    {
                        right = (string)this[index, j + 1].FormattedValue;
                    }

                    if (left.CompareTo(right) * sign > 0)
                    {
                        this.Swap(j, j + 1);
                        last = j;
                    }
                }

                // The last swap position bounds the next pass. With no swaps, last stays at start,
                // end collapses onto it and the sort stops. Example [3,1,2]: the forward pass
                // swaps at 0 and 1, giving [1,2,3] and end 1. The backward pass swaps nothing, so
                // start becomes 1 and the loop ends.
                end = last;
                if (start == end)
                {
                    break;
                }

                last = end;
                for (var k = end; k > start; k--)
                {
                    if (this[index, k].Value is not IComparable left)
                    {
                        left = (string)this[index, k].FormattedValue;
                    }

                    if (this[index, k - 1].Value is not IComparable right)
                    {
                        right = (string)this[index, k - 1].FormattedValue;
                    }

                    if (left.CompareTo(right) * sign < 0)
                    {
                        this.Swap(k, k - 1);
                        last = k;
                    }
                }

                start = last;
            }
            while (start != end);
        }

        private void Swap(int index1, int index2)
        {
            _ = mi_swap!.Invoke(this.Rows, new object[] { index1, index2 });
        }
    }
}
