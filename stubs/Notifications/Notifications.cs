// Stand-in for the Windows notification host: the members of Microsoft.Toolkit.Uwp.Notifications and of the
// Windows.* types that PandA/ calls, and nothing more. The real package needs the Windows SDK contracts,
// which this machine cannot load. A toast is built as XML as on Windows; showing one writes its text lines
// to standard error (one "[toast]" line each), and the history keeps what was shown so updates and removals
// work. Nothing is drawn and no toast is ever activated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Windows.Data.Xml.Dom;
using Windows.Foundation.Collections;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public enum ToastScenario { Default, Alarm, Reminder, IncomingCall }

    public enum ToastActivationType { Foreground, Background, Protocol }

    public interface IToastButton { XElement ToXml(); }

    public interface IToastInput { XElement ToXml(); }

    public interface IToastBindingGenericChild { XElement ToXml(); }

    public sealed class ToastButton : IToastButton
    {
        private readonly string content, arguments;

        public ToastButton(string content, string arguments)
        {
            this.content = content;
            this.arguments = arguments;
        }

        public XElement ToXml() => new XElement("action", new XAttribute("content", content), new XAttribute("arguments", arguments));
    }

    public sealed class ToastButtonSnooze : IToastButton
    {
        public string SelectionBoxId { get; set; }

        public XElement ToXml() => new XElement("action", new XAttribute("activationType", "system"), new XAttribute("arguments", "snooze"),
            new XAttribute("content", ""), SelectionBoxId == null ? null : new XAttribute("hint-inputId", SelectionBoxId));
    }

    public sealed class ToastButtonDismiss : IToastButton
    {
        public XElement ToXml() => new XElement("action", new XAttribute("activationType", "system"), new XAttribute("arguments", "dismiss"), new XAttribute("content", ""));
    }

    public sealed class ToastSelectionBoxItem
    {
        public string Id { get; }
        public string Content { get; }

        public ToastSelectionBoxItem(string id, string content)
        {
            Id = id;
            Content = content;
        }
    }

    public sealed class ToastSelectionBox : IToastInput
    {
        private readonly string id;

        public string DefaultSelectionBoxItemId { get; set; }
        public IList<ToastSelectionBoxItem> Items { get; } = new List<ToastSelectionBoxItem>();

        public ToastSelectionBox(string id) => this.id = id;

        public XElement ToXml() => new XElement("input", new XAttribute("id", id), new XAttribute("type", "selection"),
            DefaultSelectionBoxItemId == null ? null : new XAttribute("defaultInput", DefaultSelectionBoxItemId),
            Items.Select(i => new XElement("selection", new XAttribute("id", i.Id), new XAttribute("content", i.Content))));
    }

    public sealed class BindableString
    {
        public string BindingName { get; }
        public BindableString(string bindingName) => BindingName = bindingName;
        public override string ToString() => "{" + BindingName + "}";
    }

    public sealed class BindableProgressBarValue
    {
        public string BindingName { get; }
        public BindableProgressBarValue(string bindingName) => BindingName = bindingName;
        public override string ToString() => "{" + BindingName + "}";
    }

    public sealed class AdaptiveProgressBar : IToastBindingGenericChild
    {
        public BindableString Title { get; set; }
        public BindableProgressBarValue Value { get; set; }
        public BindableString ValueStringOverride { get; set; }
        public BindableString Status { get; set; }

        public XElement ToXml() => new XElement("progress",
            Title == null ? null : new XAttribute("title", Title),
            Value == null ? null : new XAttribute("value", Value),
            ValueStringOverride == null ? null : new XAttribute("valueStringOverride", ValueStringOverride),
            Status == null ? null : new XAttribute("status", Status));
    }

    public sealed class ToastContent
    {
        private readonly XElement toast;

        internal ToastContent(XElement toast) => this.toast = toast;

        public XmlDocument GetXml() => new XmlDocument(toast.ToString(SaveOptions.DisableFormatting));
    }

    public sealed class ToastContentBuilder
    {
        private readonly XElement toast = new XElement("toast");
        private readonly XElement binding = new XElement("binding", new XAttribute("template", "ToastGeneric"));
        private readonly XElement actions = new XElement("actions");

        public ToastContentBuilder() => toast.Add(new XElement("visual", binding));

        public ToastContentBuilder SetToastScenario(ToastScenario scenario)
        {
            toast.SetAttributeValue("scenario", scenario == ToastScenario.Default ? null : char.ToLowerInvariant(scenario.ToString()[0]) + scenario.ToString().Substring(1));
            return this;
        }

        public ToastContentBuilder AddHeader(string id, string title, string arguments)
        {
            toast.Element("header")?.Remove();
            toast.AddFirst(new XElement("header", new XAttribute("id", id), new XAttribute("title", title), new XAttribute("arguments", arguments)));
            return this;
        }

        public ToastContentBuilder AddText(string text)
        {
            binding.Add(new XElement("text", text));
            return this;
        }

        public ToastContentBuilder AddButton(IToastButton button)
        {
            actions.Add(button.ToXml());
            return this;
        }

        public ToastContentBuilder AddInputTextBox(string id, string placeHolderContent = null, string title = null)
        {
            actions.AddFirst(new XElement("input", new XAttribute("id", id), new XAttribute("type", "text"),
                placeHolderContent == null ? null : new XAttribute("placeHolderContent", placeHolderContent),
                title == null ? null : new XAttribute("title", title)));
            return this;
        }

        public ToastContentBuilder AddToastInput(IToastInput input)
        {
            actions.AddFirst(input.ToXml());
            return this;
        }

        public ToastContentBuilder AddVisualChild(IToastBindingGenericChild child)
        {
            binding.Add(child.ToXml());
            return this;
        }

        public ToastContentBuilder AddToastActivationInfo(string launchArgs, ToastActivationType activationType)
        {
            toast.SetAttributeValue("launch", launchArgs);
            toast.SetAttributeValue("activationType", char.ToLowerInvariant(activationType.ToString()[0]) + activationType.ToString().Substring(1));
            return this;
        }

        public ToastContent GetToastContent()
        {
            var copy = new XElement(toast);
            if (actions.HasElements) copy.Add(new XElement(actions));
            return new ToastContent(copy);
        }
    }

    public sealed class ToastNotificationActivatedEventArgsCompat
    {
        public string Argument { get; internal set; }
        public ValueSet UserInput { get; internal set; }
    }

    public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

    public static class ToastNotificationManagerCompat
    {
        public static event OnActivated OnActivated;

        public static ToastNotificationHistoryCompat History { get; } = new ToastNotificationHistoryCompat();

        public static ToastNotifierCompat CreateToastNotifier() => new ToastNotifierCompat();
    }

    public sealed class ToastNotifierCompat
    {
        public void Show(ToastNotification notification)
        {
            // A toast whose tag and group match one already kept is added beside it rather than in
            // its place, unlike Windows, where it replaces the earlier toast; Update then finds
            // the newest through LastOrDefault, and Remove drops every copy through RemoveAll.
            ToastNotificationManagerCompat.History.Shown.Add(notification);
            foreach (var text in XDocument.Parse(notification.Content.GetXml()).Descendants("text"))
            {
                Console.Error.WriteLine("[toast] " + text.Value);
            }
        }

        public NotificationUpdateResult Update(NotificationData data, string tag) => Update(data, tag, null);

        public NotificationUpdateResult Update(NotificationData data, string tag, string group)
        {
            var target = ToastNotificationManagerCompat.History.Shown.LastOrDefault(n => n.Tag == tag && (group == null || n.Group == group));
            if (target == null) return NotificationUpdateResult.NotificationNotFound;
            if (target.Data != null && data.SequenceNumber != 0 && data.SequenceNumber <= target.Data.SequenceNumber) return NotificationUpdateResult.Failed;
            // Only the stored data changes here, and nothing is written to standard error again,
            // whereas on Windows the toast already on screen redraws its bound values, such as a
            // progress bar's.
            target.Data = data;
            return NotificationUpdateResult.Succeeded;
        }
    }

    public sealed class ToastNotificationHistoryCompat
    {
        internal List<ToastNotification> Shown { get; } = new List<ToastNotification>();

        public void Clear() => Shown.Clear();

        public void Remove(string tag) => Shown.RemoveAll(n => n.Tag == tag);

        public void Remove(string tag, string group) => Shown.RemoveAll(n => n.Tag == tag && n.Group == group);

        public void RemoveGroup(string group) => Shown.RemoveAll(n => n.Group == group);
    }
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly string xml;
        internal XmlDocument(string xml) => this.xml = xml;
        public string GetXml() => xml;
    }
}

namespace Windows.Foundation.Collections
{
    public sealed class ValueSet : Dictionary<string, object> { }
}

namespace Windows.UI.Notifications
{
    public enum NotificationUpdateResult { Succeeded, Failed, NotificationNotFound }

    public sealed class NotificationData
    {
        public uint SequenceNumber { get; set; }
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public NotificationData() { }

        public NotificationData(IEnumerable<KeyValuePair<string, string>> initialValues, uint sequenceNumber)
        {
            foreach (var pair in initialValues) Values[pair.Key] = pair.Value;
            SequenceNumber = sequenceNumber;
        }
    }

    public sealed class ToastNotification
    {
        public Windows.Data.Xml.Dom.XmlDocument Content { get; }
        public NotificationData Data { get; set; }
        public string Tag { get; set; }
        public string Group { get; set; }

        public ToastNotification(Windows.Data.Xml.Dom.XmlDocument content) => Content = content;
    }
}
