using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace PandA.Plugins.Interface
{
    /// <summary>
    /// <see cref="HttpClient"/>と同様の機能を提供します。
    /// </summary>
    public interface IHttpClient
    {
        /// <summary>
        /// 指定URLで取得を行います。
        /// </summary>
        /// <param name="url">取得に行くURL。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> GetAsync(string url, bool addTime = false);
        /// <summary>
        /// 指定URLで取得を行います。
        /// </summary>
        /// <param name="url">取得に行くURL。</param>
        /// <param name="completionOption">処理の中断条件を指定します。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> GetAsync(string url, HttpCompletionOption completionOption, bool addTime = false);
        /// <summary>
        /// 指定URLで取得を行います。
        /// </summary>
        /// <param name="url">取得に行くURL。</param>
        /// <param name="token">タスクを取り消すためのキャンセルトークンを指定します。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> GetAsync(string url, CancellationToken token, bool addTime = false);
        /// <summary>
        /// 指定URLで取得を行います。
        /// </summary>
        /// <param name="url">取得に行くURL。</param>
        /// <param name="completionOption">処理の中断条件を指定します。</param>
        /// <param name="token">タスクを取り消すためのキャンセルトークンを指定します。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> GetAsync(string url, HttpCompletionOption completionOption, CancellationToken token, bool addTime = false);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="url">WebapiのURL。</param>
        /// <param name="content">送信する内容。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> PostAsync(string url, HttpContent content, bool addTime = false);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="url">WebapiのURL。</param>
        /// <param name="content">送信する内容。</param>
        /// <param name="token">タスクを取り消すためのキャンセルトークンを指定します。</param>
        /// <param name="addTime">クエリにランダムな文字列を投げるかを指定します。</param>
        Task<HttpResponseMessage> PostAsync(string url, HttpContent content, CancellationToken token, bool addTime = false);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="request">HTTP要求メッセージ。</param>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="request">HTTP要求メッセージ。</param>
        /// <param name="completionOption">処理の中断条件を指定します。</param>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="request">HTTP要求メッセージ。</param>
        /// <param name="cancellationToken">タスクを取り消すためのキャンセルトークンを指定します。</param>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
        /// <summary>
        /// 指定URLに送信を行います。
        /// </summary>
        /// <param name="request">HTTP要求メッセージ。</param>
        /// <param name="completionOption">処理の中断条件を指定します。</param>
        /// <param name="cancellationToken">タスクを取り消すためのキャンセルトークンを指定します。</param>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }
}
