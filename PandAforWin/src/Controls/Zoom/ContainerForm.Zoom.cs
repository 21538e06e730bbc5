/*
 * Declares the meeting search target enum.
 */
using System.Windows.Forms;
using PandA.Contents;
using PandA.Logging;
using PandA.Net.Api;
using PandA.Net.Api.Events;
using PandA.Utils;
using Zoom = PandA.Net.Api.Zoom;

namespace PandA.Controls.Zoom
{
	/// <summary>
	/// This is not a flags enum: the high nibble picks the field (0x10 start, 0x20 end) and the low
	/// nibble a comparison code from 0 to 4, so StartBefore is 0x13, start plus 3, and ORing
	/// members gives wrong codes.
	/// </summary>
	enum MeetingSearchTarget : byte
	{
		All         = 0b00000000,
		Topic       = 0b00000001,
		Id          = 0b00000010,
		StartAt     = 0b00010000,
		StartAfter  = 0b00010001,
		StartAtOrAfter = 0b00010010,
		StartBefore = 0b00010011,
		StartAtOrBefore = 0b00010100,
		EndAt       = 0b00100000,
		EndAfter    = 0b00100001,
		EndAtOrAfter = 0b00100010,
		EndBefore   = 0b00100011,
		EndAtOrBefore = 0b00100100,
	}
}
