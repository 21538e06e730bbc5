/*
 * Immutable holder of a BookRoll content's ID, its title and the CSRF token that goes with it,
 * plus a list type to hold several.
 */
using System.Collections.Generic;

namespace PandA.BookRoll
{
    internal sealed class BookRollContent
    {
        #region property
        internal string Id { get; }
        internal string Title { get; }
        internal CsrfToken CsrfToken { get; }
        #endregion

        #region constructor
        internal BookRollContent(string id, string title, CsrfToken token)
        {
            Id = id;
            Title = title;
            CsrfToken = token;
        }
        #endregion
    }

    internal sealed class BookRollContentCollection : List<BookRollContent> { }
}
