/*
 * A sample plugin that shows one notification per new or reminded assignment, titled 新しい課題 or
 * リマインダー, and uses Procedure to report the number of unsubmitted assignments with the configured
 * webhook address. PeriodSeconds gives Procedure a period of 60 seconds. Notify and Remind both
 * pass through Show and differ only in the title they pass.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PandA.Plugins.Data;
using PandA.Plugins.Interface;
using PandA.Plugins.Utils;
using PandA.Plugins.Versions;

namespace PandA.Plugins.Example
{
    /// <summary>
    /// 新しい課題とリマインダーをトースト通知で知らせ、1分ごとに未提出課題の数とWebhookの送信先を通知する例です。
    /// </summary>
    /// <remarks>PluginManager tells plugins apart by their type's GUID, which Mono gives only to a type that declares one.</remarks>
    [RequirePluginVersion(RequirementType.GreaterThanOrEqualTo, "1.0"), Guid("3a9f6c2d-5e1b-4c8a-b7d4-2f0e9a1c6b53")]
    public class ExamplePlugin : IPlugin, IAssignmentReminder, INewAssignmentNotifyer, IAutoRun
    {
        public string Name => "Example";

        public string Description => "新しい課題とリマインダーをトースト通知で知らせます。";

        public IEnumerable<ToolStripItem> Menu => Enumerable.Empty<ToolStripItem>();

        public Icon Icon => null;

        public uint PeriodSeconds => 60;

        /// <summary>
        /// There is nothing to set up or release, so both lifecycle hooks are empty.
        /// </summary>
        public void Initialize() { }

        public void Terminate() { }

        public void Notify(IEnumerable<Assignment> assignments) => Show("新しい課題", assignments);

        public void Remind(IEnumerable<Assignment> assignments) => Show("リマインダー", assignments);

        public void Procedure()
        {
            // This counts every stored assignment, not only those passed to Notify or Remind, and
            // an empty list gives 0.
            var count = AppDataProxy.Configuration.Assignments.Count(assignment => !assignment.Submitted);
            Notification.ShowNotification($"未提出課題: {count}件 (Webhook: {AppDataProxy.Configuration.WebhookUrl})", Name);
        }

        private static void Show(string title, IEnumerable<Assignment> assignments)
        {
            foreach (var assignment in assignments)
            {
                // DueTime is turned into local time and written as year/month/day hour:minute
                // after the lecture and title. An empty sequence shows no notification.
                Notification.ShowNotification($"{assignment.Lecture}: {assignment.Title} ({assignment.DueTime.ToLocalTime():yyyy/MM/dd HH:mm})", title);
            }
        }
    }
}
