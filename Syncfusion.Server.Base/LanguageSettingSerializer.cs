/*
 * Turns LanguageSettings into an XML string and back, using one XmlSerializer that is built once
 * for the type and shared by both methods. Text written by the first method is what the second
 * reads.
 */
using System.IO;
using System.Xml.Serialization;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Writes and reads <see cref="LanguageSettings" /> as the XML kept in the database.
    /// </summary>
    public static class LanguageSettingSerializer
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LanguageSettings));

        public static string LanguageSettingsXmlSerializer(LanguageSettings settings)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, settings);
                return writer.ToString();
            }
        }

        public static LanguageSettings LanguageSettingsXmlDeserializer(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // Deserialize throws if the text is not XML for LanguageSettings.
                return (LanguageSettings)Serializer.Deserialize(reader);
            }
        }
    }
}
