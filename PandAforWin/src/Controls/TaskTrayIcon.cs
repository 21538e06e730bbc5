/*
 * Runs the notification-area icon. A left click opens the main window. The context menu holds
 * fixed commands, followed by one entry per open, unsubmitted assignment, soonest due first. Clear
 * rebuilds the fixed commands, and Init clears the menu and appends the assignment entries. Init
 * runs when ConfigManager reports new assignments or a new maximum count, and on each right click.
 * Each assignment's submenu acts through ConfigManager using the Guid kept in menu item tags.
 */
using PandA.Assignment;
using PandA.Config;
using PandA.Properties;
using PandA.Utils;
using System;
using System.Linq;
using System.Windows.Forms;

namespace PandA.Controls
{
	internal class TaskTrayIcon
	{
		private NotifyIcon _base;
		// The UI thread's context: Kernel.Start makes the icon on that thread.
		private readonly System.Threading.SynchronizationContext ui = System.Threading.SynchronizationContext.Current;
		internal TaskTrayIcon()
		{
			_base = new()
			{
				Text = "PandA for Win",
				Icon = Resources.Icon,
				Visible = true
			};
			_base.MouseClick += (sender, e) =>
			{
				if (e.Button == MouseButtons.Left) Kernel.ShowMainForm();
				else if (e.Button == MouseButtons.Right) Init();
			};
			_base.ContextMenuStrip = new ContextMenuStrip()
			{
				ShowItemToolTips = true
			};
			// The fixed commands exist before any assignments arrive. The handlers are attached
			// before GetAssignments is called, so an update raised during that call reaches Init.
			Clear();
			ConfigManager.AssignmentsUpdated += Init;
			ConfigManager.MaxCountChanged += Init;
			Net.Client.GetAssignments();
		}
		private void Init(object sender, EventArgs e) => Init();
		private void Init()
		{
			Clear();
			// This is a deferred query, so Any, Count and the loop below each read
			// ConfigManager.Assignments again.
			var assignments = ConfigManager.Assignments.Where(x => x.IsOpen && !x.Submitted).OrderBy(x => x.DueTime);
			if (!assignments.Any())
			{
				_base.Text = "PandA for Win: 未提出課題なし";
				return;
			}
			_base.Text = $"PandA for Win: {assignments.Count()}件の未提出課題";
			AddSeparator();
			var now = DateTime.UtcNow;
			// MaxCount 0 means no limit. With MaxCount 3, the loop stops after the third entry is
			// added.
			var count = ConfigManager.MaxCount == 0 ? long.MaxValue : ConfigManager.MaxCount;
			long i = 0;
			foreach (var assignment in assignments)
			{
				if (!assignment.IsOpen || assignment.Submitted) continue;
				var time = (assignment.DueTime - now);
				// Time left until the due time: 1 day, 3 hours and 5 minutes shows as 1日3時間05分. It
				// is computed once per Init, so each right click refreshes it.
				var tooltip = time.ToString(@"d'日'h'時間'mm'分'");
				var item = new ToolStripMenuItem()
				{
					Text = assignment.ToString(),
					ToolTipText = tooltip
				};
				Add(item);
				var info = new ToolStripMenuItem()
				{
					Text = "詳細",
					Tag = assignment.Guid
				};
				info.Click += ShowAssignmentInformation;
				item.Add(info);
				var submitted = new ToolStripMenuItem()
				{
					Text = "提出済みにする",
					Tag = assignment.Guid
				};
				submitted.Click += SetAssignmentSubmitted;
				item.Add(submitted);
				// Its Tag holds the Guid that ChangeRemindTime reads back through OwnerItem from
				// each choice below it.
				var reminder = new ToolStripMenuItem()
				{
					Text = "リマインダー",
					Tag = assignment.Guid
				};
				item.Add(reminder);
				foreach (RemindTime remindTime in Enum.GetValues(typeof(RemindTime)))
				{
					// Each choice carries its RemindTime in Tag, and the assignment's current
					// choice is checked.
					var item_reminder = new ToolStripMenuItem()
					{
						Text = remindTime.ToString<DisplayRepresentationAttribute>(),
						Checked = assignment.Remind == remindTime,
						Tag = remindTime
					};
					item_reminder.Click += ChangeRemindTime;
					reminder.Add(item_reminder);
				}
				if (assignment.IsUserAssigned)
				{
					// Only user-added assignments get a delete entry. It carries the whole
					// Assignment, because the confirmation shows the lecture and the name.
					var delete = new ToolStripMenuItem()
					{
						Text = "削除",
						Tag = assignment
					};
					delete.Click += DeleteAssignment;
					item.Add(delete);
				}
				if (++i >= count) break;
			}
		}
		private void SetAssignmentSubmitted(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem item)
			{
				if (item.Tag is Guid guid) SetAssignmentSubmitted(guid);
			}
		}
		private void SetAssignmentSubmitted(Guid guid) => ConfigManager.SetAssignmentSubmitted(guid);
		private void ChangeRemindTime(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem item)
			{
				// Depends on the structure Init builds: this item's Tag is a RemindTime, and its
				// OwnerItem is the reminder item tagged with the Guid.
				var remindTime = (RemindTime)item.Tag;
				ConfigManager.ChangeRemindTime((Guid)((ToolStripMenuItem)item.OwnerItem).Tag, remindTime);
			}
		}
		private void ShowAssignmentInformation(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem item)
			{
				if (item.Tag is Guid guid) ShowAssignmentInformation(guid);
			}
		}
		private void ShowAssignmentInformation(Guid guid) => Kernel.ShowAssignmentInformation(guid);
		private void DeleteAssignment(object sender, EventArgs e)
		{
			if(sender is ToolStripMenuItem item)
			{
				if (item.Tag is Assignment.Assignment assignment)
				{
					if (assignment.IsUserAssigned) DeleteAssignment(assignment);
				}
			}
		}
		private void DeleteAssignment(Assignment.Assignment assignment)
		{
			// Nothing is deleted unless the user confirms with OK.
			if (MessageBox.Show($"{assignment.Lecture}: {assignment.Name}を削除しますか。", "PandA for Win", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK) return;
			ConfigManager.DeleteAssignment(assignment.Guid);
		}
		private void Clear()
		{
			// Removes every item, assignment entries included, before adding the fixed commands
			// back in order.
			_base.ContextMenuStrip.Items.Clear();
			var show = new ToolStripMenuItem()
			{
				Text = "開く"
			};
			show.Click += Kernel.ShowMainForm;
			Add(show);
			var show_pa = new ToolStripMenuItem()
			{
				Text = "PandAを開く"
			};
			show_pa.Click += Kernel.ShowPandA;
			Add(show_pa);
			var reload = new ToolStripMenuItem()
			{
				Text = "再読み込み"
			};
			reload.Click += (sender, e) => Net.Client.GetAssignments();
			Add(reload);
			var restart = new ToolStripMenuItem()
			{
				Text = "再起動"
			};
			restart.Click += (sender, e) => Kernel.Restart();
			Add(restart);
			var exit = new ToolStripMenuItem()
			{
				Text = "終了"
			};
			// Ends the process directly, with Kernel.EXIT_NORMAL as the exit code.
			exit.Click += (sender, e) => Environment.Exit(Kernel.EXIT_NORMAL);
			Add(exit);
		}
		private void Add(ToolStripItem item) => _base.ContextMenuStrip.Items.Add(item);
		private void AddSeparator() => _base.ContextMenuStrip.Items.Add(new ToolStripSeparator());
		internal void Hide() => _base.Visible = false;
		internal void ShowNotification(string text, string title, ToolTipIcon icon, EventHandler callback, int time)
		{
			// Under Mono a balloon is a window of the thread that shows it: one from a timer thread is never painted nor closed.
			if (ui is not null && System.Threading.SynchronizationContext.Current != ui)
			{
				ui.Post(_ => ShowNotification(text, title, icon, callback, time), null);
				return;
			}
			// Text, title and icon live on the single NotifyIcon, so each call overwrites what the
			// previous call set.
			_base.BalloonTipText = text;
			_base.BalloonTipTitle = title;
			_base.BalloonTipIcon = icon;
			// The callback is attached for this balloon only: a click runs it and then detaches
			// both handlers.
			if (callback is not null)
			{
				_base.BalloonTipClicked += Callback;
				_base.BalloonTipClosed += Closed;
				void Callback(object sender, EventArgs e)
				{
					callback.Invoke(sender, e);
					Closed(sender, e);
				}
				// A balloon closed without a click takes its callback away with it.
				void Closed(object sender, EventArgs e)
				{
					_base.BalloonTipClicked -= Callback;
					_base.BalloonTipClosed -= Closed;
				}
			}
			_base.ShowBalloonTip(time);
		}
	}
}
