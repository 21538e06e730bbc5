/*
 * This is the feedback payload posted as JSON, and each property is written under the lowercase
 * name given by JsonPropertyName.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PandA.Feedback
{
	public sealed class FeedbackContent
	{
		internal string Serialize()
		{
			var options = new JsonSerializerOptions
			{
				WriteIndented = false
			};
			// The object is serialized to UTF-8 bytes and decoded back into the string that
			// FeedbackForm wraps in StringContent.
			byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(this, options);
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Version is filled from Kernel.Version when the object is built.
		/// </summary>
		[JsonPropertyName("version")]
		public string Version { get; set; } = Kernel.Version.ToString();
		[JsonPropertyName("attachment")]
		public AttachmentContent Attachment { get; set; } = new();
		[JsonPropertyName("title")]
		public string Title { get; set; } = string.Empty;
		[JsonPropertyName("text")]
		public string Text { get; set; } = string.Empty;
		[JsonPropertyName("email")]
		public string Email { get; set; } = string.Empty;
	}
}
