using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Item
{
    public partial interface IItemManagement
    {
        Result AddHomepage(string name, int userId, string data, string homepageType);

        List<HomepageDetail> GetAllHomepages(int userId);

        bool IsHomepageExists(int userId);

        HomepageDetail GetDefaultHomepageDetail(int userId);

        HomepageDetail GetHomepageInfo(Guid homepageId, int userId);

        HomepageDetail GetHomepageInfoByName(string name, int userId);

        bool EditHomepage(Guid homepageId, string name);

        Result DuplicateHomepage(string name, int userId, Guid homepageId);

        bool DeleteHomepage(Guid homepageId);

        bool ChangeLayout(Guid homepageId, int layout);

        Result PinItem(Guid homepageId, Guid? widgetId, Guid? dashboardId, Guid? tabId, int? column, string widgetName, string queryString);

        bool Unpin(Guid homepageId, WidgetPosition position);

        bool DragAndDrop(Guid homepageId, WidgetPosition moveFrom, WidgetPosition moveTo);

        List<DashboardItem> GetAllMultiDashboard();

        string GetItemLocation(Guid itemId, ItemType itemType, int version);
    }

    /// <summary>
    /// The users' homepages, the tabs of the multi-tab dashboards, and where an item's files are
    /// kept. A homepage keeps its layout and pinned items in the XML of <see cref="HomepageDetail.ItemInfo" />:
    /// one Column element per digit of the Layout attribute (the digit is the column's width), each
    /// holding its pinned items as Item elements in their order.
    /// </summary>
    public partial class ItemManagement
    {
        private const string HomepageTable = "SyncDS_Homepage";

        /// <summary>Adds a homepage of the user with the layout XML, not the default one.</summary>
        /// <returns>The new homepage's id as the return value.</returns>
        public Result AddHomepage(string name, int userId, string data, string homepageType)
        {
            var homepageId = Guid.NewGuid();
            Insert(HomepageTable, new Dictionary<string, object> { { "Id", homepageId }, { "Name", name }, { "UserId", userId }, { "ItemInfo", data }, { "HomepageType", homepageType } });
            return new Result { Status = true, ReturnValue = homepageId };
        }

        /// <summary>The user's homepages, by name.</summary>
        public List<HomepageDetail> GetAllHomepages(int userId)
        {
            return ReadHomepages(new Dictionary<string, object> { { "UserId", userId } }).OrderBy(h => h.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>Whether the user has a homepage.</summary>
        public bool IsHomepageExists(int userId)
        {
            return GetAllHomepages(userId).Count > 0;
        }

        /// <summary>The user's default homepage; with none, a new <see cref="HomepageDetail" />.</summary>
        public HomepageDetail GetDefaultHomepageDetail(int userId)
        {
            return GetAllHomepages(userId).FirstOrDefault(h => h.IsDefaultHomepage) ?? new HomepageDetail();
        }

        /// <summary>The user's homepage of the id; with none, a new <see cref="HomepageDetail" />.</summary>
        public HomepageDetail GetHomepageInfo(Guid homepageId, int userId)
        {
            return ReadHomepages(new Dictionary<string, object> { { "Id", homepageId }, { "UserId", userId } }).FirstOrDefault() ?? new HomepageDetail();
        }

        /// <summary>The user's homepage of the name, whatever its case; with none, a new <see cref="HomepageDetail" />.</summary>
        public HomepageDetail GetHomepageInfoByName(string name, int userId)
        {
            return GetAllHomepages(userId).FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)) ?? new HomepageDetail();
        }

        /// <summary>Renames the homepage.</summary>
        public bool EditHomepage(Guid homepageId, string name)
        {
            return UpdateHomepage(homepageId, "Name", name);
        }

        /// <summary>Adds a homepage of the user, named so, with the layout and pinned items of the homepage.</summary>
        /// <returns>The new homepage's id as the return value.</returns>
        public Result DuplicateHomepage(string name, int userId, Guid homepageId)
        {
            var homepage = ReadHomepages(new Dictionary<string, object> { { "Id", homepageId } }).Single();
            return AddHomepage(name, userId, homepage.ItemInfo, homepage.HomepageType);
        }

        public bool DeleteHomepage(Guid homepageId)
        {
            var deleted = _dataProvider.ExecuteNonQuery("DELETE FROM \"SyncDS_Homepage\" WHERE \"Id\" = @Id", new Dictionary<string, object> { { "Id", homepageId } });
            return Convert.ToInt32(deleted.ReturnValue) > 0;
        }

        /// <summary>
        /// Gives the homepage the layout (one digit a column, e.g. 11 or 111): columns are added
        /// empty, or the items of the columns dropped go to the end of the last column kept.
        /// </summary>
        public bool ChangeLayout(Guid homepageId, int layout)
        {
            return ChangeItemInfo(homepageId, info =>
            {
                var widths = layout.ToString();
                var columns = info.Elements("Column").ToList();
                for (var i = columns.Count; i < widths.Length; i++)
                {
                    info.Add(new XElement("Column"));
                }

                foreach (var dropped in columns.Skip(widths.Length))
                {
                    columns[widths.Length - 1].Add(dropped.Elements());
                    dropped.Remove();
                }

                info.SetAttributeValue("Layout", widths);
            });
        }

        /// <summary>
        /// Pins a widget, a dashboard or a tab of a multi-tab dashboard (the dashboard and its tab),
        /// with the name and query string it is shown with, at the end of the column (by default
        /// the one with the fewest items).
        /// </summary>
        /// <returns>The pinned item's <see cref="WidgetPosition" /> as the return value.</returns>
        public Result PinItem(Guid homepageId, Guid? widgetId, Guid? dashboardId, Guid? tabId, int? column, string widgetName, string queryString)
        {
            var position = new WidgetPosition();
            var status = ChangeItemInfo(homepageId, info =>
            {
                var columns = info.Elements("Column").ToList();
                var target = column.HasValue ? columns[column.Value] : columns.OrderBy(c => c.Elements().Count()).First();
                target.Add(new XElement("Item", Attribute("WidgetId", widgetId), Attribute("DashboardId", dashboardId), Attribute("TabId", tabId),
                    Attribute("WidgetName", widgetName), Attribute("QueryString", queryString)));
                position.Column = columns.IndexOf(target);
                position.Row = target.Elements().Count() - 1;
            });
            return new Result { Status = status, ReturnValue = position };
        }

        /// <summary>Removes the pinned item at the position.</summary>
        public bool Unpin(Guid homepageId, WidgetPosition position)
        {
            return ChangeItemInfo(homepageId, info => PinnedItem(info, position).Remove());
        }

        /// <summary>Moves the pinned item to the position (in the column, before the item there, else at its end).</summary>
        public bool DragAndDrop(Guid homepageId, WidgetPosition moveFrom, WidgetPosition moveTo)
        {
            return ChangeItemInfo(homepageId, info =>
            {
                var item = PinnedItem(info, moveFrom);
                item.Remove();
                var column = info.Elements("Column").ElementAt(moveTo.Column);
                var next = column.Elements().ElementAtOrDefault(moveTo.Row);
                if (next == null)
                {
                    column.Add(item);
                }
                else
                {
                    next.AddBeforeSelf(item);
                }
            });
        }

        /// <summary>The tabs of the active multi-tab dashboards, by name.</summary>
        public List<DashboardItem> GetAllMultiDashboard()
        {
            var rows = _dataProvider.ExecuteReaderQuery(
                "SELECT t.\"Id\", t.\"Name\", t.\"ParentId\" FROM \"SyncDS_Item\" t JOIN \"SyncDS_Item\" d ON d.\"Id\" = t.\"ParentId\" "
                + "WHERE t.\"ItemTypeId\" = @ItemTypeId AND d.\"ItemTypeId\" = @ItemTypeId AND t.\"IsActive\" AND d.\"IsActive\"",
                new Dictionary<string, object> { { "ItemTypeId", (int)ItemType.Dashboard } }).DataTable.AsEnumerable();
            return rows.Select(r => new DashboardItem { DashboardId = r.Field<Guid>("Id"), DesignerId = r.Field<Guid>("Id"), Name = r.Field<string>("Name"), ParentId = r.Field<Guid>("ParentId") })
                .OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Where the item's version (0: the latest) is kept: the version's folder for a dashboard or
        /// widget (its archive unpacked), the version's file for any other item; for a tab of a
        /// multi-tab dashboard, its folder in the dashboard's version; for a clone, its source's. In
        /// Azure Blob storage, its name in the container.
        /// </summary>
        public string GetItemLocation(Guid itemId, ItemType itemType, int version)
        {
            itemId = GetCloneItemId(itemId);
            var versions = _dataProvider.ExecuteReaderQuery(
                "SELECT \"VersionNumber\", \"FileName\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @ItemId ORDER BY \"VersionNumber\" DESC",
                new Dictionary<string, object> { { "ItemId", itemId } }).DataTable.AsEnumerable().ToList();
            if (versions.Count == 0)
            {
                var tab = GetItemDetailsFromItemId(itemId);
                return GetItemLocation(tab.CategoryId.Value, itemType, version) + tab.Name + (IsAzureBlobStorage ? '/' : Path.DirectorySeparatorChar);
            }

            var row = versions.First(r => version <= 0 || r.Field<int>("VersionNumber") == version);
            var folder = VersionFolder(itemId, row.Field<int>("VersionNumber"));
            return StoredPath(itemType == ItemType.Dashboard || itemType == ItemType.Widget ? folder : folder + row.Field<string>("FileName"));
        }

        private static XAttribute Attribute(string name, object value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        private static XElement PinnedItem(XElement info, WidgetPosition position)
        {
            return info.Elements("Column").ElementAt(position.Column).Elements().ElementAt(position.Row);
        }

        private List<HomepageDetail> ReadHomepages(Dictionary<string, object> where)
        {
            return _dataProvider.ExecuteReaderQuery(_queryBuilder.SelectAllRecordsFromTable(HomepageTable, where.Keys), where).DataTable.AsEnumerable().Select(r => new HomepageDetail
            {
                Id = r.Field<Guid>("Id"),
                Name = r.Field<string>("Name"),
                HomepageType = r.Field<string>("HomepageType"),
                ItemInfo = r.Field<string>("ItemInfo"),
                IsDefaultHomepage = r.Field<bool>("IsDefaultHomepage")
            }).ToList();
        }

        private bool ChangeItemInfo(Guid homepageId, Action<XElement> change)
        {
            var info = XElement.Parse(ReadHomepages(new Dictionary<string, object> { { "Id", homepageId } }).Single().ItemInfo);
            change(info);
            return UpdateHomepage(homepageId, "ItemInfo", info.ToString(SaveOptions.DisableFormatting));
        }

        private bool UpdateHomepage(Guid homepageId, string column, object value)
        {
            var updated = _dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(HomepageTable, new[] { column }, new[] { "Id" }), new Dictionary<string, object> { { column, value }, { "Id", homepageId } });
            return Convert.ToInt32(updated.ReturnValue) > 0;
        }
    }
}
