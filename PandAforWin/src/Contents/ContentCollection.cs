/*
 * Holds the Content items converted from the web API's JSON. GetResourcesTree links each item to
 * the directory whose FullPath equals its Container, building a folder tree.
 * Add(BookRollContentCollection) appends a BookRoll directory entry and one ContentBookRoll per
 * book roll, so those entries exist before GetResourcesTree is called.
 */
using System.Collections.Generic;
using System.Linq;
using PandA.BookRoll;
using PandA.Contents.Json;
using PandA.Lectures;

namespace PandA.Contents
{
    /// <summary>
    /// Represents a collection of <see cref="Content"/>.
    /// </summary>
    internal sealed class ContentCollection : List<Content>
    {
        internal ContentCollection()
        {

        }

        /// <summary>
        /// Converts the specified <see cref="JsonContents"/> to <see cref="ContentCollection"/>.
        /// </summary>
        /// <param name="contents">The JSON object from the web API.</param>
        public static explicit operator ContentCollection(JsonContents contents)
        {
            var collection = new ContentCollection();
            // Each JSON entry becomes one Content through its explicit cast. A null list gives an
            // empty collection.
            if (contents.Contents != null) foreach (var jsonContent in contents.Contents) collection.Add((Content)jsonContent);
            return collection;
        }

        /// <summary>
        /// Needs at least one directory with IsRoot set, because First throws
        /// InvalidOperationException otherwise. Items whose Container matches no directory's
        /// FullPath are attached to the root.
        /// </summary>
        internal ContentDirectory GetResourcesTree()
        {
            // The query is lazy, so it is evaluated again each time it is enumerated below.
            var directories = this.Where(item => item.ContentType == ContentType.Directory).Select(item => (ContentDirectory)item);
            var root = directories.Where(x => x.IsRoot).First();
            foreach (var content in this)
            {
                // Skips the root so it is never added to its own Files. Directories are items too,
                // so this same loop nests subdirectories under their parents.
                if (content.Equals(root)) continue;
                var _directories = directories.Where(item => item.FullPath == content.Container);
                var directory = _directories.Any() ? _directories.First() : root;
                directory.Files.Add(content);
                content.Parent = directory;
            }
            return root;
        }

        /// <summary>
        /// Adds a directory entry, stamped with the current time, and then wraps each book roll in
        /// a ContentBookRoll.
        /// </summary>
        internal void Add(BookRollContentCollection bookRolls)
        {
            base.Add(new ContentDirectory
            {
                Url = "https://panda.ecs.kyoto-u.ac.jp/access/content/group/./BookRoll/",
                Title = "BookRoll",
                Modified = System.DateTime.Now
            });
            foreach (var bookRoll in bookRolls) this.Add(new ContentBookRoll(bookRoll));
        }
    }
}
