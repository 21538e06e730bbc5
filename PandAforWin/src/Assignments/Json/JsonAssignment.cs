/*
 * Shape of one assignment entry as System.Text.Json reads it, with each property bound to the key
 * in its attribute. Assignment's explicit cast reads only Context, Id, Status, EntityTitle,
 * DueTime, SubmissionType, GradeScale and Instructions.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Assignments.Json {
    public sealed class JsonAssignment {
        [JsonPropertyName("access")]
        public string Access { get; set; }

        [JsonPropertyName("allPurposeItemText")]
        public object AllPurposeItemText { get; set; }

        [JsonPropertyName("allowPeerAssessment")]
        public bool AllowPeerAssessment { get; set; }

        [JsonPropertyName("attachments")]
        public List<Dictionary<string, string>> Attachments { get; set; }

        [JsonPropertyName("authors")]
        public List<object> Authors { get; set; }

        [JsonPropertyName("authorLastModified")]
        public string AuthorLastModified { get; set; }

        /// <summary>
        /// Time fields typed as Dictionary&lt;string, object&gt; hold JsonElement values after
        /// deserialization, so readers must cast them, as Alert does for its time entry.
        /// </summary>
        [JsonPropertyName("closeTime")]
        public Dictionary<string, object> CloseTime { get; set; }

        [JsonPropertyName("closeTimeString")]
        public string CloseTimeString { get; set; }

        [JsonPropertyName("content")]
        public object Content { get; set; }

        /// <summary>
        /// The assignment is dropped unless this is a key in Lecture.LectureNames; when kept, the
        /// Lecture is built from it.
        /// </summary>
        [JsonPropertyName("context")]
        public string Context { get; set; }

        [JsonPropertyName("creator")]
        public string Creator { get; set; }

        [JsonPropertyName("dropDeadTime")]
        public Dictionary<string, object> DropDeadTime { get; set; }

        [JsonPropertyName("dropDeadTimeString")]
        public string DropDeadTimeString { get; set; }

        /// <summary>
        /// Passed whole to TimeConverter.ToDateTime to produce Assignment.DueTime.
        /// </summary>
        [JsonPropertyName("dueTime")]
        public Dictionary<string, object> DueTime { get; set; }

        [JsonPropertyName("dueTimeString")]
        public string DueTimeString { get; set; }

        /// <summary>
        /// Converted to the GradeScale enum by matching JsonPropertyValueAttribute values.
        /// </summary>
        [JsonPropertyName("gradeScale")]
        public string GradeScale { get; set; }

        [JsonPropertyName("gradeScaleMaxPoints")]
        public object GradeScaleMaxPoints { get; set; }

        [JsonPropertyName("gradebookItemId")]
        public object GradebookItemId { get; set; }

        [JsonPropertyName("gradebookItemName")]
        public string GradebookItemName { get; set; }

        [JsonPropertyName("groups")]
        public List<string> Groups { get; set; }

        /// <summary>
        /// Must be GUID text, because Assignment's cast passes it to new Guid.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; }

        /// <summary>
        /// Wrapped in HtmlContent to become Assignment.Instructions.
        /// </summary>
        [JsonPropertyName("instructions")]
        public string Instructions { get; set; }

        [JsonPropertyName("maxGradePoint")]
        public object MaxGradePoint { get; set; }

        [JsonPropertyName("modelAnswerText")]
        public object ModelAnswerText { get; set; }

        [JsonPropertyName("openTime")]
        public Dictionary<string, object> OpenTime { get; set; }

        [JsonPropertyName("openTimeString")]
        public string OpenTimeString { get; set; }

        /// <summary>
        /// Value-typed fields such as this int and the bools reject a JSON null, which makes
        /// JsonSerializer throw for the whole document.
        /// </summary>
        [JsonPropertyName("position")]
        public int Position { get; set; }

        [JsonPropertyName("privateNoteText")]
        public string PrivateNoteText { get; set; }

        [JsonPropertyName("section")]
        public string Section { get; set; }

        /// <summary>
        /// Only the exact value "OPEN" marks the assignment open.
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// Mapped to SubmisstionType through JsonPropertyValueAttribute.
        /// </summary>
        [JsonPropertyName("submissionType")]
        public string SubmissionType { get; set; }

        [JsonPropertyName("timeCreated")]
        public Dictionary<string, object> TimeCreated { get; set; }

        [JsonPropertyName("timeLastModified")]
        public Dictionary<string, object> TimeLastModified { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("allowResubmission")]
        public bool AllowResubmission { get; set; }

        [JsonPropertyName("anonymousGrading")]
        public bool AnonymousGrading { get; set; }

        [JsonPropertyName("draft")]
        public bool Draft { get; set; }

        [JsonPropertyName("entityReference")]
        public string EntityReference { get; set; }

        [JsonPropertyName("entityURL")]
        public string EntityURL { get; set; }

        /// <summary>
        /// The key here is "entityID", unlike "entityId" in the announcement shape, and matching is
        /// case-sensitive by default.
        /// </summary>
        [JsonPropertyName("entityID")]
        public string EntityId { get; set; }

        /// <summary>
        /// Becomes Assignment.Name.
        /// </summary>
        [JsonPropertyName("entityTitle")]
        public string EntityTitle { get; set; }
    }
}
