/*
 * Pairs an AssignmentFilter with the enum value that names it, so one object can carry both the
 * filter and which choice it stands for.
 */
using PandA.Config;
using System;

namespace PandA.Controls.Assignments
{
    internal sealed class AssignmentFilterItem<T> where T : Enum
    {
        internal AssignmentFilter AssignmentFilter { get; set; }
        internal T FilterType { get; set; }

        internal AssignmentFilterItem(AssignmentFilter assignmentFilter, T filterType)
        {
            this.AssignmentFilter = assignmentFilter;
            this.FilterType = filterType;
        }
    }
}
