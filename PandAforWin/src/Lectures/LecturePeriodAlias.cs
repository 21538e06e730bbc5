using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PandA.Lectures
{
    /// <summary>
    /// Represents the LecturePeriodAlias data strcut.
    /// </summary>
    [Serializable]
    public struct LecturePeriodAlias
    {
        /// <summary>
        /// Gets or sets the id of the alias.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets the <see cref="LecturePeriod"/> or this alias
        /// </summary>
        [XmlElement("period")]
        public LecturePeriod Period { get; set; }

        internal LecturePeriodAlias(string id, LecturePeriod period)
        {
            Id = id;
            Period = period;
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="LecturePeriodAlias"/>.
    /// </summary>
    public sealed class LecturePeriodAliasCollection : List<LecturePeriodAlias>
    {
        internal IEnumerable<LecturePeriodAlias> this[string id] => this.Where(alias => alias.Id == id);
    }
}
