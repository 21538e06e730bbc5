/*
 * Models one assignment as stored in XML and shown in the app, together with the reminder lead
 * times it can use. Identity rests on the guid alone, while ordering follows the due time, so a
 * comparison result of zero does not mean two assignments are equal. The explicit cast from the
 * JSON assignment fills the server-provided fields and leaves the user-owned ones (submitted,
 * user-assigned, reminder, comment) at their defaults, for Assignments.Merge to carry over.
 */
using System;
using System.Text.Json;
using System.Xml.Serialization;
using PandA.Net;
using PandA.Lectures;
using PandA.Utils;

namespace PandA.Assignment
{
    /// <summary>
    /// リマインダーを通知していい時間
    /// </summary>
    public enum RemindTime
    {
        /// <summary>
        /// Each value equals its lead time in hours, and the XML string is what the remind
        /// attribute stores.
        /// </summary>
        [XmlRepresentation("none"), DisplayRepresentation("なし")] None = 0,
        [XmlRepresentation("1hr"), DisplayRepresentation("1時間前")] H1 = 1,
        [XmlRepresentation("12hrs"), DisplayRepresentation("12時間前")] H12 = 12,
        [XmlRepresentation("24hrs"), DisplayRepresentation("24時間前")] H24 = 24,
        [XmlRepresentation("48hrs"), DisplayRepresentation("48時間前")] H48 = 48,
    }

    /// <summary>
    /// 課題を表します。
    /// </summary>
    /// <remarks>
    /// <see cref="IEquatable{T}.Equals(T)"/> の返す値は <see cref="Guid"/> の値のみで決まります。
    /// </remarks>
    [Serializable]
    [XmlRoot("assignment")]
    public sealed class Assignment : IEquatable<Assignment>, IComparable<Assignment>
    {
        /// <summary>
        /// この課題を一意に識別する<see cref="System.Guid"/>を取得し、設定します。
        /// </summary>
        [XmlAttribute("guid")] public Guid Guid { get; set; }

        /// <summary>
        /// この課題がユーザーによって手動で追加されたか 
        /// </summary>
        [XmlAttribute("user-assigned")] public bool IsUserAssigned { get; set; }

        /// <summary>
        /// 課題が公開状態であるかを表す値を取得し、設定します。
        /// </summary>
        [XmlAttribute("open")] public bool IsOpen { get; set; }

        /// <summary>
        /// 課題が提出済みであるかを表す値を取得し、設定します。
        /// </summary>
        [XmlAttribute("submitted")] public bool Submitted { get; set; }

        /// <summary>
        /// 締切のどのくらい前にリマインドするかを表す値を取得し、設定します。
        /// </summary>
        [XmlAttribute("remind")]
        public string RemindStr
        {
            // Maps the enum to and from its XmlRepresentation string; for example, H12 is stored
            // as 12hrs.
            get => CustomAttributeManager.ToString<XmlRepresentationAttribute>(Remind);
            set => Remind = CustomAttributeManager.ToEnum<RemindTime, XmlRepresentationAttribute>(value);
        }

        /// <summary>
        /// 課題の名前を取得し、設定します。
        /// </summary>
        [XmlElement("title")] public string Name { get; set; }

        /// <summary>
        /// 課題の授業を取得し、設定します。
        /// </summary>
        [XmlElement("lecture")] public Lecture Lecture { get; set; }

        /// <summary>
        /// 課題の授業名を取得します。
        /// </summary>
        public string LectureName => Lecture.Name;

        /// <summary>
        /// 課題の提出受付締切日時を取得し、設定します。
        /// </summary>
        [XmlElement("due-time")] public DateTime DueTime { get; set; }

        /// <summary>
        /// 課題の指示文を取得し、設定します。
        /// </summary>
        [XmlElement("instructions")] public HtmlContent Instructions { get; set; }

        /// <summary>
        /// コメントを取得し、設定します。
        /// </summary>
        [XmlElement("comment")] public string Comment { get; set; }

        /// <summary>
        /// 課題のリマインダーの設定内容を取得し、設定します。
        /// </summary>
        internal RemindTime Remind { get; set; } = Config.ConfigManager.DefaultRemindTime;

        public Assignment() { }

        /// <summary>
        /// Equality and the hash code both use only the guid, which lets list removal find an older
        /// copy of the same assignment.
        /// </summary>
        public bool Equals(Assignment assignment) => Guid == assignment.Guid;

        /// <summary>
        /// Orders by due time only, so ascending sorts put the earliest deadline first.
        /// </summary>
        public int CompareTo(Assignment assignment) => DueTime.CompareTo(assignment.DueTime);

        public override int GetHashCode() => Guid.GetHashCode();

        public override string ToString() => $"{Name} ({Lecture})";

        /// <summary>
        /// IsOpen is set only when the status is exactly 公開. The due time comes from the time entry
        /// of the dueTime map, read as a JsonElement holding a 64-bit number, and the id must parse
        /// as a guid.
        /// </summary>
        public static explicit operator Assignment(Json.JsonAssignment assignment) => new Assignment
        {
            Guid = new Guid(assignment.Id),
            IsOpen = assignment.Status == "公開",
            Submitted = false,
            Name = assignment.EntityTitle,
            Lecture = new Lecture(assignment.Context),
            DueTime = TimeConverter.ToDateTime(((JsonElement)assignment.DueTime["time"]).GetInt64()),
            Instructions = new HtmlContent(assignment.Instructions)
        };
    }
}
