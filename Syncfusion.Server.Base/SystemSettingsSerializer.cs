using System;
using System.IO;
using System.Xml.Serialization;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Reads and writes the configuration file (<see cref="SystemSettings" /> as XML).
    /// </summary>
    public class SystemSettingsSerializer
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SystemSettings));

        /// <summary>
        /// Reads the configuration file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="throwOnError">False gives null for a missing or unreadable file; true lets the error through.</param>
        /// <returns>The settings, or null.</returns>
        public SystemSettings Deserialize(string path, bool throwOnError = false)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    return (SystemSettings)Serializer.Deserialize(reader);
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the configuration file.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="path">The file path.</param>
        public void Serialize(SystemSettings settings, string path)
        {
            using (var writer = new StreamWriter(path))
            {
                Serializer.Serialize(writer, settings);
            }
        }
    }
}
