/*
 * A <meta> element created with the single-tag flag and filled with attribute pairs.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Meta : AttributesInitializableHtmlTag
    {
        internal Meta() : base("meta", true) { }
    }
}
