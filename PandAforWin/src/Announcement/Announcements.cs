/*
 * Converts a deserialized announcement collection into a list of announcement models, casting each
 * entry in order through the single-announcement explicit conversion.
 */
using System.Collections.Generic;
using PandA.Announcement.Json;

namespace PandA.Announcement
{
    internal sealed class Announcements
    {
        internal List<Announcement> AnnouncementList { get; set; } = new List<Announcement>();

        internal Announcements() { }

        public static explicit operator Announcements(JsonAnnouncements json)
        {
            var result = new Announcements();
            foreach (var announcement in json.Announcements) result.AnnouncementList.Add((Announcement) announcement);

            return result;
        }
    }
}
