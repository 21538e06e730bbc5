/*
 * Deserialization target for one site's gradebook entry: the site's id and name plus its list of
 * items, which Scores flattens into one Score per item.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PandA.Score.Json {
	public sealed class JsonScore {
		[JsonPropertyName("assignments")]
		public List<JsonAssignmentForScore> Assignments { get; set; }
		[JsonPropertyName("siteId")]
		public string SiteId { get; set; }
		[JsonPropertyName("siteName")]
		public string SiteName { get; set; }
		[JsonPropertyName("entityReference")]
		public string EntityReference { get; set; }
		[JsonPropertyName("entityURL")]
		public string EntityUrl { get; set; }
	}
}
