/*
 * Keeps a thread-safe map from each assignment GUID to its pending reminder, and every 20 seconds
 * shows a notification for each reminder whose time has passed. All AddReminder overloads lead to
 * the five-argument one, which first drops any earlier entry for that GUID. It then stores the
 * deadline minus the chosen number of hours, and refuses times already past. CheckList collects
 * due items, posts their IDs through AssignmentsObject, hands them to plugins and then removes
 * them, so each reminder fires once. The timer is enabled in the static constructor, so checking
 * starts on the class's first use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using PandA.Assignment;
using PandA.Config;
using PandA.Utils;
using PandA.Api.Assignment;

namespace PandA.Reminder {
	internal static class RemindManager {
		private static readonly System.Timers.Timer timer;

		/// <summary>
		/// 一つのアイテムにつき、ID, 提出締切日時, 表示するメッセージで一括管理
		/// </summary>
		private static readonly ConcurrentDictionary<Guid, ReminderItem> reminders;

		static RemindManager() {
			// list の初期化
			reminders = new ConcurrentDictionary<Guid, ReminderItem>();
			// リマインド通知を取得する間隔
			// 20秒
			timer = new System.Timers.Timer() {
				Interval = 1000 * 20,
				AutoReset = true,
				Enabled = true,
			};
			timer.Elapsed += CheckList;
		}

		/// <summary>
		/// リマインド通知リストに追加します。
		/// </summary>
		/// <param name="guid">追加する課題の GUID</param>
		internal static bool AddReminder(Guid guid) {
			return AddReminder(ConfigManager.Assignments[guid]);
		}
		/// <summary>
		/// リマインド通知リストに追加します。
		/// </summary>
		/// <param name="assignment">追加する課題</param>
		internal static bool AddReminder(Assignment.Assignment assignment) {
			return AddReminder(assignment.Guid, assignment.Lecture.Name, assignment.Name, assignment.DueTime, assignment.Remind);
		}
		/// <summary>
		/// リマインド通知リストに追加します。
		/// </summary>
		/// <param name="guid">追加する課題の GUID</param>
		/// <param name="remindTime">リマインド通知のタイミング</param>
		internal static bool AddReminder(Guid guid, string lecture, string assignment, DateTime deadline, RemindTime remindTime) {
			//delete previous reminder
			DeleteReminder(guid);

			DebugAssist.DebugPrint($"Adding reminder: {lecture}::{assignment} ({guid})");

			// The earlier entry is already removed at this point, so choosing None clears the
			// reminder and still reports success.
			if (remindTime == RemindTime.None) {
				return true;
			}
			//set reminder time
			var remindOn = deadline.AddHours(-(int)remindTime);
			// The comparison is against UtcNow, so the deadline is treated as UTC. For example, a
			// 12:00 deadline with a remindTime worth 24 gives 12:00 the day before; if that has
			// already passed, nothing is stored and false is returned.
			if (remindOn <= DateTime.UtcNow) {
				DebugAssist.DebugPrint($"Ignore {guid}.");
				return false;
			}

			// TryAdd fails only if another thread stored the same GUID between the delete above
			// and this call.
			return reminders.TryAdd(guid, new ReminderItem(remindOn, assignment + ": 締切" + CustomAttributeManager.ToString<DisplayRepresentationAttribute>(remindTime), lecture));
		}

		private static void CheckList(object sender, ElapsedEventArgs e) {
			DateTime now = DateTime.UtcNow;
			// Due IDs are gathered here and removed only after the loop, so the dictionary is not
			// changed while it is being enumerated.
			List<Guid> shown = new List<Guid>();
			foreach (var reminder in reminders) {
				Guid id = reminder.Key;
				ReminderItem item = reminder.Value;
				if (item.TimeToRemind <= now) {
					Kernel.ShowNotification(item.Message, item.Title, ToolTipIcon.Info, 3000);
					shown.Add(id);
				}
			}

			if (shown.Count > 0) {
				new AssignmentsObject(shown).PostAsync();
				// Each shown ID is looked up in ConfigManager.Assignments to build the plugin's
				// data from its submitted flag, name, lecture and due time.
				Plugins.PluginManager.CallAssignmentReminders(shown.Select(id => ConfigManager.Assignments[id]).Select(a => new Plugins.Data.Assignment(a.Submitted, a.Name, a.LectureName, a.DueTime)));
			}

			// Removal comes after posting and the plugin call, so an item stays in the map until
			// both have run.
			foreach (Guid id in shown) DeleteReminder(id);
		}

		/// <summary>
		/// リマインド通知リストから指定された ID の要素を削除する
		/// </summary>
		/// <param name="guid">削除する課題の GUID</param>
		internal static bool DeleteReminder(Guid guid) {
			return reminders.TryRemove(guid, out _);
		}

	}
}
