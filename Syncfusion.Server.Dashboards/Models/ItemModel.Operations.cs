using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// The item operations of the pages: the sharing of saved views, the activity log and rollback.
    /// </summary>
    public partial class ItemModel
    {
        /// <summary>The users a saved view is shared with (each row's columns by name), sorted by columns and paged; the count is that of all found.</summary>
        public List<Dictionary<string, object>> GetUserItemViewPermissions(Guid itemViewId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filters, out int count)
        {
            return Rows(new PermissionSet().GetUserItemViewPermissions(itemViewId, null, searchKey, filters), skip, take, sorted, out count);
        }

        /// <summary>The groups a saved view is shared with (each row's columns by name), sorted by columns and paged; the count is that of all found.</summary>
        public List<Dictionary<string, object>> GetGroupItemViewPermissions(Guid itemViewId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filters, out int count)
        {
            return Rows(new PermissionSet().GetGroupItemViewPermissions(itemViewId, null, searchKey, filters), skip, take, sorted, out count);
        }

        /// <summary>The item's activity log, the latest first unless sorted otherwise, paged.</summary>
        public EntityData<ItemLog> GetItemLog(Guid itemId, int skip, int take, List<SortMethod> sorted)
        {
            return ItemManagement.GetItemLogs(itemId, skip, take, sorted);
        }

        /// <summary>Makes the files of the item's earlier version (its number) its latest version again, as the signed-in user.</summary>
        public void ItemRollback(Guid itemId, int versionNumber)
        {
            ItemManagement.RollbackItem(itemId, versionNumber, ((ServerPrincipal)HttpContext.Current.User).UserId);
        }

        private static List<Dictionary<string, object>> Rows(DataTable table, int? skip, int? take, List<SortMethod> sorted, out int count)
        {
            var rows = table.AsEnumerable().Select(r => table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r.IsNull(c) ? null : r[c])).OrderBy(r => 0);
            foreach (var sort in sorted ?? new List<SortMethod>())
            {
                rows = sort.Direction == "descending" ? rows.ThenByDescending(r => r[sort.Name]) : rows.ThenBy(r => r[sort.Name]);
            }

            var list = rows.ToList();
            count = list.Count;
            return list.Skip(skip ?? 0).Take(take > 0 ? take.Value : count).ToList();
        }
    }
}
