/*
 * Builds Windows toast notifications through the toolkit's ToastContentBuilder and gives each
 * builder a random hexadecimal Id. Activation callbacks are registered in
 * ToastNotificationManager.Callbacks under argument strings that embed that Id. Buttons, headers
 * and the toast body each get an argument like toastId=<Id>&buttonId=<hex>, so the manager can
 * match an activation to its handler and later drop every callback sharing that toastId. The Add
 * methods must be called before GetToastNotification, which appends body activation info, builds
 * the XML and attaches any data, Tag and Group. ToastData wraps NotificationData so a shown
 * toast's bound values can be updated by tag.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using PandA.Utils;
using System;
using System.Collections.Generic;
using Windows.UI.Notifications;

namespace PandA.Toast
{
    /// <summary>
    /// Receives the activation's user input, keyed by input id.
    /// </summary>
    public delegate void ToastActivatedHandler(IDictionary<string, object> userInput);

    public class ToastBuilder
    {
        /// <summary>
        /// Shared by all builders: maps header text to a random id, so toasts with the same header
        /// text share one header id.
        /// </summary>
        static readonly Dictionary<string, ulong> headers = new Dictionary<string, ulong>();
        /// <summary>
        /// One generator for every builder; its default constructor starts from fixed state, so the
        /// sequence of ids is the same on each process start.
        /// </summary>
        static readonly XorShift128 prng = new XorShift128();

        /// <summary>
        /// Values passed to NotificationData with sequence number 0 when at least one key is set,
        /// for progress bar bindings.
        /// </summary>
        readonly Dictionary<string, string> data;

        public ToastContentBuilder Builder { get; }
        /// <summary>
        /// Reading a key that was never set throws KeyNotFoundException.
        /// </summary>
        public string this[string key] { get => data[key]; set => data[key] = value; }
        public string Id { get; }
        public ToastActivatedHandler Callback { get; set; }
        public string Tag { get; set; }
        public string Group { get; set; }

        public ToastBuilder()
        {
            // Uppercase hex without padding, e.g. 255 gives "FF".
            Id = prng.NextUInt64().ToString("X");
            Builder = new ToastContentBuilder();
            data = new Dictionary<string, string>();
        }

        public ToastBuilder(string title) : this()
        {
            AddText(title);
            // A null callback adds a button that registers no handler.
            AddButton("OK", null);
        }

        public ToastBuilder(string title, string text) : this()
        {
            AddText(title);
            AddText(text);
            AddButton("OK", null);
        }

        public ToastBuilder SetScenario(Scenario scenario)
        {
            Builder.SetToastScenario(scenario switch
            {
                Scenario.Alarm => global::Microsoft.Toolkit.Uwp.Notifications.ToastScenario.Alarm,
                Scenario.Reminder => global::Microsoft.Toolkit.Uwp.Notifications.ToastScenario.Reminder,
                Scenario.IncomingCall => global::Microsoft.Toolkit.Uwp.Notifications.ToastScenario.IncomingCall,
                _ => global::Microsoft.Toolkit.Uwp.Notifications.ToastScenario.Default
            });
            return this;
        }

        public ToastBuilder AddHeader(string text, ToastActivatedHandler callback)
        {
            // On the first use of a header text a new id is drawn and stored; later builders reuse
            // it.
            if (!headers.TryGetValue(text, out var headerId))
            {
                headerId = prng.NextUInt64();
                headers[text] = headerId;
            }
            // This string is both the activation value and the Callbacks key, e.g. Id 1A and
            // header id 2B give toastId=1A&headerId=2B.
            var arg = $"toastId={Id}&headerId={headerId:X}";
            // Locked like every other access to Callbacks.
            if (callback != null) lock (ToastNotificationManager.Callbacks) ToastNotificationManager.Callbacks[arg] = callback;
            // The header id is passed in decimal while the argument carries it in hex; both come
            // from the same number.
            Builder.AddHeader(headerId.ToString(), text, arg);
            return this;
        }

        public ToastBuilder AddText(string text)
        {
            Builder.AddText(text);
            return this;
        }

        public ToastBuilder AddButton(string text, ToastActivatedHandler callback)
        {
            // Each button draws a fresh id, so buttons on one toast get separate keys.
            var arg = $"toastId={Id}&buttonId={prng.NextUInt64():X}";
            if (callback != null) lock (ToastNotificationManager.Callbacks) ToastNotificationManager.Callbacks[arg] = callback;
            Builder.AddButton(new ToastButton(text, arg));
            return this;
        }

        public ToastBuilder AddInputTextBox(string id, string placeHolder = null, string title = null)
        {
            // required 16299 (FCU)
            Builder.AddInputTextBox(id, placeHolder, title);
            return this;
        }

        public ToastBuilder AddSelectionBox(string id, string defaultSelection, params (string, string)[] items)
        {
            // Selection boxes accept at most five items.
            if (items.Length > 5)
                throw new ArgumentException("Only 5 items can be added to a selection box control.");
            var box = new ToastSelectionBox(id) { DefaultSelectionBoxItemId = defaultSelection };
            foreach (var (text, value) in items)
                box.Items.Add(new ToastSelectionBoxItem(text, value));
            Builder.AddToastInput(box);
            return this;
        }

        public ToastBuilder AddButtonSnooze(string inputId = null)
        {
            // required 16299 (FCU)
            var snooze = new ToastButtonSnooze();
            // With an input id, the snooze button takes its interval from that selection box.
            if (!string.IsNullOrEmpty(inputId))
                snooze.SelectionBoxId = inputId;
            Builder.AddButton(snooze);
            return this;
        }

        public ToastBuilder AddButtonDismiss()
        {
            // required 16299 (FCU)
            Builder.AddButton(new ToastButtonDismiss());
            return this;
        }

        /// <summary>
        /// Each non-empty id binds that bar property to the data key of the same name, so later
        /// ToastData updates with that key change the bar.
        /// </summary>
        public ToastBuilder AddProgressBar(string titleId = null, string valueId = null,
                                           string valueStringOverrideId = null, string statusId = null)
        {
            // required 16299 (FCU)
            var bar = new AdaptiveProgressBar();
            if (!string.IsNullOrEmpty(titleId))
                bar.Title = new BindableString(titleId);
            if (!string.IsNullOrEmpty(valueId))
                bar.Value = new BindableProgressBarValue(valueId);
            if (!string.IsNullOrEmpty(valueStringOverrideId))
                bar.ValueStringOverride = new BindableString(valueStringOverrideId);
            if (!string.IsNullOrEmpty(statusId))
                bar.Status = new BindableString(statusId);
            Builder.AddVisualChild(bar);
            return this;
        }

        public Windows.UI.Notifications.ToastNotification GetToastNotification()
        {
            var nameId = $"toastId={Id}&conversationId={Id}";
            // Body activation uses toastId=<Id>&conversationId=<Id> and runs in the foreground.
            Builder.AddToastActivationInfo(nameId, ToastActivationType.Foreground);
            // Registered last; any earlier key with the same string is overwritten.
            if (Callback != null) lock (ToastNotificationManager.Callbacks) ToastNotificationManager.Callbacks[nameId] = Callback;
            var notify = new ToastNotification(Builder.GetToastContent().GetXml());
            // Data is attached only when some key was set, starting at sequence number 0.
            if (data.Count > 0)
                notify.Data = new global::Windows.UI.Notifications.NotificationData(data, 0);
            if (!string.IsNullOrEmpty(Tag)) notify.Tag = Tag;
            if (!string.IsNullOrEmpty(Group)) notify.Group = Group;
            return notify;
        }

        /// <summary>
        /// Lets a ToastBuilder be passed where a ToastNotification is expected; each conversion
        /// calls GetToastNotification.
        /// </summary>
        public static implicit operator Windows.UI.Notifications.ToastNotification(ToastBuilder builder)
            => builder.GetToastNotification();
    }

    /// <summary>
    /// Holds values for updating a shown toast's bindings; the implicit conversion hands the
    /// wrapped NotificationData to the notifier.
    /// </summary>
    public class ToastData
    {
        public uint SequenceNumber { get => data.SequenceNumber; set => data.SequenceNumber = value; }
        /// <summary>
        /// Keys match the binding ids given to AddProgressBar.
        /// </summary>
        public string this[string key] { get => data.Values[key]; set => data.Values[key] = value; }

        readonly Windows.UI.Notifications.NotificationData data = new Windows.UI.Notifications.NotificationData();

        public static implicit operator Windows.UI.Notifications.NotificationData(ToastData toastData)
            => toastData.data;
    }
}
