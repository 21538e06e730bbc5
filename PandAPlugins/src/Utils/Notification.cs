/*
 * Shows a toast notification for plugins by building a toast with two text entries and handing it
 * to the host's toast manager.
 */
using PandA.Toast;

namespace PandA.Plugins.Utils
{
    /// <summary>
    /// トースト通知に関する操作を行う<see langword="class"/>です。
    /// </summary>
    public static class Notification
    {
        /// <summary>
        /// 指定した文章、タイトルで通知を表示します。
        /// </summary>
        /// <param name="text">本文。</param>
        /// <param name="title">タイトル。</param>
        public static void ShowNotification(string text, string title)
        {
            // The title is added before the body, so it becomes the toast's first text line.
            ToastNotificationManager.ShowToast
            (
                new ToastBuilder()
                    .AddText(title)
                    .AddText(text)
            );
        }
    }
}
