/*
 * Selector matching a class: the name gets a leading dot.
 */
namespace PandA.Net.HtmlBuilders.Css
{
	internal sealed class ClassSelector : CssSelector
	{
		internal ClassSelector(string className) : base('.' + className) { }
	}
}
