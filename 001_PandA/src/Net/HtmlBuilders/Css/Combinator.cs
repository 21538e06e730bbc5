using PandA.Utils;
using DCombinator = PandA.Net.Dom.Css.Combinator;
using DSelector = PandA.Net.Dom.Css.Selector;

namespace PandA.Net.HtmlBuilders.Css
{
	enum Combinator
	{
		[DisplayRepresentation(" ")] Descendant,
		[DisplayRepresentation(">")] Child,
		[DisplayRepresentation("~")] GeneralSibling,
		[DisplayRepresentation("+")] AdjacentSibling,
	}
}
