/*
 * Finds plugin assemblies in the plugins folder the first time the class is used, creates each
 * public non-interface type that implements IPlugin, and registers each capability it offers in a
 * dictionary keyed by the type's GUID. The enabled map gates every capability. Callers ask for the
 * first enabled color getter or proxy, gather MIME types from enabled providers, or pass
 * assignment lists to every enabled reminder and notifier. A one-second timer runs periodic
 * auto-run procedures on the thread pool. Unloading runs a per-plugin terminator closure and
 * removes that GUID from each dictionary.
 */
using PandA.Plugins.Data;
using PandA.Plugins.Interface;
using PandA.Plugins.Versions;
using PandA.Toast;
using PandA.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace PandA.Plugins
{
    using Assignment = PandA.Plugins.Data.Assignment;

    internal static class PluginManager
    {
        /// <summary>
        /// Resolved against the process working directory. Its ProductVersion is parsed into
        /// pluginVersion, so this file must exist for the class to initialize.
        /// </summary>
        const string PLUGIN_DLL = "./PandAforWin.Plugins.dll";
        const string PLUGIN_DIRECTORY = "./plugins";
        static readonly List<PluginInformation> pluginInformation = new List<PluginInformation>();
        /// <summary>
        /// Entries are added only after Initialize succeeds. CustomMimes and GetInstance index this
        /// map directly, so every key they see in a capability dictionary needs an entry here.
        /// </summary>
        static readonly Dictionary<Guid, bool> enabledList = new Dictionary<Guid, bool>();
        /// <summary>
        /// Holds one closure per loaded plugin. Unload and UnloadAll call it before removing the
        /// plugin's remaining registrations.
        /// </summary>
        static readonly Dictionary<Guid, Action> terminators = new Dictionary<Guid, Action>();
        static readonly Dictionary<Guid, Action<IEnumerable<Assignment>>> assignmentReminders = new Dictionary<Guid, Action<IEnumerable<Assignment>>>();
        static readonly Dictionary<Guid, Action<IEnumerable<Assignment>>> newAssignmentNotifyers = new Dictionary<Guid, Action<IEnumerable<Assignment>>>();
        static readonly Dictionary<Guid, Func<IEnumerable<MimeType>>> mimeGetters = new Dictionary<Guid, Func<IEnumerable<MimeType>>>();
        static readonly Dictionary<Guid, Func<int, Color?>> borderColorgetter = new Dictionary<Guid, Func<int, Color?>>();
        static readonly Dictionary<Guid, Func<int, Color?>> backColorgetter = new Dictionary<Guid, Func<int, Color?>>();
        static readonly Dictionary<Guid, IHttpClient> proxies = new Dictionary<Guid, IHttpClient>();
        static readonly Dictionary<Guid, IAutoRun> autoRuns = new Dictionary<Guid, IAutoRun>();
        /// <summary>
        /// Enabled at construction, with AutoReset repeating every 1000 ms. The static constructor
        /// attaches AutoRunner, and Elapsed is raised on a thread-pool thread.
        /// </summary>
        static readonly System.Timers.Timer timer = new System.Timers.Timer { Interval = 1000, AutoReset = true, Enabled = true };
        /// <summary>
        /// Counts timer ticks, roughly seconds since the class was initialized. AutoRunner compares
        /// it against each plugin's period.
        /// </summary>
        static ulong clock = 0;
        internal static event EventHandler PluginUpdated;

        /// <summary>
        /// Each field pins the generic LoadPlugin&lt;TInterface, TDelegate&gt; to one capability
        /// interface through method-group conversion, so the call sites in LoadPlugin(Type) need no
        /// type arguments.
        /// </summary>
        static readonly Func<object, Guid, Dictionary<Guid, Action<IEnumerable<Assignment>>>, Func<IAssignmentReminder, Action<IEnumerable<Assignment>>>, bool> LoadAssignmentReminder = LoadPlugin;
        static readonly Func<object, Guid, Dictionary<Guid, Action<IEnumerable<Assignment>>>, Func<INewAssignmentNotifyer, Action<IEnumerable<Assignment>>>, bool> LoadNewAssignmentNotifier = LoadPlugin;
        static readonly Func<object, Guid, Dictionary<Guid, Func<IEnumerable<MimeType>>>, Func<IMimeProvider, Func<IEnumerable<MimeType>>>, bool> LoadMimeGetters = LoadPlugin;
        static readonly Func<object, Guid, Dictionary<Guid, Func<int, Color?>>, Func<IColorGetter, Func<int, Color?>>, bool> LoadColorGetter = LoadPlugin;
        /// <summary>
        /// The identity getter stores the plugin instance itself rather than a delegate taken from
        /// it.
        /// </summary>
        static readonly Func<object, Guid, Dictionary<Guid, IHttpClient>, Func<IHttpClient, IHttpClient>, bool> LoadProxy = LoadPlugin;
        static readonly Func<object, Guid, Dictionary<Guid, IAutoRun>, Func<IAutoRun, IAutoRun>, bool> LoadAutoRun = LoadPlugin;

        /// <summary>
        /// Yields straight from the live list, so loading or unloading while a caller enumerates
        /// makes List throw InvalidOperationException.
        /// </summary>
        internal static IEnumerable<PluginInformation> Plugins
        {
            get
            {
                foreach (var info in pluginInformation)
                {
                    yield return info;
                }
            }
        }

        /// <summary>
        /// Calls each enabled provider's GetMimeTypes anew on every enumeration and flattens the
        /// results in dictionary enumeration order.
        /// </summary>
        internal static IEnumerable<MimeType> CustomMimes
        {
            get
            {
                foreach (var mimeGetter in from instance in mimeGetters
                                           where enabledList[instance.Key]
                                           select instance.Value)
                {
                    foreach (var mime in mimeGetter())
                    {
                        yield return mime;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first enabled getter, or null when none is registered or enabled.
        /// </summary>
        internal static Func<int, Color?> BorderColorGetter => GetInstance(borderColorgetter);

        internal static Func<int, Color?> BackColorGetter => GetInstance(backColorgetter);

        internal static IHttpClient Proxy => GetInstance(proxies);

        /// <summary>
        /// Static field initializers run in textual order before the static constructor body, so
        /// this is set before the constructor loads any plugin.
        /// </summary>
        static readonly Version pluginVersion = new Version(FileVersionInfo.GetVersionInfo(PLUGIN_DLL).ProductVersion);

        static PluginManager()
        {
            timer.Elapsed += AutoRunner;
            // Without a plugins folder, no plugin is loaded, but the timer handler is already
            // attached.
            if (!Directory.Exists(PLUGIN_DIRECTORY))
            {
                DebugAssist.DebugPrint("Plugin directory not found.", LogLevel.Info);
                return;
            }
            foreach (var file in Directory.EnumerateFiles(PLUGIN_DIRECTORY, "*.dll", SearchOption.AllDirectories))
            {
                LoadPlugin(file);
            }
        }

        /// <summary>
        /// Does nothing for a missing path. Only BadImageFormatException and FileLoadException from
        /// loading the assembly are caught; they are logged and shown as a toast.
        /// </summary>
        internal static void LoadPlugin(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            DebugAssist.DebugPrint("Loading " + Path.GetFullPath(path), LogLevel.Info);
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(path);
            }
            catch (Exception e) when (e is BadImageFormatException || e is FileLoadException)
            {
                DebugAssist.DebugPrint("The file could not be loaded: " + path, LogLevel.Error);
                ToastNotificationManager.ShowToast(new ToastBuilder()
                    .AddText("プラグイン エラー")
                    .AddText("プラグインを読み込めませんでした:")
                    .AddText(path));
                return;
            }
            // Counts accepted types. For example, an assembly with three public classes where only
            // one implements IPlugin and passes its version checks gives 1.
            int num = 0;
            foreach (var type in assembly.GetTypes())
            {
                num += LoadPlugin(type) ? 1 : 0;
            }
            DebugAssist.DebugPrint($"{num} plugin are loaded", LogLevel.Info);
            // Raised after every assembly that loads, even when no type was accepted.
            OnPluginUpdated(new EventArgs());
        }

        /// <summary>
        /// Every public non-interface type is constructed through its parameterless constructor
        /// before the IPlugin check. A constructor that is missing or throws just rejects the type.
        /// </summary>
        static bool LoadPlugin(Type type)
        {
            if (!type.IsPublic || type.IsInterface)
            {
                return false;
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return false;
            }
            DebugAssist.DebugPrint("Checking " + type.FullName, LogLevel.Verbose);
            var plugin = instance as IPlugin;
            if (plugin == null)
            {
                return false;
            }
            // Every RequireVersion attribute must pass; the first failing one rejects the type.
            foreach (var attribute in Attribute.GetCustomAttributes(type, typeof(RequireVersionAttribute)))
            {
                var requiredVersion = (RequireVersionAttribute)attribute;
                DebugAssist.DebugPrint($"Requires {requiredVersion}.", LogLevel.Verbose);
                if (!requiredVersion.CheckVersion(Kernel.Version, pluginVersion))
                {
                    return false;
                }
            }
            // This GUID keys all registries. Dictionary.Add throws ArgumentException if another
            // loaded type already holds the same GUID.
            var guid = type.GUID;
            // The non-short-circuit | makes every registration run. With || the chain would stop
            // after the first capability found.
            _ = LoadAssignmentReminder(instance, guid, assignmentReminders, x => x.Remind)
                | LoadNewAssignmentNotifier(instance, guid, newAssignmentNotifyers, x => x.Notify)
                | LoadMimeGetters(instance, guid, mimeGetters, x => x.GetMimeTypes)
                | LoadColorGetter(instance, guid, borderColorgetter, x => x.GetBorderColor)
                | LoadColorGetter(instance, guid, backColorgetter, x => x.GetBackColor)
                | LoadProxy(instance, guid, proxies, i => i);
            LoadAutoRun(instance, guid, autoRuns, i => i);
            try
            {
                // Capabilities are registered before Initialize. On failure they are all removed
                // again; nothing else has been added for this GUID yet.
                plugin.Initialize();
            }
            catch(Exception exception)
            {
                #region Error handle
                DebugAssist.DebugPrint("An error occurred during initializing the plugin.", LogLevel.Error);
                DebugAssist.DebugPrint(exception.Message, LogLevel.Info);
                DebugAssist.DebugPrint(exception.StackTrace, LogLevel.Verbose);
                #endregion
                assignmentReminders.Remove(guid);
                newAssignmentNotifyers.Remove(guid);
                mimeGetters.Remove(guid);
                borderColorgetter.Remove(guid);
                backColorgetter.Remove(guid);
                proxies.Remove(guid);
                autoRuns.Remove(guid);
                return false;
            }

            // Metadata is read once, after Initialize, and stored in PluginInformation and the
            // terminator closure.
            var name = plugin.Name;
            var description = plugin.Description;
            var menu = plugin.Menu;
            var icon = plugin.Icon;
            pluginInformation.Add(new PluginInformation(guid, type.Assembly, name, description, menu, icon));
            // Removes only the enabled flag, the info and the reminder and notifier entries, then
            // calls Terminate, ignoring its errors. It raises PluginUpdated while the other
            // capability entries are still present.
            terminators.Add(guid, () =>
            {
                DebugAssist.DebugPrint("Unload " + name + ".", LogLevel.Info);
                enabledList.Remove(guid);
                pluginInformation.RemoveAll(x => x.Guid == guid);
                assignmentReminders.Remove(guid);
                newAssignmentNotifyers.Remove(guid);
                try
                {
                    plugin.Terminate();
                }
                catch (Exception exception)
                {
                    #region Error handle
                    DebugAssist.DebugPrint("An error occurred during unloading the plugin.", LogLevel.Error);
                    DebugAssist.DebugPrint(exception.Message, LogLevel.Info);
                    DebugAssist.DebugPrint(exception.StackTrace, LogLevel.Verbose);
                    #endregion
                }
                OnPluginUpdated(new EventArgs());
            });
            // A newly loaded plugin starts enabled.
            enabledList.Add(guid, true);
            DebugAssist.DebugPrint(name + " successfully loaded.", LogLevel.Info);
            return true;
        }

        /// <summary>
        /// Returns false if the instance does not implement TInterface. Otherwise it stores the
        /// delegate the getter builds from the instance (for example its Remind method) under the
        /// GUID.
        /// </summary>
        static bool LoadPlugin<TInterface, TDelegate>(object instance, Guid guid, Dictionary<Guid, TDelegate> list, Func<TInterface, TDelegate> delegateGetter)
        {
            TInterface target;
            if (instance is TInterface)
            {
                target = (TInterface)instance;
            }
            else
            {
                return false;
            }
            var @delegate = delegateGetter(target);
            list.Add(guid, @delegate);
            return true;
        }

        private static void OnPluginUpdated(EventArgs e)
        {
            // Sender is null because the class is static.
            PluginUpdated?.Invoke(null, e);
        }

        internal static bool CheckPluginEnableState(Guid guid)
        {
            // Throws KeyNotFoundException for a GUID that was never loaded or has been unloaded.
            return enabledList[guid];
        }

        internal static void EnablePlugin(Guid guid)
        {
            DebugAssist.DebugPrint($"Enable plugin: {guid}", LogLevel.Verbose);
            // The indexer setter adds an entry for an unknown GUID instead of throwing.
            enabledList[guid] = true;
        }

        internal static void DisablePlugin(Guid guid)
        {
            DebugAssist.DebugPrint($"Disable plugin: {guid}", LogLevel.Verbose);
            enabledList[guid] = false;
        }

        internal static void UnloadAll()
        {
            // Terminators change enabledList and pluginInformation but not the terminators
            // dictionary, so enumerating its values here stays valid.
            foreach (var terminate in terminators.Values)
            {
                terminate();
            }
            pluginInformation.Clear();
            enabledList.Clear();
            terminators.Clear();
            assignmentReminders.Clear();
            newAssignmentNotifyers.Clear();
            mimeGetters.Clear();
            borderColorgetter.Clear();
            backColorgetter.Clear();
            proxies.Clear();
            autoRuns.Clear();
        }

        internal static void Unload(Guid guid)
        {
            // Throws KeyNotFoundException for an unknown GUID before anything is removed. The
            // removals below that repeat the terminator's are no-ops.
            terminators[guid]();
            pluginInformation.RemoveAll(info => info.Guid == guid);
            enabledList.Remove(guid);
            terminators.Remove(guid);
            assignmentReminders.Remove(guid);
            newAssignmentNotifyers.Remove(guid);
            mimeGetters.Remove(guid);
            borderColorgetter.Remove(guid);
            backColorgetter.Remove(guid);
            proxies.Remove(guid);
            autoRuns.Remove(guid);
        }

        static T GetInstance<T>(Dictionary<Guid, T> dict)
        {
            // The default pair has a null Value, so this yields null or default when no entry is
            // enabled.
            return dict.FirstOrDefault(instance => enabledList[instance.Key]).Value;
        }

        internal static void CallAssignmentReminders(IEnumerable<Assignment> assignments)
        {
            foreach (var (guid, reminder) in assignmentReminders.Items())
            {
                try
                {
                    // TryGetValue skips a reminder whose enabled entry is gone instead of
                    // throwing.
                    if (enabledList.TryGetValue(guid, out var enabled) && enabled)
                    {
                        // Each enabled reminder gets its own ToList copy, so the source is
                        // enumerated once per plugin. Because the copy is made inside the try, an
                        // error while enumerating is logged and the loop continues.
                        reminder(assignments.ToList());
                    }
                }
                catch (Exception exception)
                {
                    #region Error handle
                    DebugAssist.DebugPrint("An error occurred in a plugin method during reminding assignments.", LogLevel.Error);
                    DebugAssist.DebugPrint(exception.Message, LogLevel.Info);
                    DebugAssist.DebugPrint(exception.StackTrace, LogLevel.Verbose);
                    #endregion
                }
            }
        }

        internal static void CallNewAssignmentNotifyers(IEnumerable<Assignment> assignments)
        {
            foreach (var (guid, notify) in newAssignmentNotifyers.Items())
            {
                try
                {
                    if (enabledList.TryGetValue(guid, out var enabled) && enabled)
                    {
                        // Each enabled notifier gets its own ToList copy. An exception from one
                        // notifier is logged and the rest still run.
                        notify(assignments.ToList());
                    }
                }
                catch (Exception exception)
                {
                    #region Error handle
                    DebugAssist.DebugPrint("An error occurred in a plugin method during notifying new assignments.", LogLevel.Error);
                    DebugAssist.DebugPrint(exception.Message, LogLevel.Info);
                    DebugAssist.DebugPrint(exception.StackTrace, LogLevel.Verbose);
                    #endregion
                }
            }
        }

        static void AutoRunner(object sender, ElapsedEventArgs e)
        {
            clock++;
            foreach (var (guid, autoRun) in autoRuns.Items())
            {
                if (enabledList.TryGetValue(guid, out var enabled) && enabled)
                {
                    // PeriodSeconds is read on every tick, so a plugin can change its period while
                    // running.
                    var period = autoRun.PeriodSeconds;
                    // A period of 0 disables the task and avoids taking a modulo by zero.
                    if (period == 0)
                    {
                        continue;
                    }
                    // With a period of 60, the task runs on ticks 60, 120, 180 and so on.
                    if (clock % period == 0)
                    {
                        // First needs a PluginInformation entry for this GUID, and every fully
                        // loaded plugin has one.
                        DebugAssist.DebugPrint("Run " + pluginInformation.First(info => info.Guid == guid).Name + ".", LogLevel.Info);
                        // The task is not awaited, so a procedure that runs longer than its period
                        // can overlap its next run. Exceptions are logged inside the task.
                        Task.Run(() =>
                        {
                            try
                            {
                                autoRun.Procedure();
                            }
                            catch (Exception exception)
                            {
                                #region Error handle
                                DebugAssist.DebugPrint("An error occurred during running periodical task.", LogLevel.Error);
                                DebugAssist.DebugPrint(exception.Message, LogLevel.Info);
                                DebugAssist.DebugPrint(exception.StackTrace, LogLevel.Verbose);
                                #endregion
                            }
                        });
                    }
                }
            }
        }
    }
}
