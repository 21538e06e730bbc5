using System.IO;
using System.Text.RegularExpressions;
using PandA.Plugins;
using PandA.Utils;

namespace PandA.Contents
{
    /// <summary>
    /// ファイルを表す教材の情報を提供します。
    /// </summary>
    class ContentFile : Content
    {
        /// <summary>
        /// 教材の拡張子を取得します。
        /// </summary>
        internal string Extension
        {
            // The MIME type lookup, which includes plugin-supplied types, takes priority; only
            // when it finds no match is the extension taken from Title, for example .docx for
            // report.docx.
            get
            {
                // MIME タイプから拡張子を取得し、取得できない場合は教材の名前から取得する
                return MimeType.FromMimeType(Type, PluginManager.CustomMimes)?.Extension
                    ?? Path.GetExtension(Title);
            }
        }

        /// <summary>
        /// 大学外への持ち出し禁止ファイル警告が必要であることを取得します。
        /// </summary>
        internal bool CopyrightAlert { get; set; }

        /// <summary>
        /// "Copyright-alert"警告をスキップするためのパスを取得します。
        /// </summary>
        internal string AlertSkipUrl
        {
            get
            {
                // Files without the alert use Url unchanged. Otherwise the text captured after the
                // access prefix fills both query values, and a Url that does not match leaves them
                // empty.
                if (!CopyrightAlert)
                {
                    return Url;
                }
                var courseId = re_url.Match(Url).Groups[1].Value;
                return "https://lms.campus.example/access/accept?ref=" + courseId + "&url=" + courseId;
            }
        }

        /// <summary>
        /// <see cref="ContentFile"/> の新しいインスタンスを構築します。
        /// </summary>
        internal ContentFile()
        {
            ContentType = ContentType.File;
        }
        static readonly Regex re_url = new Regex(@"^https://lms.campus.example/access(.+)$");
    }
}
