/*
 * Pairs an AutoReloadType with its DisplayRepresentationAttribute text. ToString returns that
 * text, so a ComboBox lists it.
 */
using PandA.Net;
using PandA.Utils;

namespace PandA.Controls.Configs
{
	struct AutoReloadItem
	{
		internal AutoReloadType AutoReloadType { get; set; }
		internal string DisplayName { get; set; }
		internal AutoReloadItem(AutoReloadType autoReloadType)
		{
			AutoReloadType = autoReloadType;
			DisplayName = autoReloadType.ToString<DisplayRepresentationAttribute>();
		}
		public override string ToString() => DisplayName;
	}
}
