/*
 * A directory entry in a lecture's material tree. Its lecture id and directory path are read out
 * of its Url and combined into the path that child contents' FullPath builds on. IsRoot marks the
 * lecture's top folder, where RelativePath stops climbing.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace PandA.Contents
{
    /// <summary>
    /// ディレクトリを表す教材の情報を提供します。
    /// </summary>
    sealed class ContentDirectory : Content
    {
        /// <summary>
        /// ルートフォルダ内かどうかを取得します。
        /// </summary>
        internal bool IsRoot => Container == "/content/group/";

        /// <summary>
        /// ディレクトリの科目 ID を取得します。
        /// </summary>
        internal string LectureId => re_url.Match(Url).Groups[1].Value;

        /// <summary>
        /// ディレクトリ名を取得します。
        /// </summary>
        internal string DirectoryName => HttpUtility.UrlDecode(re_url.Match(Url).Groups[2].Value);

        /// <summary>
        /// このディレクトリのフルパスを取得します。
        /// </summary>
        internal new string FullPath => "/content/group/" + LectureId + DirectoryName + "/";

        /// <summary>
        /// 含むコンテンツの一覧を格納した <see cref="List{Content}"/> オブジェクトを取得します。
        /// </summary>
        internal List<Content> Files { get; set; } = new List<Content>();

        /// <summary>
        /// <see cref="ContentDirectory"/> の新しいインスタンスを構築します。
        /// </summary>
        internal ContentDirectory()
        {
            ContentType = ContentType.Directory;
        }
        /// <summary>
        /// Group 1 is the segment after group/ and group 2 is the optional remainder before the
        /// final slash. For example, a Url ending group/ABC/week1/ gives LectureId ABC,
        /// DirectoryName /week1 and FullPath /content/group/ABC/week1/, while one ending group/ABC/
        /// leaves group 2 empty. A Url that does not match yields empty strings.
        /// </summary>
        static readonly Regex re_url = new Regex(@"https://lms.campus.example/access/content/group/([^/]+)(/.+)?/");
    }
}
