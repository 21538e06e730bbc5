/*
 * Declares TermItem, an internal class with no members.
 */
namespace PandA.Controls.Timetable
{
	internal class TermItem
	{
	}
}
