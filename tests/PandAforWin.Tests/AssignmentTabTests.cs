/*
 * UI tests that drive the assignment tab of the running main form and check the table, the stored
 * assignments, the reminder dictionary and the tray. Private controls are reached by reflection
 * through AppFixture.Field, and every control access is marshalled to the UI thread with app.Ui.
 * Real mouse and keyboard input is sent with xdotool wherever the grid reacts only to genuine
 * input, such as header clicks, cell editing and combo drop-downs. Many tests also change
 * ConfigManager or the fake server's data first, and tests that alter assignments put them back
 * before they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LmsServer;
using PandA.Assignment;
using PandA.Config;
using PandA.Controls;
using PandA.Controls.Assignments;
using PandA.Controls.Calendar;
using Xunit;

namespace PandA.Tests;

/// <summary>
/// Puts the class in the "App" collection, so its tests run one after another and never in parallel
/// with the other classes of that collection, which drive the same application.
/// </summary>
[Collection("App")]
public class AssignmentTabTests(AppFixture app)
{
  /// <summary>
  /// The tab is read again from the main form's private field on each access, not cached.
  /// </summary>
  private AssignmentTab Tab => AppFixture.Field<AssignmentTab>(app.MainForm, "assignmentTab");
  private DataGridView Table => AppFixture.Field<DataGridView>(Tab, "assignmentTable");

  /// <summary>
  /// RemindManager's private static dictionary of scheduled reminders, keyed by assignment Guid; a
  /// key's presence shows that a reminder is pending.
  /// </summary>
  private static System.Collections.Concurrent.ConcurrentDictionary<Guid, Reminder.ReminderItem> Reminders => AppFixture.Field<System.Collections.Concurrent.ConcurrentDictionary<Guid, Reminder.ReminderItem>>(null, "reminders", typeof(Reminder.RemindManager));

  /// <summary>
  /// Column 7 holds the row's InternalAssignmentItem, which is how a row is tied to its assignment;
  /// Single throws if no row or more than one row matches.
  /// </summary>
  private DataGridViewRow Row(string id) => app.Ui(() => Table.Rows.Cast<DataGridViewRow>().Single(r => ((InternalAssignmentItem)r.Cells[7].Value).Guid == new Guid(id)));

  /// <summary>
  /// Titles are sorted so comparisons do not depend on the table's current sort order.
  /// </summary>
  private string[] VisibleTitles() => app.Ui(() => Table.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => (string)r.Cells[1].Value).OrderBy(t => t).ToArray());

  /// <summary>
  /// Checking a radio button raises its change event, which the filter tests rely on; Single throws
  /// if the group has no button with that text.
  /// </summary>
  private void Radio(string box, string text) => app.Ui(() => AppFixture.Field<GroupBox>(Tab, box).Controls.OfType<RadioButton>().Single(r => r.Text == text).Checked = true);

  /// <summary>Clicks on the screen (xdotool) inside the table's cell, dx pixels from its left edge.</summary>
  private void Click(int column, int row, int dx, string click = "click 1")
  {
    // Row -1 gives the column header cell, which the sort test clicks.
    var cell = app.Ui(() => Table.RectangleToScreen(Table.GetCellDisplayRectangle(column, row, false)));
    // A negative dx counts from the right edge: with dx = -8 on a cell at X = 300 that is 100
    // pixels wide, the pointer goes to 392, over the drop-down arrow. The click is always placed
    // at the cell's vertical middle.
    AppProcess.Run("xdotool", $"mousemove {cell.X + (dx < 0 ? cell.Width + dx : dx)} {cell.Y + cell.Height / 2} {click}");
    // Gives the form time to handle the real input before the next check reads its state.
    System.Threading.Thread.Sleep(700);
  }

  /// <summary>Clicks the cell until it is being edited: a click on a cell that is not current only selects it.</summary>
  private void Edit(int column, int row)
  {
    // Gives up after three clicks. The loop only checks that the current cell is on the right row
    // and in edit mode; it does not check the column.
    for (var i = 0; i < 3 && !app.Ui(() => Table.IsCurrentCellInEditMode && Table.CurrentCell.RowIndex == row); i++) Click(column, row, 20);
  }

  /// <summary>
  /// Runs a ツール menu command on the UI thread, with the assignment tab selected first so the
  /// command runs while that tab is in front.
  /// </summary>
  private void Tool(string text) => app.Ui(() =>
  {
    app.MainForm.Controls.OfType<TabControl>().Single().SelectedTab = Tab;
    app.Menu("ツール", text).PerformClick();
  });

  [Fact]
  public void ListShowsStoredAssignments()
  {
    // Checks the cells against the stored report: column 0 is submitted, 1 the title, 2 the
    // lecture, 3 the due time in local time, and 5 the reminder as its integer value.
    var row = Row(TestData.Report);
    var report = ConfigManager.Assignments[new Guid(TestData.Report)];
    Assert.Equal((report.Submitted, "レポート1", "情報学基礎", report.DueTime.ToLocalTime(), (int)report.Remind),
      app.Ui(() => ((bool)row.Cells[0].Value, (string)row.Cells[1].Value, row.Cells[2].Value.ToString(), (DateTime)row.Cells[3].Value, (int)row.Cells[5].Value)));
    // Rows.Count includes hidden rows, so this checks that the table has exactly one row per
    // stored assignment.
    Assert.Equal(ConfigManager.Assignments.Count, app.Ui(() => Table.Rows.Count));
  }

  [Fact]
  public void UpdateFetchesAndMergesKeepingUserState()
  {
    var guid = new Guid(TestData.Program);
    // User-side state (submitted, 12-hour reminder, memo) that the update must not overwrite.
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, true, RemindTime.H12, "済"));
    var added = Guid.NewGuid();
    app.Server.Data.Assignments.Add(new Item { Id = added.ToString(), Site = TestData.Site1, Title = "新しい課題", Due = DateTime.UtcNow.AddDays(4) });
    Tool("更新");
    // The update is asynchronous, so the test waits until the new server item shows up as a row.
    AppFixture.Eventually(() => app.Ui(() => Table.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[1].Value == "新しい課題")));
    var kept = ConfigManager.Assignments[guid];
    Assert.Equal((true, RemindTime.H12, "済"), (kept.Submitted, kept.Remind, kept.Comment));
    // Cleanup removes the item from both the server and the config, then resets the program
    // assignment to unsubmitted, a 24-hour reminder and no memo.
    app.Server.Data.Assignments.RemoveAll(a => a.Id == added.ToString());
    app.Ui(() => ConfigManager.DeleteAssignment(added));
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, false, RemindTime.H24, null));
  }

  [Fact]
  public void FiltersHideRowsAndComeBackInANewTab()
  {
    // Marks the report submitted so the submission filter has something to separate.
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(TestData.Report), true, RemindTime.H24, null));
    Radio("gb_submission", "未提出");
    Assert.DoesNotContain("レポート1", VisibleTitles());
    Radio("gb_submission", "提出済み");
    // The submitted filter must show exactly the submitted assignments, compared as sorted title
    // lists.
    Assert.Equal(ConfigManager.Assignments.Where(a => a.Submitted).Select(a => a.Name).OrderBy(t => t), VisibleTitles());
    Radio("gb_submission", "すべて");
    // The current-term filter is expected to hide 統計レポート while keeping レポート1.
    Radio("gb_term", "今学期");
    Assert.DoesNotContain("統計レポート", VisibleTitles());
    Assert.Contains("レポート1", VisibleTitles());

    // A freshly built tab starts with the current-term choice, which shows the term filter is
    // persisted rather than held only in the old tab.
    var again = app.Ui(() => new AssignmentTab());
    Assert.Equal("今学期", app.Ui(() => AppFixture.Field<GroupBox>(again, "gb_term").Controls.OfType<RadioButton>().Single(r => r.Checked).Text));
    Radio("gb_term", "すべて");
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(TestData.Report), false, RemindTime.H24, null));
  }

  [Fact]
  public void SearchFiltersRowsAfterTypingStops()
  {
    var box = AppFixture.Field<SearchBox<AssignmentSearchWord>>(Tab, "tb_search");
    // Keeps rows whose lecture contains 線形 and drops those whose title contains レポート.
    app.Ui(() => box.Text = "lecture:線形 -title:レポート");
    // Polled, because the filter applies only after typing stops.
    AppFixture.Eventually(() => VisibleTitles().SequenceEqual(["演習問題3"]));
    app.Ui(() => box.Text = "");
    // Clearing the query must bring every row back.
    AppFixture.Eventually(() => VisibleTitles().Length == app.Ui(() => Table.Rows.Count));
  }

  [Fact]
  public void ClickingRemainTimeHeaderSortsByTimeAndIsSavedAndRestored()
  {
    // Column 4 holds a RemainItem whose Time is the remaining time used for sorting.
    static TimeSpan[] Remains(DataGridView table) => table.Rows.Cast<DataGridViewRow>().Select(r => ((RemainItem)r.Cells[4].Value).Time).ToArray();
    app.Show(Tab);
    // Real clicks on the header toggle the sort: the first click sorts ascending, the second
    // descending.
    Click(4, -1, 10);
    Assert.Equal(app.Ui(() => Remains(Table)).OrderBy(t => t), app.Ui(() => Remains(Table)));
    Click(4, -1, 10);
    Assert.Equal(app.Ui(() => Remains(Table)).OrderByDescending(t => t), app.Ui(() => Remains(Table)));
    Assert.Equal((4, Config.App.SortOrder.Descending), (ConfigManager.AssignmentSortColumn, ConfigManager.AssignmentSortOrder));
    // A new tab has to restore both the glyph and the descending row order from the saved setting.
    var again = app.Ui(() => AppFixture.Field<DataGridView>(new AssignmentTab(), "assignmentTable"));
    Assert.Equal(SortOrder.Descending, app.Ui(() => again.Columns[4].HeaderCell.SortGlyphDirection));
    Assert.Equal(app.Ui(() => Remains(again)).OrderByDescending(t => t), app.Ui(() => Remains(again)));
    app.Ui(() => app.MainForm.Close());
  }

  [Fact]
  public void AddUserAssignmentThroughTheDeadlinePicker()
  {
    app.Show(Tab);
    // Plain TextBoxes only; boxes[0] receives the lecture name and boxes[1] the title below.
    var boxes = app.Ui(() => Tab.Controls.OfType<TextBox>().Where(t => t is not CustomTextBox).ToArray());
    var buttons = app.Ui(() => Tab.Controls.OfType<Button>().ToArray());
    // The answer for the modal date picker is set up before the click that opens it; its action
    // presses OK without changing anything, so the picker's default date is used.
    var picked = AppFixture.Answer(DialogResult.None, form => form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick());
    app.Ui(() => buttons.Single(b => b.Text == "選択").PerformClick());
    Assert.Equal("日時を選択", picked.Result);
    app.Ui(() => { boxes[0].Text = "自習"; boxes[1].Text = "読書感想文"; });
    app.Ui(() => buttons.Single(b => b.Text == "追加").PerformClick());
    var added = ConfigManager.Assignments.Single(a => a.Name == "読書感想文");
    Assert.True(added.IsUserAssigned);
    // Only the date is compared: the default pick is seven days ahead, whatever its hour.
    Assert.Equal(DateTime.Now.AddDays(7).Date, added.DueTime.ToLocalTime().Date);
    // The new assignment must also appear in the tray menu as an entry starting with its title.
    Assert.Contains(app.Ui(() => app.TrayIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList()), t => t.StartsWith("読書感想文"));
    app.Ui(() => ConfigManager.DeleteAssignment(added.Guid));
  }

  [Fact]
  public void HourStepsPastMidnightShowTheOtherDayAndStopAtTheFirstYear()
  {
    app.Show(Tab);
    var shown = new System.Collections.Generic.List<string>();
    var picked = AppFixture.Answer(DialogResult.None, form =>
    {
      void Step(int year, int month, int day)
      {
        AppFixture.Field<ExtendedNumericUpDown>(form, "year").Value = year;
        AppFixture.Field<ExtendedNumericUpDown>(form, "month").Value = month;
        // Only a visible cell is clicked, because several cells can carry the same day number.
        form.Controls.OfType<Cell>().Single(c => c.Visible && c.Day == day).PerformClick();
        AppFixture.Field<ExtendedNumericUpDown>(form, "hour").Value = 0;
        // Setting the hour to 0 and then to -1 steps back one hour from midnight of the chosen
        // day.
        AppFixture.Field<ExtendedNumericUpDown>(form, "hour").Value = -1;
        // The first 14 characters are the date and hour, in the form "yyyy/MM/dd HH時".
        shown.Add(AppFixture.Field<Label>(form, "dateLabel").Text.Substring(0, 14));
      }
      // The finally block cancels the picker even if a step throws, which closes the modal dialog
      // so the click can return.
      try
      {
        Step(2030, 5, 15);
        Step(2020, 1, 1);
      }
      finally { form.DialogResult = DialogResult.Cancel; }
    });
    app.Ui(() => Tab.Controls.OfType<Button>().Single(b => b.Text == "選択").PerformClick());
    Assert.Equal("日時を選択", picked.Result);
    // Stepping back from 2030/05/15 00時 shows 2030/05/14 23時, while 2020/01/01 00時 stays as it is,
    // because the picker cannot go below its first year.
    Assert.Equal(new[] { "2030/05/14 23時", "2020/01/01 00時" }, shown);
  }

  [Fact]
  public void PastDeadlineIsRefused()
  {
    app.Show(Tab);
    var boxes = app.Ui(() => Tab.Controls.OfType<TextBox>().Where(t => t is not CustomTextBox).ToArray());
    var buttons = app.Ui(() => Tab.Controls.OfType<Button>().ToArray());
    var yesterday = DateTime.Now.AddDays(-1);
    var picked = AppFixture.Answer(DialogResult.None, form =>
    {
      AppFixture.Field<ExtendedNumericUpDown>(form, "year").Value = yesterday.Year;
      AppFixture.Field<ExtendedNumericUpDown>(form, "month").Value = yesterday.Month;
      form.Controls.OfType<Cell>().Single(c => c.Visible && c.Day == yesterday.Day).PerformClick();
      form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
    });
    app.Ui(() => buttons.Single(b => b.Text == "選択").PerformClick());
    app.Ui(() => { boxes[0].Text = "自習"; boxes[1].Text = "過去の課題"; });
    // The refusal message box is answered with Cancel; its caption is compared with the
    // application title.
    var refused = AppFixture.Answer(DialogResult.Cancel);
    app.Ui(() => buttons.Single(b => b.Text == "追加").PerformClick());
    Assert.Equal("PandA for Win", refused.Result);
    // A deadline in the past must not create an assignment.
    Assert.DoesNotContain(ConfigManager.Assignments, a => a.Name == "過去の課題");
  }

  [Fact]
  public void EditingCellsSavesMemoReminderAndSubmission()
  {
    var guid = new Guid(TestData.Exercise);
    var row = Row(TestData.Exercise);
    // Setting the cell value in code saves it at once; the asserts that follow do not poll.
    app.Ui(() => row.Cells[6].Value = "メモ書き");
    Assert.Equal("メモ書き", ConfigManager.Assignments[guid].Comment);
    row = Row(TestData.Exercise);
    app.Ui(() => row.Cells[0].Value = true);
    Assert.True(ConfigManager.Assignments[guid].Submitted);
    // Marking the assignment submitted also removes its pending reminder.
    Assert.False(Reminders.ContainsKey(guid));
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(guid, false, RemindTime.H24, null));
  }

  [Fact]
  public void MemoTypedAndLeftWithDownIsSavedAndTheProgramGoesOn()
  {
    // Kernel.Main ends the process on an exception that reaches this event.
    var errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
    System.Threading.ThreadExceptionEventHandler record = (sender, e) => errors.Enqueue(e.Exception);
    Application.ThreadException += record;
    app.Show(Tab);
    // The first row's assignment, whatever the current sort order puts there.
    var guid = app.Ui(() => ((InternalAssignmentItem)Table.Rows[0].Cells[7].Value).Guid);
    var before = ConfigManager.Assignments[guid];
    Edit(6, 0);
    AppProcess.Run("xdotool", "type memo");
    // Pressing Down leaves the cell being edited, which commits the typed memo through the grid's
    // normal end-of-edit path.
    AppProcess.Run("xdotool", "key Down");
    System.Threading.Thread.Sleep(700);
    // The handler is removed before the asserts, so a failing assert does not leave it attached.
    Application.ThreadException -= record;
    Assert.Empty(errors);
    Assert.Equal("memo", ConfigManager.Assignments[guid].Comment);
    Assert.Equal("memo", app.Ui(() => Row(guid.ToString()).Cells[6].Value));
    // The memo is reset to null, and the form is closed because the test showed it.
    app.Ui(() => { ConfigManager.UpdateAssignmentInfo(guid, before.Submitted, before.Remind, null); app.MainForm.Close(); });
  }

  [Fact]
  public void PickingRemindTimeIsSavedAndOneAlreadyPastIsRefused()
  {
    var guid = new Guid(TestData.Exercise);
    app.Show(Tab);
    // A click on the cell starts editing it, one on its arrow opens the list below it (0, 1, 12, 24, 48, an item in
    // 15 pixels), and a click on another cell commits the pick.
    void Pick(string id, int item)
    {
      var row = app.Ui(() => Row(id).Index);
      Edit(5, row);
      // The arrow is clicked 8 pixels from the cell's right edge, up to three times, until the
      // list is open.
      for (var i = 0; i < 3 && !app.Ui(() => ((ComboBox)Table.EditingControl).DroppedDown); i++) Click(5, row, -8);
      var cell = app.Ui(() => Table.RectangleToScreen(Table.GetCellDisplayRectangle(5, row, false)));
      // The list items are 15 pixels apart, starting 10 pixels below the cell: item 4 (48 hours)
      // sits at Bottom + 70, item 2 (12 hours) at Bottom + 40.
      AppProcess.Run("xdotool", $"mousemove {cell.X + 20} {cell.Bottom + 10 + 15 * item} click 1");
      System.Threading.Thread.Sleep(700);
      // A click on the title of a different row commits the choice.
      Click(1, row == 0 ? 1 : 0, 20);
    }
    Pick(TestData.Exercise, 4);
    Assert.Equal(RemindTime.H48, ConfigManager.Assignments[guid].Remind);
    // A 48-hour reminder fires exactly 48 hours before the due time.
    Assert.Equal(ConfigManager.Assignments[guid].DueTime.AddHours(-48), Reminders[guid].TimeToRemind);

    // Due in 2 hours, so a 12-hour reminder would already lie 10 hours in the past.
    var soon = new Assignment.Assignment { Guid = Guid.NewGuid(), IsUserAssigned = true, IsOpen = true, Name = "すぐ締切", Lecture = new Lectures.Lecture("user", "自習"), DueTime = DateTime.UtcNow.AddHours(2), Remind = RemindTime.H1 };
    app.Ui(() => ConfigManager.AddAssignment(soon));
    var refused = AppFixture.Answer(DialogResult.OK);
    Pick(soon.Guid.ToString(), 2);
    Assert.Equal("PandA for Win", refused.Result);
    // After the refusal the earlier 1-hour reminder stays.
    Assert.Equal(RemindTime.H1, ConfigManager.Assignments[soon.Guid].Remind);
    app.Ui(() => { ConfigManager.DeleteAssignment(soon.Guid); ConfigManager.UpdateAssignmentInfo(guid, false, RemindTime.H24, null); app.MainForm.Close(); });
  }

  [Fact]
  public void DoubleClickOnTitleOpensTimetableOnThatAssignment()
  {
    app.Show(Tab);
    // The double click is sent as two clicks 80 ms apart on the title cell.
    Click(1, app.Ui(() => Row(TestData.Program).Index), 20, "click --repeat 2 --delay 80 1");
    var tabs = app.Ui(() => app.MainForm.Controls.OfType<TabControl>().Single());
    Assert.Equal("時間割", app.Ui(() => tabs.SelectedTab.Text));
    // The timetable tab must show a label with the assignment's title inside one of its group
    // boxes.
    Assert.Contains(app.Ui(() => tabs.SelectedTab.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<Label>()).Select(l => l.Text).ToList()), t => t == "課題プログラム");
    app.Ui(() => app.MainForm.Close());
  }

  [Fact]
  public void SaveAsCsvWritesVisibleRows()
  {
    var path = Path.Combine(AppFixture.ConfigHome, "assignments.csv");
    // The memo contains a comma, so the CSV writer has to quote it.
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(TestData.Report), false, RemindTime.H24, "p.3, p.4"));
    var dialog = AppFixture.Answer(DialogResult.None, form =>
    {
      // The file dialog's controls are nested, so they are found with Walk; the second ComboBox is
      // taken as the file-name box.
      Walk(form).OfType<ComboBox>().ElementAt(1).Text = path;
      Walk(form).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
    });
    Tool("CSVとして保存");
    var lines = File.ReadAllLines(path, Encoding.UTF8);
    Assert.Equal("提出,タイトル,科目,期限,残り時間,メモ", lines[0]);
    // One line per visible row, plus the header line.
    Assert.Equal(app.Ui(() => Table.Rows.Cast<DataGridViewRow>().Count(r => r.Visible)), lines.Length - 1);
    // An unsubmitted row starts with 0, and a memo containing a comma ends the line in double
    // quotes.
    Assert.Contains(lines, l => l.StartsWith("0,レポート1,情報学基礎,") && l.EndsWith(",\"p.3, p.4\""));
    Assert.Equal("保存完了", app.Ui(() => app.TrayIcon.BalloonTipTitle));
    app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(TestData.Report), false, RemindTime.H24, null));
  }

  [Fact]
  public void SynchronizeReadsSubmissionStatesFromTheServer()
  {
    // The server reports this program assignment as returned, which must count as submitted.
    app.Server.Data.Users[0].Submissions[TestData.Program] = "返却されました";
    var ask = AppFixture.Answer(DialogResult.OK);
    Tool("提出状況同期");
    Assert.Equal("提出状況同期", ask.Result);
    // The confirmation is answered during the menu click; the completion message is answered after
    // it.
    var done = AppFixture.Answer(DialogResult.OK);
    Assert.Equal("提出状況同期", done.Result);
    // The sync runs in the background, so the test waits for the exercise assignment, which the
    // server's own data marks submitted.
    AppFixture.Eventually(() => ConfigManager.Assignments[new Guid(TestData.Exercise)].Submitted);
    Assert.True(ConfigManager.Assignments[new Guid(TestData.Program)].Submitted);
    // The report has no submission on the server and stays unsubmitted.
    Assert.False(ConfigManager.Assignments[new Guid(TestData.Report)].Submitted);
    app.Server.Data.Users[0].Submissions.Remove(TestData.Program);
    foreach (var id in new[] { TestData.Exercise, TestData.Program })
      app.Ui(() => ConfigManager.UpdateAssignmentInfo(new Guid(id), false, RemindTime.H24, null));
  }

  /// <summary>
  /// Lists a control and then all its descendants, depth first, with each parent before its
  /// children.
  /// </summary>
  internal static System.Collections.Generic.IEnumerable<Control> Walk(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(Walk));

  [Theory]
  [InlineData("線形", true)]
  [InlineData("-線形", false)]
  [InlineData("title:演習", true)]
  [InlineData("lecture:演習", false)]
  [InlineData("comment:ﾒﾓ", true)]
  [InlineData("TITLE:^演習問題\\d$", true)]
  [InlineData("title:^演習問題\\d$", false)]
  [InlineData("-LECTURE:代数$", false)]
  [InlineData("TITLE:演習(", false)]
  public void SearchWordRules(string text, bool matches)
  {
    var word = new AssignmentSearchWord();
    word.SetWord(text);
    // The strings are checked against the title 演習問題3, the lecture 線形代数 and the memo メモ. A bare
    // word matches any of the fields, and a leading "-" negates the match. Half-width ﾒﾓ matches
    // full-width メモ. An upper-case prefix makes the pattern a regular expression, while a
    // lower-case prefix matches it literally. An invalid pattern such as 演習( gives no match rather
    // than an exception.
    Assert.Equal(matches, word.Matches("演習問題3", "線形代数", "メモ"));
  }
}
