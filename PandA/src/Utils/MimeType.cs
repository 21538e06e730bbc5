/*
 * Maps between MIME types, file extensions and display names using a fixed built-in table, which
 * can be searched after caller-supplied entries. Lookups by extension compare uppercase strings
 * against each entry's main extension and its alternatives. Lookups by MIME type compare exactly.
 * Both return the first match, or null when nothing matches. Each named static property runs a
 * fresh lookup of the built-in table. Equality and hashing use only the MIME string, so entries
 * with different extensions but the same MIME type count as equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PandA.Utils
{
    public class MimeType
    {
        /// <summary>
        /// Order matters because the first match wins; the constructor stores extensions in
        /// uppercase, and display names are in Japanese.
        /// </summary>
        private static readonly List<MimeType> mimeTypes = new List<MimeType>()
        {
            new MimeType("application/msword", ".doc",
                "Word", "Word 97-2003 文書"),
            new MimeType("application/vnd.ms-powerpoint", ".ppt",
                "PowerPoint", "PowerPoint 97-2003 プレゼンテーション"),
            new MimeType("application/vnd.ms-excel", ".xls",
                "Excel", "Excel 97-2003 ブック"),
            new MimeType("application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx",
                "Word", "Word 文書"),
            new MimeType("application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx",
                "PowerPoint", "PowerPoint プレゼンテーション"),
            new MimeType("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx",
                "Excel", "Excel ブック"),
            new MimeType("audio/mpeg", ".mp3",
                "MP3", "MP3 ファイル"),
            new MimeType("audio/wav", ".wav",
                "Wave", "Waveform ファイル"),
            new MimeType("video/mp4", ".mp4",
                "MP4", "MP4 ファイル"),
            new MimeType("image/jpeg", ".jpg",
                "JPEG", "JPEG ファイル", ".jpeg"),
            new MimeType("image/png", ".png",
                "PNG", "PNG ファイル"),
            new MimeType("image/vnd.microsoft.icon", ".ico",
                "アイコン", "アイコン ファイル"),
            new MimeType("text/html", ".html",
                "HTML", "HTML ドキュメント", ".htm"),
            new MimeType("text/css", ".css",
                "CSS", "CSS スタイルシート"),
            new MimeType("text/javascript", ".js",
                "JavaScript", "JavaScript"),            
            new MimeType("application/pdf", ".pdf",
                "PDF", "PDF ファイル"),
            new MimeType("application/x-latex", ".tex",
                "LaTeX", "LaTeX ファイル"),
            new MimeType("application/zip", ".zip",
                "Zip", "Zip アーカイブ"),
            new MimeType("application/json", ".json",
                "JSON", "JSON 形式"),
            new MimeType("text/plain", ".txt",
                "テキスト", "テキストファイル")
        };

        public string Mime { get; }
        public string Extension { get; }
        public string ShortName { get; }
        public string FullName { get; }
        /// <summary>
        /// Extra extensions in uppercase, e.g. .JPEG for the JPEG entry.
        /// </summary>
        public string[] Alternatives { get; }

        /// <summary>
        /// Each access searches the list again and returns the list's own entry.
        /// </summary>
        public static MimeType Doc => FromExtension(".doc");
        public static MimeType Ppt => FromExtension(".ppt");
        public static MimeType Xls => FromExtension(".xls");
        public static MimeType Docx => FromExtension(".docx");
        public static MimeType Pptx => FromExtension(".pptx");
        public static MimeType Xlsx => FromExtension(".xlsx");
        public static MimeType Mp3 => FromExtension(".mp3");
        public static MimeType Wave => FromExtension(".wav");
        public static MimeType Mp4 => FromExtension(".mp4");
        public static MimeType Jpeg => FromExtension(".jpg");
        public static MimeType Png => FromExtension(".png");
        public static MimeType Icon => FromExtension(".ico");
        public static MimeType Html => FromExtension(".html");
        public static MimeType Css => FromExtension(".css");
        public static MimeType JS => FromExtension(".js");
        public static MimeType Pdf => FromExtension(".pdf");
        public static MimeType LaTeX => FromExtension(".tex");
        public static MimeType Zip => FromExtension(".zip");
        public static MimeType Json => FromExtension(".json");
        public static MimeType Text => FromExtension(".txt");

        public MimeType(string mime, string ext,
            string shortName, string fullName, params string[] alternatives)
        {
            Mime = mime;
            // Stored in uppercase so lookups can uppercase the query the same way and compare; a
            // null extension stays null.
            Extension = ext?.ToUpper();
            ShortName = shortName;
            FullName = fullName;
            // With no alternatives, params supplies an empty array.
            Alternatives = alternatives.Select(s => s.ToUpper()).ToArray();
        }

        public static MimeType FromMimeType(string mime, IEnumerable<MimeType> customMimes = null)
        {
            // Custom entries come first, so they win over built-in entries with the same key.
            var query = customMimes?.Concat(mimeTypes) ?? mimeTypes;
            query = query.Where(x => x.Mime == mime);
            return query.Any() ? query.First() : null;
        }

        public static MimeType FromExtension(string extension, IEnumerable<MimeType> customMimes = null)
        {
            // The leading dot is expected: "jpeg" finds nothing, while ".jpeg" becomes .JPEG and
            // matches the JPEG entry through Alternatives.
            string ext = extension.ToUpper();
            var query = customMimes?.Concat(mimeTypes) ?? mimeTypes;
            query = query.Where(x => x.Extension == ext || x.Alternatives.Contains(ext));
            return query.Any() ? query.First() : null;
        }

        /// <summary>
        /// Path.GetExtension keeps the dot, so report.Docx gives .Docx, which matches .DOCX.
        /// </summary>
        public static MimeType FromFileName(string filename, IEnumerable<MimeType> customMimes = null)
            => FromExtension(Path.GetExtension(filename), customMimes);

        /// <summary>
        /// Hashes Mime alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Mime.GetHashCode();

        public override bool Equals(object obj)
        {
            return (obj is MimeType mime) && (Mime == mime.Mime);
        }

        /// <summary>
        /// Static object.Equals handles null on either side before calling the override.
        /// </summary>
        public static bool operator ==(MimeType left, MimeType right) => Equals(left, right);

        public static bool operator !=(MimeType left, MimeType right) => !Equals(left, right);
    }
}
