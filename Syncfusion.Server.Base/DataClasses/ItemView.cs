using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A user's saved view (filter state) of a dashboard, or of one tab of a multi-tab dashboard,
    /// as kept in the item view table.
    /// </summary>
    public class ItemView
    {
        public Guid ViewId { get; set; }

        /// <summary>Gets or sets the dashboard (for a tab's view, the multi-tab dashboard).</summary>
        public Guid ItemId { get; set; }

        /// <summary>Gets or sets the tab the view is of, if any.</summary>
        public Guid? ChildItemId { get; set; }

        public string ItemViewName { get; set; }

        /// <summary>Gets or sets the filter state, as the query string of the dashboard's page.</summary>
        public string QueryString { get; set; }

        public bool IsPublic { get; set; }

        public bool IsActive { get; set; }

        public int CreatedById { get; set; }
    }
}
