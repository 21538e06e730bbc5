/*
 * Top-level assignment payload, whose list is stored under the "assignment_collection" key.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using PandA.Utils;

namespace PandA.Assignments.Json {
    public sealed class JsonAssignments {
        [JsonPropertyName("entityPrefix")]
        public string EntityPrefix { get; set; }

        [JsonPropertyName("assignment_collection")]
        public List<JsonAssignment> Assignments { get; set; }

        /// <summary>
        /// Except is given an empty JsonAssignments as its fallback, and AssignmentCollection's
        /// conversion turns its null list into an empty collection.
        /// </summary>
        public static JsonAssignments FromJson (string json) => new Promise<string>(json).Then(s => JsonSerializer.Deserialize<JsonAssignments>(s)).Except(new JsonAssignments ()).Value;
    }
}
