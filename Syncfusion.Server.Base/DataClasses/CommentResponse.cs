using System;
using System.Collections.Generic;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The API service's (or the comment store's) answer about a comment.
    /// </summary>
    public class CommentResponse
    {
        /// <summary>Gets or sets the item the comment is on: the dashboard (or tab) or the widget item.</summary>
        public Guid ItemId { get; set; }

        /// <summary>Gets or sets what the comment is on: a dashboard, or a widget (of the dashboard, or the widget item).</summary>
        public ItemType ItemType { get; set; }

        /// <summary>Gets or sets whether the operation was done.</summary>
        public bool Status { get; set; }

        /// <summary>Gets or sets the comments fetched (a page of them, each with its replies), or the comment added or edited.</summary>
        public List<ItemComment> CommentList { get; set; }

        /// <summary>Gets or sets how many comments (not counting replies) there are to page through.</summary>
        public int TotalCount { get; set; }
    }
}
