/*
 * Deserialization target for one site in the site collection JSON. Properties whose shape can vary
 * are typed object or Dictionary<string, object>, so System.Text.Json accepts any JSON value there
 * and keeps it as a JsonElement. SiteInformation's explicit conversion reads only a subset of
 * these fields.
 */
using System;
using System.Collections.Generic;

using System.Text.Json.Serialization;

namespace PandA.SiteInfo.Json {
	public sealed class JsonSiteInformation {
		/// <summary>
		/// A numeric timestamp that SiteInformation passes to TimeConverter.ToDateTime;
		/// LastModified is handled the same way.
		/// </summary>
		[JsonPropertyName("createdDate")]
		public long CreatedDate { get; set; }
		/// <summary>
		/// The values are left untyped, and the conversion to SiteInformation does not read them.
		/// </summary>
		[JsonPropertyName("createdTime")]
		public Dictionary<string, object> CreatedTime { get; set; }
		/// <summary>
		/// SiteInformation wraps this plain description in HtmlContent; the html and short
		/// description fields are not read by that conversion.
		/// </summary>
		[JsonPropertyName("description")]
		public string Description { get; set; }
		[JsonPropertyName("htmlDescription")]
		public string HtmlDescription { get; set; }
		[JsonPropertyName("htmlShortDescription")]
		public string HtmlShortDescription { get; set; }
		[JsonPropertyName("iconUrl")]
		public object IconUrl { get; set; }
		[JsonPropertyName("iconUrlFull")]
		public object IconUrlFull { get; set; }
		/// <summary>
		/// SiteInformation takes its Id from EntityId, not from this field.
		/// </summary>
		[JsonPropertyName("id")]
		public string Id { get; set; }
		[JsonPropertyName("infoUrl")]
		public object InfoUrl { get; set; }
		[JsonPropertyName("infoUrlFull")]
		public object InfoUrlFull { get; set; }
		[JsonPropertyName("joinerRole")]
		public object JoinerRole { get; set; }
		[JsonPropertyName("lastModified")]
		public long LastModified { get; set; }
		[JsonPropertyName("maintainRole")]
		public string MaintainRole { get; set; }
		[JsonPropertyName("modifiedDate")]
		public long ModifiedDate { get; set; }
		[JsonPropertyName("modifiedTime")]
		public Dictionary<string, object> ModifiedTime { get; set; }
		[JsonPropertyName("owner")]
		public string Owner { get; set; }
		[JsonPropertyName("props")]
		public Dictionary<string, string> Props { get; set; }
		[JsonPropertyName("providerGroupId")]
		public string ProviderGroupId { get; set; }
		[JsonPropertyName("reference")]
		public string Reference { get; set; }
		[JsonPropertyName("shortDescription")]
		public object ShortDescription { get; set; }
		[JsonPropertyName("siteGroups")]
		public object SiteGroups { get; set; }
		/// <summary>
		/// Read as string to string, so a non-string value inside siteOwner makes deserialization
		/// throw; the dictionary is handed to SiteInformation as the same instance.
		/// </summary>
		[JsonPropertyName("siteOwner")]
		public Dictionary<string, string> SiteOwner { get; set; }
		/// <summary>
		/// SiteInformation casts this list to PageInformationList, and its page lookups search the
		/// result.
		/// </summary>
		[JsonPropertyName("sitePages")]
		public List<JsonPageInformation> SitePages { get; set; }
		[JsonPropertyName("skin")]
		public object Skin { get; set; }
		[JsonPropertyName("softlyDeletedDate")]
		public object SoftlyDeletedDate { get; set; }
		[JsonPropertyName("title")]
		public string Title { get; set; }
		[JsonPropertyName("type")]
		public string Type { get; set; }
		[JsonPropertyName("userRoles")]
		public List<string> UserRoles { get; set; }
		[JsonPropertyName("activeEdit")]
		public bool ActiveEdit { get; set; }
		[JsonPropertyName("customPageOrdered")]
		public bool CustomPageOrdered { get; set; }
		[JsonPropertyName("empty")]
		public bool Empty { get; set; }
		[JsonPropertyName("joinable")]
		public bool Joinable { get; set; }
		[JsonPropertyName("pubView")]
		public bool PubView { get; set; }
		[JsonPropertyName("published")]
		public bool Published { get; set; }
		[JsonPropertyName("softlyDeleted")]
		public bool SoftlyDeleted { get; set; }
		/// <summary>
		/// EntityReference, EntityId and EntityTitle become SiteInformation's Reference, Id and
		/// Title.
		/// </summary>
		[JsonPropertyName("entityReference")]
		public string EntityReference { get; set; }
		[JsonPropertyName("entityURL")]
		public string EntityUrl { get; set; }
		[JsonPropertyName("entityId")]
		public string EntityId { get; set; }
		[JsonPropertyName("entityTitle")]
		public string EntityTitle { get; set; }
	}
}
