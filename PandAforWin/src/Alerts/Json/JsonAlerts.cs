/*
 * Models a JSON payload holding an alert list and an i18n string table, and parses it through a
 * PandA.Utils.Promise chain.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace PandA.Alerts.Json
{
	public sealed class JsonAlerts
	{
		[JsonPropertyName("alerts")] public List<JsonAlert> Alerts { get; set; }
		[JsonPropertyName("i18n")] public Dictionary<string, string> I18n { get; set; }
		/// <summary>
		/// The object given to Except has no initializers, so its Alerts and I18n are null.
		/// </summary>
		public static JsonAlerts FromJson(string json) => new PandA.Utils.Promise<string>(in json).Then(s => System.Text.Json.JsonSerializer.Deserialize<JsonAlerts>(s)).Except(new JsonAlerts()).Value;
	}
}
