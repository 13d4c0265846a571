namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The notifications the administrator allows on the server; kept as XML in the system settings table.
    /// </summary>
    public class NotificationAdministration
    {
        public bool EnableSystemNotification { get; set; }

        public bool EnableMailNotification { get; set; }

        public bool EnableAutoWatchOfCommentsOfCreatedItems { get; set; }

        public bool EnableAutoWatchOfCommentsOfAccessibleItems { get; set; }
    }
}
