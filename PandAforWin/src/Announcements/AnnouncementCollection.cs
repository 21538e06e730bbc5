/*
 * Builds a list of Announcement objects from a deserialized payload, converting each entry with
 * Announcement's explicit cast and keeping the source order.
 */
using System.Collections.Generic;
using PandA.Announcements.Json;

namespace PandA.Announcements {
    internal sealed class AnnouncementCollection : List<Announcement> {
        internal AnnouncementCollection () {
        }

        public static explicit operator AnnouncementCollection (JsonAnnouncements json) {
            var collection = new AnnouncementCollection ();
            // A null payload or a null list gives an empty collection instead of throwing.
            if (json?.Announcements != null) {
                foreach (var item in json.Announcements) {
                    var announcement = (Announcement) item;
                    collection.Add (announcement);
                }
            }
            return collection;
        }
    }
}
