/*
 * Lists three window states: normal, maximized and minimized.
 */
namespace PandA.Toast
{
    public enum ShortcutWindowState
    {
        Normal,
        Maximized,
        Minimized
    }
}
