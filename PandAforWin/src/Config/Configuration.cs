/*
 * Persists the whole application state, settings and assignments, as one UTF-8 XML file named
 * config.xml in a folder under the user's ApplicationData directory named after Kernel.ExeName.
 * Load deserializes that file with ConfigSerializer and returns a fresh default Configuration when
 * the file is missing or cannot be deserialized. Save rewrites the file from the current object.
 * SerializableEnum lets enum settings be written as the text given by XmlRepresentationAttribute.
 */
using PandA.Assignment;
using PandA.Utils;
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace PandA.Config
{
    /// <summary>
    /// Wraps enum type serializable.
    /// </summary>
    /// <typeparam name="T">Enum which implements <see cref="XmlRepresentationAttribute"/>.</typeparam>
    [Serializable]
    public class SerializableEnum<T>
        where T : Enum
    {
        /// <summary>
        /// Holds the actual enum value. Only the Value property is serialized, as the element's
        /// text.
        /// </summary>
        protected T value;

        [XmlText]
        public string Value
        {
            get => CustomAttributeManager.ToString<XmlRepresentationAttribute>(value);
            set => this.value = CustomAttributeManager.ToEnum<T, XmlRepresentationAttribute>(value);
        }

        public SerializableEnum() { }

        public SerializableEnum(T val) => value = val;

        public static implicit operator SerializableEnum<T>(T val) => new SerializableEnum<T>(val);

        /// <summary>
        /// Converting a null wrapper to T throws NullReferenceException, so callers supply a
        /// fallback first, as ConfigManager's getters do with ??.
        /// </summary>
        public static implicit operator T(SerializableEnum<T> val) => val.value;
    }

    // for internal use
    internal class ConfigSerializer : XmlSerializer
    {
        /// <summary>
        /// Registers Assignment as an extra known type so assignment items can be serialized inside
        /// the Configuration graph.
        /// </summary>
        internal ConfigSerializer() : base(typeof(Configuration), new[] { typeof(Assignment.Assignment) })
        {
        }

        internal Configuration Deserialize(TextReader textReader) => (Configuration)base.Deserialize(textReader);

        internal void Serialize(TextWriter textWriter, Configuration configuration) => base.Serialize(textWriter, configuration);
    }

    [Serializable]
    [XmlRoot("config")]
    public class Configuration
    {
        #region static part

        private static readonly string DirName;
        private const string FileName = "config.xml";
        private static readonly string FullPath;

        #endregion

        [XmlElement("app-config")]
        public Config.App.AppConfig AppConfig { get; set; }

        [XmlElement("assignments")]
        public Assignments Assignments { get; set; }

        /// <summary>
        /// Runs once before first use and creates the folder, so Save can open the file without a
        /// DirectoryNotFoundException.
        /// </summary>
        static Configuration()
        {
            DirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Kernel.ExeName);
            FullPath = Path.Combine(DirName, FileName);

            if (!Directory.Exists(DirName))
            {
                Directory.CreateDirectory(DirName);
            }
        }

        public Configuration()
        {
            AppConfig = new App.AppConfig();
            Assignments = new Assignments();
        }

        internal static Configuration Load()
        {
            DebugAssist.DebugPrint("Loading configuration.");

            try
            {
                // With detectEncodingFromByteOrderMarks set to true, a byte order mark in the file
                // overrides the UTF-8 default.
                using (StreamReader streamReader = new StreamReader(FullPath, Encoding.UTF8, true))
                {
                    var deserializer = new ConfigSerializer();
                    return deserializer.Deserialize(streamReader);
                }
            }
            catch (FileNotFoundException)
            {
                DebugAssist.DebugPrint("No configuration file found.");
                return new Configuration();
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException.
                // Defaults then replace the file's contents, and the next Save overwrites the
                // file.
                return new Configuration();
            }
        }

        internal void Save()
        {
            DebugAssist.DebugPrint("Saving configuration.");
            StreamWriter streamWriter = null;
            try
            {
                // append is false, so the file is truncated and each save writes a complete
                // document. The finally block closes the writer even if serialization throws, and
                // the exception still propagates.
                streamWriter = new StreamWriter(FullPath, false, Encoding.UTF8);
                var serializer = new ConfigSerializer();
                serializer.Serialize(streamWriter, this);
            }
            finally
            {
                streamWriter?.Close();
            }
        }
    }
}
