/*
 * Tests of reminders and of the settings tab. Reminders are checked in RemindManager's private
 * dictionary, fired by shortening its timer, and followed to the balloon and to each webhook POST.
 * Each setting in the tab is changed through its control, checked in effect, and checked as read
 * back from config.xml by Stored.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using PandA.Api.Assignment;
using PandA.Assignment;
using PandA.Config;
using PandA.Controls;
using PandA.Controls.Configs;
using PandA.Lectures;
using PandA.Net;
using PandA.Reminder;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class ReminderAndSettingsTests(AppFixture app)
{
  private static ConcurrentDictionary<Guid, ReminderItem> Reminders => AppFixture.Field<ConcurrentDictionary<Guid, ReminderItem>>(null, "reminders", typeof(RemindManager));

  /// <summary>The settings as a new start reads them from the config file (retried while a save is under way).</summary>
  private static Config.App.AppConfig Stored()
  {
    // Stored retries while the file fails to parse with InvalidOperationException, which can
    // happen while a save is still being written. If it never succeeds, the last parse error is
    // rethrown instead of the timeout.
    Configuration config = null;
    Exception error = null;
    try
    {
      AppFixture.Eventually(() =>
      {
        try { config = new ConfigSerializer().Deserialize(new System.IO.StringReader(System.IO.File.ReadAllText(System.IO.Path.Combine(AppFixture.ConfigHome, "PandAforWin", "config.xml")))); }
        catch (InvalidOperationException e) { error = e; return false; }
        return true;
      });
    }
    catch (Exception) when (error != null) { throw error; }
    return config.AppConfig;
  }

  private ConfigTab Tab => AppFixture.Field<ConfigTab>(app.MainForm, "configTab");

  /// <summary>
  /// Builds an open user assignment that is due the given span from now.
  /// </summary>
  private static Assignment.Assignment Make(string name, TimeSpan due, RemindTime remind) =>
    new() { Guid = Guid.NewGuid(), IsUserAssigned = true, IsOpen = true, Name = name, Lecture = new Lecture("user", "自習"), DueTime = DateTime.UtcNow + due, Remind = remind };

  [Fact]
  public void DueReminderShowsBalloonAndPostsToEachWebhook()
  {
    // One host that cannot be reached, one that refuses, then one that answers 204 No Content.
    app.Webhook($"http://localhost:1/webhook; {app.Server.Url}/missing; {app.Server.Url}/webhook");
    var before = app.Server.Webhooks.Count;
    // Due in one hour and one second with a 1-hour reminder, so the reminder fires about one
    // second after it is added.
    var assignment = Make("小論文", TimeSpan.FromHours(1) + TimeSpan.FromSeconds(1), RemindTime.H1);
    app.Ui(() => ConfigManager.AddAssignment(assignment));
    Assert.True(Reminders.ContainsKey(assignment.Guid));
    var timer = AppFixture.Field<System.Timers.Timer>(null, "timer", typeof(RemindManager));
    // The check interval is shortened so the reminder fires quickly; it is set back to 20000 in
    // finally.
    timer.Interval = 300;
    try
    {
      // A fired reminder is removed from the dictionary.
      AppFixture.Eventually(() => !Reminders.ContainsKey(assignment.Guid));
      AppFixture.Eventually(() => app.Server.Webhooks.Count > before);
      // The refusing URL produces the error balloon.
      AppFixture.Eventually(() => app.Ui(() => app.TrayIcon.BalloonTipTitle) == "Webhook Error");
      // The balloons, shown from the reminder's timer thread and the webhook's, leave the screen after their time.
      AppFixture.Eventually(() => !AppProcess.HasWindow("小論文: 締切1時間前") && !AppProcess.HasWindow($"{app.Server.Url}/missing returned Forbidden"), 10);
    }
    finally
    {
      timer.Interval = 20000;
    }
    Assert.Contains("/missing returned Forbidden", app.Ui(() => app.TrayIcon.BalloonTipText));
    using var body = JsonDocument.Parse(app.Server.Webhooks.Last());
    var sent = body.RootElement.GetProperty("assignments")[0];
    // remain is 1 because the reminder is for one hour before the due time.
    Assert.Equal(("自習", "小論文", 1, "remind", "alice"), (sent.GetProperty("lecture").GetString(), sent.GetProperty("title").GetString(), sent.GetProperty("remain").GetInt32(),
      body.RootElement.GetProperty("type").GetString(), body.RootElement.GetProperty("username").GetString()));
    // due is sent as Unix seconds; the comparison uses 3 decimal places.
    Assert.Equal((assignment.DueTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds, sent.GetProperty("due").GetDouble(), 3);
    Assert.Equal(Kernel.Version.Major, body.RootElement.GetProperty("version").GetProperty("major").GetInt32());
    Assert.True(body.RootElement.GetProperty("nonce").GetUInt64() > 0);
    app.Ui(() => ConfigManager.DeleteAssignment(assignment.Guid));
    app.Webhook("");
  }

  [Fact]
  public void BalloonSaysWhatIsDue()
  {
    // Due in 13 hours with a 12-hour reminder, so the reminder fires in about one hour, hence the
    // 59 to 61 minute range.
    Assert.True(RemindManager.AddReminder(Guid.NewGuid(), "自習", "小論文", DateTime.UtcNow.AddHours(13), RemindTime.H12));
    var item = Reminders.Values.Single(r => r.Message.StartsWith("小論文"));
    Assert.Equal(("小論文: 締切12時間前", "自習"), (item.Message, item.Title));
    Assert.InRange(item.TimeToRemind, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
    RemindManager.DeleteReminder(Reminders.Single(r => r.Value.Message.StartsWith("小論文")).Key);
  }

  [Fact]
  public void PastOrNoReminderIsNotKept()
  {
    var guid = Guid.NewGuid();
    // Due in 30 minutes, so a 1-hour reminder would lie in the past and is refused.
    Assert.False(RemindManager.AddReminder(guid, "自習", "過去", DateTime.UtcNow.AddMinutes(30), RemindTime.H1));
    // RemindTime.None is accepted, but no reminder is kept.
    Assert.True(RemindManager.AddReminder(guid, "自習", "なし", DateTime.UtcNow.AddDays(3), RemindTime.None));
    Assert.False(Reminders.ContainsKey(guid));
  }

  [Fact]
  public void SubmittedDeletedOrChangedAssignmentChangesItsReminder()
  {
    var assignment = Make("演習", TimeSpan.FromDays(5), RemindTime.H24);
    app.Ui(() => ConfigManager.AddAssignment(assignment));
    // Changing the reminder moves it to 48 hours before the due time.
    app.Ui(() => ConfigManager.ChangeRemindTime(assignment.Guid, RemindTime.H48));
    Assert.Equal(assignment.DueTime.AddHours(-48), Reminders[assignment.Guid].TimeToRemind);
    app.Ui(() => ConfigManager.SetAssignmentSubmitted(assignment.Guid));
    Assert.False(Reminders.ContainsKey(assignment.Guid));
    var other = Make("別の演習", TimeSpan.FromDays(5), RemindTime.H24);
    app.Ui(() => ConfigManager.AddAssignment(other));
    app.Ui(() => ConfigManager.DeleteAssignment(other.Guid));
    Assert.False(Reminders.ContainsKey(other.Guid));
    app.Ui(() => ConfigManager.DeleteAssignment(assignment.Guid));
  }

  [Fact]
  public void MaxCountLimitsTheTrayAndIsSaved()
  {
    var max = app.Ui(() => Tab.Controls.OfType<ExtendedNumericUpDown>().Single());
    // The digits can be read on the screen, left of the up/down buttons: something dark lies there.
    app.Show(Tab);
    // The rectangle is inset by 3 pixels and leaves 24 pixels on the right for the up/down
    // buttons.
    var box = app.Ui(() => max.RectangleToScreen(new System.Drawing.Rectangle(3, 3, max.Width - 24, max.Height - 6)));
    // ImageMagick grabs that screen area in gray; fx:minima is its darkest value between 0 and 1,
    // and a value below 0.5 means digits are drawn there.
    AppFixture.Eventually(() => double.Parse(AppProcess.Run("import", $"-window root -crop {box.Width}x{box.Height}+{box.X}+{box.Y} -colorspace gray -format %[fx:minima] info:"), System.Globalization.CultureInfo.InvariantCulture) < 0.5, 5);
    app.Ui(() => app.MainForm.Close());
    app.Ui(() => max.Value = 1);
    // With a maximum of 1, exactly one tray entry has a drop-down.
    Assert.Single(app.Ui(() => app.TrayIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Where(i => i.DropDownItems.Count > 0).ToList()));
    Assert.Equal(1, Stored().MaxCount);
    app.Ui(() => max.Value = 0);
    // With 0, every open, unsubmitted assignment gets an entry, so 0 means no limit.
    Assert.Equal(ConfigManager.Assignments.Count(a => a.IsOpen && !a.Submitted), app.Ui(() => app.TrayIcon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Count(i => i.DropDownItems.Count > 0)));
  }

  [Fact]
  public void DefaultRemindTimeGoesToNewAssignmentsAndIsSaved()
  {
    // The combo is picked by its Top position, here the default remind time combo.
    var combo = app.Ui(() => Tab.Controls.OfType<ComboBox>().Single(c => c.Top == 150));
    app.Ui(() => combo.SelectedIndex = combo.Items.Cast<DefaultRemindTimeItem>().ToList().FindIndex(i => i.DefaultRemindTime == RemindTime.H48));
    // A new Assignment takes its reminder from the default just set.
    Assert.Equal(RemindTime.H48, new Assignment.Assignment().Remind);
    Assert.Equal(RemindTime.H48, (RemindTime)Stored().DefaultRemindTime);
    app.Ui(() => combo.SelectedIndex = combo.Items.Cast<DefaultRemindTimeItem>().ToList().FindIndex(i => i.DefaultRemindTime == RemindTime.H24));
  }

  [Fact]
  public void AutoReloadIntervalChangesAtOnceAndIsSaved()
  {
    var combo = app.Ui(() => Tab.Controls.OfType<ComboBox>().Single(c => c.Top == 200));
    var timer = AppFixture.Field<System.Timers.Timer>(null, "timer", typeof(AutoReloadManager));
    var before = ConfigManager.AutoReload;
    app.Ui(() => combo.SelectedIndex = combo.Items.Cast<AutoReloadItem>().ToList().FindIndex(i => i.AutoReloadType == AutoReloadType.H6));
    // H6 is applied to the timer at once: 6 × 60 × 60 × 1000 = 21,600,000 ms.
    Assert.Equal(6 * 60 * 60 * 1000, timer.Interval);
    Assert.Equal(AutoReloadType.H6, (AutoReloadType)Stored().AutoReload);
    app.Ui(() => combo.SelectedIndex = combo.Items.Cast<AutoReloadItem>().ToList().FindIndex(i => i.AutoReloadType == before));
  }

  [Fact]
  public void WebhookUrlIsSavedWhenTypingStops()
  {
    var box = app.Ui(() => Tab.Controls.OfType<CustomTextBox>().Single());
    app.Ui(() => box.Text = "http://127.0.0.1:9/hook");
    // The URL is not saved while typing is still going on.
    Assert.NotEqual("http://127.0.0.1:9/hook", ConfigManager.WebhookUrl);
    // It is saved after typing stops, and Stored confirms it reached the file.
    AppFixture.Eventually(() => ConfigManager.WebhookUrl == "http://127.0.0.1:9/hook");
    Assert.Equal("http://127.0.0.1:9/hook", Stored().WebhookUrl);
    app.Webhook("");
  }
}
