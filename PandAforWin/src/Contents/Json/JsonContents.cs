/*
 * Top-level wrapper for a content listing, and FromJson parses raw JSON text into it.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using PandA.Utils;

namespace PandA.Contents.Json
{
    public sealed class JsonContents
    {
        [JsonPropertyName("entityPrefix")]
        public string EntityPrefix { get; set; }

        [JsonPropertyName("content_collection")]
        public List<JsonContent> Contents { get; set; }

        /// <summary>
        /// Unlike the calendar version, the Except argument here is null. Check the result for null
        /// before casting it to ContentCollection, because that conversion reads contents.Contents
        /// directly.
        /// </summary>
        public static JsonContents FromJson(string json) => new Promise<string>(json).Then(s => JsonSerializer.Deserialize<JsonContents>(s)).Except((JsonContents)null).Value;
    }
}
