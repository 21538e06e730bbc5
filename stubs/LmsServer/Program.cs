// Stand-in for the university LMS and its login server, which cannot be reached from here. It serves, from a data
// file read at start, what the app's Net/Client.cs asks for: logout, the login page and its POST (a fresh login
// ticket each time, a session cookie on success), the portal page listing the user's sites, the direct/*.json
// APIs, site pages with their tool menus, the assignment tool pages that submission sync reads, and resource
// files. It also receives webhook posts on /webhook, records each body and answers 204. Usage: LmsServer PORT [DATA [LOG]].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace LmsServer
{
    public sealed class Data
    {
        public List<User> Users { get; set; } = new List<User>();
        public List<Site> Sites { get; set; } = new List<Site>();
        public List<Item> Assignments { get; set; } = new List<Item>();
        public List<Grade> Gradebook { get; set; } = new List<Grade>();
        public List<Notice> Announcements { get; set; } = new List<Notice>();
        public List<FileItem> Resources { get; set; } = new List<FileItem>();
    }

    public sealed class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public List<string> Sites { get; set; } = new List<string>();
        /// <summary>Status text of the user's submission per assignment id; none is "未開始".</summary>
        public Dictionary<string, string> Submissions { get; set; } = new Dictionary<string, string>();
    }

    public sealed class Site { public string Id { get; set; } public string Title { get; set; } }

    public sealed class Item
    {
        public string Id { get; set; }
        public string Site { get; set; }
        public string Title { get; set; }
        public DateTime Due { get; set; }
        public string Instructions { get; set; }
        public bool Open { get; set; } = true;
    }

    public sealed class Grade
    {
        public string Site { get; set; }
        public string Item { get; set; }
        public double Points { get; set; }
        public JsonElement? Value { get; set; }
    }

    public sealed class Notice { public string Site { get; set; } public string Title { get; set; } public string Body { get; set; } public DateTime Created { get; set; } }

    public sealed class FileItem { public string Site { get; set; } public string Name { get; set; } public string Type { get; set; } public DateTime Modified { get; set; } public string Text { get; set; } }

    public sealed class Server : IDisposable
    {
        private const string Cookie = "JSESSIONID";
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, User> sessions = new ConcurrentDictionary<string, User>();
        private readonly ConcurrentDictionary<string, bool> tickets = new ConcurrentDictionary<string, bool>();
        private readonly string log;

        public Data Data { get; }
        public string Url { get; }
        /// <summary>The bodies of the webhook posts received, oldest first.</summary>
        public List<string> Webhooks { get; } = new List<string>();

        public Server(int port, Data data, string webhookLog = null)
        {
            Data = data;
            log = webhookLog;
            Url = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        public static Data Load(string path) => JsonSerializer.Deserialize<Data>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        public static void Main(string[] args)
        {
            var data = Load(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json"));
            using var server = new Server(int.Parse(args[0]), data, args.Length > 2 ? args[2] : "webhooks.log");
            Console.WriteLine($"LMS stand-in on {server.Url}");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Dispose() => listener.Close();

        private void Accept(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }
            try
            {
                Handle(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath;
            sessions.TryGetValue(request.Cookies[Cookie]?.Value ?? "", out var user);
            var sites = user == null ? new List<Site>() : Data.Sites.Where(s => user.Sites.Contains(s.Id)).ToList();
            string[] parts = path.Trim('/').Split('/');

            if (path == "/webhook" && request.HttpMethod == "POST")
            {
                var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (Webhooks) Webhooks.Add(body);
                Console.WriteLine("webhook: " + body);
                if (log != null) File.AppendAllText(log, body + Environment.NewLine);
                response.StatusCode = 204;
                return;
            }
            if (path == "/portal/logout")
            {
                if (request.Cookies[Cookie] != null) sessions.TryRemove(request.Cookies[Cookie].Value, out _);
                response.Headers.Add("Set-Cookie", Cookie + "=; Path=/; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
                Html(response, "<p>ログアウトしました。</p>");
                return;
            }
            if (path == "/cas/login")
            {
                var service = request.QueryString["service"];
                if (request.HttpMethod == "POST")
                {
                    var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                    var found = Data.Users.FirstOrDefault(u => u.Username == form["username"] && u.Password == form["password"]);
                    // A wrong password, or an lt that is unknown or already used, just gets a
                    // fresh login form here, with none of the error text a real CAS login page
                    // shows.
                    if (found != null && tickets.TryRemove(form["lt"] ?? "", out _))
                    {
                        var session = Guid.NewGuid().ToString("N");
                        sessions[session] = found;
                        response.Headers.Add("Set-Cookie", $"{Cookie}={session}; Path=/");
                        response.Redirect(service ?? Url + "/portal");
                        return;
                    }
                }
                var lt = "LT-" + Guid.NewGuid().ToString("N");
                tickets[lt] = true;
                Html(response, "<form method=\"post\">\n<input type=\"text\" name=\"username\">\n<input type=\"password\" name=\"password\">\n" +
                               $"<input type=\"hidden\" name=\"lt\" value=\"{lt}\" />\n<input type=\"submit\" value=\"ログイン\">\n</form>");
                return;
            }
            if (path == "/sakai-login-tool/container")
            {
                response.Redirect(Url + "/portal");
                return;
            }
            if (path == "/portal")
            {
                // The first three sites stand in the top menu, the rest in the "other sites" list.
                var html = new StringBuilder("<ul class=\"Mrphs-sitesNav__menu\">\n");
                foreach (var site in sites.Take(3))
                    html.Append($"<li class=\"Mrphs-sitesNav__menuitem nav-menu\"><a href=\"{Url}/portal/site/{site.Id}\" title=\"{HttpUtility.HtmlEncode(site.Title)}\"><span>{HttpUtility.HtmlEncode(site.Title)}</span></a></li>\n");
                html.Append("</ul>\n<ul id=\"otherSiteList\" class=\"otherSitesCategorList\">\n");
                foreach (var site in sites.Skip(3))
                    html.Append($"<li><a href=\"{Url}/portal/site/{site.Id}\" title=\"{HttpUtility.HtmlEncode(site.Title)}\"><span>{HttpUtility.HtmlEncode(site.Title)}</span></a></li>\n");
                Html(response, html.Append("</ul>").ToString());
                return;
            }
            if (user == null)
            {
                response.StatusCode = 403;
                return;
            }
            var mine = Data.Assignments.Where(a => user.Sites.Contains(a.Site)).ToList();
            if (path == "/direct/site.json")
            {
                // Each site gets the same four pages here, with ids made from the site id and a
                // fixed suffix, whereas a real Sakai site lists the tools configured for it.
                Json(response, new
                {
                    entityPrefix = "site",
                    site_collection = sites.Select(s => new
                    {
                        id = s.Id, entityId = s.Id, title = s.Title, entityTitle = s.Title, entityReference = "/site/" + s.Id,
                        sitePages = new[] { ("課題", "asn"), ("授業資料", "res"), ("お知らせ", "ann"), ("Zoom", "zoom") }.Select((p, i) => new
                        {
                            id = $"{s.Id}-{p.Item2}", siteId = s.Id, title = p.Item1, position = i, url = $"{Url}/portal/site/{s.Id}/page/{s.Id}-{p.Item2}"
                        })
                    })
                });
            }
            else if (path == "/direct/assignment/my.json")
            {
                Json(response, new
                {
                    entityPrefix = "assignment",
                    assignment_collection = mine.Select(a => new
                    {
                        id = a.Id, entityId = a.Id, title = a.Title, entityTitle = a.Title, context = a.Site, instructions = a.Instructions,
                        status = a.Open ? "公開" : "下書き", dueTime = new { time = new DateTimeOffset(a.Due).ToUnixTimeMilliseconds() }
                    })
                });
            }
            else if (path == "/direct/gradebook/my.json")
            {
                Json(response, new
                {
                    entityPrefix = "gradebook",
                    gradebook_collection = sites.Select(s => new
                    {
                        siteId = s.Id, siteName = s.Title,
                        assignments = Data.Gradebook.Where(g => g.Site == s.Id).Select(g => new { itemName = g.Item, points = g.Points, grade = g.Value, userId = user.Username })
                    })
                });
            }
            else if (parts.Length == 4 && path.StartsWith("/direct/content/site/") && path.EndsWith(".json"))
            {
                var id = Path.GetFileNameWithoutExtension(parts[3]);
                Json(response, new
                {
                    entityPrefix = "content",
                    content_collection = Data.Resources.Where(f => f.Site == id && sites.Any(s => s.Id == id)).Select(f => new
                    {
                        title = f.Name, type = f.Type, size = Encoding.UTF8.GetByteCount(f.Text), modifiedDate = f.Modified.ToString("yyyyMMddHHmmssfff"),
                        url = $"{Url}/access/content/group/{id}/{Uri.EscapeDataString(f.Name)}", container = $"/content/group/{id}/"
                    })
                });
            }
            else if (parts.Length == 4 && path.StartsWith("/direct/announcement/site/") && path.EndsWith(".json"))
            {
                var id = Path.GetFileNameWithoutExtension(parts[3]);
                Json(response, new
                {
                    entityPrefix = "announcement",
                    announcement_collection = Data.Announcements.Where(n => n.Site == id && sites.Any(s => s.Id == id)).Select(n => new
                    {
                        siteId = id, title = n.Title, entityTitle = n.Title, body = n.Body, createdOn = new DateTimeOffset(n.Created).ToUnixTimeMilliseconds()
                    })
                });
            }
            else if (parts.Length == 5 && path.StartsWith("/access/content/group/") && Data.Resources.FirstOrDefault(f => f.Site == parts[3] && f.Name == Uri.UnescapeDataString(parts[4]) && sites.Any(s => s.Id == f.Site)) is FileItem file)
            {
                response.ContentType = file.Type;
                var bytes = Encoding.UTF8.GetBytes(file.Text);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else if (parts.Length >= 3 && parts[0] == "portal" && parts[1] == "site" && sites.FirstOrDefault(s => s.Id == parts[2]) is Site site)
            {
                SitePage(response, site, parts.Length == 5 ? parts[4] : null);
            }
            else if (parts.Length == 3 && parts[0] == "portal" && parts[1] == "tool" && sites.FirstOrDefault(s => parts[2] == s.Id + "-asn") is Site toolSite)
            {
                var rows = new StringBuilder("<table class=\"listHier\">\n");
                foreach (var a in mine.Where(a => a.Site == toolSite.Id && a.Open))
                {
                    user.Submissions.TryGetValue(a.Id, out var status);
                    rows.Append($"<tr>\n<td headers=\"title\"><a href=\"{Url}/portal/tool/{parts[2]}?assignmentReference=/assignment/a/{toolSite.Id}/{a.Id}&amp;panel=Main&amp;sakai_action=doView_submission\">{HttpUtility.HtmlEncode(a.Title)}</a></td>\n" +
                                $"<td headers=\"status\">{status ?? "未開始"}</td>\n<td headers=\"dueDate\">{a.Due:yyyy/MM/dd HH:mm}</td>\n</tr>\n");
                }
                Html(response, rows.Append("</table>").ToString());
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private void SitePage(HttpListenerResponse response, Site site, string page)
        {
            var home = $"{Url}/portal/site/{site.Id}";
            if (page == null)
            {
                Html(response, $"<div id=\"toolMenu\" role=\"navigation\">\n<ul>\n<li><a href=\"{home}/page/{site.Id}-ann\">お知らせ</a></li>\n" +
                               $"<li><a href=\"{home}/page/{site.Id}-asn\">課題</a></li>\n<li><a href=\"{home}/page/{site.Id}-res\">授業資料</a></li>\n" +
                               $"<li><a href=\"{home}/page/{site.Id}-zoom\">Zoom</a></li>\n</ul>\n</div>");
            }
            else if (page == site.Id + "-zoom")
            {
                Html(response, $"<p>Zoom</p>\n<a class=\"launch\" href=\"/access/basiclti/site/{site.Id}/zoom\">Zoom を開く</a>");
            }
            else if (page == site.Id + "-asn")
            {
                Html(response, $"<div class=\"portletBody\">\n<iframe\tname=\"Main{site.Id.Replace("-", "")}\" id=\"Main\" title=\"課題\" src=\"{Url}/portal/tool/{site.Id}-asn?panel=Main\">\n</iframe>\n</div>");
            }
            else
            {
                // Any page other than the Zoom and assignment pages returns only the site title
                // here, with none of the real tool's content.
                Html(response, $"<h1>{HttpUtility.HtmlEncode(site.Title)}</h1>");
            }
        }

        private static void Html(HttpListenerResponse response, string body) =>
            Write(response, "text/html; charset=UTF-8", $"<!DOCTYPE html>\n<html>\n<head><meta charset=\"UTF-8\"></head>\n<body>\n{body}\n</body>\n</html>\n");

        private static void Json(HttpListenerResponse response, object value) =>
            Write(response, "application/json; charset=UTF-8", JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

        private static void Write(HttpListenerResponse response, string type, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
