/*
 * Holds one alert record as read from JSON, each property bound by its attribute to a camelCase
 * key; JsonAlerts.FromJson fills lists of these.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Alerts.Json
{
	public sealed class JsonAlert
	{
		[JsonPropertyName("deferred")] public bool Deferred { get; set; }
		[JsonPropertyName("event")] public string Event { get; set; }
		/// <summary>
		/// Because the value type is object, System.Text.Json stores each nested value here as a
		/// JsonElement, so readers must unwrap it.
		/// </summary>
		[JsonPropertyName("eventDate")] public Dictionary<string, object> EventDate { get; set; }
		[JsonPropertyName("fromDisplayName")] public string FromDisplayName { get; set; }
		[JsonPropertyName("fromUser")] public string FromUser { get; set; }
		[JsonPropertyName("id")] public int Id { get; set; }
		[JsonPropertyName("ref")] public string Ref { get; set; }
		[JsonPropertyName("siteId")] public string SiteId { get; set; }
		[JsonPropertyName("siteTitle")] public string SiteTitle { get; set; }
		[JsonPropertyName("title")] public string Title { get; set; }
		[JsonPropertyName("toUser")] public string ToUser { get; set; }
		[JsonPropertyName("url")] public string Url { get; set; }
	}
}
