/*
 * Elements whose content is a single text string, written on one line after indent tabs with the
 * text HTML-encoded. Small and Title fix the tag name.
 */
using PandA.Utils;
using System.Text;
using System.Web;

namespace PandA.Net.HtmlBuilders
{
	internal abstract class HtmlTextTag : HtmlTag
	{
		internal HtmlTextTag(string tag, string text) : base(tag)
		{
			Text = text;
		}

		internal string Text { get; set; }

		public override string ToString(int indent)
		{
			var str = new StringBuilder();
			str.Append('\t', indent).Append('<').Append(Tag);
			foreach (var (name, value) in attributes.Items())
			{
				str.Append(" " + name);
				if (value != null)
					str.Append("=\"" + value + "\"");
			}

			str.Append('>');
			// Only Text is written, so children added to a text tag never appear in the output.
			str.Append(HttpUtility.HtmlEncode(Text));
			str.Append("</").Append(Tag).Append('>');
			return str.ToString();
		}
	}

	internal sealed class Small : HtmlTextTag
	{
		internal Small(string text) : base("small", text) { }
	}
	internal sealed class Title : HtmlTextTag
	{
		internal Title(string text) : base("title", text) { }
	}
}
