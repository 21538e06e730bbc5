/*
 * Internal model of one downloadable resource, built from a JsonContent through an explicit cast.
 */
using PandA.Content.Json;
using PandA.Utils;
using System;
using System.IO;

namespace PandA.Content
{
    internal sealed class ResourceFile
    {
        internal string Title { get; set; }
        /// <summary>
        /// Derived from Title: for example, "report.pdf" gives ".pdf", and a title without a dot
        /// gives an empty string.
        /// </summary>
        internal string Extension => Path.GetExtension(Title);
        internal int Size { get; set; }
        internal string Type { get; set; }
        internal DateTime Modified { get; set; }
        internal string Url { get; set; }

        /// <summary>
        /// ModifiedDate text is parsed by TimeConverter.ToDateTime; the other fields are copied
        /// unchanged.
        /// </summary>
        public static explicit operator ResourceFile(JsonContent content) => new ResourceFile
        {
            Title = content.Title,
            Size = content.Size,
            Type = content.Type,
            Modified = TimeConverter.ToDateTime(content.ModifiedDate),
            Url = content.Url,
        };
    }
}
