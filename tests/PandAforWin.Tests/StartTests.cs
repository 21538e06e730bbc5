/*
 * Checks that startup signed in with the user and password from the shared config and built the
 * main window's tab control with four tabs in this order.
 */
using System.Linq;
using System.Windows.Forms;
using PandA.Net;
using Xunit;

namespace PandA.Tests;

[Collection("App")]
public class StartTests(AppFixture app)
{
  [Fact]
  public void StartSignsInWithStoredCredentialAndBuildsMainWindowWithFourTabs()
  {
    Assert.Equal("alice", Client.Credential.Username);
    Assert.Equal("alice-pw", Client.Credential.UnprotectedPassword);
    var tabs = app.Ui(() => app.MainForm.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
    Assert.Equal(new[] { "課題", "時間割", "成績簿", "設定" }, tabs);
  }
}
