/*
 * Supplies the common fields and delivery for outgoing webhook messages. Each instance carries the
 * app's major and minor version, the configured username and a random nonce. Subclasses name their
 * message type and serialize themselves, and the posting methods send that JSON to each configured
 * URL through one shared HttpClient, reporting failures as notifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using PandA.Assignment;
using PandA.Config;
using PandA.Utils;

namespace PandA.Api
{
    /// <summary>
    /// Json <see langword="object"/>の基幹となる要素を提供します。
    /// </summary>
    public abstract class JsonObjectBase
    {
        /// <summary>
        /// One generator is shared by all messages and seeded from the hash of the current UTC
        /// time, so each new message draws the next nonce from it.
        /// </summary>
        private static readonly XorShift128 prng = new XorShift128(DateTime.UtcNow.GetHashCode());
        private static readonly HttpClientHandler handler;
        private static readonly HttpClient client;

        /// <summary>
        /// The handler keeps cookies, and because the client is static, those cookies persist
        /// across posts from every message type.
        /// </summary>
        static JsonObjectBase()
        {
            handler = new HttpClientHandler
            {
                UseCookies = true
            };
            client = new HttpClient(handler);
        }
        
        /// <summary>
        /// メッセージの種別を取得し、設定します。
        /// <para>この値は<see cref="JsonType"/>を通じて公開されます。</para>
        /// </summary>
        [SuppressMessage("ReSharper", "NotAccessedField.Local")]
        
        protected abstract string InternalType { get; set; }

        /// <summary>
        /// バージョン情報を取得し、設定します。
        /// </summary>
        [JsonPropertyName("version")] 
        public Dictionary<string, int> Version { get; set; }
        
        /// <summary>
        /// このオブジェクトをJson文字列に変換します。
        /// </summary>
        public abstract string Serialize();

        /// <summary>
        /// Json <see langword="string"/>で表現されたメッセージの種別名。
        /// </summary>
        [JsonPropertyName("type")] 
        public string JsonType
        {
            get => InternalType;
            set => InternalType = value;
        }

        /// <summary>
        /// ユーザー名を取得し、設定します。
        /// </summary>
        [JsonPropertyName("username")] 
        public string Username { get; set; }
              
        /// <summary>
        /// メッセージごとに生成される<see cref="ulong"/>型の数値を取得し、設定します。
        /// </summary>
        [JsonPropertyName("nonce")] 
        public ulong Nonce { get; set; } = prng.NextUInt64();

        public JsonObjectBase()
        {
            // Reads the version and the stored credential, so configuration must be loaded before
            // any message is created.
            Version = new Dictionary<string, int>{ {"major", Kernel.Version.Major}, {"minor", Kernel.Version.Minor}};
            Username = ConfigManager.Credential.Username;
        }

        internal void PostAsync()
        {
            string urlStr = ConfigManager.WebhookUrl;
            if (string.IsNullOrEmpty(urlStr)) return;
            // The setting holds URLs separated by semicolons; for example, "u1; u2;" yields "u1"
            // and "u2" once empty entries are dropped and the rest are trimmed.
            var urls = urlStr.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());
            PostAsync(urls);
        }

        public async Task PostAsync(IEnumerable<string> urls)
        {
            // The body is serialized once, but a fresh StringContent is made per URL because each
            // one is disposed after its send.
            string json = Serialize();
            foreach (var url in urls)
            {
                using var sc = new StringContent(json, Encoding.UTF8, "application/json");
                DebugAssist.DebugPrint($"Webhook for {url}.");
                try
                {
                    using var resp = await client.PostAsync(url, sc);
                    DebugAssist.DebugPrint(resp.StatusCode.ToString());
                    // A failing URL, whether by status or by exception, only raises a
                    // notification, and the loop moves on to the next URL.
                    if (!resp.IsSuccessStatusCode)
                        Kernel.ShowNotification($"{url} returned {resp.StatusCode}", "Webhook Error", ToolTipIcon.Warning,
                            3000);
                }
                catch (Exception e)
                {
                    Kernel.ShowNotification($"{url}: {e.Message}", "Webhook Error", ToolTipIcon.Warning, 3000);
                }
            }
        }
    }
}
