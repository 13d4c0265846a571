using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Item
{
    public partial interface IItemManagement
    {
        ItemDetail GetItemIdWithName(string name, string categoryName, bool activeOnly);

        ItemDetail GetItemIdFromItemName(string name, ItemType? itemType, Guid? parentId = null);

        bool IsMultiDashboard(Guid itemId);

        bool IsChildDashboard(Guid itemId);

        List<DashboardItem> GetAllChildDashboardDetail(Guid itemId);

        DashboardItem GetChildDashboardDetail(Guid? itemId, Guid? designerId = null);

        DashboardItem GetChildByViewId(Guid viewId);

        DataResponse CheckFavoriteItem(int userId, Guid itemId);
    }

    /// <summary>
    /// The lookups of the pages that show, embed and download items: dashboards by their
    /// category's name, the tabs of multi-tab dashboards (a tab's designer id is its own item id),
    /// the tab of a saved view, and the user's favourite mark.
    /// </summary>
    public partial class ItemManagement
    {
        /// <summary>
        /// The dashboard of the name, whatever its case, in the category of the name (not a tab),
        /// the active one first; with activeOnly only an active one; or null.
        /// </summary>
        public ItemDetail GetItemIdWithName(string name, string categoryName, bool activeOnly)
        {
            return Read(new UserRights(this, 0), "LOWER(i.\"Name\") = LOWER(@Name) AND LOWER(c.\"Name\") = LOWER(@CategoryName) AND i.\"ItemTypeId\" = 2 AND c.\"ItemTypeId\" = 1"
                + (activeOnly ? " AND i.\"IsActive\"" : string.Empty) + " ORDER BY i.\"IsActive\" DESC, i.\"CreatedDate\" DESC",
                new Dictionary<string, object> { { "Name", name }, { "CategoryName", categoryName } }).FirstOrDefault();
        }

        /// <summary>The active item of the name, whatever its case, of the type (any, when none is given) and under the parent (when given: a tab of that dashboard); or null.</summary>
        public ItemDetail GetItemIdFromItemName(string name, ItemType? itemType, Guid? parentId = null)
        {
            var parameters = new Dictionary<string, object> { { "Name", name } };
            var where = "LOWER(i.\"Name\") = LOWER(@Name) AND i.\"IsActive\"";
            if (itemType.HasValue)
            {
                where += " AND i.\"ItemTypeId\" = @ItemTypeId";
                parameters.Add("ItemTypeId", (int)itemType.Value);
            }

            if (parentId.HasValue)
            {
                where += " AND i.\"ParentId\" = @ParentId";
                parameters.Add("ParentId", parentId.Value);
            }

            return Read(new UserRights(this, 0), where, parameters).FirstOrDefault();
        }

        /// <summary>The dashboards of the name, whatever its case, in any category (not tabs), active or not.</summary>
        public List<ItemDetail> GetItemDetailsListFromItemName(string name)
        {
            return Read(new UserRights(this, 0), "LOWER(i.\"Name\") = LOWER(@Name) AND i.\"ItemTypeId\" = 2" + TopLevel, new Dictionary<string, object> { { "Name", name } });
        }

        /// <summary>Whether the dashboard has tabs.</summary>
        public bool IsMultiDashboard(Guid itemId)
        {
            return GetAllChildDashboardDetail(itemId).Count > 0;
        }

        /// <summary>Whether the item is a tab of a multi-tab dashboard.</summary>
        public bool IsChildDashboard(Guid itemId)
        {
            return GetChildDashboardDetail(itemId) != null;
        }

        /// <summary>The active tabs of the dashboard, by name.</summary>
        public List<DashboardItem> GetAllChildDashboardDetail(Guid itemId)
        {
            return Tabs("c.\"ParentId\" = @ParentId", new Dictionary<string, object> { { "ParentId", itemId } });
        }

        /// <summary>The tab of the item id (else of the designer id, the same id), or null when it is no tab.</summary>
        public DashboardItem GetChildDashboardDetail(Guid? itemId, Guid? designerId = null)
        {
            return Tabs("c.\"Id\" = @Id", new Dictionary<string, object> { { "Id", itemId ?? designerId } }).FirstOrDefault();
        }

        /// <summary>The tab the saved view is of, or null.</summary>
        public DashboardItem GetChildByViewId(Guid viewId)
        {
            var view = GetItemViewByViewId(viewId);
            return view == null || view.ChildItemId == null ? null : GetChildDashboardDetail(view.ChildItemId);
        }

        /// <summary>The designer id of the tab: its own item id.</summary>
        public Guid GetChildDashboardDesignerId(Guid itemId)
        {
            return GetChildDashboardDetail(itemId).DesignerId;
        }

        /// <summary>Whether the item is one of the user's favourites, as the value of a successful response.</summary>
        public DataResponse CheckFavoriteItem(int userId, Guid itemId)
        {
            var count = _dataProvider.ExecuteScalarQuery("SELECT COUNT(*) FROM \"SyncDS_FavoriteItem\" WHERE \"UserId\" = @UserId AND \"ItemId\" = @ItemId",
                new Dictionary<string, object> { { "UserId", userId }, { "ItemId", itemId } }).ReturnValue;
            return new DataResponse { Success = true, Value = Convert.ToInt32(count) > 0 };
        }
    }
}
