/*
 * Represents a CSS rule whose nested child selectors are written as separate rules, each prefixed
 * by its parent's full selector and its own combinator. Styles are added with Add, which throws if
 * a property is added twice; together with IEnumerable, Add allows collection-initializer syntax.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PandA.Utils;

namespace PandA.Net.HtmlBuilders.Css
{
	internal class CssSelector : IEnumerable
	{
		internal string Selector { get; set; }

		internal Combinator Combinator { get; set; }

		protected readonly Dictionary<string, string> styles = new Dictionary<string, string>();
		protected readonly List<CssSelector> children = new List<CssSelector>();

		internal CssSelector(string selector) : this(selector, Combinator.Descendant) { }

		internal CssSelector(string selector, Combinator combinator)
		{
			Selector = selector;
			Combinator = combinator;
		}

		internal CssSelector AddSelector(CssSelector selector)
		{
			children.Add(selector);
			return this;
		}

		internal void Add(string key, string value)
			=> styles.Add(key, value);

		public override string ToString()
			=> ToString(null);

		protected virtual string ToString(string parents)
		{
			StringBuilder str_builder;
			if (string.IsNullOrEmpty(parents))
				str_builder = new StringBuilder(Selector);
			else
			{
				str_builder = new StringBuilder(parents);
				// The combinator is written as its DisplayRepresentationAttribute text, between
				// the parent path and this selector.
				str_builder.Append(CustomAttributeManager.ToString<DisplayRepresentationAttribute>(Combinator));
				str_builder.Append(Selector);
			}
			string id = str_builder.ToString();

			// With no styles nothing is written for this selector itself, but the full path in id
			// still prefixes its children.
			if (styles.Count == 0) str_builder.Clear();
			else
			{
				str_builder.Append('{');
				str_builder.Append(string.Join(";", styles.Select(x => x.Key + ":" + NormalizeValue(x.Value))));
				str_builder.Append('}');
			}
			// For example, ".menu" with child "li" writes ".menu{...}" and then ".menu", the
			// combinator text and "li" followed by the child's own block.
			foreach (var child in children)
				str_builder.Append(child.ToString(id));

			return str_builder.ToString();
		}

		private static string NormalizeValue(string value)
		{
			var values = value.AdvancedSplit().ToArray();
			for (int i = 0; i < values.Length; i++)
			{
				var val = values[i];
				if (CssBuilder.CssColors.TryGetValue(val.ToLower(), out var newVal))
					values[i] = newVal;
			}
			return string.Join(" ", values);
		}

		IEnumerator IEnumerable.GetEnumerator()
			=> styles.GetEnumerator();
	}
}
