/*
 * Checks what signing in leaves behind in the shared app and on disk, and runs separate app
 * processes against a chosen server URL for a wrong password, an unreachable server and a restart
 * from a saved config. The restart test edits shared assignment state first and restores it at the
 * end. The last test calls Assignments.Merge directly with no server.
 */
using System;
using System.IO;
using System.Linq;
using PandA.Assignment;
using PandA.Config;
using PandA.Lectures;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class SignInTests(AppFixture app)
{
  [Fact]
  public void FirstRunLearnsLecturesFromPortalPageAndStoresAssignments()
  {
    Assert.Equal(["情報学基礎", "線形代数", "プログラミング演習", "統計学"], new[] { TestData.Site1, TestData.Site2, TestData.Site3, "2025-110-0006-000" }.Select(id => Lecture.LectureNames[id]));
    // This site's title has no term bracket, so it is not taken as a lecture.
    Assert.False(Lecture.LectureNames.ContainsKey("2026-999-0005-000"));
    var period = Lecture.LectureTime[TestData.Site3];
    // Site3's title uses 金 and a full-width ５, which must come out as Friday and period 5.
    Assert.Equal((DayOfWeek.Friday, 5, LecturePeriod.CurrentTermObject), (period.OpenDayOfWeek.Value, period.Period, period.TermInfo));
    Assert.Contains(new TermObject(2025, Terms.First), LecturePeriod.TermList);

    var stored = File.ReadAllText(Path.Combine(AppFixture.ConfigHome, "PandAforWin", "config.xml"));
    Assert.Contains(TestData.Program, stored);
    Assert.Contains("day=\"fri\" period=\"5\"", stored);
    // The stored config must not hold the password as plain text.
    Assert.DoesNotContain("alice-pw", stored);
  }

  [Fact]
  public void WrongPasswordClearsCredentialAndExitsWithAuthenticationError()
  {
    using var process = new AppProcess(AppProcess.Config(app.Server.Url, password: "wrong"));
    Assert.True(AppProcess.ClickButton("エラー", "OK"));
    Assert.True(process.HasExited(20));
    // The process exit code is compared with the low eight bits of the constant.
    Assert.Equal(Kernel.EXIT_ERROR_AUTHENTICATION & 0xff, process.ExitCode);
    Assert.DoesNotContain("<username>alice</username>", File.ReadAllText(process.ConfigPath));
  }

  [Fact]
  public void ServerDownShowsBalloonAndKeepsRunning()
  {
    // FreePort returns a port with no listener, so requests to it cannot connect.
    using var process = new AppProcess(AppProcess.Config("http://127.0.0.1:" + TestData.FreePort()));
    AppFixture.Eventually(() => AppProcess.HasWindow("PandAに接続できませんでした。"));
    Assert.False(process.HasExited(1));
    Assert.Contains("Cannot access to PandA.", process.Log);
  }

  [Fact]
  public void RestartComesBackWithStoredStateAndAssignments()
  {
    var guid = new Guid(TestData.Program);
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, true, RemindTime.H1, "メモ"));
    var stored = File.ReadAllText(Path.Combine(AppFixture.ConfigHome, "PandAforWin", "config.xml"));
    using var process = new AppProcess(stored);
    Configuration config = null;
    AppFixture.Eventually(() =>
    {
      if (!process.Log.Contains("bytes downloaded.")) return false;
      // The config file may be read while still being written; a failed deserialize just means try
      // again.
      try { config = new ConfigSerializer().Deserialize(new StringReader(File.ReadAllText(process.ConfigPath))); }
      catch (InvalidOperationException) { return false; }
      return config.Assignments.Count == app.Server.Data.Assignments.Count;
    });
    var again = config.Assignments.Single(a => a.Guid == guid);
    Assert.Equal((true, RemindTime.H1, "メモ", "alice"), (again.Submitted, again.Remind, again.Comment, config.AppConfig.Credential.Username));
    // Puts the assignment back to its defaults for the other tests sharing the app.
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, false, RemindTime.H24, null));
  }

  [Fact]
  public void MergeKeepsWhatTheUserSetAndAddsNewAssignments()
  {
    var lecture = new Lecture("x", "講義");
    Assignment.Assignment Make(Guid guid) => new() { Guid = guid, Name = "課題", Lecture = lecture, DueTime = DateTime.UtcNow.AddDays(1) };
    var kept = Guid.NewGuid();
    var stored = new Assignments { Make(kept) };
    stored[kept].Submitted = true;
    stored[kept].Remind = RemindTime.H48;
    stored[kept].Comment = "メモ";
    stored[kept].IsUserAssigned = true;

    var added = Guid.NewGuid();
    // The incoming copy of kept carries default user fields; the merge must keep the stored ones
    // and add the unknown guid.
    stored.Merge([Make(kept), Make(added)]);

    Assert.Equal(2, stored.Count);
    var merged = stored[kept];
    Assert.Equal((true, RemindTime.H48, "メモ", true), (merged.Submitted, merged.Remind, merged.Comment, merged.IsUserAssigned));
    Assert.False(stored[added].Submitted);
  }
}
