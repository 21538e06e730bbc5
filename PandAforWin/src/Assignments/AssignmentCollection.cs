/*
 * Keeps assignments as a list with at most one entry per Guid and keeps RemindManager in step with
 * it. Adding deletes or schedules a reminder depending on whether the assignment is submitted, and
 * clearing deletes reminders. Merge carries user-set fields from existing entries into freshly
 * fetched ones. The conversion from JSON skips entries whose lecture is unknown. RemainItem
 * formats a remaining time span as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PandA.Assignments.Json;

namespace PandA.Assignments {
    [Serializable]
    [XmlRoot ("assignments")]
    public sealed class AssignmentCollection : List<Assignment> {
        /// <summary>
        /// Linear search that returns null when no entry has the Guid.
        /// </summary>
        internal Assignment this [Guid guid] {
            get => this.FirstOrDefault (x => x.Guid == guid);
        }

        public AssignmentCollection () : base () {

        }

        public AssignmentCollection (int capacity) : base (capacity) {

        }

        /// <summary>
        /// Removing first relies on Guid equality, so re-adding an assignment replaces the old
        /// entry and moves it to the end. This method hides List.Add, so it runs only through an
        /// AssignmentCollection reference.
        /// </summary>
        public void Add (Assignment assignment) {
            Remove (assignment);
            base.Add (assignment);
            if (assignment.Submitted) {
                Reminder.RemindManager.DeleteReminder (assignment.Guid);
            } else {
                Reminder.RemindManager.AddReminder (assignment);
            }
        }

        public void Add (object item) {
            if (item is Assignment assignment) {
                Add (assignment);
            }
        }

        /// <summary>
        /// For each incoming item already present, copies Submitted, IsUserAssigned, Remind and
        /// Comment from the stored entry before replacing it, so local state survives a refresh.
        /// Entries absent from newList stay.
        /// </summary>
        internal void Merge (AssignmentCollection newList) {
            foreach (var item in newList) {
                if (this [item.Guid] is Assignment assignment) {
                    item.Submitted = assignment.Submitted;
                    item.IsUserAssigned = assignment.IsUserAssigned;
                    item.Remind = assignment.Remind;
                    item.Comment = assignment.Comment;
                }
                Add (item);
            }
        }

        internal bool Has (Guid guid) {
            return this.Where (assignment => assignment.Guid == guid).Any ();
        }

        internal Assignment GetPressing (string lectureId) {
            return this.Where (assignment => assignment.Lecture.Id == lectureId)
                .Where (assignment => !assignment.Submitted)
                .OrderBy (assignment => assignment.DueTime)
                .FirstOrDefault ();
        }

        internal void Clear (Guid guid) {
            PandA.Reminder.RemindManager.DeleteReminder (guid);
            Remove (this [guid]);
        }

        internal void ClearAll () {
            foreach (var item in this) {
                PandA.Reminder.RemindManager.DeleteReminder (item.Guid);
            }
            Clear ();
        }

        public IEnumerable<Plugins.Data.Assignment> ToPluginAssignments () {
            foreach (var item in this) {
                yield return (Plugins.Data.Assignment) item;
            }
        }

        public static explicit operator AssignmentCollection (JsonAssignments jsonAssignments) {
            if (jsonAssignments.Assignments == null) {
                return new AssignmentCollection ();
            }
            var collection = new AssignmentCollection (jsonAssignments.Assignments.Count);
            foreach (var item in jsonAssignments.Assignments) {
                ((Assignment) item)?.AddTo (collection);
            }
            return collection;
        }
    }

    public readonly struct RemainItem {
        public TimeSpan Time { get; }

        public RemainItem (TimeSpan timeSpan) {
            Time = timeSpan;
        }

        public override string ToString () => Format (Time);

        /// <summary>
        /// The custom format drops the sign, so a minus is prefixed for negative spans; 1 day 2
        /// hours 5 minutes gives 1日02時間05分.
        /// </summary>
        internal static string Format(TimeSpan value) => (value < TimeSpan.Zero ? "-" : string.Empty) + value.ToString(@"d'日'hh'時間'mm'分'");
    }
}
