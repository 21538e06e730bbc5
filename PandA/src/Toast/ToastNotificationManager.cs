/*
 * Holds the process-wide table that maps activation argument strings to handlers, and dispatches
 * toast activations through it. The static constructor subscribes to the toolkit's OnActivated
 * event, so the first use of the class sets up dispatch. ToastBuilder fills the table. Each
 * activation runs at most one matching handler and then removes every entry that shares the
 * activation's toastId. The remaining methods forward to the toolkit's notifier and history.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System.Collections.Generic;
using Notifications = Microsoft.Toolkit.Uwp.Notifications;

namespace PandA.Toast
{
    public static class ToastNotificationManager
    {
        /// <summary>
        /// Every reader and writer in this code locks this dictionary before using it.
        /// </summary>
        public static Dictionary<string, ToastActivatedHandler> Callbacks { get; }

        static ToastNotificationManager()
        {
            Callbacks = new Dictionary<string, ToastActivatedHandler>();
            ToastNotificationManagerCompat.OnActivated += OnActivatedEventHandler;
        }

        private static void OnActivatedEventHandler(ToastNotificationActivatedEventArgsCompat e)
        {
            try
            {
                ToastActivatedHandler callback;
                // Only the lookup holds the lock; the handler runs outside it so other threads
                // aren't blocked while it executes.
                lock (Callbacks)
                    if (!Callbacks.TryGetValue(e.Argument, out callback)) return;
                // A registered key may hold a null handler, which is skipped.
                if (callback == null) return;
                callback(e.UserInput);
            }
            finally
            {
                // Runs whether or not a handler matched, so one activation clears the body, header
                // and button callbacks of that toast, e.g. toastId=1A&buttonId=3C also removes
                // toastId=1A&conversationId=1A.
                RemoveCallbacks((ToastArgument)e.Argument);
            }
        }

        private static void RemoveCallbacks(ToastArgument args)
        {
            var id = args.ToastId;
            var set = new HashSet<string>();
            lock (Callbacks)
            {
                // Keys are collected first and removed afterwards, because removing while
                // enumerating Keys would throw.
                foreach (var key in Callbacks.Keys)
                {
                    // Parses each stored key to compare its toastId with the activated one.
                    if (((ToastArgument)key).ToastId == id)
                        set.Add(key);
                }
                foreach (var key in set)
                {
                    Callbacks.Remove(key);
                }
            }
        }

        public static void ShowToast(ToastBuilder notification)
        {
            ToastNotificationManagerCompat.CreateToastNotifier().Show(notification);
        }

        public static ToastUpdateResult UpdateData(ToastData data, string tag)
        {
            // The cast relies on ToastUpdateResult listing its members in the same order as the
            // platform's NotificationUpdateResult.
            return (ToastUpdateResult)ToastNotificationManagerCompat.CreateToastNotifier().Update(data, tag);
        }

        public static ToastUpdateResult UpdateData(ToastData data, string tag, string group)
        {
            return (ToastUpdateResult)ToastNotificationManagerCompat.CreateToastNotifier().Update(data, tag, group);
        }

        public static void ClearHistory()
        {
            ToastNotificationManagerCompat.History.Clear();
        }

        public static void ClearHistory(string tag)
        {
            // required 15063 (CU)
            ToastNotificationManagerCompat.History.Remove(tag);
        }

        public static void ClearHistory(string tag, string group)
        {
            // required 16299 (FCU)
            ToastNotificationManagerCompat.History.Remove(tag, group);
        }

        public static void ClearHistoryGroup(string group)
        {
            // required 16299 (FCU)
            ToastNotificationManagerCompat.History.RemoveGroup(group);
        }
    }
}
