/*
 * Reloads assignments periodically through Client.GetAssignments, using a repeating timer whose
 * interval in hours comes from ConfigManager.AutoReload. The static constructor subscribes to
 * AutoReloadTypeChanged so that later setting changes retune the timer. Start must run first,
 * because ChangeReloadInterval returns early while the timer is null.
 */
using System;

namespace PandA.Net {
	internal static class AutoReloadManager {
		private static System.Timers.Timer timer;
		private static bool isFirst;
		static AutoReloadManager() {
			timer = null;
			isFirst = true;
			Config.ConfigManager.AutoReloadTypeChanged += ChangeReloadInterval;
		}

		internal static void Start() {
			timer = new System.Timers.Timer() {
				AutoReset = true
			};
			var type = Config.ConfigManager.AutoReload;
			if (type == AutoReloadType.None) {
				timer.Enabled = false;
			} else {
				// The enum value is used as a whole number of hours; for example, 3 gives
				// 3*60*60*1000 = 10,800,000 ms.
				timer.Interval = (int)type * 60 * 60 * 1000; // hour
				timer.Enabled = true;
			}
			timer.Elapsed += TimerElapsed;
		}

		private static void ChangeReloadInterval(object sender, EventArgs e) {
			if (timer == null) return;

			var type = Config.ConfigManager.AutoReload;
			if (type == AutoReloadType.None) {
				timer.Stop();
			} else {
				int interval = (int)type * 60 * 60 * 1000;
				timer.Interval = interval;
				timer.Start();

				// The first change seen after Start only retunes the timer, while each later
				// change also reloads at once.
				if (!isFirst) {
					TimerElapsed(sender, e);
				}
			}

			isFirst = false;
		}

		private static void TimerElapsed(object sender, EventArgs e) {
			Client.GetAssignments();
		}
	}
}
