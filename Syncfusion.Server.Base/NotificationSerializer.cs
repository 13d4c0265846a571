using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Writes the notification settings as the XML kept in the system settings table.
    /// </summary>
    public static class NotificationSerializer
    {
        public static string NotificationXmlSerializer(NotificationSettings settings)
        {
            return SettingXml.Serialize(settings);
        }

        public static string NotificationRestrictionXmlSerializer(NotificationAdministration settings)
        {
            return SettingXml.Serialize(settings);
        }
    }
}
