/*
 * Exception raised by Parser. Parse wraps any failure in it and keeps the original as the inner
 * exception.
 */
using System;

namespace PandA.Net.HtmlParser
{
    internal class HtmlParserException: Exception
    {
        internal HtmlParserException() : base() { }
        internal HtmlParserException(string message) : base(message) { }
        internal HtmlParserException(string message, Exception inner) : base(message, inner) { }
    }
}
