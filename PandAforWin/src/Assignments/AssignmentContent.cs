/*
 * Collects what the user will submit for one assignment, inline text and file paths, and builds
 * the multipart form that posts it. The constructor reads the submission type from
 * ConfigManager.Assignments, and that type gates the setters: InlineText and AddAttachment
 * silently ignore input the type does not allow. Building the form refuses empty content and adds
 * each file with a MIME type chosen from its extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using PandA.Config;
using PandA.Lectures;
using PandA.Plugins;
using PandA.Utils;

namespace PandA.Assignments {
    internal sealed class AssignmentContent {
        private string inlineText;
        private readonly HashSet<string> attachments;

        internal Guid Id { get; }
        internal SubmisstionType SubmisstionType { get; }
        internal Lecture Lecture { get; }

        /// <summary>
        /// Flag test that is true when every bit of TextOnly is set, whether alone or combined with
        /// other bits.
        /// </summary>
        internal bool HasInlineContent => (SubmisstionType & SubmisstionType.TextOnly) == SubmisstionType.TextOnly;
        /// <summary>
        /// SingleAttachment is checked separately, so it counts whether or not it shares
        /// AttachmentOnly's bits.
        /// </summary>
        internal bool HasAttachments => (SubmisstionType & SubmisstionType.AttachmentOnly) == SubmisstionType.AttachmentOnly || SubmisstionType == SubmisstionType.SingleAttachment;

        internal bool IsEmpty {
            get {
                switch (SubmisstionType) {
                    case SubmisstionType.TextOnly:
                        return string.IsNullOrEmpty (inlineText);
                    case SubmisstionType.AttachmentOnly:
                    case SubmisstionType.SingleAttachment:
                        return attachments.Count == 0;
                    case SubmisstionType.TextAndAttachment:
                        return string.IsNullOrEmpty (inlineText) && attachments.Count == 0;
                    default:
                        // Types outside the four listed count as empty, so
                        // GetMultipartFormDataContent throws for them.
                        return true;
                }
            }
        }

        internal string InlineText {
            get => inlineText;
            set {
                if (HasInlineContent) {
                    inlineText = value;
                }
            }
        }

        internal IEnumerable<string> Attachments {
            get {
                foreach (var file in attachments) {
                    yield return file;
                }
            }
        }

        internal AssignmentContent (Guid id) {
            Id = id;
            // The assignment must already be stored; its submission type and lecture are copied
            // once here.
            var assignment = ConfigManager.Assignments[id];
            SubmisstionType = assignment.Submission;
            Lecture = assignment.Lecture;
            attachments = new HashSet<string> ();
        }

        internal void AddAttachment (string file) {
            if (HasAttachments) {
                // The HashSet drops a path that is added twice.
                attachments.Add (file);
            }
        }

        internal MultipartFormDataContent GetMultipartFormDataContent (string token) {
            if (IsEmpty) {
                throw new InvalidOperationException ("Cannnt create an empty form data.");
            }
            var content = new MultipartFormDataContent ();
            var textContent = new Dictionary<string, string> {
                {"assignmentId", "$assignmentReference" },
                {"eventSubmit_doRead_add_submission_form", "x" },
                {"sakai_csrf_token", token }
            };
            if (HasInlineContent) {
                textContent["Assignment.view_submission_text"] = inlineText;
            }
            foreach (var field in textContent) {
                // Null values, such as unset inline text, are sent as empty strings.
                content.Add (new StringContent (field.Value ?? string.Empty), field.Key);
            }

            // If opening a file fails, the partly built content and any streams already added are
            // disposed before the exception propagates.
            try {
                foreach (var file in attachments) {
                    content.Add (CreateFileContent (file));
                }
            } catch {
                content.Dispose ();
                throw;
            }
            return content;
        }

        /// <summary>
        /// The opened stream belongs to the returned content and closes when that content is
        /// disposed. Unknown extensions fall back to application/octet-stream, and the field name
        /// and file name are quoted in the header.
        /// </summary>
        private static StreamContent CreateFileContent (string path) {
            var stream = new FileStream (path, FileMode.Open, FileAccess.Read);
            var mime = MimeType.FromExtension (Path.GetExtension (path), Plugins.PluginManager.CustomMimes);
            return new StreamContent (stream) {
                Headers = {
                    ContentDisposition = new ContentDispositionHeaderValue ("form-data") {
                        Name = "\"upload\"",
                        FileName = "\"" + Path.GetFileName (path) + "\""
                    },
                    ContentType = new MediaTypeHeaderValue (mime?.Mime ?? "application/octet-stream")
                }
            };
        }
    }
}
