/*
 * Holds the application settings that are read from and written to XML under the app-config root.
 * These include the credential, server URLs, the webhook list, filter and sort choices, and
 * display options. Any element missing from the file keeps the default set here.
 */
using System;
using System.Xml.Serialization;

namespace PandA.Config.App
{
    /// <summary>
    /// アプリケーションの設定を保持します。
    /// </summary>
    [Serializable]
    [XmlRoot(XmlRootName)]
    public sealed class AppConfig
    {
        internal const string XmlRootName = "app-config";

        [XmlElement("credential")]
        public Credential Credential { get; set; }

        [XmlElement("lms-url")]
        public string LmsUrl { get; set; }

        [XmlElement("login-url")]
        public string LoginServerUrl { get; set; }

        /// <summary>
        /// May hold several URLs separated by semicolons, which the webhook sender splits.
        /// </summary>
        [XmlElement("webhook")]
        public string WebhookUrl { get; set; }

        [XmlElement("assignment-filter")]
        public AssignmentFilterConfig AssignmentFilterConfig { get; set; } = new AssignmentFilterConfig();

        [XmlElement("assignment-sort")]
        public SortConfig AssignmentSortConfig { get; set; } = new SortConfig();

        [XmlElement("score-filter")]
        public ScoreFilterConfig ScoreFilterConfig { get; set; } = new ScoreFilterConfig();

        [XmlElement("score-sort")]
        public SortConfig ScoreSortConfig { get; set; } = new SortConfig();

        /// <summary>
        /// Defaults used when the file omits these elements are 10 items, a 24-hour reminder lead,
        /// a reload every 8 hours and the normal timetable layout.
        /// </summary>
        [XmlElement("max-count")]
        public int MaxCount { get; set; } = 10;

        [XmlElement("default-remind-time")]
        public SerializableEnum<Assignment.RemindTime> DefaultRemindTime { get; set; } = Assignment.RemindTime.H24;

        [XmlElement("auto-reload")]
        public SerializableEnum<Net.AutoReloadType> AutoReload { get; set; } = Net.AutoReloadType.H8;

        [XmlElement("timetable-layout")]
        public SerializableEnum<Controls.Timetable.TimetableLayout> TimetableLayoutConfig { get; set; } =
            Controls.Timetable.TimetableLayout.Normal;

        public AppConfig() => Credential = new Credential();
    }
}
