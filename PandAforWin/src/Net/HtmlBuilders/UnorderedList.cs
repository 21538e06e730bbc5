/*
 * Defines the ul element on top of ListTag.
 */
namespace PandA.Net.HtmlBuilders
{
	internal sealed class UnorderedList : ListTag
	{
		internal UnorderedList() : base("ul") { }
	}
}
