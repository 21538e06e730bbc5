using System.Xml.Serialization;

namespace PandA.Config.App
{
    /// <summary>
    /// Represents the local save directory for <see cref="Lectures.Lecture"/>.
    /// </summary>
    [System.Serializable]
    public sealed class LectureDirectoryItem
    {
        /// <summary>
        /// Gets or sets the name of the <see cref="Lectures.Lecture"/>.
        /// </summary>
        [XmlAttribute("lecture")]
        public string Lecture { get; set; }

        /// <summary>
        /// Gets or sets the local save directory.
        /// </summary>
        [XmlText]
        public string Directory { get; set; }

        public LectureDirectoryItem() { }

        public LectureDirectoryItem(string lecture, string directory)
        {
            Lecture = lecture;
            Directory = directory;
        }
    }
}
