using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Item
{
    public partial interface IItemManagement
    {
        Result CopyItem(Guid itemId, Guid toCategoryId, int userId, string itemName);

        Result CloneItem(Guid itemId, Guid toCategoryId, int userId, string itemName);

        Result MoveItem(Guid itemId, Guid toCategoryId, int userId, string itemName);

        bool ItemDeleteValidation(Guid itemId, ItemType itemType);

        bool DeleteItem(Guid itemId, int userId);

        bool ChangePublicAccess(Guid itemId, int userId, bool isPublic);

        bool UpdateFavorite(int userId, Guid itemId, bool value);

        DashboardItem GetChildDashboardId(Guid parentId, Guid itemId);

        Guid GetCloneItemId(Guid itemId);

        Guid? GetCloneOfItem(Guid itemId);

        List<ItemVersion> FindItemPreviousVersion(Guid itemId, int userId, out int totalCount, string searchKey, int skip, int take, List<SortMethod> sorted);

        List<ItemUsers> GetAllAccessibleUsersOfItem(ItemDetail item, int userId);

        List<ItemUsers> GetAllAccessibleGroupsOfItem(ItemDetail item, int userId);

        List<ItemView> GetItemViewByItemId(Guid itemId, int userId);

        List<ItemDetail> GetAllItems(ItemType itemType);
    }

    /// <summary>
    /// The operations on items: copies, clones, moves, deletion, public access, favourites, who may
    /// access an item, versions and rollback, the activity log and the saved views of dashboards.
    /// A copy is a new item with the latest version's files; a clone is a new item (its own name,
    /// category and rights) that shows its source's versions and files.
    /// </summary>
    public partial class ItemManagement
    {
        private const string ItemLogTable = "SyncDS_ItemLog";

        private const string ItemViewQuery = "SELECT v.* FROM \"SyncDS_ItemView\" v WHERE ";

        /// <summary>Copies the item's latest version into a new item of the name in the category.</summary>
        /// <returns>The status and the new item's id.</returns>
        /// <exception cref="ApiException">DuplicateItemName: an item of the name is in the category.</exception>
        public Result CopyItem(Guid itemId, Guid toCategoryId, int userId, string itemName)
        {
            var item = GetItemDetailsFromItemId(itemId, true);
            var newId = NewItem(item, toCategoryId, userId, itemName, null);
            var latest = LatestVersion(itemId);
            var fileName = FileName(itemName, item.Extension);
            CopyVersion(GetCloneItemId(itemId), latest.Field<int>("VersionNumber"), latest.Field<string>("FileName"), newId, 1, fileName, item.ItemType);
            Insert(ItemVersionTable, new Dictionary<string, object> { { "ItemId", newId }, { "VersionNumber", 1 }, { "FileName", fileName }, { "CreatedById", userId } });
            AddItemLog(newId, ItemLogType.Copied, userId, item.Name);
            return new Result { Status = true, ReturnValue = newId };
        }

        /// <summary>Adds a clone of the item (of its source, when it is a clone) of the name in the category.</summary>
        /// <returns>The status and the clone's id.</returns>
        /// <exception cref="ApiException">DuplicateItemName: an item of the name is in the category.</exception>
        public Result CloneItem(Guid itemId, Guid toCategoryId, int userId, string itemName)
        {
            var item = GetItemDetailsFromItemId(itemId, true);
            var newId = NewItem(item, toCategoryId, userId, itemName, GetCloneItemId(itemId));
            AddItemLog(newId, ItemLogType.Cloned, userId, item.Name);
            return new Result { Status = true, ReturnValue = newId };
        }

        /// <summary>Puts the item in the category; the name (which a move may change after) must be free there.</summary>
        /// <returns>The status and the item's id.</returns>
        /// <exception cref="ApiException">DuplicateItemName: an item of the name is in the category.</exception>
        public Result MoveItem(Guid itemId, Guid toCategoryId, int userId, string itemName)
        {
            var item = GetItemDetailsFromItemId(itemId, true);
            RefuseDuplicate(itemName, toCategoryId);
            UpdateItemFields(new Dictionary<string, object> { { "ParentId", toCategoryId }, { "ModifiedById", userId }, { "ModifiedDate", DateTime.UtcNow } }, itemId);
            AddItemLog(itemId, ItemLogType.Moved, userId, item.CategoryName + " > " + GetItemDetailsFromItemId(toCategoryId).Name);
            return new Result { Status = true, ReturnValue = itemId };
        }

        /// <summary>Whether the item may be deleted: no active dashboard uses it as a shared data source and no active clone shows it.</summary>
        public bool ItemDeleteValidation(Guid itemId, ItemType itemType)
        {
            var uses = _dataProvider.ExecuteScalarQuery(
                "SELECT COUNT(*) FROM \"SyncDS_Item\" i WHERE i.\"IsActive\" AND (i.\"CloneItemId\" = @Id OR i.\"Id\" IN "
                + "(SELECT m.\"ItemId\" FROM \"SyncDS_DashboardDataSource\" m WHERE m.\"DataSourceId\" = @Id))",
                new Dictionary<string, object> { { "Id", itemId } }).ReturnValue;
            return Convert.ToInt32(uses) == 0;
        }

        /// <summary>Deletes the item: it is kept, inactive, with its versions and log.</summary>
        public bool DeleteItem(Guid itemId, int userId)
        {
            UpdateItemFields(new Dictionary<string, object> { { "IsActive", false }, { "ModifiedById", userId }, { "ModifiedDate", DateTime.UtcNow } }, itemId);
            AddItemLog(itemId, ItemLogType.Deleted, userId, null);
            return true;
        }

        /// <summary>Makes the item public (readable by everyone) or private again.</summary>
        public bool ChangePublicAccess(Guid itemId, int userId, bool isPublic)
        {
            UpdateItemFields(new Dictionary<string, object> { { "IsPublic", isPublic }, { "ModifiedById", userId }, { "ModifiedDate", DateTime.UtcNow } }, itemId);
            AddItemLog(itemId, isPublic ? ItemLogType.MadePublic : ItemLogType.MadePrivate, userId, null);
            return true;
        }

        /// <summary>Marks the item as one of the user's favourites (value true) or unmarks it.</summary>
        public bool UpdateFavorite(int userId, Guid itemId, bool value)
        {
            var values = new Dictionary<string, object> { { "UserId", userId }, { "ItemId", itemId } };
            _dataProvider.ExecuteNonQuery(value
                ? "INSERT INTO \"SyncDS_FavoriteItem\" (\"UserId\", \"ItemId\") VALUES (@UserId, @ItemId) ON CONFLICT DO NOTHING"
                : "DELETE FROM \"SyncDS_FavoriteItem\" WHERE \"UserId\" = @UserId AND \"ItemId\" = @ItemId", values);
            return true;
        }

        /// <summary>The tab of the multi-tab dashboard (or of its source, when it is a clone), or null.</summary>
        public DashboardItem GetChildDashboardId(Guid parentId, Guid itemId)
        {
            return Tabs("c.\"Id\" = @Id AND c.\"ParentId\" IN (@ParentId, @SourceId)",
                new Dictionary<string, object> { { "Id", itemId }, { "ParentId", parentId }, { "SourceId", GetCloneItemId(parentId) } }).FirstOrDefault();
        }

        /// <summary>The item whose versions and files the item shows: a clone's source, else the item itself.</summary>
        public Guid GetCloneItemId(Guid itemId)
        {
            return GetCloneOfItem(itemId) ?? itemId;
        }

        /// <summary>The item whose versions and files the item shows (a clone's source, else the item itself), or null for no item.</summary>
        public Guid? GetCloneOfItem(Guid itemId)
        {
            var id = _dataProvider.ExecuteScalarQuery("SELECT COALESCE(\"CloneItemId\", \"Id\") FROM \"SyncDS_Item\" WHERE \"Id\" = @Id", new Dictionary<string, object> { { "Id", itemId } }).ReturnValue;
            return id as Guid?;
        }

        /// <summary>
        /// The versions of the item (of a clone: of its source), the latest first unless sorted
        /// otherwise, searched in their comments and paged; the count is that of all found.
        /// </summary>
        public List<ItemVersion> FindItemPreviousVersion(Guid itemId, int userId, out int totalCount, string searchKey, int skip, int take, List<SortMethod> sorted)
        {
            var versions = _dataProvider.ExecuteReaderQuery(
                "SELECT v.*, u.\"UserName\" FROM \"SyncDS_ItemVersion\" v JOIN \"SyncDS_User\" u ON u.\"Id\" = v.\"CreatedById\" WHERE v.\"ItemId\" = @ItemId ORDER BY v.\"VersionNumber\" DESC",
                new Dictionary<string, object> { { "ItemId", GetCloneItemId(itemId) } }).DataTable.AsEnumerable()
                .Select(r => new ItemVersion { VersionNumber = r.Field<int>("VersionNumber"), FileName = r.Field<string>("FileName"), Comment = r.Field<string>("Comment"), UserName = r.Field<string>("UserName"), CreatedDate = r.Field<DateTime>("CreatedDate") })
                .Where(v => string.IsNullOrEmpty(searchKey) || Contains(v.Comment, searchKey));
            var page = SortAndPage(versions, sorted, skip, take);
            totalCount = page.Count;
            return page.Result.ToList();
        }

        /// <summary>The active users who may read the item, with their access modes.</summary>
        public List<ItemUsers> GetAllAccessibleUsersOfItem(ItemDetail item, int userId)
        {
            return _dataProvider.ExecuteReaderQuery("SELECT * FROM \"SyncDS_User\" WHERE \"Status\" = 1 AND NOT \"IsDeleted\" ORDER BY \"UserName\"", null).DataTable.AsEnumerable()
                .Select(r => new ItemUsers
                {
                    UserName = r.Field<string>("UserName"),
                    FirstName = r.Field<string>("FirstName"),
                    LastName = r.Field<string>("LastName"),
                    Email = r.Field<string>("Email"),
                    PermissionAccess = new UserRights(this, r.Field<int>("Id")).Of(item)
                }).Where(u => u.PermissionAccess != 0).ToList();
        }

        /// <summary>The active groups whose permission rows (or, for the administrators' group, membership) let their members read the item, with those access modes.</summary>
        public List<ItemUsers> GetAllAccessibleGroupsOfItem(ItemDetail item, int userId)
        {
            var grants = _dataProvider.ExecuteReaderQuery(
                "SELECT p.\"GroupId\", p.\"ItemId\", p.\"PermissionAccess\", e.\"ItemTypeId\" FROM \"SyncDS_GroupPermission\" p "
                + "JOIN \"SyncDS_PermissionEntity\" e ON e.\"Id\" = p.\"PermissionEntityId\"", null).DataTable.AsEnumerable().ToList();
            return _dataProvider.ExecuteReaderQuery("SELECT \"Id\", \"Name\" FROM \"SyncDS_Group\" WHERE \"IsActive\" ORDER BY \"Name\"", null).DataTable.AsEnumerable()
                .Select(r => new ItemUsers
                {
                    TargetGroupId = r.Field<int>("Id"),
                    TargetGroupName = r.Field<string>("Name"),
                    PermissionAccess = r.Field<int>("Id") == GlobalAppSettings.AdministratorGroupId
                        ? PermissionAccess.AllAccess : UserRights.Of(grants.Where(g => g.Field<int>("GroupId") == r.Field<int>("Id")), item)
                }).Where(g => g.PermissionAccess != 0).ToList();
        }

        /// <summary>The active saved views of the dashboard (or tab) that the user made, that are shared with the user or the user's groups, or that are public; by name.</summary>
        public List<ItemView> GetItemViewByItemId(Guid itemId, int userId)
        {
            return ReadViews("v.\"IsActive\" AND (v.\"ItemId\" = @ItemId OR v.\"ChildItemId\" = @ItemId) AND (v.\"IsPublic\" OR v.\"CreatedById\" = @UserId "
                + "OR v.\"Id\" IN (SELECT p.\"ItemId\" FROM \"SyncDS_UserPermission\" p WHERE p.\"UserId\" = @UserId AND p.\"PermissionEntityId\" = @Entity) "
                + "OR v.\"Id\" IN (SELECT p.\"ItemId\" FROM \"SyncDS_GroupPermission\" p JOIN \"SyncDS_UserGroup\" g ON g.\"GroupId\" = p.\"GroupId\" "
                + "WHERE g.\"UserId\" = @UserId AND p.\"PermissionEntityId\" = @Entity)) ORDER BY v.\"Name\"",
                new Dictionary<string, object> { { "ItemId", itemId }, { "UserId", userId }, { "Entity", (int)PermissionEntity.ItemView } });
        }

        /// <summary>The saved view, active or not, or null.</summary>
        public ItemView GetItemViewByViewId(Guid viewId)
        {
            return ReadViews("v.\"Id\" = @Id", new Dictionary<string, object> { { "Id", viewId } }).FirstOrDefault();
        }

        /// <summary>The active items of the type (not the tabs of multi-tab dashboards).</summary>
        public List<ItemDetail> GetAllItems(ItemType itemType)
        {
            return ListItems(0, itemType, null);
        }

        /// <summary>Adds a version of the item (of a clone: of its source) with the files of the earlier version.</summary>
        /// <returns>The new version's number.</returns>
        public int RollbackItem(Guid itemId, int versionNumber, int userId)
        {
            itemId = GetCloneItemId(itemId);
            var fileName = _dataProvider.ExecuteScalarQuery("SELECT \"FileName\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @ItemId AND \"VersionNumber\" = @VersionNumber",
                new Dictionary<string, object> { { "ItemId", itemId }, { "VersionNumber", versionNumber } }).ReturnValue as string;
            var version = LatestVersion(itemId).Field<int>("VersionNumber") + 1;
            CopyVersion(itemId, versionNumber, fileName, itemId, version, fileName, GetItemDetailsFromItemId(itemId).ItemType);
            Insert(ItemVersionTable, new Dictionary<string, object> { { "ItemId", itemId }, { "VersionNumber", version }, { "FileName", fileName }, { "Comment", "Rollback to version " + versionNumber }, { "CreatedById", userId } });
            UpdateItemFields(new Dictionary<string, object> { { "ModifiedById", userId }, { "ModifiedDate", DateTime.UtcNow } }, itemId);
            AddItemLog(itemId, ItemLogType.RolledBack, userId, versionNumber + " > " + version);
            return version;
        }

        /// <summary>The item's activity log, the latest first unless sorted otherwise, paged.</summary>
        public EntityData<ItemLog> GetItemLogs(Guid itemId, int skip, int take, List<SortMethod> sorted)
        {
            var logs = _dataProvider.ExecuteReaderQuery(
                "SELECT l.*, u.\"UserName\" FROM \"SyncDS_ItemLog\" l JOIN \"SyncDS_User\" u ON u.\"Id\" = l.\"UserId\" WHERE l.\"ItemId\" = @ItemId ORDER BY l.\"Id\" DESC",
                new Dictionary<string, object> { { "ItemId", itemId } }).DataTable.AsEnumerable()
                .Select(r => new ItemLog { LogType = (ItemLogType)r.Field<int>("ItemLogTypeId"), Detail = r.Field<string>("Detail"), UserName = r.Field<string>("UserName"), CreatedDate = r.Field<DateTime>("CreatedDate") });
            return SortAndPage(logs, sorted, skip, take);
        }

        private void AddItemLog(Guid itemId, ItemLogType logType, int userId, string detail)
        {
            Insert(ItemLogTable, new Dictionary<string, object> { { "ItemId", itemId }, { "ItemLogTypeId", (int)logType }, { "Detail", detail }, { "UserId", userId } });
        }

        private void RefuseDuplicate(string itemName, Guid categoryId)
        {
            if (IsItemNameAlreadyExists(itemName, categoryId))
            {
                throw new ApiException { ErrorCode = ServerErrorCodes.DuplicateItemName, ErrorMessage = "An item of this name is in the category already." };
            }
        }

        private Guid NewItem(ItemDetail item, Guid categoryId, int userId, string itemName, Guid? cloneItemId)
        {
            RefuseDuplicate(itemName, categoryId);
            var newId = Guid.NewGuid();
            Insert(ItemTable, new Dictionary<string, object>
            {
                { "Id", newId }, { "Name", itemName }, { "ItemTypeId", (int)item.ItemType }, { "ParentId", categoryId }, { "Description", item.Description },
                { "Extension", item.Extension }, { "CloneItemId", cloneItemId }, { "CreatedById", userId }, { "ModifiedById", userId }
            });
            return newId;
        }

        /// <summary>Puts a version's files in another version's folder: an unpacked archive's entries, or the one file under the new name.</summary>
        private static void CopyVersion(Guid fromId, int fromVersion, string fromFile, Guid toId, int toVersion, string toFile, ItemType itemType)
        {
            var from = VersionFolder(fromId, fromVersion);
            var to = VersionFolder(toId, toVersion);
            Directory.CreateDirectory(to);
            if (itemType != ItemType.Dashboard && itemType != ItemType.Widget)
            {
                File.Copy(from + fromFile, to + toFile);
            }
            else
            {
                foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                {
                    var target = to + file.Substring(from.Length);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }

            PutInContainer(to);
        }

        private List<DashboardItem> Tabs(string where, Dictionary<string, object> parameters)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT c.\"Id\", c.\"ParentId\", c.\"Name\" FROM \"SyncDS_Item\" c JOIN \"SyncDS_Item\" p ON p.\"Id\" = c.\"ParentId\" "
                + "WHERE p.\"ItemTypeId\" = 2 AND c.\"IsActive\" AND p.\"IsActive\" AND " + where + " ORDER BY c.\"Name\"", parameters).DataTable.AsEnumerable()
                .Select(r => new DashboardItem { DashboardId = r.Field<Guid>("Id"), DesignerId = r.Field<Guid>("Id"), ParentId = r.Field<Guid>("ParentId"), Name = r.Field<string>("Name") }).ToList();
        }

        private List<ItemView> ReadViews(string where, Dictionary<string, object> parameters)
        {
            return _dataProvider.ExecuteReaderQuery(ItemViewQuery + where, parameters).DataTable.AsEnumerable().Select(r => new ItemView
            {
                ViewId = r.Field<Guid>("Id"),
                ItemId = r.Field<Guid>("ItemId"),
                ChildItemId = r.Field<Guid?>("ChildItemId"),
                ItemViewName = r.Field<string>("Name"),
                QueryString = r.Field<string>("QueryString"),
                IsPublic = r.Field<bool>("IsPublic"),
                IsActive = r.Field<bool>("IsActive"),
                CreatedById = r.Field<int>("CreatedById")
            }).ToList();
        }

        /// <summary>The saved view as an item (of type dashboard) whose parent is its dashboard, or null.</summary>
        private ItemDetail ItemViewDetail(Guid viewId, bool activeOnly)
        {
            var view = GetItemViewByViewId(viewId);
            return view == null || (activeOnly && !view.IsActive) ? null : new ItemDetail
            {
                Id = view.ViewId, Name = view.ItemViewName, ItemType = ItemType.Dashboard, CategoryId = view.ItemId, CreatedById = view.CreatedById, IsPublic = view.IsPublic, IsActive = view.IsActive
            };
        }

        /// <summary>The list sorted by the named properties (in order; else kept as it is) and paged (no take, or 0: all).</summary>
        private static EntityData<T> SortAndPage<T>(IEnumerable<T> items, List<SortMethod> sorted, int skip, int take)
        {
            var ordered = items.OrderBy(i => 0);
            foreach (var sort in sorted ?? new List<SortMethod>())
            {
                var property = typeof(T).GetProperty(sort.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                ordered = sort.Direction == "descending" ? ordered.ThenByDescending(i => property.GetValue(i)) : ordered.ThenBy(i => property.GetValue(i));
            }

            var list = ordered.ToList();
            return new EntityData<T> { Count = list.Count, Result = list.Skip(skip).Take(take > 0 ? take : list.Count).ToList() };
        }
    }
}
