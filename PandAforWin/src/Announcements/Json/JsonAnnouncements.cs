/*
 * Top-level announcement payload, whose list is stored under the "announcement_collection" key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using PandA.Utils;

namespace PandA.Announcements.Json {
    public sealed class JsonAnnouncements {
        [JsonPropertyName("entityPrefix")]
        public string EntityPrefix { get; set; }

        [JsonPropertyName("announcement_collection")]
        public List<JsonAnnouncement> Announcements { get; set; }

        /// <summary>
        /// Except is given null (the default) as its fallback, and AnnouncementCollection's
        /// conversion turns a null payload into an empty list.
        /// </summary>
        public static JsonAnnouncements FromJson (string json) => new Promise<string>(json).Then(s => System.Text.Json.JsonSerializer.Deserialize<JsonAnnouncements>(s)).Except(default (JsonAnnouncements)).Value;
    }
}
