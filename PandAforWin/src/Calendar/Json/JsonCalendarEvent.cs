/*
 * Describes one calendar event as System.Text.Json reads it from the web API, with each property
 * bound to the JSON key in its JsonPropertyName attribute. The explicit conversion to
 * CalendarEvent reads only duration, eventId, firstTime, siteId, entityTitle and type. It returns
 * null for a site that is missing from Lecture.LectureNames.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Calendar.Json
{
    public sealed class JsonCalendarEvent
    {
        [JsonPropertyName("assignmentId")]
        public string AssignmentId { get; set; }

        [JsonPropertyName("creator")]
        public string Creator { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// CalendarEvent.EndTime treats this as milliseconds: a start of 10:00 with 5400000 gives
        /// an end of 11:30.
        /// </summary>
        [JsonPropertyName("duration")]
        public int Duration { get; set; }

        [JsonPropertyName("eventIcon")]
        public object EventIcon { get; set; }

        [JsonPropertyName("eventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Values stay loosely typed. The conversion casts the "time" entry to a JsonElement and
        /// reads it with GetInt64, so that entry must be present and must be a JSON number.
        /// </summary>
        [JsonPropertyName("firstTime")]
        public Dictionary<string, object> FirstTime { get; set; }

        [JsonPropertyName("recurrenceRule")]
        public object RecurrenceRule { get; set; }

        [JsonPropertyName("reference")]
        public string Reference { get; set; }

        [JsonPropertyName("siteId")]
        public string SiteId { get; set; }

        [JsonPropertyName("siteName")]
        public string SiteName { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        /// <summary>
        /// Mapped to EventType through CustomAttributeManager and JsonPropertyValueAttribute, not
        /// through the enum member names.
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("entityReference")]
        public string EntityReference { get; set; }

        [JsonPropertyName("entityURL")]
        public string EntityUrl { get; set; }

        [JsonPropertyName("entityTitle")]
        public string EntityTitle { get; set; }
    }
}
