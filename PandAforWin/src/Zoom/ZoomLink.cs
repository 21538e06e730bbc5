/*
 * Declares an empty class with no members.
 */
namespace PandA.Zoom;

internal sealed class ZoomLink
{
}
