/*
 * A <div> element, created either plain or with an id.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Division : HtmlTag
    {
        internal Division() : base("div") { }
        internal Division(string id) : this() => Id = id;
    }
}
