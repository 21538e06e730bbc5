/*
 * Wraps a list of assignments in an object typed "new-assignments" and serializes it as compact
 * UTF-8 JSON. Assignment's own attributes decide the fields: each entry contributes only its
 * title, lecture name and due time in Unix seconds.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using PandA.Assignments;

namespace PandA.Api.NewAssignment {
    using Assignment = PandA.Assignments.Assignment;

    public class NewAssignments : JsonObjectBase {
        [JsonPropertyName("assignments")]
        public List<Assignment> Assignments { get; set; }

        protected override string InternalType { get; set; } = "new-assignments";

        public NewAssignments () {
            Assignments = new List<Assignment> ();
        }

        internal NewAssignments (List<Assignment> assignments) {
            // Copies the list, so later changes to the caller's list do not alter this payload.
            Assignments = new List<Assignment> (assignments);
        }

        public override string Serialize () {
            var options = new JsonSerializerOptions () { WriteIndented = false };
            var bytes = JsonSerializer.SerializeToUtf8Bytes (this, options);
            return System.Text.Encoding.UTF8.GetString (bytes);
        }
    }
}
