using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Item
{
    public partial interface IItemManagement
    {
        List<DashboardWidget> GetDashboardWidget(DashboardWidget widget);
    }

    /// <summary>
    /// The dashboards that widget items are placed on, for the links of comment notifications.
    /// </summary>
    public partial class ItemManagement
    {
        /// <summary>The placing of the active widget item on a dashboard (the widget's parent), if it is placed on one.</summary>
        public List<DashboardWidget> GetDashboardWidget(DashboardWidget widget)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT w.\"Id\" FROM \"SyncDS_Item\" w JOIN \"SyncDS_Item\" d ON d.\"Id\" = w.\"ParentId\" AND d.\"ItemTypeId\" = 2 WHERE w.\"Id\" = @Id AND w.\"ItemTypeId\" = 5 AND w.\"IsActive\"",
                new Dictionary<string, object> { { "Id", widget.WidgetItemId } }).DataTable.AsEnumerable()
                .Select(r => new DashboardWidget { WidgetItemId = r.Field<Guid>("Id") }).ToList();
        }
    }
}
