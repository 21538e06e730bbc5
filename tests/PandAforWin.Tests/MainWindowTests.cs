/*
 * Tests of the main window: the close command hides it until the tray reopens it; clearing
 * assignment data drops user state and fetches the assignments again; the version dialog opens;
 * and the auto-reload timer fetches new server items.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LmsServer;
using PandA.Config;
using PandA.Net;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class MainWindowTests(AppFixture app)
{
  [Fact]
  public void CloseHidesTheWindowAndTheTrayShowsItAgain()
  {
    app.Ui(() => Kernel.ShowMainForm());
    // Waits until the OS reports a window with the application title.
    AppFixture.Eventually(() => AppProcess.HasWindow("PandA for Win"));
    app.Ui(() => app.Menu("ファイル", "閉じる").PerformClick());
    // A fixed wait, so the check does not see the window before the close has been handled.
    System.Threading.Thread.Sleep(1000);
    Assert.False(AppProcess.HasWindow("PandA for Win"));
    app.Ui(() => app.TrayIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "開く").PerformClick());
    AppFixture.Eventually(() => AppProcess.HasWindow("PandA for Win"));
    app.Ui(() => app.MainForm.Close());
  }

  [Fact]
  public void DeletingAssignmentDataClearsThenFetchesAgain()
  {
    var guid = new Guid(TestData.Report);
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, true, Assignment.RemindTime.H1, "メモ"));
    // The confirmation is answered with OK so the deletion goes ahead.
    var dialog = AppFixture.Answer(DialogResult.OK);
    app.Ui(() => app.Menu("ツール", "データ削除", "課題情報削除").PerformClick());
    Assert.Equal("PandA for Win", dialog.Result);
    // After the refetch, the number of non-user assignments must again match the server's.
    AppFixture.Eventually(() => ConfigManager.Assignments.Count(a => !a.IsUserAssigned) == app.Server.Data.Assignments.Count);
    // The refetched report has lost its submitted flag and its memo.
    Assert.Equal((false, null), (ConfigManager.Assignments[guid].Submitted, ConfigManager.Assignments[guid].Comment));
  }

  [Fact]
  public void VersionInformationShowsTheVersion()
  {
    var dialog = AppFixture.Answer(DialogResult.OK);
    app.Ui(() => app.Menu("ヘルプ", "バージョン情報").PerformClick());
    Assert.Equal("PandA for Win", dialog.Result);
  }

  [Fact]
  public void AutoReloadFetchesAgainAtTheInterval()
  {
    var guid = Guid.NewGuid();
    app.Server.Data.Assignments.Add(new Item { Id = guid.ToString(), Site = TestData.Site3, Title = "自動取得", Due = DateTime.UtcNow.AddDays(5) });
    var timer = AppFixture.Field<System.Timers.Timer>(null, "timer", typeof(AutoReloadManager));
    var interval = timer.Interval;
    // The interval is shortened to 300 ms so the next reload comes quickly, and it is set back
    // afterwards.
    timer.Interval = 300;
    // The indexer is expected to return null until the item has been fetched.
    AppFixture.Eventually(() => ConfigManager.Assignments[guid] != null);
    timer.Interval = interval;
    app.Ui(() => ConfigManager.DeleteAssignment(guid));
    app.Server.Data.Assignments.RemoveAll(a => a.Id == guid.ToString());
  }
}
