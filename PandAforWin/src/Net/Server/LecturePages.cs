/*
 * Serves the timetable page under "/lecture/" and its stylesheet. GetRootPage fills a 5 by 5 grid
 * of lecture IDs for the current year and term from each lecture's period and its configured
 * aliases. It then renders one linked cell per lecture, coloured by how close its most pressing
 * assignment is. ConfigManager.TimetableLayout sets the grid orientation, and GetStyleSheet emits
 * the matching pressing classes, taking colours from plugins when they supply them.
 */
using PandA.Assignments;
using PandA.Lectures;
using System;
using System.Net;
using System.IO;
using PandA.Config;
using PandA.Net.HtmlBuilders;
using PandA.Net.HtmlBuilders.Css;
using PandA.Utils;
using PandA.Plugins;
using PandA.Controls.Timetable;
using System.Collections.Generic;

namespace PandA.Net.Server
{
    internal static class LecturePages
    {
        #region constant
        internal const string BasePath = "/lecture/";
        #endregion

        #region method
        internal static ResponseData GetLecturePage(HttpListenerRequest request)
        {
            // Strips "/lecture/"; a name ending in ".css" goes to GetStyleSheet, the empty
            // remainder to the root page, and anything else yields null.
            string RelativePath = request.Url.AbsolutePath.Substring(BasePath.Length);
            string path = new Uri(RelativePath, UriKind.Relative).ToString();
            if (Path.GetExtension(path) == ".css") return GetStyleSheet(path);
            else if (path == "") return GetRootPage();
            else return null;
        }

        /// <summary>
        /// Thresholds for the pressing classes: under one day, under five days and under fourteen
        /// days.
        /// </summary>
        private static TimeSpan day1 = TimeSpan.FromDays(1);
        private static TimeSpan day5 = TimeSpan.FromDays(5);
        private static TimeSpan day14 = TimeSpan.FromDays(14);

        internal static ResponseData GetRootPage()
        {
            OrderedList BreadCrumb = new OrderedList { new Anchor("/", "PandA for Win"), new Anchor(BasePath, "時間割") };
            HtmlBuilder builder = new HtmlBuilder("時間割", BreadCrumb);
            builder.Head.AddChild(Link.StyleSheet("./style.css"));
            Table table = new Table() { Id = "tt" };
            builder.AddChild(table);
            string[] labels_row, labels_col;
            // In DayPeriod layout, days run across the header and periods down the rows; otherwise
            // the two are swapped.
            if (ConfigManager.TimetableLayout == TimetableLayout.DayPeriod)
            {
                labels_row = TimeTable.DayLabels;
                labels_col = TimeTable.PeriodLabels;
            }
            else
            {
                labels_row = TimeTable.PeriodLabels;
                labels_col = TimeTable.DayLabels;
            }
            // An empty corner cell precedes the header labels.
            TableHead columns = new TableHead { HtmlText.Empty };
            foreach (string label in labels_row) columns.Add((HtmlText)label);
            table.AddChild(columns);
            TableBody body = new TableBody();
            table.AddChild(body);

            var termObject = LecturePeriod.CurrentTermObject;
            int year = termObject.Year;
            Terms term = termObject.Term;
            DateTime now = DateTime.UtcNow;

            // Indexed [row, column] as rendered, where a null slot becomes an empty cell; a later
            // write to the same slot replaces the earlier one.
            string[,] lectures = new string[5, 5];
            void SetLecture(string lectureId, LecturePeriod period)
            {
                if (period.Year != year) return;
                if (period.Term != term) return;
                // The day value minus one must land in 0..4; a missing day becomes the default 0,
                // giving -1, and is skipped. Periods 1..5 map to 0..4 the same way.
                int x = (int)period.OpenDayOfWeek.GetValueOrDefault() - 1;
                if (x < 0 || x >= 5) return;
                int y = period.Period - 1;
                if (y < 0 || y >= 5) return;
                // Example: day value 2 and period 3 give x 1 and y 2; DayPeriod layout stores the
                // lecture at [2, 1], the other layout at [1, 2].
                if (ConfigManager.TimetableLayout == TimetableLayout.DayPeriod) lectures[y, x] = lectureId;
                else lectures[x, y] = lectureId;
                return;
            }

            foreach (var (lectureId, period) in Lecture.LectureTime.Items())
            {
                SetLecture(lectureId, period);
                // Aliases place the same lecture in extra slots, each filtered by the same year
                // and term.
                var aliases = ConfigManager.PeriodAliases[lectureId];
                foreach (var alias in aliases) SetLecture(lectureId, alias.Period);
            }

            foreach (int row in IterateHelper.Range(5))
            {
                TableRow tableRow = new TableRow();
                // labels_col is read with indices 0..4 as the row headers.
                tableRow.AddChild(new TableHeaderCell((HtmlText)labels_col[row]));
                body.AddChild(tableRow);
                foreach (int col in IterateHelper.Range(5))
                {
                    string lectureId = lectures[row, col];
                    if (lectureId is null) tableRow.AddChild(new TableDataCell(HtmlText.Empty) { Class = new[] { "empty" } });
                    else
                    {
                        TableDataCell tableData = new TableDataCell(new Anchor($"/assignment/?lecture={lectureId}", Lecture.LectureNames[lectureId]));
                        tableRow.AddChild(tableData);
                        var assignment = ConfigManager.Assignments.GetPressing(lectureId);
                        if (assignment != null)
                        {
                            var timeSpan = assignment.DueTime - now;
                            int pressing = -1;
                            // Example: an assignment due in 3 days is not under one day but is
                            // under five, giving pressing 1. An overdue one has a negative span
                            // and gives pressing 0, while 14 days or more leaves -1.
                            if (timeSpan < day1) pressing = 0;
                            else if (timeSpan < day5) pressing = 1;
                            else if (timeSpan < day14) pressing = 2;
                            tableData.Class = new[] { string.Format("pressing{0}", pressing) };
                        }
                    }
                }
            }

            return (ResponseData)builder.GetBytes();
        }

