/*
 * Heading elements h1 to h6. The base class builds the tag name from the level, and each subclass
 * fixes one level.
 */
using System;

namespace PandA.Net.HtmlBuilders
{
    internal class Heading : HtmlTextTag
    {
        internal Heading(int level, string text) : base($"h{level}", text)
        {
            // This check runs after base(...) has already used the level. A level outside 1 to 6,
            // such as 0 or 7, throws ArgumentOutOfRangeException, while the six subclasses always
            // pass.
            if (level is < 1 or > 6) throw new ArgumentOutOfRangeException();
        }
    }

    internal sealed class Heading1 : Heading
    {
        internal Heading1(string text) : base(1, text) { }
    }

    internal sealed class Heading2 : Heading
    {
        internal Heading2(string text) : base(2, text) { }
    }

    internal sealed class Heading3 : Heading
    {
        internal Heading3(string text) : base(3, text) { }
    }

    internal sealed class Heading4 : Heading
    {
        internal Heading4(string text) : base(4, text) { }
    }

    internal sealed class Heading5 : Heading
    {
        internal Heading5(string text) : base(5, text) { }
    }

    internal sealed class Heading6 : Heading
    {
        internal Heading6(string text) : base(6, text) { }
    }
}
