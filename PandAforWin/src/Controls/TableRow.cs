/*
 * Keeps a copy of the row's Index that changes only when SetRowIndex runs.
 */
namespace PandA.Controls
{
    using System.Windows.Forms;

    internal class TableRow : DataGridViewRow
    {
        internal int RowIndex { get; private set; }

        internal void SetRowIndex()
        {
            this.RowIndex = this.Index;
        }
    }
}
