/*
 * Drives the gradebook tab of the shared main window: it refreshes the table through the tool
 * menu, reads rows back as text, and checks the listing, the score and term filters, the search
 * box and the saved sort. Filter choices and sort order persist, which the tests confirm by
 * building a second ScoreTab and reading its restored state. Tests that change shared settings put
 * them back, so later tests in the App collection still see all rows.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PandA.Config;
using PandA.Controls;
using PandA.Controls.Scores;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class ScoreTabTests(AppFixture app)
{
  private ScoreTab Tab => AppFixture.Field<ScoreTab>(app.MainForm, "scoreTab");
  private DataGridView Table => AppFixture.Field<DataGridView>(Tab, "scoreTable");

  /// <summary>
  /// Each row becomes title, lecture, score text and percentage, sorted by title so assertions
  /// don't depend on the grid's own sort; visibleOnly false also returns rows hidden by filters.
  /// </summary>
  private string[][] Rows(bool visibleOnly = true) => app.Ui(() => Table.Rows.Cast<DataGridViewRow>().Where(r => r.Visible || !visibleOnly)
    .Select(r => new[] { (string)r.Cells[0].Value, (string)r.Cells[1].Value, r.Cells[2].Value.ToString(), (string)r.Cells[3].Value }).OrderBy(r => r[0]).ToArray());

  private void Update()
  {
    app.Ui(() =>
    {
      app.MainForm.Controls.OfType<TabControl>().Single().SelectedTab = Tab;
      app.Menu("ツール", "更新").PerformClick();
    });
    // Waits for the refresh to finish: three rows, one per gradebook entry in TestData, counting
    // hidden ones.
    AppFixture.Eventually(() => Rows(false).Length == 3);
  }

  private void Radio(string box, string text) => app.Ui(() => AppFixture.Field<GroupBox>(Tab, box).Controls.OfType<RadioButton>().Single(r => r.Text == text).Checked = true);

  [Fact]
  public void UpdateListsTheGradebook()
  {
    Update();
    // 8.5 of 10 shows as 85.0 and 15 of 20 as 75.0, while the grade with no value shows a dash in
    // both columns.
    Assert.Equal([["小テスト1", TestData.Term("月", "1") + "情報学基礎", "8.5/10", "85.0"], ["期末試験", TestData.Term("火", "3") + "線形代数", "-", "-"], ["統計小テスト", "[2025前期火2]統計学", "15/20", "75.0"]], Rows(false));
  }

  [Fact]
  public void FiltersAndSearchHideRowsAndFiltersComeBack()
  {
    Update();
    Radio("gb_score", "採点済み");
    Assert.Equal(["小テスト1", "統計小テスト"], Rows().Select(r => r[0]));
    Radio("gb_term", "今学期");
    Assert.Equal(["小テスト1"], Rows().Select(r => r[0]));
    var again = app.Ui(() => new ScoreTab());
    Assert.Equal(["採点済み", "今学期"], app.Ui(() => new[] { "gb_score", "gb_term" }.Select(g => AppFixture.Field<GroupBox>(again, g).Controls.OfType<RadioButton>().Single(r => r.Checked).Text).ToArray()));
    Radio("gb_score", "すべて");
    Radio("gb_term", "すべて");

    var box = AppFixture.Field<SearchBox<ScoreSearchWord>>(Tab, "tb_search");
    app.Ui(() => box.Text = "percentage>=80");
    Assert.Equal(["小テスト1"], Rows().Select(r => r[0]));
    app.Ui(() => box.Text = "-LECTURE:統計学$");
    Assert.Equal(["小テスト1", "期末試験"], Rows().Select(r => r[0]));
    app.Ui(() => box.Text = "");
  }

  [Fact]
  public void SortIsSavedAndRestored()
  {
    Update();
    app.Ui(() => Table.Sort(Table.Columns[2], ListSortDirection.Descending));
    // Sorting the grid stores column and order in ConfigManager at once, using the config's own
    // SortOrder enum rather than the WinForms one.
    Assert.Equal((2, Config.App.SortOrder.Descending), (ConfigManager.ScoreSortColumn, ConfigManager.ScoreSortOrder));
    var again = app.Ui(() => new ScoreTab());
    Assert.Equal(SortOrder.Descending, app.Ui(() => AppFixture.Field<DataGridView>(again, "scoreTable").Columns[2].HeaderCell.SortGlyphDirection));
  }

  /// <summary>
  /// The cases expect uppercase keys to take a pattern and lowercase keys plain text, so 基礎$
  /// matches only under LECTURE; 小テ( under TITLE matches nothing, and a leading minus negates, so
  /// 85 &gt; 50 becomes false.
  /// </summary>
  [Theory]
  [InlineData("score=8.5", true)]
  [InlineData("score>8.5", false)]
  [InlineData("score>=8.5", true)]
  [InlineData("score<9", true)]
  [InlineData("percentage<=84", false)]
  [InlineData("-percentage>50", false)]
  [InlineData("title:小テ", true)]
  [InlineData("LECTURE:基礎$", true)]
  [InlineData("lecture:基礎$", false)]
  [InlineData("TITLE:小テ(", false)]
  [InlineData("情報", true)]
  public void ScoreSearchWordRules(string text, bool matches)
  {
    var word = new ScoreSearchWord();
    word.SetWord(text);
    Assert.Equal(matches, word.Matches("小テスト1", "情報学基礎", new Score.Score(8.5, 10, "情報学基礎", TestData.Site1, "小テスト1")));
  }
}
