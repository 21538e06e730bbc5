/*
 * Serves everything under /assignment/: a sortable, filterable, paginated list of assignments, a
 * detail page for one assignment chosen by its GUID, and the stylesheet both pages link to.
 * GetAssignmentPage strips the prefix and dispatches on the rest of the path. It returns null for
 * anything it cannot serve, which HttpServer answers with status 400. Both pages link
 * "./style.css", which resolves to /assignment/style.css, so that request also comes back through
 * GetAssignmentPage into GetStyleSheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using PandA.Assignments;
using PandA.Net.Server.Command;
using PandA.Net.HtmlBuilders;
using PandA.Net.HtmlBuilders.Css;
using PandA.Utils;

namespace PandA.Net.Server
{
    static class AssignmentPages
    {
        internal const string BasePath = "/assignment/";

        /// <summary>
        /// Example: /assignment/style.css leaves "style.css" and goes to GetStyleSheet,
        /// /assignment/ leaves "" and goes to the list page, and /assignment/&lt;guid&gt; renders
        /// that assignment.
        /// </summary>
        internal static ResponseData GetAssignmentPage(HttpListenerRequest request)
        {
            string relativePath = new Uri(request.Url.AbsolutePath.Substring(BasePath.Length), UriKind.Relative).ToString();
            HttpRequestMethod method = CustomAttributeManager.ToEnum<HttpRequestMethod, DisplayRepresentationAttribute>(request.HttpMethod);

            if (Path.GetExtension(relativePath) == ".css")
                return GetStyleSheet(relativePath);

            if (relativePath == "")
                return GetRootPage(request);

            // Any exception in this block, such as a path that is not a valid GUID, ends in the
            // catch below and returns null.
            try
            {
                Guid id = new Guid(relativePath);

                var assignment = Config.ConfigManager.Assignments[id];

                // Breadcrumb trail: top page, then the assignment list filtered to this
                // assignment's lecture through the lecture query parameter, then this page.
                OrderedList bread = new OrderedList
                {
                    new Anchor("/", "PandA for Win"),
                    new Anchor("/assignment/?lecture=" + assignment.Lecture.Id, assignment.LectureName),
                    new Anchor($"/assignment/{assignment.Guid}", assignment.Name)
                };

                var page = new HtmlBuilder(assignment.Name, bread);
                page.Head.AddChild(Link.StyleSheet("./style.css"));

                Table table = new Table();
                // The "info" id is what the #info width rules in GetStyleSheet apply to.
                TableBody tableBody = new TableBody { Id = "info" };
                // Remaining time is computed against the current UTC time at render time.
                // Submission and grading methods are shown as the text of their
                // DisplayRepresentationAttribute.
                tableBody.AddRow("締切", (HtmlText)assignment.DueTimeStr)
                    .AddRow("残り時間", (HtmlText)RemainItem.Format(assignment.DueTime - DateTime.UtcNow))
                    .AddRow("提出方法", (HtmlText)CustomAttributeManager.ToString<DisplayRepresentationAttribute>(assignment.Submission))
                    .AddRow("採点方法", (HtmlText)CustomAttributeManager.ToString<DisplayRepresentationAttribute>(assignment.GradeScale))
                    .AddRow("メモ", (HtmlText)assignment.Comment);

                table.AddChild(tableBody);

                page.AddChild(table);
                // The instructions' HtmlString is handed to HtmlText as it is and placed in its
                // own "instructions" division.
                HtmlTag instructions = new Division { Id = "instructions" }
                    .AddChild(new HtmlText(assignment.Instructions.HtmlString));

                page.AddChild(instructions);

                return page.GetBytes();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Query parameters and defaults: count is the page size, where missing, unparsable, zero
        /// or negative means everything on one page. page is 1-based and defaults to 1. order is
        /// name, lecture, due or remain, with due as the default. direction "des" sorts descending
        /// and anything else ascending. submission defaults to unsubmitted. lecture optionally
        /// filters by lecture id.
        /// </summary>
        internal static ResponseData GetRootPage(HttpListenerRequest request)
        {
            int count = GetIntValue("count", 0);
            if (count <= 0)
                count = int.MaxValue;
            // Converted to a zero-based index; GenerateQueryString adds the 1 back.
            int page = GetIntValue("page", 1) - 1;
            string order = GetStringValue("order", "due");
            string direction = GetStringValue("direction", "asc");
            string submission = GetStringValue("submission", "unsubmitted");

            OrderedList bread = new OrderedList
            {
                new Anchor("/", "PandA for Win"),
                new Anchor(BasePath, "課題")
            };

            HtmlBuilder document = new HtmlBuilder("課題", bread);
            document.Head.AddChild(Link.StyleSheet("./style.css"));

            Table table = new Table { Id = "assignments" };
            document.AddChild(table);

            // Each header links to sorting by its column. GenerateQueryString switches to
            // descending when that column is already the ascending sort key.
            TableHead tableHead = new TableHead
            {
                {new Anchor(BasePath + GenerateQueryString("name"), "タイトル")},
                {new Anchor(BasePath + GenerateQueryString("lecture"), "科目")},
                {new Anchor(BasePath + GenerateQueryString("due"), "期限")},
                {new Anchor(BasePath + GenerateQueryString("remain"), "残り時間")}
            };

            table.AddChild(tableHead);
            var tableBody = new TableBody();
            table.AddChild(tableBody);

            // OrderBy is cast to the same delegate type as OrderByDescending, with an IComparable
            // key. This gives the conditional a single type and lets the switch below return
            // either strings or DateTimes.
            var enumerable = direction == "des" ? Enumerable.OrderByDescending : (Func<IEnumerable<Assignments.Assignment>, Func<Assignments.Assignment, IComparable>, IOrderedEnumerable<Assignments.Assignment>>)Enumerable.OrderBy;
            // After sorting, submission "unsubmitted" keeps only items not yet submitted,
            // "submitted" keeps only submitted ones, and any other value keeps both.
            var assignments = enumerable(Config.ConfigManager.Assignments, x =>
            {
                switch (order)
                {
                    case "name":
                        return x.Name;
                    // Remaining time is DueTime minus one shared instant, so sorting by DueTime
                    // orders it the same way.
                    case "remain":
                        return x.DueTime;
                    case "lecture":
                        return x.LectureName;
                    case "due":
                        return x.DueTime;
                    default:
                        return x.DueTime;
                }
            }).Where(x => submission != "unsubmitted" || !x.Submitted)
              .Where(x => submission != "submitted" || x.Submitted);

            // A missing or empty lecture parameter leaves the list unfiltered by lecture.
            string id = GetStringValue("lecture", null);
            if (!string.IsNullOrEmpty(id))
                assignments = assignments.Where(x => x.Lecture.Id == id);

            // Example: count=10&page=3 gives page index 2, so Skip(20).Take(10) shows items 21 to
            // 30. With the default count and page index 0, the skip is 0 and everything is shown.
            var pageAssignments = assignments.Skip(count * page)
                .Take(count);

            // Captured once so every row's remaining time is measured from the same instant.
            var now = DateTime.UtcNow;
            foreach (var assignment in pageAssignments)
            {
                var assignmentId = new Anchor($"/assignment/{assignment.Guid}", assignment.Name);
                var lectureName = new HtmlText(assignment.LectureName);
                var dueTime = new HtmlText(assignment.DueTimeStr);
                var remainTime = new HtmlText(RemainItem.Format(assignment.DueTime - now));
                tableBody.Add(assignmentId, lectureName, dueTime, remainTime);
            }

            HtmlTag pValue = new Division("page-move");
            document.AddChild(pValue);

            // Links given this class point at "#" and are styled in GetStyleSheet with
            // pointer-events turned off.
            string[] Disable = new[] { "disabled" };
            var previousPage = new Anchor(BasePath + GenerateQueryString(null, -1), "前");
            if (page > 0)
                pValue.AddChild(previousPage);
            else
                pValue.AddChild(new Anchor("#", "前") { Class = Disable });
            var nextPage = new Anchor(BasePath + GenerateQueryString(null, 1), "次");
            // Counts the whole filtered query again, not just this page. Example with 25 items and
            // count 10: at page index 1, 25 > 20, so next is active; at index 2, 25 > 30 is false,
            // so it is disabled. With count int.MaxValue at index 0, the bound is int.MaxValue, so
            // next stays disabled.
            if (assignments.Count() > (page + 1) * count)
                pValue.AddChild(nextPage);
            else
                pValue.AddChild(new Anchor("#", "次") { Class = Disable });
            return document.GetBytes();

            // Builds a query string that carries the current count, page, order, direction and
            // submission. It writes only values that differ from the defaults, so the default
            // state yields an empty string. A null key means a page link (pageMove -1 or 1) that
            // keeps the current order; a non-null key is a header link for that sort order.
            string GenerateQueryString(string key, int pageMove = 0)
            {
                List<string> values = new List<string>(5);

                if (count != int.MaxValue)
                    values.Add($"count={count}");
                int targetPage = page + pageMove + 1;
                if (targetPage != 1)
                    values.Add($"page={targetPage}");
                if ((key ?? order) != "due")
                    values.Add("order=" + (key ?? order));
                // Example, sorted by due ascending on page 1: the due-date header (key "due") gets
                // "?direction=des", and the title header gets "?order=name", which sorts
                // ascending. Page links keep direction=des when it is current.
                if ((key == null && direction == "des") ||
                    (order == key && pageMove == 0 && direction == "asc"))
                    values.Add("direction=des");
                if (submission != "unsubmitted")
                    values.Add("submission=" + submission);

                string queryString = string.Join("&", values);
                if (string.IsNullOrEmpty(queryString))
                    return string.Empty;

                return "?" + queryString;
            }
            int GetIntValue(string key, int defaultValue)
            {
                // Missing or non-integer values fall back to the default.
                if (!int.TryParse(request.QueryString[key], out int result))
                    return defaultValue;
                return result;
            }
            string GetStringValue(string key, string defaultValue)
            {
                // Only an absent parameter gets the default; an empty value comes back as an empty
                // string.
                return request.QueryString[key] ?? defaultValue;
            }
        }

        /// <summary>
        /// Only "style.css" is served; any other .css name returns null. The rules cover the
        /// #assignments list table, the #page-move buttons with their disabled state, and the #info
        /// detail table, followed by the shared common style.
        /// </summary>
        internal static ResponseData GetStyleSheet(string path)
        {
            if (path == "style.css")
            {
                var document = new CssBuilder();

                CssSelector assignmentsTable = new IdSelector("assignments")
                {
                    { "border-spacing", "0" }
                };
                // Each AddSelector result feeds the next call, and only the final result of each
                // chain is added to the document.
                CssSelector tableHeader = assignmentsTable.AddSelector(
                    new CssSelector("thead tr")
                    {
                        { "background-color", "black" }
                    }.AddSelector(new CssSelector("a")
                    {
                        { "color", "white !important" }
                    }));
                CssSelector tableRow = tableHeader.AddSelector(
                    new CssSelector("td")
                    {
                        { "padding", "2px 10px" }
                    });
                // Right-aligns the last column, which on the list page holds the remaining time.
                CssSelector tableCell = tableRow.AddSelector(new CssSelector("td:last-child")
                {
                    { "text-align", "right" }
                });
                CssSelector tableColors = tableCell.AddSelector(
                    new CssSelector("tr:nth-child(even)")
                    {
                        { "background-color", "#F0F0F0" }
                    });
                document.AddSelector(tableColors);

                // Styles page navigation links as black buttons. The disabled class greys them and
                // turns off pointer events, so the "#" placeholders cannot be clicked.
                CssSelector pValue = new IdSelector("page-move")
                    .AddSelector(new CssSelector("a")
                {
                    { "display", "inline-block" },
                    { "border-radius", "5px" },
                    { "text-align", "center" },
                    { "cursor", "pointer" },
                    { "padding", "12px" },
                    { "background-color", "black" },
                    { "color", "white" },
                    { "line-height", "1em" }
                })
                    .AddSelector(new ClassSelector("disabled")
                {
                    { "pointer-events", "none" },
                    { "cursor", "default" },
                    { "background-color", "dimgray" },
                    { "color", "gainsboro" }
                });
                document.AddSelector(pValue);

                CssSelector info = new IdSelector("info");
                CssSelector infoTh = info.AddSelector(new CssSelector("th")
                {
                    { "width", "6em" }
                });
                CssSelector infoTd = infoTh.AddSelector(new CssSelector("td")
                {
                    { "width", "20em" }
                });
                document.AddSelector(infoTd);

                // The common rules are appended here because pages under /assignment/ link only
                // this stylesheet, not /style.css.
                CssBuilder common = CommonParts.CommonStyle();
                document += common;
                return new ResponseData
                {
                    Mime = MimeType.Css,
                    Data = document.GetBytes()
                };
            }

            return null;
        }
    }
}
