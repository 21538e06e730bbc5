/*
 * List of ResourceFile values, converted one by one from a JsonContents.
 */
using PandA.Content.Json;
using System.Collections.Generic;

namespace PandA.Content
{
    internal sealed class ResourceFiles
    {
        internal List<ResourceFile> Files { get; set; } = new List<ResourceFile>();

        /// <summary>
        /// Keeps the JSON order. contents.Contents must not be null, or the foreach throws.
        /// </summary>
        public static explicit operator ResourceFiles(JsonContents contents)
        {
            var ret = new ResourceFiles();
            foreach (var content in contents.Contents)
            {
                ret.Files.Add((ResourceFile)content);
            }

            return ret;
        }
    }
}
