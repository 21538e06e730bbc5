/*
 * Single static access point to the shared Configuration: every property and operation reads or
 * writes that one instance. Each setter and each mutation calls config.Save() immediately, so the
 * XML file on disk follows every change. Setters for MaxCount, DefaultRemindTime, AutoReload,
 * WebhookUrl and TimetableLayout, and every assignment mutation, then raise a matching event with
 * config as the sender so UI code can refresh. Getters for the filter and sort settings fall back
 * to fixed defaults when the chain to the stored value yields null. The SetAssignmentSubmitted
 * overloads and SetAssignmentSubmissionStates also keep RemindManager reminders in step.
 */
using PandA.Assignment;
using PandA.Controls;
using PandA.Controls.Assignments;
using PandA.Controls.Scores;
using PandA.Controls.Timetable;
using PandA.Net;
using PandA.Reminder;
using System;
using System.Collections.Generic;

namespace PandA.Config
{
    internal static class ConfigManager
    {
        /// <summary>
        /// Created once by the static constructor. It is readonly, so operations change its
        /// contents and never replace it.
        /// </summary>
        private static readonly Configuration config;

        #region events
        internal static event EventHandler AssignmentsUpdated;
        internal static event EventHandler MaxCountChanged;
        internal static event EventHandler DefaultRemindTimeChanged;
        internal static event EventHandler AutoReloadTypeChanged;
        internal static event EventHandler WebhookUrlChanged;
        internal static event EventHandler TimetableLayoutChanged;

        /// <summary>
        /// Runs on first use of ConfigManager. Configuration.Load already turns a missing or
        /// unparsable file into defaults, and this catch-all covers any other exception, so the
        /// class still starts with an empty Configuration.
        /// </summary>
        static ConfigManager()
        {
            try
            {
                config = Configuration.Load();
            }
            catch
            {
                config = new Configuration();
            }
            OnAssignmentsUpdated(EventArgs.Empty);
        }
        #endregion

        #region property

        /// <summary>
        /// Prompts for login details only while the stored credential lacks a username or a
        /// protected password. The entered values are saved at once, so later reads skip the form.
        /// If the dialog closes with a field empty, GetCredentials throws and nothing is saved.
        /// </summary>
        internal static Credential Credential
        {
            get
            {
                if (config.AppConfig.Credential.IsEmpty)
                {
                    using (var credentialsForm = new CredentialsForm())
                    {
                        config.AppConfig.Credential = credentialsForm.GetCredentials();
                        config.Save();
                    }
                }

                return config.AppConfig.Credential;
            }
        }

        internal static SubmissionFilterType AssignmentSubmissionFilter
        {
            // Falls back to All when config, AppConfig or the stored Submission is null. The
            // SerializableEnum result is converted to the enum implicitly.
            get => config?.AppConfig?.AssignmentFilterConfig.Submission ?? SubmissionFilterType.All;
            set
            {
                config.AppConfig.AssignmentFilterConfig.Submission = value;
                config.Save();
            }
        }

        internal static TermFilterType AssignmentTermFilter
        {
            get => config?.AppConfig?.AssignmentFilterConfig.Term ?? TermFilterType.AllTerms;
            set
            {
                config.AppConfig.AssignmentFilterConfig.Term = value;
                config.Save();
            }
        }

        /// <summary>
        /// Stored as a column index, with 4 used when no value can be read.
        /// </summary>
        internal static int AssignmentSortColumn
        {
            get => config?.AppConfig?.AssignmentSortConfig.Column ?? 4;
            set
            {
                config.AppConfig.AssignmentSortConfig.Column = value;
                config.Save();
            }
        }

        internal static App.SortOrder AssignmentSortOrder
        {
            get => config?.AppConfig?.AssignmentSortConfig.Order ?? App.SortOrder.Ascending;
            set
            {
                config.AppConfig.AssignmentSortConfig.Order = value;
                config.Save();
            }
        }

