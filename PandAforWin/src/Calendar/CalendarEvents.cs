using System.Collections.Generic;
using PandA.Calendar.Json;

namespace PandA.Calendar
{
    /// <summary>
    /// Represents a collection of <see cref="CalendarEvent"/>.
    /// </summary>
    internal sealed class CalendarEvents : List<CalendarEvent>
    {
        internal CalendarEvents() { }

        /// <summary>
        /// Converts the specified <see cref="JsonCalendarEvents"/> to <see cref="CalendarEvents"/>.
        /// </summary>
        /// <param name="json">The JSON object from the web API.</param>
        public static explicit operator CalendarEvents(JsonCalendarEvents json)
        {
            var events = new CalendarEvents();
            if (json.Events != null) foreach (var jsonEvent in json.Events)
            {
                CalendarEvent calendarEvent = (CalendarEvent)jsonEvent;
                if (calendarEvent != null) events.Add(calendarEvent); 
            };
            return events;
        }
    }
}
