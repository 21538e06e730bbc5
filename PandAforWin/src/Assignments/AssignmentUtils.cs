/*
 * Shows a toast for a newly found assignment with its name, lecture and due time, a remind-time
 * selector preset to the configured default, and buttons for details and for applying the chosen
 * time. Each toast is tagged with the Guid in the assignment-new group.
 */
using System;
using System.Collections.Generic;
using PandA.Config;
using PandA.Reminder;
using PandA.Toast;

namespace PandA.Assignments {
    internal static class AssignmentUtils {
        internal const string NEW_ASSIGNMENT = "assignment-new";

        internal static void NotifyNewAssignment (Assignment item) {
            var builder = new ToastBuilder {
                Callback = delegate {
                    Kernel.ShowAssignmentInformation (item.Guid);
                },
                Tag = item.Guid.ToString (),
                Group = NEW_ASSIGNMENT
            }
            .AddHeader ("新しい課題", null)
            .AddText (item.Name + " (" + item.LectureName + ")")
            .AddText ("締切: " + item.DueTimeStr);
            ToastNotificationManager.ShowToast (builder
                .AddSelectionBox ("remind", ((int) ConfigManager.DefaultRemindTime).ToString (), RemindManager.RemindTimes)
                .AddButton ("詳細", delegate {
                    Kernel.ShowAssignmentInformation (item.Guid);
                })
                .AddButton ("リマインド時刻設定", MakeRemindCallback (item.Guid))
            );
        }

        /// <summary>
        /// Parses the selected option as an int remind value, saves it with the assignment's
        /// current submitted flag and comment, then schedules a reminder with it; int.Parse throws
        /// on non-numeric input.
        /// </summary>
        private static ToastActivatedHandler MakeRemindCallback (Guid guid) {
            return delegate (IDictionary<string, object> input) {
                var remind = (RemindTime) int.Parse (input ["remind"].ToString ());
                var assignment = ConfigManager.Assignments [guid];
                ConfigManager.UpdateAssignmentInfo (guid, assignment.Submitted, remind, assignment.Comment);
                RemindManager.AddReminder (guid, assignment.LectureName, assignment.Name, assignment.DueTime, remind);
            };
        }
    }
}
