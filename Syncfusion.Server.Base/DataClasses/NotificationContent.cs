using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A notification of a comment: on an item the user watches, or mentioning the user.
    /// </summary>
    public class NotificationContent
    {
        /// <summary>Gets or sets the notification's id (its log entry).</summary>
        public int Id { get; set; }

        /// <summary>Gets or sets the item the comment's page shows: the dashboard or the widget item.</summary>
        public Guid ItemId { get; set; }

        public int ItemTypeId { get; set; }

        /// <summary>Gets or sets the comment's id.</summary>
        public int TargetFieldId { get; set; }

        /// <summary>Gets or sets the address (a path of the app) of the page the comment was written on.</summary>
        public string Url { get; set; }

        /// <summary>Gets or sets whether the user is mentioned in the comment (else it is on a watched item).</summary>
        public bool IsMention { get; set; }

        /// <summary>Gets or sets the user name of the comment's writer.</summary>
        public string UserName { get; set; }

        public string Comment { get; set; }

        public bool IsRead { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
