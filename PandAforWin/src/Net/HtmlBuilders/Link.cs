/*
 * A <link> element with rel and href stored in the attribute map. StyleSheet is a shortcut for
 * rel="stylesheet".
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class Link : HtmlTag
    {
        internal string Rel
        {
            get
            {
                if (attributes.TryGetValue("rel", out string rel)) return rel;
                return null;
            }
            // A null value is stored as an empty string, unlike Anchor, which uses "#".
            set => AddAttribute("rel", value ?? string.Empty);
        }

        internal string HRef
        {
            get
            {
                if (attributes.TryGetValue("href", out string href)) return href;
                return null;
            }
            set => AddAttribute("href", value ?? string.Empty);
        }

        internal Link(string rel, string href) : base("link", true)
        {
            Rel = rel;
            HRef = href;
        }

        internal static Link StyleSheet(string href) => new Link("stylesheet", href);
    }
}
