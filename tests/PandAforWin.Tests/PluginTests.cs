/*
 * Tests for PluginManager and for two plugin types defined here. They cover loading the example
 * plugin at start-up, passing newly fetched assignments and fired reminders to it (observed
 * through app.Toasts), MIME types and border colours supplied by a plugin, refusal of an unmet
 * version requirement, an error toast for a broken file, and the version comparison rules. Load
 * calls the private LoadPlugin(Type) overload by reflection and returns whether loading succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LmsServer;
using PandA.Assignment;
using PandA.Config;
using PandA.Controls.Timetable;
using PandA.Lectures;
using PandA.Plugins;
using PandA.Plugins.Interface;
using PandA.Plugins.Versions;
using PandA.Utils;
using Xunit;

namespace PandA.Tests;

/// <summary>
/// A plugin providing one extra MIME type and a border colour for level 2 only. Its GUID identifies
/// it to PluginManager, as the Unload call and the list checks below show.
/// </summary>
[System.Runtime.InteropServices.Guid("6f1d3c1e-2b7a-4d59-9a43-1f5e8c2b7d10")]
public class MimeAndColourPlugin : IPlugin, IMimeProvider, IColorGetter
{
  public string Name => "MimeAndColour";
  public string Description => "";
  public IEnumerable<ToolStripItem> Menu => [];
  public Icon Icon => null;
  public void Initialize() { }
  public void Terminate() { }
  public IEnumerable<MimeType> GetMimeTypes() => [new MimeType("text/x-panda", ".panda", "パンダ", "パンダ ファイル")];
  /// <summary>
  /// Returning null leaves the other levels to the default colours, as the red border for one hour
  /// shows.
  /// </summary>
  public Color? GetBorderColor(int level) => level == 2 ? Color.Purple : null;
  public Color? GetBackColor(int level) => null;
}

/// <summary>
/// Requires a plugin version greater than 99.0, so loading has to fail. Its own GUID keeps it
/// distinct from its base class.
/// </summary>
[RequirePluginVersion(RequirementType.GreaterThan, "99.0"), System.Runtime.InteropServices.Guid("0b8e2a57-96c4-4f0e-8d1a-3c7b5e9f2a64")]
public class TooNewPlugin : MimeAndColourPlugin { }

[Collection("App")]
public class PluginTests(AppFixture app)
{
  private static bool Load(Type type) => (bool)typeof(PluginManager).GetMethod("LoadPlugin", BindingFlags.NonPublic | BindingFlags.Static, null, [typeof(Type)], null).Invoke(null, [type]);

  [Fact]
  public void ExamplePluginIsLoadedAtStartAndItsTaskRuns()
  {
    var example = Assert.Single(PluginManager.Plugins, p => p.Name == "Example");
    Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins", "PandAforWin.ExamplePlugin.dll"), example.Assembly.Location);
    app.Webhook("http://127.0.0.1:9/hook");
    // The private static clock is set directly instead of waiting for it, ahead of the example
    // plugin's task. The task is then expected to post a toast with the unsubmitted count and the
    // webhook.
    typeof(PluginManager).GetField("clock", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 58UL);
    var count = ConfigManager.Assignments.Count(a => !a.Submitted);
    AppFixture.Eventually(() => app.Toasts.Contains($"未提出課題: {count}件 (Webhook: http://127.0.0.1:9/hook)"));
    app.Webhook("");
  }

  [Fact]
  public void NewlyFetchedAssignmentsGoToThePlugin()
  {
    var guid = Guid.NewGuid();
    app.Server.Data.Assignments.Add(new Item { Id = guid.ToString(), Site = TestData.Site3, Title = "プラグイン向け", Due = new DateTime(2030, 1, 2, 3, 4, 0, DateTimeKind.Utc) });
    app.Ui(() => Net.Client.GetAssignments());
    // The toast holds the site's lecture name, the title and the due time in local time formatted
    // as yyyy/MM/dd HH:mm.
    AppFixture.Eventually(() => app.Toasts.Contains($"プログラミング演習: プラグイン向け ({new DateTime(2030, 1, 2, 3, 4, 0, DateTimeKind.Utc).ToLocalTime():yyyy/MM/dd HH:mm})"));
    // Only new assignments reach the plugin: nothing after the new toast may mention the existing
    // report.
    Assert.DoesNotContain("レポート1 (", app.Toasts.Substring(app.Toasts.LastIndexOf("プラグイン向け")));
    app.Server.Data.Assignments.RemoveAll(a => a.Id == guid.ToString());
    app.Ui(() => ConfigManager.DeleteAssignment(guid));
  }

  [Fact]
  public void FiredRemindersGoToThePlugin()
  {
    // Due in one hour and one second with a 1-hour reminder, so the reminder becomes due about a
    // second from now.
    var assignment = new Assignment.Assignment { Guid = Guid.NewGuid(), IsUserAssigned = true, IsOpen = true, Name = "締切間近", Lecture = new Lecture("user", "自習"), DueTime = DateTime.UtcNow.AddHours(1).AddSeconds(1), Remind = RemindTime.H1 };
    app.Ui(() => ConfigManager.AddAssignment(assignment));
    AppFixture.Method(null, "CheckList", typeof(Reminder.RemindManager));
    // CheckList is called directly on each poll, with a longer limit of 10.
    AppFixture.Eventually(() => { AppFixture.Method(null, "CheckList", typeof(Reminder.RemindManager)); return app.Toasts.Contains("自習: 締切間近 ("); }, 10);
    // A reminder toast carries リマインダー within 30 characters before the title.
    Assert.Contains("リマインダー", app.Toasts.Substring(app.Toasts.LastIndexOf("締切間近") - 30));
    app.Ui(() => ConfigManager.DeleteAssignment(assignment.Guid));
  }

  [Fact]
  public void MimeTypesAndBorderColourComeFromPlugins()
  {
    Assert.True(Load(typeof(MimeAndColourPlugin)));
    var guid = typeof(MimeAndColourPlugin).GUID;
    try
    {
      Assert.Equal("パンダ", MimeType.FromMimeType("text/x-panda", PluginManager.CustomMimes).ShortName);
      var cell = app.Ui(() => new LectureCell());
      app.Ui(() => cell.SetPressingColor(TimeSpan.FromDays(6)));
      // Six days remaining maps to level 2, which this plugin colours purple; one hour gets the
      // default red.
      Assert.Equal(Color.Purple, app.Ui(() => cell.FlatAppearance.BorderColor));
      app.Ui(() => cell.SetPressingColor(TimeSpan.FromHours(1)));
      Assert.Equal(Color.Red, app.Ui(() => cell.FlatAppearance.BorderColor));
    }
    finally
    {
      // Unloaded in finally so the plugin's colours and MIME type do not reach other tests.
      PluginManager.Unload(guid);
    }
  }

  [Fact]
  public void PluginWhoseRequiredVersionIsNotMetIsNotLoaded()
  {
    Assert.False(Load(typeof(TooNewPlugin)));
    Assert.DoesNotContain(PluginManager.Plugins, p => p.Guid == typeof(TooNewPlugin).GUID);
  }

  [Fact]
  public void FileThatIsNoAssemblyShowsPluginErrorToast()
  {
    var path = Path.Combine(AppFixture.ConfigHome, "broken.dll");
    File.WriteAllText(path, "not an assembly");
    // Uses the public overload that takes a file path.
    PluginManager.LoadPlugin(path);
    Assert.Contains($"[toast] プラグイン エラー", app.Toasts);
    Assert.Contains($"[toast] {path}", app.Toasts);
  }

  [Theory]
  [InlineData(RequirementType.EqualTo, "1.2", true)]
  [InlineData(RequirementType.GreaterThan, "1.2", false)]
  [InlineData(RequirementType.GreaterThanOrEqualTo, "1.2", true)]
  [InlineData(RequirementType.LessThan, "1.3", true)]
  [InlineData(RequirementType.LessThanOrEqualTo, "1.1", false)]
  public void RequireVersionRules(RequirementType requirement, string version, bool met)
  {
    // Each plugin's own version is 1.2. RequirePluginVersion checks the first argument and
    // RequireAssemblyVersion the second; for example, GreaterThan "1.2" fails because 1.2 is not
    // greater than 1.2.
    Assert.Equal(met, new RequirePluginVersionAttribute(requirement, version).CheckVersion(new Version(9, 9), new Version(1, 2)));
    Assert.Equal(met, new RequireAssemblyVersionAttribute(requirement, version).CheckVersion(new Version(1, 2), new Version(9, 9)));
    // The symbol array follows the enum's order, so (int)requirement picks the matching operator.
    Assert.Equal($"plugin version {new[] { "=", ">", ">=", "<", "<=" }[(int)requirement]} {version}", new RequirePluginVersionAttribute(requirement, version).ToString());
  }
}
