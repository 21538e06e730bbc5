/*
 * Defines the JSON shape of a remote command, with "class", "method" and "args" fields, which
 * FromJson reads from a POST body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using PandA.Utils;

namespace PandA.Net.Server.Command
{
    public sealed class CommandData
    {
        #region property
        [JsonPropertyName("class")]
        public string? ClassName { get; set; }

        [JsonPropertyName("method")]
        public string? MethodName { get; set; }

        [JsonPropertyName("args")]
        public List<string>? Arguments { get; set; }
        #endregion

        #region constructor
        public CommandData() { }
        #endregion

        #region method
        /// <summary>
        /// Deserializes through a Promise chain whose Except is given null as the fallback;
        /// ArbitraryMethod answers a null command with 400.
        /// </summary>
        public static CommandData FromJson(string json) => new Promise<string>(json)
            .Then(s => JsonSerializer.Deserialize<CommandData>(s))
            .Except((CommandData?)null)
            .Value;
        #endregion
    }
}
