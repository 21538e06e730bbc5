/*
 * Scrapes an assignment list page into pairs of Guid and submitted state. FromUrl downloads a stub
 * page, takes the iframe source in front of "?panel=Main", then downloads that page. Newlines are
 * stripped first so the single-line regexes can match across rows.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PandA.Net;

namespace PandA.Assignments {
    internal struct AssignmentData {
        internal Guid Guid { get; }
        internal bool Submitted { get; }

        internal AssignmentData (Guid guid, bool submitted) {
            Guid = guid;
            Submitted = submitted;
        }

        public override string ToString () => $"{Guid} {(Submitted ? "submitted" : "unsubmitted")}";
    }

    internal sealed class AssignmentPage {
        private static readonly Regex re_url = new Regex ("<iframe\tname=\".+?src=\"(.+?)\\?panel=Main\">");
        /// <summary>
        /// Group 2 is the last path segment after /assignment/ in the link, parsed as a Guid; group
        /// 3 is the text of the status cell.
        /// </summary>
        private static readonly Regex re_assignment = new Regex ("<tr>.+?<a href=\".+?\\?(assignmentReference|submissionId)=/assignment/.+?/.+?/([^&/]+).+?\">.+?<td headers=\"status\">(.+?)</td>.+?</tr>");

        internal List<AssignmentData> Assignments { get; } = new List<AssignmentData> ();

        internal AssignmentPage (string page) {
            page = page?.Replace ("\n", string.Empty) ?? string.Empty;
            foreach (Match assignment in re_assignment.Matches (page)) {
                var guid = new Guid (assignment.Groups [2].Value);
                // An entry counts as submitted when the trimmed status starts with 提出 or equals
                // 返却されました; any other status is unsubmitted.
                var submitted = assignment.Groups [3].Value.Trim ().StartsWith ("提出") || assignment.Groups [3].Value.Trim () == "返却されました";
                Assignments.Add (new AssignmentData (guid, submitted));
            }
        }

        internal static async Task<AssignmentPage> FromUrl (string basePageUrl) {
            var stub = await Client.DownloadPage (basePageUrl, false);
            stub = stub?.Replace ("\n", string.Empty) ?? string.Empty;
            var match = re_url.Match (stub);
            // A page with no iframe gives an empty result instead of an error.
            if (!match.Success) return new AssignmentPage (null);
            var url = match.Groups [1].Value;
            var page = await Client.DownloadPage (url, false);
            return new AssignmentPage (page);
        }
    }
}
