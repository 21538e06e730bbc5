/*
 * Top-level JSON object holding an entity prefix and the content_collection array.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PandA.Content.Json
{
    public sealed class JsonContents
    {
        [JsonPropertyName("entityPrefix")]
        public string EntityPrefix { get; set; }

        [JsonPropertyName("content_collection")]
        public List<JsonContent> Contents { get; set; }

        /// <summary>
        /// Names are matched as given in the attributes, and members absent from the JSON stay
        /// null.
        /// </summary>
        public static JsonContents FromJson(string json) => JsonSerializer.Deserialize<JsonContents>(json);
    }
}
