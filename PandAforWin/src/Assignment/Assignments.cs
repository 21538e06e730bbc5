/*
 * Keeps the assignment list and its reminders in step. Adding an assignment replaces any entry
 * with the same guid, then deletes or schedules its reminder depending on whether it is submitted,
 * and removals also delete reminders. Merge folds in a freshly fetched list, keeps user-edited
 * fields for known guids and reports only unseen ones to plugins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using PandA.Reminder;
using PandA.Score;
using PandA.Utils;
using PandA.Lectures;
using PandA.Net;

namespace PandA.Assignment
{
    /// <summary>
    /// 課題のリストを表現します。
    /// </summary>
    [Serializable]
    [XmlRoot("assignments")]
    public sealed class Assignments : List<Assignment>
    {
        /// <summary>
        /// Returns the first entry with the guid, or null when none matches.
        /// </summary>
        internal Assignment this[Guid guid] => this.FirstOrDefault(x => x.Guid == guid);

        /// <summary>
        /// 重複しないように、要素の末尾に課題の新しいインスタンスを追加します。
        /// </summary>
        /// <param name="assignment">追加する課題。</param>
        public new void Add(Assignment assignment)
        {
            Remove(assignment); // 重複している可能性があるため取り除く
            base.Add(assignment); // 課題を追加する

            // A submitted assignment loses its reminder; any other one gets a reminder registered.
            if (assignment.Submitted) RemindManager.DeleteReminder(assignment.Guid);
            else RemindManager.AddReminder(assignment);
        }

        /// <summary>
        /// This object overload quietly ignores anything that is not an assignment.
        /// </summary>
        public void Add(object item)
        {
            if (!(item is Assignment assignment)) return;
            Add(assignment);
        }

        /// <summary>
        /// 自身に課題を統合させます。
        /// </summary>
        /// <param name="newList">統合する課題のリスト。</param>
        internal void Merge(Assignments newList)
        {
            Assignment old;
            var added = new List<Assignment>();
            // 新しい課題のリストを追加
            foreach (var newAssignment in newList)
            {
                if ((old = this[newAssignment.Guid]) != null) // 重複している要素があった場合
                {
                    // ユーザーが設定した内容を引き継ぐ
                    newAssignment.Submitted = old.Submitted;
                    newAssignment.IsUserAssigned = old.IsUserAssigned;
                    newAssignment.Remind = old.Remind;
                    newAssignment.Comment = old.Comment;
                }
                else added.Add(newAssignment);
                // Goes through the replacing overload, so the old entry with this guid is swapped
                // out; assignments that are only in this list, and not in newList, stay in place.
                Add(newAssignment); // 課題を自動追加
            }
            // Plugins are notified only when at least one guid was new to this list.
            if (added.Count > 0)
                Plugins.PluginManager.CallNewAssignmentNotifyers(added.Select(a => new Plugins.Data.Assignment(a.Submitted, a.Name, a.LectureName, a.DueTime)));
        }

        /// <summary>
        /// Picks the unsubmitted assignment of the given lecture with the earliest due time, or
        /// returns null when that lecture has none left.
        /// </summary>
        internal Assignment GetPressing(string lectureId) => this
            .Where(assignment => assignment.Lecture.Id == lectureId)
            .Where(assignment => !assignment.Submitted)
            .OrderBy(assignment => assignment.DueTime)
            .Any()
            ? this
            .Where(assignment => assignment.Lecture.Id == lectureId)
            .Where(assignment => !assignment.Submitted)
            .OrderBy(assignment => assignment.DueTime)
            .First()
            : null;

        /// <summary>
        /// 課題に関する特定のデータを消去します。
        /// </summary>
        /// <param name="guid">識別子</param>
        internal void Clear(Guid guid)
        {
            RemindManager.DeleteReminder(guid);
            Remove(this[guid]);
        }

        /// <summary>
        /// 課題に関するすべてのデータを消去します。
        /// </summary>
        internal void ClearAll()
        {
            foreach (var assignment in this)
                RemindManager.DeleteReminder(assignment.Guid);
            Clear();
        }

        public static explicit operator Assignments(Json.JsonAssignments jsonAssignments)
        {
            var assignments = new Assignments();
            foreach (var assignment in jsonAssignments.Assignments) 
            {
                // An assignment whose conversion throws ArgumentException, such as a null id given
                // to the Guid constructor, is left out while the rest still load.
                try
                {
                    assignments.Add((Assignment) assignment);
                }
                catch (ArgumentException)
                {
                }
            }

            return assignments;
        }
    }
}
