/*
 * Maps a deserialized announcement onto Announcement: the entity title becomes Title, the raw body
 * is wrapped in HtmlContent, and the numeric createdOn value becomes a DateTime through
 * TimeConverter.
 */
using System;
using PandA.Announcements.Json;
using PandA.Net;
using PandA.Utils;

namespace PandA.Announcements {
    internal sealed class Announcement {
        internal string Title { get; set; }
        internal HtmlContent Body { get; set; }
        internal DateTime CreatedOn { get; set; }

        internal Announcement () {

        }

        public static explicit operator Announcement (JsonAnnouncement json) {
            return new Announcement {
                Title = json.EntityTitle,
                Body = new HtmlContent (json.Body),
                CreatedOn = TimeConverter.ToDateTime (json.CreatedOn)
            };
        }
    }
}
