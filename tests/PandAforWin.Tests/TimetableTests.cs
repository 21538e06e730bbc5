/*
 * Exercises the timetable tab of the shared main window: the grid of lecture cells for the current
 * term, the transposed layout setting, the detail panel filled when a cell is clicked, and the
 * announcement, resource, assignment and zoom buttons on that panel. Dialogs are answered through
 * AppFixture.Answer, whose callback drives file and folder pickers, and finished downloads are
 * detected through the tray icon's balloon. The last test checks the border colour a cell picks
 * for the time remaining.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PandA.Assignment;
using PandA.Config;
using PandA.Controls.Announcements;
using PandA.Controls.Resource;
using PandA.Controls.Timetable;
using PandA.Lectures;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class TimetableTests(AppFixture app)
{
  private TimetableTab Tab => AppFixture.Field<TimetableTab>(app.MainForm, "timetableTab");
  private LectureCell[,] Cells => AppFixture.Field<LectureCell[,]>(Tab, "cells");
  private string Text(string field) => app.Ui(() => AppFixture.Field<Control>(Tab, field).Text);

  /// <summary>
  /// Polls until an enabled cell carries the site id before clicking it, so the detail panel is
  /// filled for that lecture.
  /// </summary>
  private void Open(string site)
  {
    app.Show(Tab);
    AppFixture.Eventually(() => app.Ui(() => Cells.Cast<LectureCell>().Any(c => c.Enabled && c.Id == site)));
    app.Ui(() => Cells.Cast<LectureCell>().Single(c => c.Enabled && c.Id == site).PerformClick());
  }

  private void Press(string button) => app.Ui(() => AppFixture.Field<Button>(Tab, button).PerformClick());

  [Fact]
  public void GridPlacesLecturesOfThisTermWithColourAndTooltip()
  {
    var cells = Cells;
    Assert.Equal(LecturePeriod.CurrentTermObject.ToString(), Text("term"));
    // The grid is indexed by day then period from zero: Monday 1 is [0,0], Tuesday 3 is [1,2],
    // Friday 5 is [4,4].
    Assert.Equal(("情報学基礎", "線形代数", "プログラミング演習"), app.Ui(() => (cells[0, 0].Text, cells[1, 2].Text, cells[4, 4].Text)));
    Assert.Equal(22, app.Ui(() => cells.Cast<LectureCell>().Count(c => !c.Enabled)));
    var report = ConfigManager.Assignments[new Guid(TestData.Report)];
    // The tooltip is read from Kernel's static toolTip field; only the first three characters are
    // compared because the remaining time is computed twice at slightly different moments.
    Assert.Equal(new RemainItem(report.DueTime - DateTime.UtcNow).ToString().Substring(0, 3), app.Ui(() => AppFixture.Field<ToolTip>(null, "toolTip", typeof(Kernel)).GetToolTip(cells[0, 0])).Substring(0, 3));
  }

  [Fact]
  public void KulasisLayoutTransposesAndIsSaved()
  {
    var radios = app.Ui(() => AppFixture.Field<GroupBox>(Tab, "gb_layout").Controls.OfType<RadioButton>().ToArray());
    app.Ui(() => radios.Single(r => r.Text == "KULASIS").Checked = true);
    Assert.Equal(TimetableLayout.Kulasis, ConfigManager.TimetableLayout);
    // The transposed layout swaps the indices, putting Tuesday 3 at [2,1].
    Assert.Equal("線形代数", app.Ui(() => Cells[2, 1].Text));
    var again = app.Ui(() => new TimetableTab());
    Assert.True(app.Ui(() => AppFixture.Field<GroupBox>(again, "gb_layout").Controls.OfType<RadioButton>().Single(r => r.Checked).Text == "KULASIS"));
    app.Ui(() => radios.Single(r => r.Text == "標準").Checked = true);
    Assert.Equal("線形代数", app.Ui(() => Cells[1, 2].Text));
  }

  [Fact]
  public void ClickingCellShowsLectureAndItsUnsubmittedAssignments()
  {
    Open(TestData.Site1);
    Assert.Equal(("情報学基礎", "月1", "レポート1"), (Text("lb_name"), Text("lb_period"), Text("lb_unsubmitted_name")));
    // The instructions' HTML tags are stripped to plain text.
    Assert.Equal("A4で2枚以内。", Text("lb_unsubmitted_instructions"));
    Press("next");
    Assert.Equal("レポート2", Text("lb_unsubmitted_name"));
    Press("previous");
    Press("submit");
    Assert.True(ConfigManager.Assignments[new Guid(TestData.Report)].Submitted);
    // Undoes the submit so the assignment stays unsubmitted for later tests.
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(TestData.Report), false, RemindTime.H24, null));
  }

  [Fact]
  public void AnnouncementsListAndDetail()
  {
    Open(TestData.Site2);
    var none = AppFixture.Answer(DialogResult.OK);
    Press("open_announcements");
    // Site2 has no announcements, so a message dialog appears in place of a list; the answered
    // dialog reports the lecture name.
    Assert.Equal("線形代数", none.Result);

    Open(TestData.Site1);
    Press("open_announcements");
    AppFixture.Eventually(() => app.Ui(() => Application.OpenForms.OfType<AnnouncementsForm>().Any()));
    var list = app.Ui(() => Application.OpenForms.OfType<AnnouncementsForm>().Single());
    var table = AppFixture.Field<DataGridView>(list, "table");
    Assert.Equal("休講のお知らせ", app.Ui(() => table.Rows[0].Cells[0].Value));
    // Calls the grid's protected OnCellContentClick for column 2 of the first row, as a click on
    // that cell would, to open the detail form.
    app.Ui(() => AppFixture.Method(table, "OnCellContentClick", new DataGridViewCellEventArgs(2, 0)));
    var detail = app.Ui(() => Application.OpenForms.OfType<AnnouncementForm>().Single());
    Assert.Contains(app.Ui(() => detail.Controls.OfType<TextBox>().Select(t => t.Text).ToList()), t => t.Contains("12月21日は休講です。"));
    app.Ui(() => { detail.Close(); list.Close(); });
  }

  [Fact]
  public void ResourcesListSaveAndDownloadAll()
  {
    Open(TestData.Site2);
    var none = AppFixture.Answer(DialogResult.OK);
    Press("open_resources");
    Assert.Equal("線形代数", none.Result);

    Open(TestData.Site1);
    Press("open_resources");
    AppFixture.Eventually(() => app.Ui(() => Application.OpenForms.OfType<ContentsForm>().Any()));
    var form = app.Ui(() => Application.OpenForms.OfType<ContentsForm>().Single());
    var table = AppFixture.Field<DataGridView>(form, "table");
    Assert.Equal(("第1回.txt", "テキスト"), app.Ui(() => ((string)table.Rows[0].Cells[1].Value, (string)table.Rows[0].Cells[2].Value)));

    var file = Path.Combine(AppFixture.ConfigHome, "saved.txt");
    // The callback fills the save dialog's second combo box with the target path and presses Save.
    var save = AppFixture.Answer(DialogResult.None, dialog =>
    {
      AssignmentTabTests.Walk(dialog).OfType<ComboBox>().ElementAt(1).Text = file;
      AssignmentTabTests.Walk(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
    });
    // Column 5 of the first row triggers the save for that file.
    app.Ui(() => AppFixture.Method(table, "OnCellContentClick", new DataGridViewCellEventArgs(5, 0)));
    Assert.Equal("保存", save.Result);
    // The balloon comes once the file is written and closed.
    AppFixture.Eventually(() => app.Ui(() => app.TrayIcon.BalloonTipTitle) == "ダウンロード完了");
    Assert.Equal("第1回の資料です。\n", File.ReadAllText(file));

    // The folder picker is answered by selecting its first tree node and pressing OK.
    var pick = AppFixture.Answer(DialogResult.None, dialog =>
    {
      var tree = AssignmentTabTests.Walk(dialog).OfType<TreeView>().Single();
      tree.SelectedNode = tree.Nodes[0];
      AssignmentTabTests.Walk(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
    });
    app.Ui(() => AssignmentTabTests.Walk(form).OfType<Button>().Single(b => b.Text == "一括ダウンロード").PerformClick());
    Assert.Equal("Browse For Folder", pick.Result);
    // After the bulk download the balloon text holds the folder the files were written to.
    AppFixture.Eventually(() => app.Ui(() => app.TrayIcon.BalloonTipTitle == "ダウンロード完了" && Directory.Exists(app.TrayIcon.BalloonTipText)));
    var all = Path.Combine(app.Ui(() => app.TrayIcon.BalloonTipText), "第1回.txt");
    Assert.Equal("第1回の資料です。\n", File.ReadAllText(all));
    File.Delete(all);
    app.Ui(() => form.Close());
  }

  [Fact]
  public void AssignmentsAndZoomLinksGoToTheBrowser()
  {
    Open(TestData.Site3);
    Press("open_assignment");
    // The assignment button must lead to the site's -asn page, as seen in the browser log.
    AppFixture.Eventually(() => File.Exists(AppFixture.BrowserLog) && File.ReadAllText(AppFixture.BrowserLog).Contains($"/portal/site/{TestData.Site3}/page/{TestData.Site3}-asn"));
    Press("open_zoom");
    AppFixture.Eventually(() => File.ReadAllText(AppFixture.BrowserLog).Contains($"{app.Server.Url}/access/basiclti/site/{TestData.Site3}/zoom"));
  }

  [Theory]
  [InlineData(0.5, "Red")]
  [InlineData(1, "Gold")]
  [InlineData(4.9, "Gold")]
  [InlineData(5, "LimeGreen")]
  [InlineData(14, "Black")]
  public void PressingColourThresholds(double days, string colour)
  {
    var cell = app.Ui(() => new LectureCell());
    app.Ui(() => cell.SetPressingColor(TimeSpan.FromDays(days)));
    Assert.Equal(Color.FromName(colour), app.Ui(() => cell.FlatAppearance.BorderColor));
  }
}
