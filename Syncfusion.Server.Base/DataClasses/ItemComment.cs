using System;
using System.Collections.Generic;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// An active comment as the comment panels list it: its text, who wrote it, when, and its replies.
    /// </summary>
    public class ItemComment
    {
        public int Id { get; set; }

        /// <summary>Gets or sets the comment a reply answers.</summary>
        public int? ParentId { get; set; }

        public string Comment { get; set; }

        /// <summary>Gets or sets the user name of its writer.</summary>
        public string UserName { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public List<ItemComment> Replies { get; set; }
    }
}
