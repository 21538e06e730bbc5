using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PandA.Config;
using LmsServer;
using PandA.Controls;
using Xunit;

namespace PandA.Tests;

/// <summary>
/// Starts the program once for the tests as Kernel.Main does after its own checks: a stored
/// configuration in a temporary config folder, then Kernel.Start on a UI thread of its own.
/// </summary>
public sealed class AppFixture : IDisposable
{
  internal static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "panda-tests-" + Guid.NewGuid().ToString("N"));

  private readonly SynchronizationContext ui;

  /// <summary>Where the browser stand-in writes the links the program opens.</summary>
  internal static string BrowserLog => Path.Combine(ConfigHome, "browser.log");

  private readonly StringWriter toasts = new();

  /// <summary>What the toast stand-in has written (standard error) since the start.</summary>
  internal string Toasts => toasts.ToString();

  /// <summary>The LMS stand-in the program talks to, with the data that TestData.Make gives.</summary>
  internal Server Server { get; } = new(TestData.FreePort(), TestData.Make());

  public AppFixture()
  {
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
    // As run.sh starts it: in the exe's folder, beside ./plugins and ./PandAforWin.Plugins.dll.
    Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
    Console.SetError(TextWriter.Synchronized(toasts));
    // The browser stand-in takes the links the program opens.
    var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
    while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "browser"))) root = root.Parent;
    Environment.SetEnvironmentVariable("PATH", Path.Combine(root.FullName, "stubs", "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
    Environment.SetEnvironmentVariable("PANDA_BROWSER_LOG", BrowserLog);
    Kernel.ExeName = "PandAforWin";
    Kernel.ProductName = "PandA for Win";
    Kernel.Version = typeof(Kernel).Assembly.GetName().Version;

    var config = new Configuration();
    config.AppConfig.Credential = new Credential("alice", "alice-pw");
    config.AppConfig.LmsUrl = config.AppConfig.LoginServerUrl = Server.Url;
    config.Save();

    using var ready = new ManualResetEventSlim();
    SynchronizationContext context = null;
    var thread = new Thread(() =>
    {
      void Once(object sender, EventArgs e)
      {
        Application.Idle -= Once;
        context = SynchronizationContext.Current;
        ready.Set();
      }
      Application.Idle += Once;
      typeof(Kernel).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }) { IsBackground = true };
    thread.SetApartmentState(ApartmentState.STA);
    thread.Start();
    Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the program did not start");
    ui = context;
    Eventually(() => ConfigManager.Assignments[new Guid(TestData.Report)] != null);
  }

  internal static T Field<T>(object target, string name, Type type = null) =>
    (T)(type ?? target.GetType()).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);

  internal static object Method(object target, string name, params object[] args) =>
    target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);

  internal static object Method(object target, string name, Type type) =>
    type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(target, [null, null]);

  /// <summary>The main window's menu item at the path of texts (each the start of an item's text); call on the UI thread.</summary>
  internal ToolStripMenuItem Menu(params string[] path)
  {
    var items = MainForm.Controls.OfType<MenuStrip>().Single().Items;
    ToolStripMenuItem item = null;
    foreach (var text in path)
    {
      item = items.OfType<ToolStripMenuItem>().Single(i => i.Text.StartsWith(text));
      items = item.DropDownItems;
    }
    return item;
  }

  /// <summary>Shows the main window on the tab, as a user sees it: buttons of a hidden window do not click.</summary>
  internal void Show(TabPage tab) => Ui(() =>
  {
    Kernel.ShowMainForm();
    MainForm.Controls.OfType<TabControl>().Single().SelectedTab = tab;
  });

  /// <summary>
  /// Types the webhook URLs in the 設定 tab's box as a user does and waits until they are kept: set directly, they
  /// are overwritten by the box's own text when its start-up delay ends.
  /// </summary>
  internal void Webhook(string urls)
  {
    var box = Ui(() => Field<Controls.Configs.ConfigTab>(MainForm, "configTab").Controls.OfType<CustomTextBox>().Single());
    Ui(() => box.Text = urls);
    Eventually(() => ConfigManager.WebhookUrl == urls);
  }

  internal TaskTrayIcon Tray => Field<TaskTrayIcon>(null, "notifyIcon", typeof(Kernel));

  internal NotifyIcon TrayIcon => Field<NotifyIcon>(Tray, "_base");

  /// <summary>Waits until the condition holds, failing after the timeout.</summary>
  internal static void Eventually(Func<bool> condition, int seconds = 20)
  {
    var end = DateTime.Now.AddSeconds(seconds);
    while (!condition())
    {
      Assert.True(DateTime.Now < end, "the condition did not come true in time");
      Thread.Sleep(100);
    }
  }

  /// <summary>
  /// Answers the next modal dialog (a MessageBox or a form shown with ShowDialog): fill works on it,
  /// then it closes with the result (None: fill closes it). Gives its caption.
  /// </summary>
  internal static System.Threading.Tasks.Task<string> Answer(DialogResult result, Action<Form> fill = null) => System.Threading.Tasks.Task.Run(() =>
  {
    for (var i = 0; i < 300; i++)
    {
      Thread.Sleep(50);
      Form form = null;
      try { form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible); }
      catch (InvalidOperationException) { }
      if (form == null) continue;
      string text = null;
      form.Invoke(new Action(() =>
      {
        text = form.Text;
        fill?.Invoke(form);
        if (result != DialogResult.None) form.DialogResult = result;
      }));
      return text;
    }
    return null;
  });

  internal MainForm MainForm => (MainForm)typeof(Kernel).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

  /// <summary>Runs the function on the program's UI thread and returns what it returns.</summary>
  internal T Ui<T>(Func<T> function)
  {
    T result = default;
    Exception error = null;
    ui.Send(_ =>
    {
      try { result = function(); }
      catch (Exception e) { error = e; }
    }, null);
    if (error != null) throw new TargetInvocationException(error);
    return result;
  }

  internal void Ui(Action action) => Ui(() => { action(); return 0; });

  public void Dispose()
  {
    ui.Send(_ => Application.ExitThread(), null);
    Server.Dispose();
  }
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }
