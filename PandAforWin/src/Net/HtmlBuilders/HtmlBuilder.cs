/*
 * Builds a whole HTML page. The titled constructor creates a head with charset and no-cache meta
 * tags plus a title, then a body holding a common header, a main area and a common footer.
 * AddChild places content into main, ToString adds the doctype, and GetBytes returns UTF-8 bytes.
 */
using System.Text;

namespace PandA.Net.HtmlBuilders
{
    internal sealed class HtmlBuilder : HtmlTag
    {
        internal HtmlTag Head { get; }
        internal HtmlTag Body { get; }
        internal HtmlTag Main { get; }

        /// <summary>
        /// Leaves Head, Body and Main null, so AddChild needs the titled constructor.
        /// </summary>
        internal HtmlBuilder() : base("html") { }

        internal HtmlBuilder(string title, HtmlTag bread = null) : this()
        {
            Head = new Head()
                .AddChild(new Meta
                {
                    { "charset", "utf-8" },
                })
                .AddChild(new Meta
                {
                    { "http-equiv", "Pragma" },
                    { "content", "no-cache" }
                })
                .AddChild(new Meta
                {
                    { "http-equiv", "Cache-Control" },
                    { "content", "no-cache" }
                })
                .AddChild(new Meta
                {
                    { "http-equiv", "Expires" },
                    { "content", "0" }
                })
                .AddChild(new Title(title));
            // Uses base.AddChild because this class's own AddChild sends children to Main, not to
            // the html element.
            base.AddChild(Head);
            Body = new Body();
            base.AddChild(Body);
            // The order of these calls fixes the page order: header, then main, then footer.
            Body.AddChild(PandA.Net.Server.CommonParts.GetHeader(title, bread));
            Main = new Main();
            Body.AddChild(Main);
            Body.AddChild(PandA.Net.Server.CommonParts.GetFooter());
        }

        /// <summary>
        /// Returns this so calls can be chained, as in new HtmlBuilder(t).AddChild(a).AddChild(b).
        /// </summary>
        internal HtmlBuilder AddChild(HtmlTag child)
        {
            Main.AddChild(child);
            return this;
        }

        public override string ToString()
        {
            return $"<!DOCTYPE html>\n{ToString(0)}\n";
        }

        internal byte[] GetBytes() => Encoding.UTF8.GetBytes(ToString());
    }
}
