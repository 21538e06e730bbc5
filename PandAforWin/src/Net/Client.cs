/*
 * Logs in to the learning portal through its CAS login form and downloads site lists, assignments,
 * scores, resource lists, announcements, tool links, pages and files, turning each JSON reply into
 * the program's own model types. Every fetch that needs a session first runs Login, which logs out
 * and then signs in again on the one shared HTTP client, all inside a single-slot semaphore so
 * that one sign-in and its follow-up request never interleave with another. The first successful
 * sign-in also scrapes the portal's site menu into Lecture.LectureNames, Lecture.LectureTime and
 * LecturePeriod.TermList. GetAssignments stores its result in ConfigManager.Assignments, which
 * SubmitAssignment reads back by GUID.
 */
using PandA.Announcement;
using PandA.Assignment;
using PandA.Config;
using PandA.Content;
using PandA.Lectures;
using PandA.Score;
using PandA.SiteInfo;
using PandA.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using static PandA.Kernel;
using static PandA.DebugAssist;

namespace PandA.Net
{
    internal static class Client
    {
        // The config file's lms-url and login-url settings replace these two base addresses.
        internal static readonly string PandAUrl = ConfigManager.LmsUrl ?? "https://panda.ecs.kyoto-u.ac.jp";
        private static readonly string CasUrl = ConfigManager.LoginServerUrl ?? "https://cas.ecs.kyoto-u.ac.jp";

        private static readonly string LogoutUrl = PandAUrl + "/portal/logout";
        /// <summary>
        /// The service address is escaped so that it travels whole as the value of the single
        /// service query parameter.
        /// </summary>
        private static readonly string LoginUrl = CasUrl + "/cas/login?service=" + Uri.EscapeDataString(PandAUrl + "/sakai-login-tool/container");
        private static readonly string SiteInfoUrl = PandAUrl + "/direct/site.json";
        private static readonly string AssignmentUrl = PandAUrl + "/direct/assignment/my.json";
        private static readonly string ScoresUrl = PandAUrl + "/direct/gradebook/my.json";

        private static readonly string ResourceUrlBase = PandAUrl + "/direct/content/site/";
        private static readonly string AnnouncementUrlBase = PandAUrl + "/direct/announcement/site/";
        private static readonly string LectureUrlBase = PandAUrl + "/portal/site/";

        /// <summary>
        /// One shared client carries the session for every request in this class.
        /// </summary>
        private static readonly InternalClient client = new();

        /// <summary>
        /// Set just before the first lecture scrape, so that later logins skip parsing the menu
        /// again.
        /// </summary>
        private static bool lectureInfoCollected = false;

        /// <summary>
        /// Holds one slot. Each public fetch takes it around its Login call and its request, so two
        /// full logout and login sequences cannot overlap on the shared client.
        /// </summary>
        private static readonly SemaphoreSlim loginSemaphore = new(1, 1);

        internal static Config.Credential Credential { get; set; }

        static Client() => ServicePointManager.DefaultConnectionLimit = 1024; //デフォルト値は2

