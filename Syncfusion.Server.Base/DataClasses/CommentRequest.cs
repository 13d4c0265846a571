using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A request about comments to the API service: /api/comments/operation (add, edit, delete and
    /// fetch, as the web app's user, with its machine key encrypted) or /api/comments/get-item-type-by-id.
    /// </summary>
    public class CommentRequest
    {
        public int CommentId { get; set; }

        public DateTime CurrentDate { get; set; }

        public CommentAction CommentAction { get; set; }

        /// <summary>Gets or sets the comment's text (its quotes doubled, as the web app sends it).</summary>
        public string Comment { get; set; }

        /// <summary>Gets or sets what the comment is on: the dashboard or tab, one of its widgets, or the widget item.</summary>
        public Guid ItemId { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>Gets or sets the item the user views: the dashboard (a multi-tab dashboard's parent) or the widget item.</summary>
        public Guid DashboardItemId { get; set; }

        public bool IsMultiDashboard { get; set; }

        /// <summary>Gets or sets the tab of the multi-tab dashboard the comment is on.</summary>
        public Guid MultiDashboardChildId { get; set; }

        /// <summary>Gets or sets the comment a reply answers (0: none).</summary>
        public int ParentId { get; set; }

        public string UserName { get; set; }

        /// <summary>Gets or sets the ids of the users the comment mentions (a group's members included).</summary>
        public List<int> UserMention { get; set; }

        /// <summary>Gets or sets the page's address the notifications of the comment link to.</summary>
        public string Url { get; set; }

        public ListSortDirection OrderBy { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }

        /// <summary>Gets or sets the web app's machine key, encrypted.</summary>
        public string EncryptedString { get; set; }
    }
}
