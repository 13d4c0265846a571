using System;
using System.IO;
using System.Xml.Serialization;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Writes and reads the settings that the system settings table keeps as XML.
    /// </summary>
    internal static class SettingXml
    {
        public static string Serialize(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static object Deserialize(Type type, string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
