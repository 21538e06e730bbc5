/*
 * Renders a tree of HTML nodes as plain text: an element yields its children's text joined in list
 * order, a text node yields its string, and a break tag yields a newline.
 */
using System;
using System.Collections.Generic;

namespace PandA.Utils.Html
{
	internal sealed class HtmlBreakTag : HtmlElement
	{
		internal HtmlBreakTag()
		{ }

		public override string ToString()
		{
			// Environment.NewLine differs by platform, so the output is "\r\n" on Windows.
			return Environment.NewLine;
		}
	}

	internal class HtmlElement
	{
		protected readonly Dictionary<string, string> attributes;
		protected readonly List<HtmlElement> children;

		internal HtmlElement()
		{
			attributes = new Dictionary<string, string>();
			children = new List<HtmlElement>();
		}

		internal HtmlElement(string s) : this()
		{ }

		public override string ToString()
		{
			string text = string.Empty;
			// The walk is recursive and depth-first, and an element with no children yields an
			// empty string.
			foreach (HtmlElement child in children)
			{
				text += child.ToString();
			}
			return text;
		}
	}

	internal sealed class HtmlParagraphTag : HtmlElement
	{
		internal HtmlParagraphTag(string s) : base(s)
		{ }
	}

	internal sealed class HtmlText : HtmlElement
	{
		private readonly string text;

		internal HtmlText(string s)
		{
			text = s;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
