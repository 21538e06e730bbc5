/*
 * Data shape for one item of a JSON content collection. Each property maps to the JSON name in its
 * JsonPropertyName attribute when deserialized with System.Text.Json. ResourceFile's explicit
 * conversion copies Title, Size, Type, ModifiedDate and Url from it.
 */
using System.Text.Json.Serialization;

namespace PandA.Content.Json
{
    public sealed class JsonContent
    {
        [JsonPropertyName("author")]
        public string Author { get; set; }

        [JsonPropertyName("container")]
        public string Container { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("modifiedDate")]
        public string ModifiedDate { get; set; }

        /// <summary>
        /// Must be a JSON number that fits in an int, or deserialization fails.
        /// </summary>
        [JsonPropertyName("size")]
        public int Size { get; set; }

        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }

        [JsonPropertyName("entityReference")]
        public string EntityReference { get; set; }

        [JsonPropertyName("entityURL")]
        public string EntityURL { get; set; }

        [JsonPropertyName("entityTitle")]
        public string EntityTitle { get; set; }
    }
}
