/*
 * Builds the "remind" JSON message that lists assignments. AssignmentsObject takes assignment
 * GUIDs and turns each into an AssignmentObject by looking it up in ConfigManager.Assignments.
 * Serialize then writes the whole object as compact UTF-8 JSON, where each entry carries the
 * lecture name, the title, the due time as Unix seconds and the remind value in hours.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using PandA.Assignments;
using PandA.Config;

namespace PandA.Api.Remind
{
    using Assignment = PandA.Assignments.Assignment;

    public class AssignmentObject
    {
        [JsonPropertyName("lecture")]
        public string? Lecture { get; set; }

        [JsonPropertyName("title")]
        public string? Title { get; set; }

        /// <summary>
        /// Kept out of JSON; DueUnix is the serialized form of this value.
        /// </summary>
        [JsonIgnore]
        internal DateTime Due { get; set; }

        [JsonPropertyName("due")]
        public double DueUnix
        {
            // Seconds since Kernel.UnixEpoch as a double, so a due time one day after the epoch
            // serializes as 86400; the setter rebuilds Due from the same epoch.
            get => (Due - Kernel.UnixEpoch).TotalSeconds;
            set => Due = Kernel.UnixEpoch.AddSeconds(value);
        }

        [JsonPropertyName("remain")]
        public int RemainHours { get; set; }

        public AssignmentObject() { }

        internal AssignmentObject(Guid guid)
        {
            // Looks the assignment up by GUID, so it must already be registered in the
            // configuration.
            Assignment assignment = ConfigManager.Assignments[guid];
            Lecture = assignment.Lecture.Name;
            Title = assignment.Name;
            Due = assignment.DueTime;
            // Remind is narrowed to an int for the "remain" field.
            RemainHours = (int)assignment.Remind;
        }
    }

    public class AssignmentsObject : JsonObjectBase
    {
        [JsonPropertyName("assignments")]
        public List<AssignmentObject> Assignments { get; set; }

        protected override string InternalType { get; set; } = "remind";

        public AssignmentsObject() => Assignments = new List<AssignmentObject>();

        internal AssignmentsObject(List<Guid> guids)
        {
            // Preallocates one slot per GUID; the entries keep the order of the input list.
            Assignments = new List<AssignmentObject>(guids.Count);
            foreach (var guid in guids)
                Assignments.Add(new AssignmentObject(guid));
        }

        public override string Serialize()
        {
            JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = false };
            // Serializes with indentation off, then decodes the UTF-8 bytes back into a string.
            var jsonUtf8Bytes = JsonSerializer.SerializeToUtf8Bytes(this, options);
            return Encoding.UTF8.GetString(jsonUtf8Bytes);
        }
    }
}
