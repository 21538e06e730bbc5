/*
 * Deserialization target for one page of a site as the site JSON lists it, with each property
 * bound to its JSON key through JsonPropertyName. Instances arrive through
 * JsonSiteInformation.SitePages, which SiteInformation converts to a PageInformationList.
 */
using System.Collections.Generic;

using System.Text.Json.Serialization;

namespace PandA.SiteInfo.Json {
	public sealed class JsonPageInformation {
		[JsonPropertyName("id")]
		public string Id { get; set; }
		[JsonPropertyName("layout")]
		public int Layout { get; set; }
		[JsonPropertyName("layoutTitle")]
		public string LayoutTitle { get; set; }
		[JsonPropertyName("position")]
		public int Position { get; set; }
		/// <summary>
		/// Props is read as string to string, so a non-string value under any key makes
		/// System.Text.Json deserialization throw.
		/// </summary>
		[JsonPropertyName("props")]
		public Dictionary<string, string> Props { get; set; }
		[JsonPropertyName("reference")]
		public string Reference { get; set; }
		[JsonPropertyName("siteId")]
		public string SiteId { get; set; }
		[JsonPropertyName("skin")]
		public string Skin { get; set; }
		[JsonPropertyName("title")]
		public string Title { get; set; }
		[JsonPropertyName("titleCustom")]
		public bool TitleCustom { get; set; }
		[JsonPropertyName("url")]
		public string Url { get; set; }
		[JsonPropertyName("activeEdit")]
		public bool ActiveEdit { get; set; }
		[JsonPropertyName("popUp")]
		public bool PopUp { get; set; }
	}
}
