/*
 * Deserialization target for one graded item in the score JSON. Grade is typed object so that it
 * can hold null or any JSON value, and Score parses its text.
 */
using System.Text.Json.Serialization;

namespace PandA.Score.Json {
	public sealed class JsonAssignmentForScore {
		[JsonPropertyName("grade")]
		public object Grade { get; set; }
		[JsonPropertyName("itemName")]
		public string ItemName { get; set; }
		[JsonPropertyName("points")]
		public float Points { get; set; }
		[JsonPropertyName("userId")]
		public string UserId { get; set; }
		[JsonPropertyName("userName")]
		public string UserName { get; set; }
	}
}
