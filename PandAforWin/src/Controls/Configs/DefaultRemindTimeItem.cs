/*
 * Pairs a RemindTime with its DisplayRepresentationAttribute text for the settings ComboBox.
 * ToString returns that text, which is what the list shows.
 */
using PandA.Assignment;
using PandA.Utils;

namespace PandA.Controls.Configs
{
	struct DefaultRemindTimeItem
	{
		internal RemindTime DefaultRemindTime { get; set; }
		internal string DisplayName { get; set; }
		internal DefaultRemindTimeItem(RemindTime defaultRemindTime)
		{
			DefaultRemindTime = defaultRemindTime;
			DisplayName = defaultRemindTime.ToString<DisplayRepresentationAttribute>();
		}
		public override string ToString() => DisplayName;
	}
}
