/*
 * Row model for the assignment table: one public property for each displayed value, plus
 * InternalData, which carries identifiers that are not meant for display.
 */
using PandA.Announcement;
using PandA.Lectures;
using System;

namespace PandA.Controls.Assignments
{
    public sealed class AssignmentTableRow
    {
        public bool Submitted { get; set; }

        public string Name { get; set; }

        public Lecture Lecture { get; set; }

        public DateTime DueTime { get; set; }

        public Assignment.RemainItem RemainTime { get; set; }

        public int Remind { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Carries the assignment's Guid, so table actions can be mapped back to the stored
        /// assignment.
        /// </summary>
        public InternalAssignmentItem InternalData { get; set; }
    }

    // InternalData is strictly in the internal use only.
    public struct InternalAssignmentItem
    {
        /// <summary>
        /// Get-only properties, so both values are fixed when the struct is constructed.
        /// </summary>
        public Guid Guid { get; }
        public bool IsUserAssigned { get; }

        public InternalAssignmentItem(Guid guid, bool isUserAssigned)
        {
            Guid = guid;
            IsUserAssigned = isUserAssigned;
        }
    }
}
