/*
 * Selector matching an element id: the id gets a leading '#'.
 */
namespace PandA.Net.HtmlBuilders.Css
{
	internal sealed class IdSelector : CssSelector
	{
		internal IdSelector(string id) : base('#' + id) { }
	}
}
