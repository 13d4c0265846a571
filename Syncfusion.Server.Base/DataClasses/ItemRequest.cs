using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A request about a dashboard's saved views to the API service (/api/items/views/...), made
    /// with the user's name and stored password (none for an anonymous caller).
    /// </summary>
    public class ItemRequest
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>Gets or sets the dashboard (for a tab, the multi-tab dashboard).</summary>
        public Guid ItemId { get; set; }

        /// <summary>Gets or sets the tab of the multi-tab dashboard, if any.</summary>
        public Guid ChildItemId { get; set; }

        public Guid ItemViewId { get; set; }

        public string ItemViewName { get; set; }

        /// <summary>Gets or sets the filter state, as the query string of the dashboard's page.</summary>
        public string QueryString { get; set; }
    }
}
