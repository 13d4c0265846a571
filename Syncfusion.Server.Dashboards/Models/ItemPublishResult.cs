using System;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// The outcome of publishing a file: the new item's id.
    /// </summary>
    public class ItemPublishResult
    {
        public Guid PublishedItemId { get; set; }
    }
}
