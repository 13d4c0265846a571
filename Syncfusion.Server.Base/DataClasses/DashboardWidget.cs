using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A widget item placed on a dashboard: its parent is that dashboard.
    /// </summary>
    public class DashboardWidget
    {
        public Guid WidgetItemId { get; set; }
    }
}
