/*
 * A timetable button that is enabled only while it holds a lecture Id, and whose border colour
 * reflects a given remaining time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PandA.Controls.Timetable
{
	sealed class LectureCell : Button
	{
		internal string Id 
		{ 
			get => id;
			set
			{
				id = value;
				Enabled = !string.IsNullOrEmpty(value);
			}
		}
		string id = string.Empty;
		internal LectureCell()
		{
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderSize = 2;
			// Any text change resets the border to gray, so SetPressingColor has to run after the
			// text is set.
			TextChanged += (sender, e) => FlatAppearance.BorderColor = Color.Gray;
			Reset();
		}
		static readonly TimeSpan day1 = new(1, 0, 0, 0);
		static readonly TimeSpan day5 = new(5, 0, 0, 0);
		static readonly TimeSpan day14 = new(14, 0, 0, 0);
		internal void Reset()
		{
			// The text is cleared first, so the TextChanged handler's gray is replaced by light
			// gray here.
			Text = string.Empty;
			Enabled = false;
			FlatAppearance.BorderColor = Color.LightGray;
		}
		internal void SetPressingColor(TimeSpan remain)
		{
			// A plugin's colour for the level (0: under a day, 1: under five days, 2: under fourteen, 3: later) comes first.
			var color = Plugins.PluginManager.BorderColorGetter?.Invoke(remain < day1 ? 0 : remain < day5 ? 1 : remain < day14 ? 2 : 3);
			// Example: 3 days left is level 1 and gets gold unless the plugin supplies a colour. A
			// negative remaining time counts as under a day.
			if (color.HasValue) FlatAppearance.BorderColor = color.Value;
			else if (remain < day1) FlatAppearance.BorderColor = Color.Red; //  1日未満
			else if (remain < day5) FlatAppearance.BorderColor = Color.Gold; //  1日以上5日未満
			else if (remain < day14) FlatAppearance.BorderColor = Color.LimeGreen; //  5日以上14日未満
			else FlatAppearance.BorderColor = Color.Black;
		}
	}
}