        internal static ScoreFilterType ScoreFilter
        {
            get => config?.AppConfig?.ScoreFilterConfig.Score ?? ScoreFilterType.All;
            set
            {
                config.AppConfig.ScoreFilterConfig.Score = value;
                config.Save();
            }
        }

        internal static TermFilterType ScoreTermFilter
        {
            get => config?.AppConfig?.ScoreFilterConfig.Term ?? TermFilterType.AllTerms;
            set
            {
                config.AppConfig.ScoreFilterConfig.Term = value;
                config.Save();
            }
        }

        /// <summary>
        /// The default column index here is 3, separate from the assignment table's default of 4.
        /// </summary>
        internal static int ScoreSortColumn
        {
            get => config?.AppConfig?.ScoreSortConfig.Column ?? 3;
            set
            {
                config.AppConfig.ScoreSortConfig.Column = value;
                config.Save();
            }
        }

        internal static App.SortOrder ScoreSortOrder
        {
            get => config?.AppConfig?.ScoreSortConfig.Order ?? App.SortOrder.Ascending;
            set
            {
                config.AppConfig.ScoreSortConfig.Order = value;
                config.Save();
            }
        }

        /// <summary>
        /// The setter saves before raising MaxCountChanged, so the file already holds the new value
        /// when handlers run.
        /// </summary>
        internal static int MaxCount
        {
            get => config?.AppConfig?.MaxCount ?? 10;
            set
            {
                config.AppConfig.MaxCount = value;
                config.Save();
                OnMaxCountChanged(EventArgs.Empty);
            }
        }

        internal static RemindTime DefaultRemindTime
        {
            get => config?.AppConfig.DefaultRemindTime ?? RemindTime.H24;
            set
            {
                config.AppConfig.DefaultRemindTime = value;
                config.Save();
                OnDefaultRemindTimeChanged(EventArgs.Empty);
            }
        }

