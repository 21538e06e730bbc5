/*
 * The base model of a course material item, with a factory that turns a parsed JsonContent into a
 * directory, web link or file object according to its type string. Items form a tree through
 * Parent, and FullPath and RelativePath walk up the parent chain, so Parent must be set before
 * either is read. Parent is typed ContentDirectory, so FullPath builds on that directory's own
 * FullPath rather than this one. Two items are equal when their Url matches, and hashing uses Url
 * too, so a null Url throws when hashed.
 */
using System;
using PandA.Utils;

namespace PandA.Contents
{
    /// <summary>
    /// 教材の情報を提供します。
    /// </summary>
    class Content
    {
        /// <summary>
        /// 親のディレクトリを取得します。
        /// </summary>
        internal ContentDirectory Parent { get; set; }

        /// <summary>
        /// 教材の名前を含むフルパスを取得します。
        /// </summary>
        internal string FullPath => Parent.FullPath + Title;

        /// <summary>
        /// ルートフォルダを含まない、科目からのコンテンツの相対パスを取得します。
        /// </summary>
        internal string RelativePath
        {
            get
            {
                // The recursion climbs until a parent is the root folder, whose name is left out;
                // for example, a.pdf in week1 directly under the root gives week1/a.pdf, and a.pdf
                // in the root itself gives a.pdf.
                if (!Parent.IsRoot)
                {
                    return Parent.RelativePath + "/" + Title;
                }
                return Title;
            }
        }

        /// <summary>
        /// 教材の種類を取得します。
        /// </summary>
        internal ContentType ContentType { get; set; }

        /// <summary>
        /// 教材のパスを取得します。
        /// </summary>
        internal string Container { get; set; }

        /// <summary>
        /// ファイルサイズを取得します。
        /// </summary>
        internal ulong Size { get; set; }

        /// <summary>
        /// MIME タイプを取得します。
        /// </summary>
        internal string Type { get; set; }

        /// <summary>
        /// 最終更新日時を取得します。
        /// </summary>
        internal DateTime Modified { get; set; }

        /// <summary>
        /// 教材の URL を取得します。
        /// </summary>
        internal string Url { get; set; }

        /// <summary>
        /// 教材の名前を取得します。
        /// </summary>
        internal string Title { get; set; }

        /// <summary>
        /// マイパンダに教材を表示するかどうかを取得します。
        /// </summary>
        internal bool Visible { get; set; }

        /// <summary>
        /// <see cref="Content"/> の新しいインスタンスを構築します。
        /// </summary>
        internal Content()
        {
        }

        /// <summary>
        /// <see cref="Json.JsonContent"/> オブジェクトから <see cref="Content"/> オブジェクトに型変換を行います。
        /// </summary>
        public static explicit operator Content(Json.JsonContent content)
        {
            // The JSON type string picks the subclass: collection gives a directory, text/url
            // gives a link, and any other value is treated as a file.
            switch (content.Type)
            {
                case "collection":
                    return new ContentDirectory
                    {
                        Title = content.Title,
                        Container = content.Container,
                        Size = (ulong)content.Size,
                        Type = content.Type,
                        Modified = TimeConverter.ToDateTime(content.ModifiedDate),
                        Url = content.Url,
                        Visible = content.Visible,
                    };
                case "text/url":
                    // Links take WebLinkUrl as their Url and leave Size at its default of zero.
                    return new ContentUrl
                    {
                        Title = content.Title,
                        Container = content.Container,
                        Type = content.Type,
                        Modified = TimeConverter.ToDateTime(content.ModifiedDate),
                        Url = content.WebLinkUrl,
                        Visible = content.Visible,
                    };
                default:
                    return new ContentFile
                    {
                        Title = content.Title,
                        ContentType = ContentType.File,
                        Container = content.Container,
                        Size = (ulong)content.Size,
                        Type = content.Type,
                        Modified = TimeConverter.ToDateTime(content.ModifiedDate),
                        Url = content.Url,
                        CopyrightAlert = content.CopyrightAlert != null && ((System.Text.Json.JsonElement)content.CopyrightAlert).GetString() == "true",
                        Visible = content.Visible,
                    };
            }
        }

        /// <summary>
        /// 指定した <see cref="object"/> がこのインスタンスと等しいかを判定します。
        /// </summary>
        public override bool Equals(object obj)
            => obj is Content content && content.Url == Url;

        /// <summary>
        /// このインスタンスのハッシュ値を表す <see cref="int"/> を返します。
        /// </summary>
        public override int GetHashCode()
            => Url.GetHashCode();
    }
}
