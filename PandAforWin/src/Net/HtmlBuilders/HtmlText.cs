/*
 * A raw text node. ToString(indent) returns the text unchanged, and the two conversions turn
 * strings into text nodes and back.
 */
namespace PandA.Net.HtmlBuilders
{
    internal sealed class HtmlText : HtmlTag
    {
        internal string Text { get; set; }
        internal static HtmlText Empty => (HtmlText)string.Empty;
        /// <summary>
        /// Uses an empty tag name, since the node is rendered only as its text.
        /// </summary>
        internal HtmlText(string text) : base("") => Text = text;

        public override string ToString(int indent)
        {
            return Text;
        }

        public static explicit operator HtmlText(string text) => new HtmlText(text);
        public static implicit operator string(HtmlText text) => text.Text;
    }
}