        /// <summary>
        /// Returns true only when the logout, the login page fetch and the form post all succeed.
        /// Network failures surface as a notification and false rather than an exception.
        /// </summary>
        internal static async Task<bool> Login()
        {
            HttpResponseMessage res = null;

            try
            {
                DebugPrint("Start logging in.");
                (await client.GetAsync(LogoutUrl)).Dispose();

                res = await client.GetAsync(LoginUrl);
                // Integer division groups every 5xx status, so 503 / 100 gives 5. This case gets
                // its own notification, separate from other non-OK replies.
                if ((int)res.StatusCode / 100 == 5)
                {
                    DebugPrint("PandA seems to be sleeping.");
                    ShowNotification("PandAが職務を怠っています。", "ネットワークエラー", ToolTipIcon.Warning);
                    return false;
                }
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    DebugPrint("Failed to connect to login.");
                    ShowNotification("PandAに接続できませんでした。", "ネットワークエラー", ToolTipIcon.Warning);
                    return false;
                }

                var content = await res.Content.ReadAsStringAsync();
                // Takes the hidden lt value from the login form, which the post below sends back.
                // If the field is missing, the group is empty and an empty string is posted.
                var loginTicket = Regex.Match(content, "<input type=\"hidden\" name=\"lt\" value=\"(.+?)\".*>").Groups[1].Value;

                var values = new Dictionary<string, string>()
                {
                    { "username", Credential.Username },
                    { "password", Credential.UnprotectedPassword },
                    { "warn", "true" },
                    { "lt", loginTicket},
                    { "execution", "e1s1" },
                    { "_eventId", "submit" }
                };
                var post = new FormUrlEncodedContent(values);
                // The GET response is disposed here before res is reassigned. The finally block
                // then disposes the POST response.
                res.Dispose();
                res = await client.PostAsync(LoginUrl, post, false);
                // A rejected post returns false without a notification, unlike the connection
                // failures above.
                if (res.StatusCode != HttpStatusCode.OK) return false;

                //この関数は複数回呼ばれるので一度だけ実行するようにする
                if (!lectureInfoCollected)
                {
                    lectureInfoCollected = true;
                    // Runs before the finally block disposes res, because it still reads the
                    // response body.
                    await CollectLectureInformation(res);
                }
            }
            catch (HttpRequestException)
            {
                DebugPrint("Cannot access to PandA.");
                ShowNotification("PandAに接続できませんでした。", "ネットワークエラー", ToolTipIcon.Warning);
                return false;
            }
            finally
            {
                res?.Dispose();
            }

            DebugPrint("Done.");
            return true;
        }

        /// <summary>
        /// Parses the post-login portal page, which is the response that CollectLectureInformation
        /// receives. Each site entry is read both as a lecture name and, when its title has the
        /// expected prefix, as a schedule slot.
        /// </summary>
        private static async Task CollectLectureInformation(HttpResponseMessage res)
        {
            DebugPrint("Collecting lecture information.");

            var content = await res.Content.ReadAsStringAsync();
            // Newlines are removed so that the single-line patterns below can match elements that
            // span several lines.
            content = content.Replace("\n", "");

            List<string> siteList = new();
            // Entries come from two places: list items whose class contains nav-menu, and the
            // items inside the otherSiteList block.
            foreach (Match match in Regex.Matches(content, "<li class=\".*?nav-menu.*?>.+?</li>"))
            {
                siteList.Add(match.Value);
            }

            var otherSiteData = Regex.Match(content, "<ul id=\"otherSiteList\".*>.+?</ul>").Value;
            foreach (Match match in Regex.Matches(otherSiteData, "<li.*?>.+?</li>"))
            {
                siteList.Add(match.Value);
            }

            // An empty site list is taken to mean the login did not really succeed. The saved
            // credential is cleared and the process exits with the authentication error code.
            if (siteList.Count == 0)
            {
                ConfigManager.ClearCredential();
                MessageBox.Show("認証に失敗しました。\nログイン情報を削除して終了します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(EXIT_ERROR_AUTHENTICATION);
            }

            foreach (var str in siteList)
            {
                try
                {
                    var directoryName = Regex.Match(str, "href=\"(.+?)\"").Groups[1].Value;
                    Contract.Assume(directoryName.Length >= 17);

                    // The id is the last 17 characters of the link. A shorter link gives a
                    // negative range start, which throws ArgumentOutOfRangeException, and the
                    // catch below then skips that entry.
                    var id = directoryName[(directoryName.Length - 17)..];
                    // Splits the decoded title at its first ']'. For a title such as
                    // "[2021前期月２]Algebra", the prefix is "[2021前期月２" and the class name is
                    // "Algebra".
                    var titleNameAndClassName = HttpUtility.HtmlDecode(Regex.Match(str, "title=\"(.+?)\"").Groups[1].Value).Split(new char[] { ']' }, 2);
                    // Only a 9-character prefix is treated as a schedule: '[', a 4-digit year, a
                    // 2-character term, a 1-character weekday and a 1-character period. Other
                    // sites are skipped before anything is recorded.
                    if (titleNameAndClassName[0].Length != 9) continue;
                    var className = titleNameAndClassName[1];

                    // The name is stored before the schedule is parsed. If a later parse step
                    // throws, the site keeps its name but gets no LectureTime entry.
                    Lecture.LectureNames[id] = className;

                    var year = int.Parse(titleNameAndClassName[0][1..5]);
                    // Any term text other than the two listed falls back to the first term.
                    var term = titleNameAndClassName[0][5..7] switch
                    {
                        "前期" => Terms.First,
                        "後期" => Terms.Second,
                        _ => Terms.First
                    };
                    // One TermObject is added per parsed site, so the same year and term can
                    // appear several times.
                    LecturePeriod.TermList.Add(new TermObject(year, term));
                    // An unrecognised weekday character gives null instead of failing the entry.
                    DayOfWeek? dayOfWeek = titleNameAndClassName[0].Substring(7, 1) switch
                    {
                        "日" => DayOfWeek.Sunday,
                        "月" => DayOfWeek.Monday,
                        "火" => DayOfWeek.Tuesday,
                        "水" => DayOfWeek.Wednesday,
                        "木" => DayOfWeek.Thursday,
                        "金" => DayOfWeek.Friday,
                        "土" => DayOfWeek.Saturday,
                        _ => null
                    };
                    // Locale 1041 is Japanese. The Narrow conversion turns a full-width digit such
                    // as '２' into '2' so that int.Parse accepts it. Non-numeric text throws
                    // FormatException, which the catch below swallows.
                    var period = int.Parse(Microsoft.VisualBasic.Strings.StrConv(titleNameAndClassName[0][8..], Microsoft.VisualBasic.VbStrConv.Narrow, 1041));

                    Lecture.LectureTime[id] = new LecturePeriod(year, term, dayOfWeek, period);
                }
                catch (Exception e) when (e is ArgumentOutOfRangeException or IndexOutOfRangeException or FormatException) { }
            }
        }

        /// <summary>
        /// On a failed login this returns an empty SitesInformation instead of throwing.
        /// </summary>
        internal static async Task<SitesInformation> GetSitesInformation()
        {
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return new SitesInformation();
                }

                DebugPrint("Downloading site information.");
                // The reply status is not checked. Whatever body comes back is handed to the JSON
                // parser.
                using var res = await client.GetAsync(SiteInfoUrl);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
            // Parsing happens after the semaphore is released, so a slow parse does not block
            // other requests.
            return (SitesInformation)SiteInfo.Json.JsonSitesInformation.FromJson(str);
        }

