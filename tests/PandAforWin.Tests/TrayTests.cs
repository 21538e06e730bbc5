/*
 * Checks the tray icon: its tooltip count of unsubmitted assignments, the fixed top menu items,
 * and the per-assignment submenu with detail, submitted, reminder and, for user-added assignments,
 * delete entries. Each test that changes an assignment, adds one, or adds data to the server
 * undoes it at the end, since the app and server are shared across the collection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LmsServer;
using PandA.Assignment;
using PandA.Config;
using PandA.Lectures;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class TrayTests(AppFixture app)
{
  private ToolStripMenuItem[] Items() => app.Ui(() => app.TrayIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().ToArray());

  /// <summary>
  /// Finds an assignment's menu entry by the guid stored as the Tag of its first submenu item.
  /// </summary>
  private ToolStripMenuItem Item(Guid guid) => Items().Single(i => i.DropDownItems.Count > 0 && Equals(i.DropDownItems[0].Tag, guid));

  /// <summary>
  /// Mirrors the tooltip's count: open assignments not marked submitted.
  /// </summary>
  private static int Unsubmitted => ConfigManager.Assignments.Count(a => a.IsOpen && !a.Submitted);

  [Fact]
  public void TooltipCountsUnsubmittedAndMenuListsEachAssignment()
  {
    app.Ui(() => ConfigManager.MaxCount = 0);
    Assert.Equal($"PandA for Win: {Unsubmitted}件の未提出課題", app.Ui(() => app.TrayIcon.Text));
    Assert.Equal(["開く", "PandAを開く", "再読み込み", "再起動", "終了"], Items().Take(5).Select(i => i.Text));
    app.Ui(() => Items()[1].PerformClick());
    // The second item opens the portal root in the browser, seen as a line in the browser log.
    AppFixture.Eventually(() => System.IO.File.Exists(AppFixture.BrowserLog) && System.IO.File.ReadAllText(AppFixture.BrowserLog).Contains(app.Server.Url + "/portal\n"));
    var report = ConfigManager.Assignments[new Guid(TestData.Report)];
    var item = Item(report.Guid);
    Assert.Equal(report.ToString(), item.Text);
    Assert.Equal(["詳細", "提出済みにする", "リマインダー"], item.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
    var reminders = ((ToolStripMenuItem)item.DropDownItems[2]).DropDownItems.Cast<ToolStripMenuItem>();
    // The reminder submenu offers one item per RemindTime value, and the checked one matches the
    // assignment's Remind.
    Assert.Equal(Enum.GetValues(typeof(RemindTime)).Length, reminders.Count());
    Assert.Equal(report.Remind, (RemindTime)reminders.Single(r => r.Checked).Tag);
  }

  [Fact]
  public void SubmittedAndReminderItemsChangeTheAssignment()
  {
    var guid = new Guid(TestData.Exercise);
    var reminder = (ToolStripMenuItem)Item(guid).DropDownItems[2];
    app.Ui(() => reminder.DropDownItems.Cast<ToolStripMenuItem>().Single(r => (RemindTime)r.Tag == RemindTime.H48).PerformClick());
    Assert.Equal(RemindTime.H48, ConfigManager.Assignments[guid].Remind);

    var before = Unsubmitted;
    app.Ui(() => Item(guid).DropDownItems[1].PerformClick());
    Assert.True(ConfigManager.Assignments[guid].Submitted);
    // Marking one assignment submitted lowers the tooltip's count by exactly one.
    Assert.Equal($"PandA for Win: {before - 1}件の未提出課題", app.Ui(() => app.TrayIcon.Text));
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, false, RemindTime.H24, null));
  }

  [Fact]
  public void DetailOpensTimetableTabOnThatAssignmentWithOrWithoutAPeriod()
  {
    // A user-added assignment whose lecture has no timetable period, so its period label comes out
    // empty.
    var added = new Assignment.Assignment { Guid = Guid.NewGuid(), IsUserAssigned = true, IsOpen = true, Name = "自分の課題", Lecture = new Lecture("自習".GetHashCode().ToString("X"), "自習"), DueTime = DateTime.UtcNow.AddDays(2) };
    app.Ui(() => ConfigManager.AddAssignment(added));
    var tabs = app.Ui(() => app.MainForm.Controls.OfType<TabControl>().Single());
    string Text(string label) => app.Ui(() => AppFixture.Field<Label>(tabs.SelectedTab, label).Text);
    // Covers a lecture with a period (Friday 5), the user-added lecture, and the intensive
    // lecture, whose 集中 prefix gives no period.
    foreach (var (guid, lecture, period, name) in new[] { (new Guid(TestData.Program), "プログラミング演習", "金5", "課題プログラム"), (added.Guid, "自習", "", "自分の課題"), (new Guid(TestData.Intensive), "特論", "", "特論レポート") })
    {
      // The detail item shows the main window, switches to the timetable tab and fills its labels
      // for that assignment.
      app.Ui(() => Item(guid).DropDownItems[0].PerformClick());
      Assert.True(app.Ui(() => app.MainForm.Visible));
      Assert.Equal("時間割", app.Ui(() => tabs.SelectedTab.Text));
      Assert.Equal((lecture, period, name), (Text("lb_name"), Text("lb_period"), Text("lb_unsubmitted_name")));
    }
    app.Ui(() => { ConfigManager.DeleteAssignment(added.Guid); app.MainForm.Close(); });
  }

  [Fact]
  public void DeleteRemovesUserAddedAssignment()
  {
    var added = new Assignment.Assignment { Guid = Guid.NewGuid(), IsUserAssigned = true, IsOpen = true, Name = "自分の課題", Lecture = new Lecture("user", "自習"), DueTime = DateTime.UtcNow.AddDays(2) };
    app.Ui(() => ConfigManager.AddAssignment(added));
    var delete = Item(added.Guid).DropDownItems.Cast<ToolStripItem>().Last();
    Assert.Equal("削除", delete.Text);
    // The confirmation is answered OK; the dialog's reported title is checked below.
    var dialog = AppFixture.Answer(DialogResult.OK);
    app.Ui(() => delete.PerformClick());
    Assert.Equal("PandA for Win", dialog.Result);
    // A deleted assignment is no longer found, and the indexer returns null.
    Assert.Null(ConfigManager.Assignments[added.Guid]);
  }

  [Fact]
  public void ReloadFetchesAgain()
  {
    var guid = Guid.NewGuid();
    app.Server.Data.Assignments.Add(new Item { Id = guid.ToString(), Site = TestData.Site2, Title = "追加課題", Due = DateTime.UtcNow.AddDays(5) });
    app.Ui(() => Items().Single(i => i.Text == "再読み込み").PerformClick());
    // The new assignment appears only after the reload completes, so the test polls.
    AppFixture.Eventually(() => ConfigManager.Assignments[guid] != null);
    app.Ui(() => ConfigManager.DeleteAssignment(guid));
    app.Server.Data.Assignments.RemoveAll(a => a.Id == guid.ToString());
  }
}
