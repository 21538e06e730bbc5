/*
 * A hand-written HTML parser that walks the source once with a single cursor and builds an HtmlTag
 * tree. Parse skips a doctype and comments, then treats each '<' as a start or end tag and
 * collects any other run of characters, up to the next '<', as text. A stack of open tag names
 * moves in step with currentTag, the element receiving children. Three tables decide which tags
 * need no end tag, which hold raw text, and which end an open element implicitly. Any error
 * surfaces as HtmlParserException, and the result is read from Tree after Parse returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PandA.Net.HtmlBuilders;

namespace PandA.Net.HtmlParser
{
    internal class Parser
    {
        /// <summary>
        /// These tags get no child content and are never pushed, so no end tag is expected for
        /// them.
        /// </summary>
        private static readonly string[] singleTags = new string[]
        {
            "area", "base", "br", "col", "command", "embed", "hr", "img", "input", "keygen", "link", "meta", "param", "source", "track", "wbr",
        };
        /// <summary>
        /// Inside these tags, a '&lt;' that does not start an end tag is kept as text instead of
        /// opening an element.
        /// </summary>
        private static readonly string[] plainTags = new string[]
        {
            "pre", "script",
        };
        /// <summary>
        /// Maps an open tag to the start tags that close it implicitly. For example,
        /// "&lt;li&gt;a&lt;li&gt;b" gives two sibling li elements, not nested ones.
        /// </summary>
        private static readonly Dictionary<string, string[]> omission = new Dictionary<string, string[]>
        {
            { "dd", new[] { "dd", "dt" } },
            { "dt", new[] { "dd", "dt" } },
            { "li", new[] { "li" } },
            { "optgroup", new[] { "optgroup" } },
            { "option", new[] { "optgroup", "option" } },
            { "p", new[]
            {
                "address", "article", "aside", "blockquote", "details", "div", "dl", "fieldset", "figcaption",
                "figure", "footer", "form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hgroup", "hr", "menu", "nav",
                "ol", "p", "pre", "section", "table", "ul"
            } },
            { "rp", new[] { "rp", "rt" } },
            { "rt", new[] { "rp", "rt" } },
            { "tbody", new[] { "tbody", "tfoot" } },
            { "td", new[] { "td", "th" } },
            { "th", new[] { "td", "th" } },
            { "tr", new[] { "tr" } },
        };

        private readonly string source;
        private int position;
        /// <summary>
        /// The element that new children and text go to. It is null until the first start tag is
        /// read.
        /// </summary>
        protected HtmlTag currentTag;
        /// <summary>
        /// Names of open, non-single elements. Every push sets currentTag to the new element, and
        /// every pop moves currentTag to its parent.
        /// </summary>
        protected Stack<string> tags = new Stack<string>();

        /// <summary>
        /// Reads at the cursor without a bounds check, so running past the end throws
        /// IndexOutOfRangeException, which Parse wraps.
        /// </summary>
        protected char CurrentChar => source[position];
        protected bool Eof => position >= source.Length;
        protected int Remaining => source.Length - position;
        internal HtmlTag Tree { get; private set; }

        internal Parser(string source)
        {
            this.source = source;
        }

        internal virtual void Parse()
        {
            try
            {
                SkipWhiteSpace();
                // Recognizes the doctype case-insensitively and skips everything through its
                // closing '>'.
                if (Remaining >= 9 && Peek(9).ToUpper() == "<!DOCTYPE")
                {
                    while (CurrentChar != '>') position++;
                    position++;
                }
                while (!Eof)
                {
                    // Also drops whitespace, so text nodes lose their leading whitespace: "<p>
                    // hi</p>" yields the text "hi".
                    SkipComment();
                    if (CurrentChar == '<')
                    {
                        int start = position;
                        position++;
                        SkipWhiteSpace();
                        if (CurrentChar != '/')
                        {
                            // Raw-text case. The '<' plus any spaces read so far become a text
                            // node, and ReadText continues to the next '<'. For example,
                            // "<script>if (a<b)" yields "if (a", "<" and "b)".
                            if (tags.Count>0 && plainTags.Contains(tags.Peek()))
                            {
                                currentTag.AddChild((HtmlText)source.Substring(start, position - start));
                                ReadText();
                                continue;
                            }

                            string name = ReadTagName();

                            if (tags.Count > 0)
                            {
                                // Closes only the innermost open element implicitly, and only when
                                // this new tag name is in its omission list.
                                if (omission.TryGetValue(tags.Peek(), out string[] value) && value.Contains(name))
                                {
                                    tags.Pop();
                                    // The "?? currentTag" keeps the root in place when it has no
                                    // parent.
                                    currentTag = currentTag.Parent ?? currentTag;
                                }
                            }

                            bool isSingle = singleTags.Contains(name);
                            HtmlTag newTag = new HtmlTag(name, isSingle);
                            // The first element has no parent to join and becomes the root of the
                            // tree.
                            currentTag?.AddChild(newTag);
                            if (!isSingle)
                            {
                                tags.Push(name);
                                currentTag = newTag;
                            }

                            // ReadAttributes leaves the cursor on '>', and the next line steps
                            // past it.
                            ReadAttributes(newTag);
                            position++;
                        }
                        else
                        {
                            position++;
                            SkipWhiteSpace();
                            string name = ReadTagName();
                            // An end tag must match the most recently opened tag, ignoring case. A
                            // mismatch such as "<div></span>" throws.
                            if (tags.Pop().ToUpper() != name.ToUpper()) throw new HtmlParserException();
                            while (CurrentChar != '>') position++;
                            position++;
                            // Skips comments and whitespace right after an end tag.
                            SkipComment();
                            currentTag = currentTag.Parent ?? currentTag;
                        }
                    }
                    else
                    {
                        ReadText();
                        continue;
                    }
                }
                // Once every element is closed, currentTag has climbed back to the outermost
                // element, whose Parent is null, and that element becomes Tree.
                Tree = currentTag.Parent ?? currentTag;
            }
            catch (Exception e)
            {
                // Any exception, including reading past the end of truncated input, is rethrown as
                // HtmlParserException with the original inside.
                throw new HtmlParserException("An error occurred while parsing and cannot continue processing.", e);
            }
        }

        /// <summary>
        /// Throws when fewer than length characters remain, which is why callers check Remaining
        /// first.
        /// </summary>
        protected string Peek(int length = 1) => source.Substring(position, length);

        protected string Read(int length)
        {
            string result = source.Substring(position, length);
            position += length;
            return result;
        }

        protected int Progress(int value)
        {
            return position += value;
        }

        /// <summary>
        /// Virtual so a derived parser can change what counts as whitespace. Every skip and every
        /// token boundary goes through this method.
        /// </summary>
        protected virtual bool IsWhiteSpace(char c)
        {
            return char.IsWhiteSpace(c);
        }

        protected void SkipWhiteSpace()
        {
            while (!Eof && IsWhiteSpace(CurrentChar)) position++;
        }

        /// <summary>
        /// The whitespace skip runs even when no comment follows. The closing search advances one
        /// character at a time until "--&gt;".
        /// </summary>
        protected virtual void SkipComment()
        {
            SkipWhiteSpace();
            if (Remaining < 4) return;
            if (Peek(4) != "<!--") return;
            position += 4;
            while (Peek(3) != "-->") position++;
            position += 3;
            // The recursive call removes back-to-back comments, such as "<!--a--> <!--b-->", in
            // one call.
            SkipComment();
        }

        /// <summary>
        /// Stops at whitespace, '&gt;' or '/', so "&lt;br/&gt;" gives "br". The result is
        /// lower-cased to match the lower-case tables, and trailing whitespace is skipped.
        /// </summary>
        protected virtual string ReadTagName()
        {
            StringBuilder tag = new StringBuilder();
            while (!IsWhiteSpace(CurrentChar) && CurrentChar != '>' && CurrentChar != '/')
            {
                tag.Append(CurrentChar);
                position++;
            }
            SkipWhiteSpace();
            return tag.ToString().ToLower();
        }

        /// <summary>
        /// Reads key/value pairs until '&gt;' or "/&gt;", then leaves the cursor on the '&gt;'.
        /// </summary>
        protected virtual void ReadAttributes(HtmlTag tag)
        {
            if (tag is null) return;
            while (CurrentChar != '>' && !(Remaining >= 2 && Peek(2) == "/>"))
            {
                SkipWhiteSpace();
                StringBuilder key = new StringBuilder();
                // The key ends at '=', '>' or whitespace.
                while (CurrentChar != '=' && CurrentChar != '>' && !IsWhiteSpace(CurrentChar))
                {
                    key.Append(CurrentChar);
                    position++;
                }
                SkipWhiteSpace();
                char separator;
                // A key with no '=' becomes a valueless attribute: in "<input disabled>", disabled
                // is added with no value.
                if (Peek(1) == "=")
                {
                    position++;
                    SkipWhiteSpace();
                    separator = CurrentChar;
                    // A value quoted with " or ' runs to the matching quote. Otherwise '\0' marks
                    // an unquoted value, which ends at whitespace or '>': type=text gives "text".
                    if (separator == '"' || separator == '\'') position++;
                    else separator = '\0';
                }
                else
                {
                    tag.AddAttribute(key.ToString());
                    continue;
                }
                StringBuilder value = new StringBuilder();
                while (separator != '\0' ? CurrentChar != separator : !IsWhiteSpace(CurrentChar) && CurrentChar != '>')
                {
                    value.Append(CurrentChar);
                    position++;
                }
                tag.AddAttribute(key.ToString(), value.ToString());
                // Steps past the closing quote of a quoted value.
                if (separator != '\0') position++;
                SkipWhiteSpace();
            }
            while (CurrentChar != '>') position++;
        }

        /// <summary>
        /// Collects characters up to the next '&lt;' into one text node on currentTag, leaving the
        /// cursor on that '&lt;'.
        /// </summary>
        private void ReadText()
        {
            StringBuilder text = new StringBuilder();
            while (CurrentChar != '<')
            {
                text.Append(CurrentChar);
                position++;
            }
            currentTag.AddChild((HtmlText)text.ToString());
        }
    }
}
