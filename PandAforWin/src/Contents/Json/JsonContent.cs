/*
 * Describes one resource entry in the web API's content listing, bound by System.Text.Json through
 * each JsonPropertyName key. ContentCollection turns each instance into a Content with an explicit
 * cast.
 */
using System.Text.Json.Serialization;

namespace PandA.Contents.Json
{
    public sealed class JsonContent
    {
        [JsonPropertyName("author")]
        public string Author { get; set; }

        [JsonPropertyName("authorId")]
        public string AuthorId { get; set; }

        [JsonPropertyName("container")]
        public string Container { get; set; }

        [JsonPropertyName("copyrightAlert")]
        public object CopyrightAlert { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Dates are kept as raw strings, and no date parsing happens at this level.
        /// </summary>
        [JsonPropertyName("endDate")]
        public string EndDate { get; set; }

        [JsonPropertyName("fromDate")]
        public string FromDate { get; set; }

        [JsonPropertyName("modifiedDate")]
        public string ModifiedDate { get; set; }

        /// <summary>
        /// NumChildren and Size are int, so a number outside the Int32 range makes JsonSerializer
        /// throw during FromJson.
        /// </summary>
        [JsonPropertyName("numChildren")]
        public int NumChildren { get; set; }

        [JsonPropertyName("quota")]
        public object Quota { get; set; }

        [JsonPropertyName("size")]
        public int Size { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("usage")]
        public string Usage { get; set; }

        [JsonPropertyName("webLinkUrl")]
        public string WebLinkUrl { get; set; }

        /// <summary>
        /// Hidden and Visible are read from separate keys, and neither is derived from the other
        /// here.
        /// </summary>
        [JsonPropertyName("hidden")]
        public bool Hidden { get; set; }

        [JsonPropertyName("visible")]
        public bool Visible { get; set; }

        [JsonPropertyName("entityReference")]
        public string EntityReference { get; set; }

        [JsonPropertyName("entityURL")]
        public string EntityUrl { get; set; }

        [JsonPropertyName("entityTitle")]
        public string EntityTitle { get; set; }
    }
}
