using System.Net;
using PandA.Net.Server.Command;
using PandA.Net.HtmlBuilders;
using PandA.Utils;
using System.Threading.Tasks;
using System.Diagnostics;

namespace PandA.Net.Server
{
    static class HttpServer
    {
        private static readonly HttpListener listener = new HttpListener();

        internal static async Task Start(int port)
        {
            listener.Prefixes.Clear();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            await Task.Run(() =>
            {
                listener.Start();
                while (listener.IsListening)
                {
                    try
                    {
                        HandleRequest(listener.GetContext());
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (System.Exception e)
                    {
#if DEBUG
                        Debug.WriteLine(e);
#endif
                    }
                }
            });
        }

        internal static void Stop() => listener.Stop();

        private static void HandleRequest(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            using HttpListenerResponse response = context.Response;
            response.AddHeader("Cache-Control", "no-cache");

            if (request is null)
            {
                response.StatusCode = 404;
                return;
            }

            var url = request.Url;
            DebugAssist.DebugPrint("Requested " + request.HttpMethod + " " + url.AbsolutePath, LogLevel.Debug);

            ResponseData data;
            try { data = GetData(request); }
            catch (System.Exception) { response.StatusCode = 500; throw; }
            if (data is null)
            {
                response.StatusCode = 400;
                return;
            }

            response.StatusCode = (int)data.StatusCode;
            response.AddHeader("Content-Type", data.Mime.Mime);
            response.OutputStream.Write(data.Data, 0, data.Data.Length);
        }

        private static ResponseData GetData(HttpListenerRequest request)
        {
            string absolutePath = request.Url.AbsolutePath;

            switch (absolutePath)
            {
                case "/favicon.ico":
                {
                    using var stream = new System.IO.MemoryStream();
                    Properties.Resources.Icon.Save(stream);

                    return new ResponseData{ Mime = MimeType.Icon, Data = stream.ToArray()};
                }
                case "/":
                    return GetRootPage();
                case "/style.css":
                    return new ResponseData { Mime = MimeType.Css, Data = CommonParts.CommonStyle().GetBytes() };
            }

            if (absolutePath.StartsWith("/assignment/"))
                return AssignmentPages.GetAssignmentPage(request);
            if (absolutePath.StartsWith("/lecture/"))
                return LecturePages.GetLecturePage(request);
            if (absolutePath.StartsWith("/cmd"))
                return CommandPage.GetCommandPage(request);
            return null;
        }

        private static ResponseData GetRootPage()
        {
            HtmlBuilder document = new HtmlBuilder("PandA for Win");
            document.Head.AddChild(Link.StyleSheet("./style.css"));

            UnorderedList menu = new UnorderedList
            {
                new Anchor("/lecture/", "時間割"),
                new Anchor("/assignment/", "課題")
            };
            document.AddChild(menu);

            return new ResponseData { Data = document.GetBytes() };
        }
    }
}
