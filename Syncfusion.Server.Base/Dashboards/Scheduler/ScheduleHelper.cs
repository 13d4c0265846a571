using System;
using System.IO;
using System.Xml.Serialization;

namespace Syncfusion.Server.Base.Dashboards.Scheduler
{
    /// <summary>
    /// Writes and reads a <see cref="Schedule" /> as the XML kept in the settings.
    /// </summary>
    public static class ScheduleHelper
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Schedule));

        public static string XMLSerializer(Schedule schedule)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, schedule);
                return writer.ToString();
            }
        }

        /// <summary>The schedule of the XML; null for an empty or unreadable one.</summary>
        public static Schedule XMLDeserializer(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (Schedule)Serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
