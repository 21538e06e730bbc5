/*
 * Declares the handler delegate for calendar cell click events.
 */
using System.Windows.Forms;

namespace PandA.Controls.Calendar
{
	delegate void CellClickEventHandler(object sender, CellClickEventArgs e);
}
