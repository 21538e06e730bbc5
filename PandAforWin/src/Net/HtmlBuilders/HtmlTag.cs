/*
 * Models one HTML element as a tree node: a tag name, an attribute dictionary and an ordered child
 * list, rendered to markup recursively by ToString. Class, Id and Style are views over the same
 * attribute dictionary, so they read and rewrite the "class", "id" and "style" strings rather than
 * keeping separate state. AddChild and the Parent setter call each other to keep both sides of the
 * link set. Subclasses override ToString(int) to change how their content is written.
 */
using PandA.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PandA.Net.HtmlBuilders
{
	internal class HtmlTag
	{
		internal string Tag { get; }

		/// <summary>
		/// Single tags render only the opening tag, and their children are never written.
		/// </summary>
		protected bool IsSingle { get; }

		protected readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
		protected readonly List<HtmlTag> children = new List<HtmlTag>();
		private HtmlTag _parent;

		internal HtmlTag(string tag) : this(tag, false) { }

		internal HtmlTag(string tag, bool isSingle)
		{
			Tag = tag;
			IsSingle = isSingle;
		}

		internal HtmlTag Parent
		{
			get => _parent;
			set
			{
				// Stops the setter and AddChild from calling each other without end.
				if (value == _parent)
					return;

				_parent?.RemoveChild(this);
				_parent = value;
				if (value?.Children.Contains(this) == false)
					value.AddChild(this);
			}
		}

		internal IEnumerable<HtmlTag> Children => children;

		/// <summary>
		/// Returns null both when the attribute is absent and when it was added without a value.
		/// </summary>
		internal string this[string name] => attributes.FirstOrDefault(attr => attr.Key == name).Value;

		internal string[] Class
		{
			get
			{
				if (attributes.TryGetValue("class", out string chain))
					return chain.Split(' ');

				return new string[0];
			}
			set => AddAttribute("class", string.Join(" ", value));
		}

		internal string Id
		{
			get
			{
				if (attributes.TryGetValue("id", out string chain))
					return chain;

				return null;
			}
			set => AddAttribute("id", value ?? string.Empty);
		}

		internal Dictionary<string, string> Style
		{
			get
			{
				if (!attributes.TryGetValue("style", out string chain))
					return null;

				// Splits on the first colon only, so "background:url(a:b)" keeps "url(a:b)" as the
				// value. The result is a new dictionary, so edits to it must be assigned back
				// through the setter.
				return chain.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(x => x.Split(new[] { ':' }, 2))
					.ToDictionary(x => x[0], x => x[1]);
			}

			set => AddAttribute("style", string.Join(";", value.Select(x => x.Key + ":" + x.Value)));
		}

		internal virtual HtmlTag AddChild(HtmlTag child)
		{
			children.Add(child);
			child.Parent = this;

			return this;
		}

		internal void RemoveChild(HtmlTag child)
			=> children.Remove(child);

		/// <summary>
		/// Overwrites any existing value. A null value renders as a bare attribute name.
		/// </summary>
		internal virtual HtmlTag AddAttribute(string attr, string value)
		{
			attributes[attr] = value;
			return this;
		}

		internal virtual HtmlTag AddAttribute(string attr)
			=> AddAttribute(attr, null);

		public override string ToString()
			=> ToString(0);

		public virtual string ToString(int indent)
		{
			var str = new StringBuilder();
			str.Append('<').Append(Tag);
			foreach (var (name, value) in attributes.Items())
			{
				str.Append(" " + name);
				if (value != null)
					str.Append("=\"" + value + "\"");
			}

			str.Append(">");
			if (!IsSingle)
			{
				str.AppendLine();
				foreach (var child in children)
					str.AppendLine(child.ToString(indent + 1));

				str.Append("</").Append(Tag).Append('>');
			}
			return str.ToString();
		}
	}
}
