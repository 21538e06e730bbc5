using System.Xml.Serialization;

namespace PandA.Config.App
{
    /// <summary>
    /// Represents the displayed order of a <see cref="System.Windows.Forms.TabPage"/>.
    /// </summary>
    [System.Serializable]
    public sealed class TabArrangement
    {
        /// <summary>
        /// Gets or sets the index at which this will be displayed. On negative values, do not display.
        /// </summary>
        [XmlAttribute("index")]
        public int Order { get; set; }

        [XmlIgnore]
        internal bool Visible => Order >= 0;

        /// <summary>
        /// Gets or sets the name of the corresponding <see cref="System.Windows.Forms.TabPage"/>.
        /// </summary>
        [XmlText]
        public string Name { get; set; }

        internal TabArrangement() { }

        internal TabArrangement(int order, string name)
        {
            Order = order;
            Name = name;
        }
    }
}