        internal static ResponseData GetStyleSheet(string path)
        {
            if (path == "style.css")
            {
                CssBuilder builder = new CssBuilder();

                const string cellSize = "6em";
                IdSelector table = new IdSelector("tt") { { "border-spacing", "4px" } };

                CssSelector td = new CssSelector("td")
                {
                    { "border", "2px #808080 solid" },
                    { "width", cellSize },
                    { "height", cellSize },
                    { "text-align", "center" },
                    { "vertical-align", "middle" },
                    { "padding", "5px" },
                };

                // Nests the td rules, and the pressing classes added below, under the #tt table
                // selector.
                CssSelector tableSelector = table.AddSelector(td);

                foreach (int pressing in IterateHelper.Range(3))
                {
                    // The built-in switch applies only when no plugin getter is set or the getter
                    // yields null.
                    var borderColor = PluginManager.BorderColorGetter?.Invoke(pressing) ?? pressing switch
                    {
                        0 => System.Drawing.Color.Red,
                        1 => System.Drawing.Color.Gold,
                        2 => System.Drawing.Color.LimeGreen,
                        _ => System.Drawing.Color.Black,
                    };

                    var backColor = PluginManager.BackColorGetter?.Invoke(pressing) ?? pressing switch
                    {
                        0 => System.Drawing.Color.LavenderBlush,
                        1 => System.Drawing.Color.Ivory,
                        2 => System.Drawing.Color.Honeydew,
                        _ => System.Drawing.Color.White,
                    };

                    ClassSelector pressingClass = new ClassSelector(string.Format("pressing{0}", pressing))
                    {
                        { "border", "2px " + System.Drawing.ColorTranslator.ToHtml(borderColor) + " solid" },
                        { "background-color", System.Drawing.ColorTranslator.ToHtml(backColor) },
                    };
                    tableSelector.AddSelector(pressingClass);
                }

                // Cells whose nearest assignment is 14 or more days away get a plain black border.
                tableSelector.AddSelector(new ClassSelector("pressing-1") { { "border", "2px black solid" } });

                builder.AddSelector(tableSelector);
                // Appends the shared styles after the timetable rules.
                builder += CommonParts.CommonStyle();

                return new ResponseData
                {
                    Mime = MimeType.Css,
                    Data = builder.GetBytes(),
                };
            }
            // Any other stylesheet name yields null.
            return null;
        }
        #endregion
    }
}
