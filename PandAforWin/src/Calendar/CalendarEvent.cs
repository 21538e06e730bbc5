using System;
using PandA.Calendar.Json;
using PandA.Lectures;
using PandA.Utils;

namespace PandA.Calendar
{
    /// <summary>
    /// Represents an event in "Schedule" of PandA.
    /// </summary>
    internal sealed class CalendarEvent
    {
        /// <summary>
        /// Gets or sets the duration of this event in milliseconds.
        /// </summary>
        internal int Duration { get; set; }

        /// <summary>
        /// Gets or sets the ID of this event.
        /// </summary>
        internal string Id { get; set; }

        /// <summary>
        /// Gets or sets start time of this event.
        /// </summary>
        internal DateTime StartTime { get; set; }

        /// <summary>
        /// Gets the end time of this event.
        /// </summary>
        internal DateTime EndTime => StartTime.AddMilliseconds(Duration);

        /// <summary>
        /// Gets or sets the <see cref="Lectures.Lecture">course</see> in which the event was distributed.
        /// </summary>
        internal Lecture Lecture { get; set; }

        /// <summary>
        /// Gets or sets title of this event.
        /// </summary>
        internal string Title { get; set; }

        /// <summary>
        /// Gets or sets event type. See <see cref="EventType"/> for detail.
        /// </summary>
        internal EventType Type { get; set; }

        internal CalendarEvent() { }

        /// <summary>
        /// Converts the specified <see cref="JsonCalendarEvent"/> to <see cref="CalendarEvent"/>.
        /// </summary>
        /// <param name="jsonEvent">The JSON object from the web API.</param>
        public static explicit operator CalendarEvent(JsonCalendarEvent jsonEvent)
        {
            if (!Lecture.LectureNames.ContainsKey(jsonEvent.SiteId)) return null;
            return new CalendarEvent
            {
                Duration = jsonEvent.Duration,
                Id = jsonEvent.EventId,
                StartTime = TimeConverter.ToDateTime(((System.Text.Json.JsonElement)jsonEvent.FirstTime["time"]).GetInt64()),
                Lecture = new Lecture(jsonEvent.SiteId),
                Title = jsonEvent.EntityTitle,
                Type = CustomAttributeManager.ToEnum<EventType, JsonPropertyValueAttribute>(jsonEvent.Type)
            };
        }
    }
}
