/*
 * Builds table markup from HtmlTag pieces: each cell wraps one content tag, rows hold cells, and
 * head and body parts create the rows for you. TablePartTag's Add and its IEnumerable interface
 * let a body or head be filled with collection-initializer syntax, with each inner brace group
 * becoming one Add call. TableHead keeps one row and widens it, while other parts add a new row
 * per call.
 */
using PandA.Utils;
using System.Collections;
using System.Text;

namespace PandA.Net.HtmlBuilders
{
	internal sealed class Table : HtmlTag
	{
		internal Table() : base("table") { }
	}
	internal sealed class TableBody : TablePartTag
	{
		internal TableBody() : base("tbody") { }
		internal TableBody AddRow(HtmlTag header, params HtmlTag[] data)
		{
			// The first value becomes a th header cell and the rest become td cells, so AddRow(a,
			// b, c) yields one th followed by two td.
			var row = new TableRow().AddChild(new TableHeaderCell(header));
			foreach (var cell in data)
				row.AddChild(new TableDataCell(cell));
			AddChild(row);
			return this;
		}
	}
	internal abstract class TableCellTag : HtmlTag
	{
		internal TableCellTag(string tag, HtmlTag value) : base(tag)
		{
			// The content tag must not be null, since AddChild sets its Parent.
			AddChild(value);
		}

		public override string ToString(int indent)
		{
			var str = new StringBuilder();
			str.Append('<').Append(Tag);
			foreach (var (name, value) in attributes.Items())
			{
				str.Append(" " + name);
				if (value != null)
					str.Append("=\"" + value + "\"");
			}

			str.Append('>');
			// A lone child is written inline on the tag's line, while several children each go on
			// their own line.
			if (children.Count == 1)
				str.Append(children[0].ToString());
			else if (children.Count > 1)
			{
				str.AppendLine();
				foreach (var child in children)
					str.AppendLine(child.ToString(indent + 1));
			}

			str.Append("</").Append(Tag).Append('>');
			return str.ToString();
		}
	}
	internal sealed class TableDataCell : TableCellTag
	{
		internal TableDataCell(HtmlTag tag) : base("td", tag) { }
	}
	internal sealed class TableHead : TablePartTag
	{
		private readonly TableRow row;

		internal TableHead() : base("thead")
		{
			row = new TableRow();
			AddChild(row);
		}

		internal override TablePartTag Add(params HtmlTag[] tags)
		{
			foreach (var tag in tags)
				row.AddChild(new TableHeaderCell(tag));

			return this;
		}
	}
	internal sealed class TableHeaderCell : TableCellTag
	{
		internal TableHeaderCell(HtmlTag tag) : base("th", tag) { }
	}
	internal abstract class TablePartTag : HtmlTag, IEnumerable
	{
		internal TablePartTag(string tag) : base(tag) { }

		internal virtual TablePartTag Add(params HtmlTag[] tags)
		{
			var row = new TableRow();
			AddChild(row);
			foreach (var tag in tags)
				row.AddChild(new TableDataCell(tag));

			return this;
		}

		public IEnumerator GetEnumerator()
			=> children.GetEnumerator();
	}
	internal sealed class TableRow : HtmlTag, IEnumerable
	{
		internal TableRow() : base("tr") { }

		public IEnumerator GetEnumerator()
			=> children.GetEnumerator();
	}
}
