using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A tab of a multi-tab dashboard: a child dashboard item whose parent is the multi-tab dashboard.
    /// </summary>
    public class DashboardItem
    {
        /// <summary>Gets or sets the tab's item id.</summary>
        public Guid DashboardId { get; set; }

        /// <summary>Gets or sets the tab's id in the dashboard file; the tab's item id serves as it.</summary>
        public Guid DesignerId { get; set; }

        /// <summary>Gets or sets the tab's name: its folder in the multi-tab dashboard's file.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the multi-tab dashboard's id.</summary>
        public Guid ParentId { get; set; }
    }
}
