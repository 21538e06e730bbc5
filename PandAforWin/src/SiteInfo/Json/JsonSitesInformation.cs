/*
 * Root of the site collection JSON. FromJson deserializes a response string into it with default
 * System.Text.Json options, which match keys exactly as written in JsonPropertyName.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

using PandA.SiteInfo;

namespace PandA.SiteInfo.Json {
	public sealed class JsonSitesInformation {
		[JsonPropertyName("entityPrefix")]
		public string EntityPrefix { get; set; }
		[JsonPropertyName("site_collection")]
		public List<JsonSiteInformation> SiteInformation { get; set; }

		public static JsonSitesInformation FromJson(string json) {
			return JsonSerializer.Deserialize<JsonSitesInformation>(json);
		}
	}
}
