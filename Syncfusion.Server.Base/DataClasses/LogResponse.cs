using System.Collections.Generic;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A page of a user's notifications.
    /// </summary>
    public class LogResponse
    {
        public bool Status { get; set; }

        public string StatusMessage { get; set; }

        public List<NotificationContent> LogList { get; set; }
    }
}
