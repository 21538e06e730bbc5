/*
 * Mirrors the platform's update result values, in the same order for casting.
 */
namespace PandA.Toast
{
    public enum ToastUpdateResult
    {
        Succeeded,
        Failed,
        NotificationNotFound
    }
}
