using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;

namespace PandA.Score.Json {
	public sealed class JsonScores {
		[JsonPropertyName("entityPrefix")]
		public string EntityPrefix { get; set; }
		[JsonPropertyName("gradebook_collection")]
		public List<JsonScore> Assignments { get; set; }

		/// <summary>
		/// Json 文字列を JsonScores にキャストして返します。
		/// </summary>
		/// <param name="json">PandA の API から返ってきた文字列</param>
		public static JsonScores FromJson(string json) {
			return JsonSerializer.Deserialize<JsonScores>(json);
		}
	}
}
