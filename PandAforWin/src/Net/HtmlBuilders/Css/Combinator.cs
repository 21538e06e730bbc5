/*
 * CSS selector combinators, each tagged with the symbol written between two selectors.
 */
using PandA.Utils;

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