        /// <summary>
        /// Besides returning the parsed list, this replaces ConfigManager.Assignments, which
        /// SubmitAssignment looks up by GUID.
        /// </summary>
        internal static async Task<Assignments> GetAssignments()
        {
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return new Assignments();
                }

                DebugPrint("Downloading assignments.");
                using var res = await client.GetAsync(AssignmentUrl);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
            ConfigManager.Assignments = (Assignments)Assignment.Json.JsonAssignments.FromJson(str);
            return ConfigManager.Assignments;
        }

        /// <summary>
        /// Follows the same locked login, download and parse sequence as GetSitesInformation. A
        /// failed login gives an empty Scores object.
        /// </summary>
        internal static async Task<Scores> GetScores()
        {
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return new Scores();
                }

                DebugPrint("Downloading scores");
                using var res = await client.GetAsync(ScoresUrl);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
            return (Scores)Score.Json.JsonScores.FromJson(str);
        }

        /// <summary>
        /// The id is put into the URL unchanged, between the content base path and ".json".
        /// </summary>
        internal static async Task<ResourceFiles> GetResources(string id)
        {
            var url = ResourceUrlBase + id + ".json";
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return new ResourceFiles();
                }

                DebugPrint("Downloading a resources list.");
                using var res = await client.GetAsync(url);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
            return (ResourceFiles)Content.Json.JsonContents.FromJson(str);
        }

        /// <summary>
        /// Builds the URL the same way as GetResources, but from the announcement base path.
        /// </summary>
        internal static async Task<Announcement.Announcements> GetAnnouncements(string id)
        {
            var url = AnnouncementUrlBase + id + ".json";
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return new Announcement.Announcements();
                }

                DebugPrint("Downloading an announcement list.");
                using var res = await client.GetAsync(url);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
            return (Announcement.Announcements)Announcement.Json.JsonAnnouncements.FromJson(str);
        }

        /// <summary>
        /// Matches the site's tool menu entry by either its Japanese or its English label.
        /// </summary>
        internal static async Task<string> GetAssignmentsLink(string id) => await GetPandALink(id, "課題", "Assignments");

        internal static async Task<string> GetResourcesLink(string id) => await GetPandALink(id, "授業資料", "Resources");

        /// <summary>
        /// Makes two requests: first the site's Zoom tool link, then that tool page. The tool page
        /// is fetched without the semaphore and without a fresh login. Returns null if no tool link
        /// is found, and an empty string if the tool page has no matching line.
        /// </summary>
        internal static async Task<string> GetZoomLink(string id)
        {
            var linkOfLink = await GetPandALink(id, "Zoom");
            if (string.IsNullOrEmpty(linkOfLink)) return null;

            using var getLinkRes = await client.GetAsync(linkOfLink);
            var lines = (await getLinkRes.Content.ReadAsStringAsync()).Split('\n');
            var link = string.Empty;
            foreach (var str in lines)
            {
                if (str.Contains("/access/basiclti/site/"))
                {
                    // The href found is a path on the portal, so the portal base address is put in
                    // front of it.
                    link = PandAUrl + Regex.Match(str, "href=\"(.+?)\"").Groups[1].Value;
                    break;
                }
            }

            return link;
        }

        /// <summary>
        /// Returns the href of the first tool menu entry whose text contains either keyword,
        /// HTML-decoded so that "&amp;amp;" becomes "&amp;". Returns null on a failed login, a
        /// non-OK page or no match.
        /// </summary>
        private static async Task<string> GetPandALink(string id, string keyword_ja, string keyword_en = "")
        {
            var url = LectureUrlBase + id;
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            string str;
            try
            {
                if (!await Login())
                {
                    return null;
                }

                DebugPrint("Getting link");
                using var res = await client.GetAsync(url);
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                str = await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }

            str = str.Replace("\n", "");
            // Splitting the toolMenu block on "</a>" leaves one chunk per link, so each chunk
            // holds one label and its href. If the block is missing, the empty match gives no
            // chunks and the method returns null.
            var links = Regex.Match(str, "<div id=\"toolMenu\".*?>.+?</div>").Value.Split(new[] { "</a>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var link in links)
            {
                // An empty English keyword is excluded explicitly, because every string contains
                // the empty string and would otherwise match the first entry.
                if (link.Contains(keyword_ja) || (!string.IsNullOrEmpty(keyword_en) && link.Contains(keyword_en)))
                {
                    return HttpUtility.HtmlDecode(Regex.Match(link, "href=\"(.+?)\"").Groups[1].Value);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the body whatever the status code. Returns null only when a requested login
        /// fails. Pass login false when a session was just established by an earlier call.
        /// </summary>
        internal static async Task<string> DownloadPage(string url, bool login = true)
        {
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            try
            {
                if (login && !await Login())
                {
                    return null;
                }

                DebugPrint("Downloading " + url);
                using var res = await client.GetAsync(url);
                DebugPrint($"{res.Content.Headers.ContentLength} bytes downloaded.");
                return await res.Content.ReadAsStringAsync();
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
            }
        }

        /// <summary>
        /// Defaults to no login, unlike DownloadPage. Returns false on a non-OK status, on a failed
        /// login or on any exception during download or writing.
        /// </summary>
        internal static async Task<bool> DownloadFile(string url, string destination, bool login = false)
        {
            Stream stream = null;
            FileStream dst = null;
            DebugPrint("Waiting to enter the semaphore.");
            await loginSemaphore.WaitAsync();
            DebugPrint("Entered.");
            try
            {
                if (login && !await Login())
                {
                    return false;
                }

                DebugPrint("Download " + url + " to " + destination);
                // Reading only the headers first lets the body be streamed straight into the file
                // rather than buffered whole in memory.
                using var res = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                if (res.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }

                stream = await res.Content.ReadAsStreamAsync();
                // FileMode.Create overwrites an existing file. FileShare.None keeps other handles
                // out while it is being written.
                dst = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None);
                stream.CopyTo(dst);
            }
            catch (UnauthorizedAccessException)
            {
                DebugPrint("Cannot access to " + destination + ".");
                return false;
            }
            catch (Exception)
            {
                DebugPrint("Download failed: " + url);
                return false;
            }
            finally
            {
                DebugPrint("Releasing semaphore.");
                loginSemaphore.Release();
                DebugPrint("Released.");
                // Both streams are closed here on every path, including the early returns.
                stream?.Close();
                dst?.Close();
            }
            return true;
        }

        /// <summary>
        /// Walks from the stored assignment to its submission form. The path is the site's
        /// assignment tool page, then the iframe list page inside it, then the first listed
        /// assignment's page, whose form action and CSRF token are read. The inline text and files
        /// are then packed into a multipart body.
        /// </summary>
        internal static async Task<bool> SubmitAssignment(Guid guid, string inline, string[] files)
        {
            const string submitUrlPattern = "<form name=\"addSubmissionForm\" id=\"addSubmissionForm\" action=\"(.+?)\" method=\"post\" onsubmit=\"return true;\" enctype=\"multipart/form-data\" >";
            const string sakaiCSRFPattern = "<input type=\"hidden\" name=\"sakai_csrf_token\" value=\"(.+?)\" />";

            var assignment = ConfigManager.Assignments[guid];
            // GetSitesInformation also performs the login, which is why the page downloads below
            // pass login false.
            var pageInfo = (await GetSitesInformation()).SiteInformationList.Where(info => info.Id == assignment.Lecture.Id);
            if (!pageInfo.Any()) return false;

            var assignmentPage = pageInfo.First().AssignmentPage;
            if (assignmentPage == null)
            {
                DebugPrint($"Assignment page of {assignment.Name} ({assignment.Guid}) not found.");
                return false;
            }

            //課題一覧ページの取得
            var assignmentPageSource = (await DownloadPage(assignmentPage.Url, false))?.Replace("\n", string.Empty);
            // Takes the iframe src up to "?panel=Main". The pattern expects a tab right after
            // "<iframe". If nothing matches, the URL is an empty string.
            var assignmentListPageURL = Regex.Match(assignmentPageSource ?? string.Empty, "<iframe\tname=\".+?src=\"(.+?)\\?panel=Main\">").Groups[1].Value;

            var assignmentListPageSource = (await DownloadPage(assignmentListPageURL, false))?.Replace("\n", string.Empty);
            // Takes the first table row whose link carries an assignmentReference starting with
            // /assignment/a/. Group 1 is the whole href and group 2 is the reference value.
            var assignmentPageMatch = Regex.Match(assignmentListPageSource, "<tr>.+?<a href=\"(.+?\\?assignmentReference=(/assignment/a/.+?)&.+?)\">.+?</tr>");
            if (!assignmentPageMatch.Success) return false;

            var address = assignmentPageMatch.Groups[1].Value;
            var assignmentReference = assignmentPageMatch.Groups[2].Value;


            //課題提出用ページの取得
            var submitPageSource = (await DownloadPage(address, false)).Replace("\n", string.Empty);
            var submitUrl = Regex.Match(submitPageSource, submitUrlPattern).Groups[1].Value;
            var sakaiCSRF = Regex.Match(submitPageSource, sakaiCSRFPattern).Groups[1].Value;

            //提出データの作成
            using MultipartFormDataContent content = new();
            // Inline text is added only when it is non-empty. Each file becomes its own part,
            // built by CreateFileContent.
            if (!string.IsNullOrEmpty(inline)) content.Add(new StringContent(inline, Encoding.UTF8));
            foreach (var file in files) content.Add(CreateFileContent(file));

            return true;
        }

        /// <summary>
        /// Opens the file read-only and wraps it as a form-data part named "upload" with the file's
        /// name. The type comes from the extension through MimeType, falling back to
        /// application/octet-stream when there is no match.
        /// </summary>
        private static StreamContent CreateFileContent(string path) => new(new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            Headers =
            {
                ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "\"upload\"",
                    FileName = "\"" + Path.GetFileName(path) + "\""
                },
                ContentType = new MediaTypeHeaderValue(MimeType.FromExtension(Path.GetExtension(path))?.Mime ?? "application/octet-stream")
            }
        };
    }
}