        internal static AutoReloadType AutoReload
        {
            get => config?.AppConfig?.AutoReload ?? AutoReloadType.H8;
            set
            {
                config.AppConfig.AutoReload = value;
                config.Save();
                OnAutoReloadTypeChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// LmsUrl and LoginServerUrl have no setter in ConfigManager, so they change only through
        /// the loaded configuration file.
        /// </summary>
        internal static string LmsUrl => config.AppConfig.LmsUrl;

        internal static string LoginServerUrl => config.AppConfig.LoginServerUrl;

        internal static string WebhookUrl
        {
            get => config.AppConfig.WebhookUrl;
            set
            {
                config.AppConfig.WebhookUrl = value;
                config.Save();
                OnWebhookUrlChanged(EventArgs.Empty);
            }
        }

        internal static TimetableLayout TimetableLayout
        {
            get => config?.AppConfig?.TimetableLayoutConfig ?? TimetableLayout.Normal;
            set
            {
                config.AppConfig.TimetableLayoutConfig = value;
                config.Save();
                OnTimetableLayoutChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting this does not replace the stored collection. The incoming value is merged into
        /// the existing Assignments, then the result is saved and AssignmentsUpdated fires.
        /// </summary>
        internal static Assignments Assignments
        {
            get => config.Assignments;
            set
            {
                config.Assignments.Merge(value);
                config.Save();
                OnAssignmentsUpdated(EventArgs.Empty);
            }
        }
        #endregion

        #region operations

        internal static void AddAssignment(Assignment.Assignment item)
        {
            config.Assignments.Add(item);
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Silently returns for an unknown Guid. Otherwise it edits the stored item's Submitted,
        /// Remind and Comment, passes the item back to Assignments.Add, then saves and notifies.
        /// Reminders are not touched here, unlike in SetAssignmentSubmitted.
        /// </summary>
        internal static void UpdateAssignmentInfo(Guid guid, bool submitted, RemindTime remindTime, string comment)
        {
            int index = config.Assignments.FindIndex(x => x.Guid == guid);
            if (index < 0)
            {
                return;
            }

            var assignment = config.Assignments[index];

            assignment.Submitted = submitted;
            assignment.Remind = remindTime;
            assignment.Comment = comment;

            config.Assignments.Add(assignment);
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// There is no existence check, unlike UpdateAssignmentInfo: the Guid goes straight to the
        /// Assignments indexer.
        /// </summary>
        internal static void ChangeRemindTime(Guid guid, RemindTime remindTime)
        {
            Assignment.Assignment assignment = Assignments[guid];
            assignment.Remind = remindTime;

            config.Assignments.Add(assignment);
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Deletes the reminder before marking the item submitted, so a submitted assignment keeps
        /// no pending reminder.
        /// </summary>
        internal static void SetAssignmentSubmitted(Guid guid)
        {
            RemindManager.DeleteReminder(guid);
            config.Assignments[guid].Submitted = true;
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Batch form: every Guid is processed in the loop, but the file is written and
        /// AssignmentsUpdated raised only once, after the loop.
        /// </summary>
        internal static void SetAssignmentSubmitted(IEnumerable<Guid> guids)
        {
            foreach (var guid in guids)
            {
                RemindManager.DeleteReminder(guid);
                config.Assignments[guid].Submitted = true;
            }
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Each entry sets Submitted from its value. True removes the reminder, and false registers
        /// one again from the stored assignment: for example, {a: true, b: false} deletes a's
        /// reminder and adds b's. One save and one event follow the whole loop.
        /// </summary>
        internal static void SetAssignmentSubmissionStates(Dictionary<Guid, bool> states)
        {
            foreach (var state in states)
            {
                var guid = state.Key;
                var submitted = state.Value;
                config.Assignments[guid].Submitted = submitted;
                if (submitted)
                {
                    RemindManager.DeleteReminder(guid);
                }
                else
                {
                    RemindManager.AddReminder(config.Assignments[guid]);
                }
            }
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Lets callers persist changes they made to objects taken from properties such as
        /// Assignments, whose getter does not save.
        /// </summary>
        internal static void Save() => config?.Save();

        /// <summary>
        /// Replaces the credential with a new, empty one, which IsEmpty reports as empty, so the
        /// next Credential read shows the login form again. Credential.UnprotectedPassword calls
        /// this when decryption fails.
        /// </summary>
        internal static void ClearCredential()
        {
            DebugAssist.DebugPrint("Clearing credential.");

            config.AppConfig.Credential = new Credential();
            config.Save();
        }

        /// <summary>
        /// Removes one assignment by Guid through Assignments.Clear, then saves and notifies.
        /// Reminders are not touched.
        /// </summary>
        internal static void DeleteAssignment(Guid guid)
        {
            DebugAssist.DebugPrint($"Deleting assignment information whose ID is {guid}.");

            config.Assignments.Clear(guid);
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }

        internal static void ClearAssignments()
        {
            DebugAssist.DebugPrint("Clearing assignments.");

            config.Assignments.ClearAll();
            config.Save();

            OnAssignmentsUpdated(EventArgs.Empty);
        }
        #endregion

        #region raise event
        /// <summary>
        /// Every raiser passes the Configuration instance as the sender. The null-conditional
        /// Invoke skips events that have no subscribers.
        /// </summary>
        private static void OnAssignmentsUpdated(EventArgs e) => AssignmentsUpdated?.Invoke(config, e);

        private static void OnMaxCountChanged(EventArgs e) => MaxCountChanged?.Invoke(config, e);

        private static void OnDefaultRemindTimeChanged(EventArgs e) => DefaultRemindTimeChanged?.Invoke(config, e);

        private static void OnAutoReloadTypeChanged(EventArgs e) => AutoReloadTypeChanged?.Invoke(config, e);

        private static void OnWebhookUrlChanged(EventArgs e) => WebhookUrlChanged?.Invoke(config, e);

        private static void OnTimetableLayoutChanged(EventArgs e) => TimetableLayoutChanged?.Invoke(config, e);
        #endregion
    }
}
