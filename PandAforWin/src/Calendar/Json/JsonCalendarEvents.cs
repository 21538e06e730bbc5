/*
 * Top-level wrapper for the calendar response, and FromJson turns raw JSON text into it.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using PandA.Utils;

namespace PandA.Calendar.Json
{
    public sealed class JsonCalendarEvents
    {
        [JsonPropertyName("entityPrefix")]
        public string EntityPrefix { get; set; }

        [JsonPropertyName("calendar_collection")]
        public List<JsonCalendarEvent> Events { get; set; }

        /// <summary>
        /// The Except argument is a fresh instance whose Events is null. The CalendarEvents
        /// conversion turns a null Events into an empty list.
        /// </summary>
        public static JsonCalendarEvents FromJson(string json) => new Promise<string>(json).Then(s => JsonSerializer.Deserialize<JsonCalendarEvents>(s)).Except(new JsonCalendarEvents()).Value;
    }
}
