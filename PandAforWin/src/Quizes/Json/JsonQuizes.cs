/*
 * Top-level quiz response, holding entityPrefix and the sam_pub_collection array of JsonQuiz.
 * FromJson deserializes through Promise<string>, with an empty JsonQuizes, whose Contents is null,
 * given to Except as the alternative value.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

using PandA.Utils;

namespace PandA.Quizes.Json
{
  public sealed class JsonQuizes {
    [JsonPropertyName("entityPrefix")]
    public string EntityPrefix { get; set; }

    [JsonPropertyName("sam_pub_collection")]
    public List<JsonQuiz> Contents { get; set; }

    public static JsonQuizes FromJson( string json ) =>
      new Promise<string>( in json ).Then<JsonQuizes>( s => JsonSerializer.Deserialize<JsonQuizes>( s ) )
                                    .Except( new JsonQuizes() )
                                    .Value;

  }
}
