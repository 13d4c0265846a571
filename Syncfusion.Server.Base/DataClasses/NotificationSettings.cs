namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The notification preferences that users start with; kept as XML in the system settings table.
    /// </summary>
    public class NotificationSettings
    {
        public NotificationPreferenceOption EnableSystemNotification { get; set; }

        public NotificationPreferenceOption EnableMailNotification { get; set; }

        public NotificationPreferenceOption EnableAutoWatchOfCommentsOfCreatedItems { get; set; }

        public NotificationPreferenceOption EnableAutoWatchOfCommentsOfAccessibleItems { get; set; }
    }
}
