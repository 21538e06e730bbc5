/*
 * Wraps a BookRoll item as a file entry under a fixed container, keeping its Id and CsrfToken.
 */
using PandA.BookRoll;

namespace PandA.Contents
{
    /// <summary>
    /// BookRoll を格納する教材の情報を提供します。
    /// </summary>
    sealed class ContentBookRoll : ContentFile
    {
        /// <summary>
        /// BookRoll の ID を取得します。
        /// </summary>
        internal string Id { get; }

        internal CsrfToken CsrfToken { get; }

        /// <summary>
        /// 指定した BookRoll から <see cref="ContentBookRoll"/> の新しいインスタンスを構築します。
        /// </summary>
        internal ContentBookRoll(BookRollContent content)
        {
            // The base ContentFile constructor runs first and sets File, which is overwritten
            // here.
            ContentType = ContentType.BookRoll;
            Title = content.Title;
            Id = content.Id;
            CsrfToken = content.CsrfToken;
            Container = "/content/group/./BookRoll/";
            // Comparing in upper case makes the check case-insensitive: slides becomes slides.pdf,
            // while Notes.Pdf stays as it is.
            if (!Title.ToUpper().EndsWith(".PDF"))
            {
                Title += ".pdf";
            }
        }
    }
}
