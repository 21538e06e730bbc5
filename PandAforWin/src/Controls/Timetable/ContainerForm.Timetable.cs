/*
 * Declares the timetable cell-click delegate and the setting for which assignments a list shows.
 */
using System.Windows.Forms;
using PandA.Utils;
using GoogleMaps = PandA.Net.Api.GoogleMaps;

namespace PandA.Controls.Timetable
{
	delegate void CellClickedEventHandler(object sender, CellClickedEventArgs e);
	/// <summary>
	/// Unsubmitted is 0 and so the default, and All is 1 implicitly.
	/// </summary>
	public enum ListAssignmentsType : byte
	{
		[XmlRepresentation("unsubmitted"), DisplayRepresentation("未提出のみ", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("Unsubmitted", CultureName = "en-us")] Unsubmitted = 0,
		[XmlRepresentation("all"), DisplayRepresentation("すべて", CultureName = "ja-jp", IsDefault=true), DisplayRepresentation("All", CultureName = "en-us")] All
	};
}
