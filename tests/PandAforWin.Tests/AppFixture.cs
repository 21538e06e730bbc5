using System;
using System.IO;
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

  /// <summary>The LMS stand-in the program talks to, with the data that TestData.Make gives.</summary>
  internal Server Server { get; } = new(TestData.FreePort(), TestData.Make());

  public AppFixture()
  {
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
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
  }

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
