using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A tab of a multi-tab dashboard: the tab's own dashboard item and its parent.
    /// </summary>
    public class DashboardItem
    {
        public Guid DashboardId { get; set; }

        public Guid ParentId { get; set; }

        public string Name { get; set; }
    }
}
