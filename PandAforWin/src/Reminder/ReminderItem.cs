/*
 * An immutable value holding when to notify, the notification body and its title; RemindManager
 * passes the lecture name as the title.
 */
using System;

namespace PandA.Reminder {
	internal readonly struct ReminderItem {
		internal DateTime TimeToRemind { get; }
		internal string Message { get; }
		internal string Title { get; }

		internal ReminderItem(DateTime timeToRemind, string assignment, string title) {
			this.TimeToRemind = timeToRemind;
			this.Message = assignment;
			this.Title = title;
		}
	}
}
