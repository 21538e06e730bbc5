/*
 * Starts the tray application as a single instance, reads the assembly's version, name and title,
 * then builds credentials, the assignment list, the tray icon, auto-reload and the main window
 * before running a message loop. The static fields notifyIcon, mainForm and toolTip are created in
 * Start, so the notification, tooltip and window helpers only work after Start has run. Other
 * helpers pause and resume a control's repainting, open pages in the default browser, and add or
 * remove a shortcut in the user's Startup folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using PandA.Config;
using PandA.Controls;
using PandA.Lectures;
using PandA.Net;

namespace PandA;

internal static class Kernel
{
    [DllImport("user32.dll")]
    private static extern bool SetProcessDPIAware();
    /// <summary>
    /// Win32 message that turns a window's redrawing off when wParam is 0 and back on when it is
    /// nonzero.
    /// </summary>
    private const int WM_SETREDRAW = 0x000B;
    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

    internal const string HELP_URL = "https://help.example/panda-for-win/help.html";

    internal const string TWITTER_URL = "https://twitter.com/example_account";

    /// <summary>
    /// Name of the system-wide mutex that Main uses to detect a copy that is already running.
    /// </summary>
    private const string MUTEX_NAME = "PandA_for_Win_single_instance";

    internal const int EXIT_NORMAL = 0;
    /// <summary>
    /// Error codes start at bit 12, so the generic error is 4096 and the authentication error is
    /// 4097, apart from the normal exit code 0.
    /// </summary>
    internal const int EXIT_ERROR = 1 << 12;
    internal const int EXIT_ERROR_AUTHENTICATION = EXIT_ERROR + 1;

    internal const int SUPPORT_START = 2020;
    internal const int SUPPORT_END = 2200;

    /// <summary>
    /// These three are null until Start creates them, which is why Main's finally and the exception
    /// handler use ?. on notifyIcon.
    /// </summary>
    private static TaskTrayIcon notifyIcon;
    private static MainForm mainForm;
    private static ToolTip toolTip;

    internal static string ExeName;
    internal static string ProductName;
    internal static string AssemblyPath;
    internal static Version Version;

    /// <summary>
    /// Startup shortcut path named after ProductName; AddToStartup, RemoveFromStartup and
    /// StartupRegistered all depend on it, so Main must set it first.
    /// </summary>
    private static string startupLinkPath;

    [STAThread]
    private static void Main()
    {
        DebugAssist.DebugPrint("Starting app.");

        using Mutex mutex = new(true, MUTEX_NAME, out bool isCreated);
        try
        {
            // Because initiallyOwned is true, isCreated is false when another process already
            // holds the name, and this copy stops after the message.
            if (!isCreated)
            {
                MessageBox.Show("PandA for Winは既に起動しています。", "PandA for Win", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Exceptions on the UI thread and on other threads both reach the same handler;
            // CatchException sends UI-thread exceptions to ThreadException instead of the default
            // dialog.
            Application.ThreadException += UnhandledExceptionHandler;
            Thread.GetDomain().UnhandledException += UnhandledExceptionHandler;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // These two calls must come before any form or control is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version = assembly.GetName().Version;
            DebugAssist.DebugPrint($"Version {Version}");
            ExeName = assembly.GetName().Name;
            // If the assembly has no title attribute, the cast yields null and reading Title
            // throws, which the catch below reports.
            ProductName = ((System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyTitleAttribute))).Title;
            AssemblyPath = Application.ExecutablePath;
            startupLinkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                                           $"{ProductName}.lnk");

            // Blocks until the message loop ends.
            Start();
        }


        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Environment.Exit skips the finally below, so the icon and the log are closed here.
            notifyIcon?.Hide();
            DebugAssist.Close();
            Environment.Exit(EXIT_ERROR);
        }
        finally
        {
            // Only the instance that created the mutex owns it, and releasing a mutex this thread
            // does not own would throw.
            if (isCreated)
            {
                mutex.ReleaseMutex();
            }
            // notifyIcon is still null if startup failed before Start created it.
            notifyIcon?.Hide();
            DebugAssist.Close();
        }
    }

    private static void UnhandledExceptionHandler(object sender, ThreadExceptionEventArgs e)
        => UnhandledExceptionHandler(e.Exception);
    private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        => UnhandledExceptionHandler((Exception)e.ExceptionObject);
    /// <summary>
    /// Hides the tray icon and ends the process with EXIT_ERROR; the exception itself is not shown.
    /// </summary>
    private static void UnhandledExceptionHandler(Exception e)
    {
        notifyIcon?.Hide();
        Environment.Exit(EXIT_ERROR);
    }

    /// <summary>
    /// Credentials are set before the assignment list is built, and the tooltip and tray icon exist
    /// before MainForm is constructed.
    /// </summary>
    private static void Start()
    {
        // Mono installs no WinForms synchronization context before the message loop runs; without it
        // the continuations of the fetches started below would leave the UI thread.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        Client.Credential = ConfigManager.Credential;
        Lecture.MakeListFromAssignment();
        toolTip = new ToolTip();
        notifyIcon = new TaskTrayIcon();
        // Under Mono a tray icon still shown when Environment.Exit runs keeps the process from ending.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => notifyIcon.Hide();
        AutoReloadManager.Start();
        // Loads the plugins in ./plugins and starts their periodic tasks.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Plugins.PluginManager).TypeHandle);
        mainForm = new MainForm();
        // Running without a form keeps the process alive while the main window is hidden; the loop
        // ends only on Application.Exit.
        Application.Run();
    }

    /// <summary>
    /// A control without a window handle has nothing to redraw and is left alone: creating its handle
    /// before it has a parent leaves it unparented under Mono. Each call must be paired with
    /// EndControlUpdate or the control stays frozen.
    /// </summary>
    internal static void BeginControlUpdate(this Control control)
    {
        if (!control.IsHandleCreated) return;
        SendMessage(new HandleRef(control, control.Handle), WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
    }

    internal static void EndControlUpdate(this Control control)
    {
        if (!control.IsHandleCreated) return;
        // Turning redrawing back on does not repaint by itself, so Invalidate and Refresh force
        // the repaint.
        SendMessage(new HandleRef(control, control.Handle), WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
        control.Invalidate();
        control.Refresh();
    }

    internal static void SetToolTip(Control control, string caption)
        => toolTip.SetToolTip(control, caption);

    internal static void ShowMainForm()
        => mainForm.Show();

    internal static void ShowMainForm(object sender, EventArgs e)
        => ShowMainForm();

    internal static void ShowAssignmentInformation(Guid guid)
    {
        mainForm.Show();
        mainForm.ShowAssignmentInformation(guid);
    }

    internal static void ShowNotification(string text, string title, ToolTipIcon icon, int time = 3000)
        => notifyIcon.ShowNotification(text, title, icon, null, time);

    internal static void ShowNotification(string text, string title, ToolTipIcon icon, EventHandler callback, int time = 3000)
        => notifyIcon.ShowNotification(text, title, icon, callback, time);

    internal static void ShowVersionInformation(object sender, EventArgs e)
        => ShowVersionInformation();

    internal static void ShowVersionInformation()
    {
        MessageBox.Show(Version.ToString(), "PandA for Win", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Saves the configuration before the form closes, so settings are kept across the relaunch.
    /// </summary>
    internal static void Restart()
    {
        ConfigManager.Save();
        mainForm.ExitForm();
        Application.Restart();
    }

    internal static void OpenBrowser(string url)
    {
        try
        {
            // Mono's shell execute finds the desktop's URL opener (xdg-open) but does not start it,
            // so there the URL goes to the opener directly.
            if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", "\"" + url + "\"");
            else Process.Start(url);
        }
        catch (Win32Exception ex)
        {
            // Only a Win32Exception with this error code is shown; other Win32Exceptions are
            // silently ignored.
            if (ex.ErrorCode == -2147467259)
            {
                MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    internal static void ShowPandA()
        => OpenBrowser(Client.PandAUrl + "/portal");

    internal static void ShowPandA(object sender, EventArgs e)
        => ShowPandA();

    internal static void ShowOnlineHelp()
        => OpenBrowser(HELP_URL);

    internal static void ShowOnlineHelp(object sender, EventArgs e)
        => ShowOnlineHelp();

    internal static void ShowTwitter()
        => OpenBrowser(TWITTER_URL);

    internal static void ShowTwitter(object sender, EventArgs e)
        => ShowTwitter();

    /// <summary>
    /// Returns early if the shortcut already exists, so it is never created twice. Otherwise it
    /// creates a late-bound COM shell object from the given CLSID and points the shortcut at the
    /// executable; ",0" selects the first icon in that file. The finally block releases both COM
    /// objects.
    /// </summary>
    internal static void AddToStartup()
    {
        if (StartupRegistered())
        {
            return;
        }
        DebugAssist.DebugPrint("Registering startup shortcut.");

        dynamic shell = null;
        dynamic shortcut = null;
        try
        {
            shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            shortcut = shell.CreateShortcut(startupLinkPath);
            shortcut.TargetPath = AssemblyPath;
            shortcut.IconLocation = AssemblyPath + ",0";
            shortcut.Save();
        }
        finally
        {
            if (shortcut != null) Marshal.FinalReleaseComObject(shortcut);
            if (shell != null) Marshal.FinalReleaseComObject(shell);
        }
    }

    internal static void RemoveFromStartup()
    {
        DebugAssist.DebugPrint("Removing startup shortcut");
        if (!StartupRegistered())
        {
            return;
        }
        File.Delete(startupLinkPath);
    }

    /// <summary>
    /// Registration is judged only by whether the shortcut file exists.
    /// </summary>
    internal static bool StartupRegistered()
        => File.Exists(startupLinkPath);
}
