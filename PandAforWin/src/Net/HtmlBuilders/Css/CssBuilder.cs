/*
 * Collects top-level CSS selectors in insertion order and writes the stylesheet by concatenating
 * each selector's own text, with no separators added between them. Builders can be merged with Add
 * or +, which copy selector references, so the same selector objects are shared. The static colour
 * table is read by CssSelector when it writes style values, swapping a hex colour for its CSS
 * name.
 */
using System.Collections.Generic;
using System.Text;
using PandA.Utils;
using System.Linq;

namespace PandA.Net.HtmlBuilders.Css
{
	internal sealed class CssBuilder
	{
		private readonly List<CssSelector> selectors = new List<CssSelector>();

		/// <summary>
		/// Maps lowercase six-digit hex colours to CSS colour names. Keys must stay lowercase
		/// because CssSelector lowercases each value token before the lookup. A token such as
		/// "#FF0000" therefore becomes "red", while three-digit forms like "#fff" and colours
		/// without a name are left as written. Each key may appear only once, since a duplicate
		/// would make the static initializer throw when the class is first used.
		/// </summary>
		internal static readonly Dictionary<string, string> CssColors = new Dictionary<string, string>
		{
			{ "#000000", "black" },
			{ "#ffebcd", "blanchedalmond" },
			{ "#0000ff", "blue" },
			{ "#8a2be2", "blueviolet" },
			{ "#a52a2a", "brown" },
			{ "#deb887", "burlywood" },
			{ "#5f9ea0", "cadetblue" },
			{ "#7fff00", "chartreuse" },
			{ "#d2691e", "chocolate" },
			{ "#ff7f50", "coral" },
			{ "#6495ed", "cornflowerblue" },
			{ "#fff8dc", "cornsilk" },
			{ "#dc143c", "crimson" },
			{ "#00ffff", "cyan" },
			{ "#00008b", "darkblue" },
			{ "#008b8b", "darkcyan" },
			{ "#b8860b", "darkgoldenrod" },
			{ "#a9a9a9", "darkgray" },
			{ "#006400", "darkgreen" },
			{ "#bdb76b", "darkkhaki" },
			{ "#8b008b", "darkmagenta" },
			{ "#556b2f", "darkolivegreen" },
			{ "#ff8c00", "darkorange" },
			{ "#9932cc", "darkorchid" },
			{ "#8b0000", "darkred" },
			{ "#e9967a", "darksalmon" },
			{ "#8fbc8f", "darkseagreen" },
			{ "#483d8b", "darkslateblue" },
			{ "#2f4f4f", "darkslategray" },
			{ "#00ced1", "darkturquoise" },
			{ "#9400d3", "darkviolet" },
			{ "#ff1493", "deeppink" },
			{ "#00bfff", "deepskyblue" },
			{ "#696969", "dimgray" },
			{ "#1e90ff", "dodgerblue" },
			{ "#b22222", "firebrick" },
			{ "#fffaf0", "floralwhite" },
			{ "#228b22", "forestgreen" },
			{ "#dcdcdc", "gainsboro" },
			{ "#f8f8ff", "ghostwhite" },
			{ "#ffd700", "gold" },
			{ "#daa520", "goldenrod" },
			{ "#808080", "gray" },
			{ "#008000", "green" },
			{ "#adff2f", "greenyellow" },
			{ "#f0fff0", "honeydew" },
			{ "#ff69b4", "hotpink" },
			{ "#cd5c5c", "indianred" },
			{ "#4b0082", "indigo" },
			{ "#fffff0", "ivory" },
			{ "#f0e68c", "khaki" },
			{ "#e6e6fa", "lavender" },
			{ "#fff0f5", "lavenderblush" },
			{ "#7cfc00", "lawngreen" },
			{ "#fffacd", "lemonchiffon" },
			{ "#add8e6", "lightblue" },
			{ "#f08080", "lightcoral" },
			{ "#e0ffff", "lightcyan" },
			{ "#fafad2", "lightgoldenrodyellow" },
			{ "#d3d3d3", "lightgray" },
			{ "#90ee90", "lightgreen" },
			{ "#ffb6c1", "lightpink" },
			{ "#ffa07a", "lightsalmon" },
			{ "#20b2aa", "lightseagreen" },
			{ "#87cefa", "lightskyblue" },
			{ "#778899", "lightslategray" },
			{ "#b0c4de", "lightsteelblue" },
			{ "#ffffe0", "lightyellow" },
			{ "#00ff00", "lime" },
			{ "#32cd32", "limegreen" },
			{ "#faf0e6", "linen" },
			{ "#ff00ff", "magenta" },
			{ "#800000", "maroon" },
			{ "#66cdaa", "mediumaquamarine" },
			{ "#0000cd", "mediumblue" },
			{ "#ba55d3", "mediumorchid" },
			{ "#9370db", "mediumpurple" },
			{ "#3cb371", "mediumseagreen" },
			{ "#7b68ee", "mediumslateblue" },
			{ "#00fa9a", "mediumspringgreen" },
			{ "#48d1cc", "mediumturquoise" },
			{ "#c71585", "mediumvioletred" },
			{ "#191970", "midnightblue" },
			{ "#f5fffa", "mintcream" },
			{ "#ffe4e1", "mistyrose" },
			{ "#ffe4b5", "moccasin" },
			{ "#ffdead", "navajowhite" },
			{ "#000080", "navy" },
			{ "#fdf5e6", "oldlace" },
			{ "#808000", "olive" },
			{ "#6b8e23", "olivedrab" },
			{ "#ffa500", "orange" },
			{ "#ff4500", "orangered" },
			{ "#da70d6", "orchid" },
			{ "#eee8aa", "palegoldenrod" },
			{ "#98fb98", "palegreen" },
			{ "#afeeee", "paleturquoise" },
			{ "#db7093", "palevioletred" },
			{ "#ffefd5", "papayawhip" },
			{ "#ffdab9", "peachpuff" },
			{ "#cd853f", "peru" },
			{ "#ffc0cb", "pink" },
			{ "#dda0dd", "plum" },
			{ "#b0e0e6", "powderblue" },
			{ "#800080", "purple" },
			{ "#ff0000", "red" },
			{ "#bc8f8f", "rosybrown" },
			{ "#4169e1", "royalblue" },
			{ "#8b4513", "saddlebrown" },
			{ "#fa8072", "salmon" },
			{ "#f4a460", "sandybrown" },
			{ "#2e8b57", "seagreen" },
			{ "#fff5ee", "seashell" },
			{ "#a0522d", "sienna" },
			{ "#c0c0c0", "silver" },
			{ "#87ceeb", "skyblue" },
			{ "#6a5acd", "slateblue" },
			{ "#708090", "slategray" },
			{ "#fffafa", "snow" },
			{ "#00ff7f", "springgreen" },
			{ "#4682b4", "steelblue" },
			{ "#d2b48c", "tan" },
			{ "#008080", "teal" },
			{ "#d8bfd8", "thistle" },
			{ "#ff6347", "tomato" },
			{ "#40e0d0", "turquoise" },
			{ "#ee82ee", "violet" },
			{ "#f5deb3", "wheat" },
			{ "#ffffff", "white" },
			{ "#f5f5f5", "whitesmoke" },
			{ "#ffff00", "yellow" },
			{ "#9acd32", "yellowgreen" }
		};

		/// <summary>
		/// Returns this so calls can be chained. The same selector may be added twice and would
		/// then be written twice.
		/// </summary>
		internal CssBuilder AddSelector(CssSelector selector)
		{
			selectors.Add(selector);
			return this;
		}

		/// <summary>
		/// Appends the other builder's selectors after this one's without cloning them, so later
		/// changes to a shared selector show in both builders.
		/// </summary>
		internal void Add(CssBuilder builder)
		{
			foreach (var selector in builder.selectors)
				selectors.Add(selector);
		}

		/// <summary>
		/// Returns the UTF-8 bytes of the whole stylesheet without a byte-order mark, since
		/// Encoding.UTF8.GetBytes adds none.
		/// </summary>
		internal byte[] GetBytes()
			=> Encoding.UTF8.GetBytes(ToString());

		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (var selector in selectors)
				sb.Append(selector.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Returns a new builder holding left's selectors, then right's, and changes neither
		/// operand. For a+b with selectors [x] and [y], the result writes x then y.
		/// </summary>
		public static CssBuilder operator +(CssBuilder left, CssBuilder right)
		{
			var builder = new CssBuilder();
			builder.Add(left);
			builder.Add(right);
			return builder;
		}
	}
}
