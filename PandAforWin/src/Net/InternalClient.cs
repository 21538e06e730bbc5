/*
 * Wraps one HttpClient for all requests, so cookies received from the server are kept and sent on
 * later calls. Each overload mirrors an HttpClient method. Unless addTime is false, a random hex
 * value is appended as a "time" query parameter (after the URL's own query, if any), which makes
 * every URL distinct and sidesteps cached responses.
 */
using System.Net.Http.Headers;
using System.Threading;

namespace PandA.Net;

internal sealed class InternalClient
{
  /// <summary>
  /// Cookies live in this handler's container, so creating a new InternalClient starts without the
  /// session's cookies.
  /// </summary>
  private readonly HttpClientHandler handler = new()
  {
    UseCookies = true
  };

  private readonly HttpClient client;

  private readonly Utils.XorShift128 prng;

  internal InternalClient()
  {
    // With an infinite timeout a request ends only when it completes or its cancellation token
    // fires.
    client = new HttpClient(handler)
    {
      Timeout = Timeout.InfiniteTimeSpan,
    };

    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true };

    // The seed comes from the hash of the current UTC time, so each instance produces a different
    // sequence of query values.
    prng = new(DateTime.UtcNow.GetHashCode());
  }

  internal Task<HttpResponseMessage> GetAsync(string url, bool addTime = true)
  {
    // For example, "/portal" becomes "/portal?time=" followed by the uppercase hex form of the
    // next 64-bit random number.
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.GetAsync(url);
  }

  internal Task<HttpResponseMessage> GetAsync(string url, HttpCompletionOption completionOption, bool addTime = true)
  {
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.GetAsync(url, completionOption);
  }

  internal Task<HttpResponseMessage> GetAsync(string url, CancellationToken token, bool addTime = true)
  {
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.GetAsync(url, token);
  }

  internal Task<HttpResponseMessage> GetAsync(string url, HttpCompletionOption completionOption, CancellationToken token, bool addTime = true)
  {
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.GetAsync(url, completionOption, token);
  }

  internal Task<HttpResponseMessage> PostAsync(string url, HttpContent content, bool addTime = true)
  {
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.PostAsync(url, content);
  }

  internal Task<HttpResponseMessage> PostAsync(string url, HttpContent content, CancellationToken token, bool addTime = true)
  {
    if (addTime) url += (url.Contains("?") ? "&time=" : "?time=") + prng.NextUInt64().ToString("X");
    return client.PostAsync(url, content, token);
  }
}
