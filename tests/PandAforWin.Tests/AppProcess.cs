using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace PandA.Tests;

/// <summary>
/// The program run as a user runs it: PandAforWin.exe under Mono in a folder of its own, with its own
/// config folder, on the test's X display. Used where the program ends its process.
/// </summary>
internal sealed class AppProcess : IDisposable
{
  private readonly string home = Path.Combine(Path.GetTempPath(), "panda-app-" + Guid.NewGuid().ToString("N"));
  private readonly Process process;

  internal string Folder => Path.Combine(home, "bin");
  internal string ConfigPath => Path.Combine(home, "config", "PandAforWin", "config.xml");
  internal string Log => File.Exists(Path.Combine(Folder, "log.txt")) ? File.ReadAllText(Path.Combine(Folder, "log.txt")) : "";

  internal AppProcess(string configXml)
  {
    Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
    File.WriteAllText(ConfigPath, configXml);
    // The key that protects the stored password: the tests' own, under their config folder.
    var keys = Path.Combine(AppFixture.ConfigHome, ".mono", "keypairs");
    Directory.CreateDirectory(Path.Combine(home, "config", ".mono", "keypairs"));
    foreach (var file in Directory.GetFiles(keys))
      File.Copy(file, Path.Combine(home, "config", ".mono", "keypairs", Path.GetFileName(file)));
    var bin = AppDomain.CurrentDomain.BaseDirectory;
    Directory.CreateDirectory(Folder);
    foreach (var file in Directory.GetFiles(bin).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe") || f.EndsWith(".exe.config")))
      File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
    var start = new ProcessStartInfo("mono", "PandAforWin.exe") { WorkingDirectory = Folder, UseShellExecute = false };
    start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, "config");
    process = Process.Start(start);
  }

  internal static string Config(string url, string user = "alice", string password = "alice-pw")
  {
    var config = new Config.Configuration();
    config.AppConfig.Credential = new Config.Credential(user, password);
    config.AppConfig.LmsUrl = config.AppConfig.LoginServerUrl = url;
    var stream = new MemoryStream();
    new Config.ConfigSerializer().Serialize(new StreamWriter(stream, System.Text.Encoding.UTF8), config);
    return System.Text.Encoding.UTF8.GetString(stream.ToArray());
  }

  internal bool HasExited(int seconds) => process.WaitForExit(seconds * 1000);

  internal int ExitCode => process.ExitCode;

  /// <summary>Finds a window of the display by its title (xwininfo) and clicks the child button named so (xdotool).</summary>
  internal static bool ClickButton(string window, string button, int seconds = 20)
  {
    for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
    {
      // Until it is shown, the window may still be moved to its place.
      if (!HasWindow(window)) continue;
      var tree = Run("xwininfo", "-root -tree");
      var at = tree.IndexOf($"\"{window}\"", StringComparison.Ordinal);
      if (at < 0) continue;
      var match = new Regex($"\"{Regex.Escape(button)}\": \\(.*?\\)\\s+(\\d+)x(\\d+)\\+-?\\d+\\+-?\\d+\\s+\\+(-?\\d+)\\+(-?\\d+)").Match(tree, at);
      if (!match.Success) continue;
      int V(int i) => int.Parse(match.Groups[i].Value);
      Run("xdotool", $"mousemove {V(3) + V(1) / 2} {V(4) + V(2) / 2} click 1");
      return true;
    }
    return false;
  }

  /// <summary>Whether a window of the display that has this title is shown (mapped and viewable).</summary>
  internal static bool HasWindow(string title) => Regex.Matches(Run("xwininfo", "-root -tree"), $"(0x[0-9a-f]+) \"{Regex.Escape(title)}\"").Cast<Match>()
    .Any(window => Run("xwininfo", "-id " + window.Groups[1].Value).Contains("IsViewable"));

  internal static string Run(string file, string args)
  {
    using var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
    var output = p.StandardOutput.ReadToEnd();
    p.WaitForExit();
    return output;
  }

  public void Dispose()
  {
    if (!process.HasExited) process.Kill();
    process.WaitForExit();
    process.Dispose();
    Directory.Delete(home, true);
  }
}
