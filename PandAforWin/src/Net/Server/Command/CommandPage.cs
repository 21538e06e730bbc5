/*
 * Routes requests under "/cmd" to ArbitraryMethod: a GET passes its query string, and a POST
 * passes its JSON body parsed as CommandData.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using PandA.Utils;

namespace PandA.Net.Server.Command
{
    internal static class CommandPage
    {
        #region constant
        internal const string BasePath = "/cmd";
        #endregion

        #region method
        internal static ResponseData GetCommandPage(HttpListenerRequest request)
        {
            // Strips the "/cmd" prefix, so only the exact path "/cmd" leaves an empty remainder
            // and reaches a command.
            string RelativePath = request.Url.AbsolutePath.Substring(BasePath.Length);
            string path = new Uri(RelativePath, UriKind.Relative).ToString();
            var method = request.HttpMethod.ToEnum<HttpRequestMethod, DisplayRepresentationAttribute>();
            if (path == "")
            {
                if (method == HttpRequestMethod.Get) return ArbitraryMethod.Invoke(request.QueryString);
                else if (method == HttpRequestMethod.Post)
                {
                    using var sr = new StreamReader(request.InputStream, Encoding.UTF8);
                    // Reads the whole body as UTF-8 before parsing it.
                    return ArbitraryMethod.Invoke(CommandData.FromJson(sr.ReadToEnd()));
                }
            }
            // Other paths and other methods get the default response: 200 with an empty HTML body.
            return new ResponseData();
        }
        #endregion
    }
}
