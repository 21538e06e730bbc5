/*
 * Describes the assignment collection as System.Text.Json reads it, with each property bound to an
 * exact key. FromJson produces the container, and the explicit cast in Assignments turns each
 * entry into an assignment model. Only the id, status, entityTitle, context, dueTime and
 * instructions fields feed that conversion.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PandA.Assignment.Json
{
    public sealed class JsonAssignment
    {
        [JsonPropertyName("access")] public Dictionary<string, string> Access { get; set; }

        [JsonPropertyName("attachments")] public List<Dictionary<string, string>> Attachments { get; set; }

        [JsonPropertyName("authorLastModified")] public string AuthorLastModified { get; set; }

        [JsonPropertyName("authors")] public List<object> Authors { get; set; }

        /// <summary>
        /// Time values are typed as object maps, so System.Text.Json stores each value as a
        /// JsonElement; readers must go through JsonElement, as the conversion does with dueTime's
        /// time entry.
        /// </summary>
        [JsonPropertyName("closeTime")] public Dictionary<string, object> CloseTime { get; set; }

        [JsonPropertyName("closeTimeString")] public string CloseTimeString { get; set; }

        [JsonPropertyName("content")] public object Content { get; set; }

        [JsonPropertyName("contentReference")] public string ContentReference { get; set; }

        /// <summary>
        /// Passed to the Lecture constructor to build the assignment's lecture.
        /// </summary>
        [JsonPropertyName("context")] public string Context { get; set; }

        [JsonPropertyName("creator")] public string Creator { get; set; }

        [JsonPropertyName("dropDeadTime")] public Dictionary<string, object> DropDeadTime { get; set; }

        [JsonPropertyName("dropDeadTimeString")]
        public string DropDeadTimeString { get; set; }

        [JsonPropertyName("dueTime")] public Dictionary<string, object> DueTime { get; set; }

        [JsonPropertyName("dueTimeString")] public string DueTimeString { get; set; }

        [JsonPropertyName("groups")] public List<string> Groups { get; set; }

        /// <summary>
        /// Parsed as a guid during conversion, and that guid becomes the assignment's identity.
        /// </summary>
        [JsonPropertyName("id")] public string Id { get; set; }

        [JsonPropertyName("instructions")] public string Instructions { get; set; }

        [JsonPropertyName("openTime")] public Dictionary<string, object> OpenTime { get; set; }

        [JsonPropertyName("openTimeString")] public string OpenTimeString { get; set; }

        [JsonPropertyName("position_order")] public int PositionOrder { get; set; }

        [JsonPropertyName("section")] public string Section { get; set; }

        /// <summary>
        /// Compared with the string 公開 to decide whether the assignment counts as open.
        /// </summary>
        [JsonPropertyName("status")] public string Status { get; set; }

        [JsonPropertyName("timeCreated")] public Dictionary<string, object> TimeCreated { get; set; }

        [JsonPropertyName("timeLastModified")] public Dictionary<string, object> TimeLastModified { get; set; }

        [JsonPropertyName("title")] public string Title { get; set; }

        [JsonPropertyName("draft")] public bool Draft { get; set; }

        [JsonPropertyName("entityReference")] public string EntityReference { get; set; }

        [JsonPropertyName("entityURL")] public string EntityURL { get; set; }

        [JsonPropertyName("entityID")] public string EntityId { get; set; }

        /// <summary>
        /// Becomes the assignment's name in the app model.
        /// </summary>
        [JsonPropertyName("entityTitle")] public string EntityTitle { get; set; }
    }

    public sealed class JsonAssignments
    {
        [JsonPropertyName("entityPrefix")] public string EntityPrefix { get; set; }

        /// <summary>
        /// Each element under this key is converted into one assignment.
        /// </summary>
        [JsonPropertyName("assignment_collection")]
        public List<JsonAssignment> Assignments { get; set; }

        public static JsonAssignments FromJson(string json) => JsonSerializer.Deserialize<JsonAssignments>(json);
    }
}
