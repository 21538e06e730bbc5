/*
 * Predicate that returns true for an assignment to keep.
 */
using PandA.Lectures;
using PandA.Assignment;

namespace PandA.Controls.Assignments
{
    internal delegate bool AssignmentFilter(PandA.Assignment.Assignment assignment);
}
