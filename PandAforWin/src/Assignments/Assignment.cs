/*
 * Holds one assignment in two serialized forms: XML for stored state and a narrow JSON form with
 * title, lecture and due time. Enum fields reach XML through string twin properties that translate
 * via XmlRepresentationAttribute. A JsonAssignment becomes an Assignment through an explicit cast
 * that rejects unknown lectures, and an Assignment can be cast to the plugin data type. Identity
 * is the Guid, while ordering is by due time.
 */
using System;
using System.Xml.Serialization;
using PandA.Assignments.Json;
using PandA.Lectures;
using PandA.Net;
using PandA.Utils;
using PandA.Plugins;
using System.Text.Json.Serialization;

namespace PandA.Assignments {
    [Serializable]
    [XmlRoot ("assignment")]
    public sealed class Assignment : IEquatable<Assignment>, IComparable<Assignment> {
        /// <summary>
        /// Not written to XML directly; RemindStr carries it there. New instances start at the
        /// configured default remind time.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        internal RemindTime Remind { get; set; } = Config.ConfigManager.DefaultRemindTime;

        [XmlAttribute ("guid")]
        [JsonIgnore]
        public Guid Guid { get; set; }

        [XmlAttribute ("user-assigned")]
        [JsonIgnore]
        public bool IsUserAssigned { get; set; }

        [XmlAttribute ("open")]
        [JsonIgnore]
        public bool IsOpen { get; set; }

        [XmlAttribute ("submitted")]
        [JsonIgnore]
        public bool Submitted { get; set; }

        /// <summary>
        /// String twin of Remind; the setter parses text back to the enum by matching
        /// XmlRepresentationAttribute values.
        /// </summary>
        [XmlAttribute ("remind")]
        [JsonIgnore]
        public string RemindStr {
            get => CustomAttributeManager.ToString<Utils.XmlRepresentationAttribute> (Remind);
            set => Remind = value.ToEnum<RemindTime, Utils.XmlRepresentationAttribute> ();
        }

        [XmlIgnore]
        [JsonIgnore]
        internal SubmisstionType Submission { get; set; }

        /// <summary>
        /// The XML attribute is spelled "submisstion", so stored files must use exactly this name
        /// to round-trip.
        /// </summary>
        [XmlAttribute ("submisstion")]
        [JsonIgnore]
        public string SubmissionStr {
            get => CustomAttributeManager.ToString<Utils.XmlRepresentationAttribute> (Submission);
            set => Submission = value.ToEnum<SubmisstionType, Utils.XmlRepresentationAttribute> ();
        }

        [XmlIgnore]
        [JsonIgnore]
        internal GradeScale GradeScale { get; set; }

        [XmlAttribute ("grade-scale")]
        [JsonIgnore]
        public string GradeScaleStr {
            get => CustomAttributeManager.ToString<Utils.XmlRepresentationAttribute> (GradeScale);
            set => GradeScale = value.ToEnum<GradeScale, Utils.XmlRepresentationAttribute> ();
        }

        [XmlElement ("title")]
        [JsonPropertyName ("title")]
        public string Name { get; set; }

        [XmlElement ("lecture")]
        [JsonIgnore]
        public Lecture Lecture { get; set; }

        /// <summary>
        /// Reads and writes through Lecture, so Lecture must be set before this property is used.
        /// </summary>
        [XmlIgnore]
        [JsonPropertyName ("lecture")]
        public string LectureName {
            get => Lecture.Name;
            set => Lecture.Name = value;
        }

        [XmlElement ("due-time")]
        [JsonIgnore]
        public DateTime DueTime { get; set; }

        /// <summary>
        /// Seconds since Kernel.UnixEpoch, which is the form of the JSON "due" field; a DueTime one
        /// day after the epoch gives 86400.
        /// </summary>
        [XmlIgnore]
        [JsonPropertyName ("due")]
        public double DueUnixTime {
            get => (DueTime - Kernel.UnixEpoch).TotalSeconds;
            set => DueTime = Kernel.UnixEpoch.AddSeconds (value);
        }

        /// <summary>
        /// Converts to local time and formats it as year/month/day, the abbreviated weekday in
        /// parentheses, then 24-hour time; the weekday name follows the current culture.
        /// </summary>
        internal string DueTimeStr => DueTime.ToLocalTime ().ToString ("yyyy/MM/dd(ddd) HH:mm:ss");

        [XmlElement ("instructions")]
        [JsonIgnore]
        public HtmlContent Instructions { get; set; }

        [XmlElement ("comment")]
        [JsonIgnore]
        public string Comment { get; set; }

        public Assignment () {

        }

        internal void AddTo (AssignmentCollection assignments) {
            assignments?.Add (this);
        }

        /// <summary>
        /// Equality depends only on Guid, so copies with different titles or due times still match;
        /// List.Remove in AssignmentCollection relies on this.
        /// </summary>
        public bool Equals (Assignment assignment) => Guid == assignment.Guid;

        /// <summary>
        /// Sorts earliest due first; Guid plays no part, so unequal assignments can compare as
        /// zero.
        /// </summary>
        public int CompareTo (Assignment assignment) => DueTime.CompareTo (assignment.DueTime);

        public override int GetHashCode () => Guid.GetHashCode ();

        public override string ToString () => $"{Name} ({Lecture})";

        /// <summary>
        /// Returns null when the context is not a key of Lecture.LectureNames, so callers must
        /// check for null. Only the status "OPEN" sets IsOpen, Submitted always starts false, and
        /// new Guid throws if Id is not GUID text.
        /// </summary>
        public static explicit operator Assignment (JsonAssignment assignment) {
            if (!Lecture.LectureNames.ContainsKey (assignment.Context)) {
                return null;
            }

            return new Assignment {
                Guid = new Guid (assignment.Id),
                IsOpen = assignment.Status == "OPEN",
                Submitted = false,
                Name = assignment.EntityTitle,
                Lecture = new Lecture (assignment.Context),
                DueTime = TimeConverter.ToDateTime (assignment.DueTime),
                Submission = assignment.SubmissionType.ToEnum<SubmisstionType, JsonPropertyValueAttribute> (),
                GradeScale = assignment.GradeScale.ToEnum<GradeScale, JsonPropertyValueAttribute> (),
                Instructions = new HtmlContent (assignment.Instructions)
            };
        }

        public static explicit operator Plugins.Data.Assignment (Assignment assignment) {
            return new Plugins.Data.Assignment (assignment.Submitted, assignment.Name, assignment.LectureName, assignment.DueTime);
        }
    }
}
