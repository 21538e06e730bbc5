/*
 * Chooses which assignment field a search word is matched against.
 */
using PandA.Lectures;

namespace PandA.Controls.Assignments
{
    internal enum AssignmentSearchTarget : byte
    {
        All,
        Title,
        Lecture,
        Comment
    }
}
