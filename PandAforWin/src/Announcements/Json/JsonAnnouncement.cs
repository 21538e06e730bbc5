/*
 * Shape of one announcement entry as System.Text.Json reads it, with each property bound to the
 * key named in its attribute; Announcement's conversion reads only EntityTitle, Body and
 * CreatedOn.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Announcements.Json {
    public sealed class JsonAnnouncement {
        [JsonPropertyName("announcementId")]
        public string AnnouncementId { get; set; }

        [JsonPropertyName("attachments")]
        public List<object> Attachments { get; set; }

        [JsonPropertyName("body")]
        public string Body { get; set; }

        [JsonPropertyName("channel")]
        public string Channel { get; set; }

        [JsonPropertyName("createdByDisplayName")]
        public string CreatedByDisplayName { get; set; }

        /// <summary>
        /// Read as a 64-bit number and passed to TimeConverter.ToDateTime to produce
        /// Announcement.CreatedOn.
        /// </summary>
        [JsonPropertyName("createdOn")]
        public long CreatedOn { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("siteId")]
        public string SiteId { get; set; }

        [JsonPropertyName("siteTitle")]
        public string SiteTitle { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("entityReference")]
        public string EntityReference { get; set; }

        /// <summary>
        /// The key is spelled "entityURL", and deserialization without options matches names
        /// case-sensitively, so the casing matters.
        /// </summary>
        [JsonPropertyName ("entityURL")]
        public string EntityUrl { get; set; }

        [JsonPropertyName("entityId")]
        public string EntityId { get; set; }

        [JsonPropertyName("entityTitle")]
        public string EntityTitle { get; set; }
    }
}
