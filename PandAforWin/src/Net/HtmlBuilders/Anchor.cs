/*
 * An <a> element whose href is stored in the shared attribute map.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Anchor : HtmlTextTag
    {
        internal string HRef
        {
            get
            {
                if (attributes.TryGetValue("href", out string href)) return href;
                return null;
            }
            // A null href is stored as "#", so the getter returns null only when no href was ever
            // set.
            set => AddAttribute("href", value ?? "#");
        }

        internal Anchor(string href, string text) : base("a", text)
        {
            HRef = href;
        }
    }
}
