using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Item
{
    public partial interface IItemManagement
    {
        List<ItemDetail> CreateAccessCategoriesOfItem(int userId, ItemType itemType);

        EntityData<ItemDetail> GetItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false, bool listOption4 = false);

        EntityData<ItemDetail> GetAllFavoriteItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false);

        EntityData<ItemDetail> GetAllPublicItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false);

        List<ItemDetail> GetAllItemsForCount(int userId, ItemType itemType);

        EntityData<ItemDetail> GetItemsForPermission(int userId, ItemType itemType, Guid? itemId, bool listOption1 = false);

        ItemDetail GetItemDetailsFromItemId(Guid itemId, bool activeOnly = false);

        ItemDetail GetItemDetailsFromItemName(string name, ItemType itemType, Guid? categoryId = null);

        string GetFileName(Guid itemId, ItemType itemType);

        Dictionary<ItemType, bool> GetItemTypesWithCreateAccess(int userId);

        bool IsItemNameAlreadyExists(string name, Guid categoryId);

        bool IsDashboardWithSharedDataSource(Guid itemId, bool applyToLatestVersion);

        List<DataSourceInfo> GetDataSources(Guid itemId);

        bool UpdateDashboardDataSources(Guid itemId, List<DataSourceMappingInfo> dataSources, int userId);

        void UpdateItemFields(Dictionary<string, object> properties, Guid itemId);
    }

    /// <summary>
    /// The repository's items (categories, dashboards and their tabs, widgets, data sources): their
    /// rows, versions and files, the favourites, and what a user may do with them. The item's
    /// creator and the administrators may do everything; another user holds the access modes of
    /// the permission rows of that user and of the user's groups on the item, on its parent (the
    /// category or multi-tab dashboard), or on every item of its type.
    /// </summary>
    public partial class ItemManagement : IItemManagement
    {
        private const string ItemTable = "SyncDS_Item";
        private const string ItemVersionTable = "SyncDS_ItemVersion";
        private const string DashboardDataSourceTable = "SyncDS_DashboardDataSource";
        private const string ItemViewTable = "SyncDS_ItemView";
        private const string DataSourceExtension = ".syds";

        // An item with its parent's name, the user's favourite mark and the file name of its latest version.
        private const string ItemQuery = "SELECT i.*, NULLIF(c.\"Name\", '') AS \"CategoryName\", f.\"Id\" IS NOT NULL AS \"IsFavorite\", "
            + "(SELECT v.\"FileName\" FROM \"SyncDS_ItemVersion\" v WHERE v.\"ItemId\" = COALESCE(i.\"CloneItemId\", i.\"Id\") ORDER BY v.\"VersionNumber\" DESC LIMIT 1) AS \"FileName\" "
            + "FROM \"SyncDS_Item\" i LEFT JOIN \"SyncDS_Item\" c ON c.\"Id\" = i.\"ParentId\" "
            + "LEFT JOIN \"SyncDS_FavoriteItem\" f ON f.\"ItemId\" = i.\"Id\" AND f.\"UserId\" = @UserId WHERE ";

        // Items in a category or in none: not the tabs of a multi-tab dashboard.
        private const string TopLevel = " AND (c.\"Id\" IS NULL OR c.\"ItemTypeId\" = 1)";

        private const string GrantQuery = "SELECT p.\"ItemId\", p.\"PermissionAccess\", e.\"ItemTypeId\" FROM \"SyncDS_UserPermission\" p "
            + "JOIN \"SyncDS_PermissionEntity\" e ON e.\"Id\" = p.\"PermissionEntityId\" WHERE p.\"UserId\" = @UserId UNION ALL "
            + "SELECT p.\"ItemId\", p.\"PermissionAccess\", e.\"ItemTypeId\" FROM \"SyncDS_GroupPermission\" p "
            + "JOIN \"SyncDS_PermissionEntity\" e ON e.\"Id\" = p.\"PermissionEntityId\" "
            + "JOIN \"SyncDS_UserGroup\" g ON g.\"GroupId\" = p.\"GroupId\" WHERE g.\"UserId\" = @UserId";

        private readonly IQueryBuilder _queryBuilder;
        private readonly IDataProvider _dataProvider;

        public ItemManagement()
            : this(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider)
        {
        }

        public ItemManagement(IQueryBuilder queryBuilder, IDataProvider dataProvider)
        {
            _queryBuilder = queryBuilder;
            _dataProvider = dataProvider;
        }

        /// <summary>The categories the user may publish items of the type into.</summary>
        public List<ItemDetail> CreateAccessCategoriesOfItem(int userId, ItemType itemType)
        {
            var rights = new UserRights(this, userId);
            var anyCategory = rights.CanAdd(itemType);
            return Read(rights, "i.\"ItemTypeId\" = 1 AND i.\"IsActive\"", new Dictionary<string, object>())
                .Where(c => anyCategory || (rights.Of(c) & PermissionAccess.Add) != 0).ToList();
        }

        /// <summary>
        /// The active items of the type that the user may read, searched (name or description),
        /// filtered, sorted (by name last) and paged (no take, or 0: all). The list options are
        /// those of the page that shows it; the items and their rights are the same for each value.
        /// </summary>
        public EntityData<ItemDetail> GetItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false, bool listOption4 = false)
        {
            return Page(ListItems(userId, itemType, itemId).Where(i => i.CanRead), sorted, filters, searchKey, skip, take);
        }

        /// <summary>The user's favourite items of the type that the user may read or that are public, as <see cref="GetItems" /> gives them.</summary>
        public EntityData<ItemDetail> GetAllFavoriteItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false)
        {
            return Page(ListItems(userId, itemType, itemId).Where(i => i.IsFavorite && (i.CanRead || i.IsPublic)), sorted, filters, searchKey, skip, take);
        }

        /// <summary>The public items of the type, with the user's rights, as <see cref="GetItems" /> gives them.</summary>
        public EntityData<ItemDetail> GetAllPublicItems(int userId, ItemType itemType, List<SortMethod> sorted = null, List<FilterMethod> filters = null, string searchKey = null, int? skip = null, int? take = null, Guid? itemId = null, bool listOption1 = false, bool listOption2 = false, bool listOption3 = false)
        {
            return Page(ListItems(userId, itemType, itemId).Where(i => i.IsPublic), sorted, filters, searchKey, skip, take);
        }

        /// <summary>All the items of the type that the user may read.</summary>
        public List<ItemDetail> GetAllItemsForCount(int userId, ItemType itemType)
        {
            return ListItems(userId, itemType, null).Where(i => i.CanRead).ToList();
        }

        /// <summary>The items of the type (or the one item) that the user may read, with the user's rights.</summary>
        public EntityData<ItemDetail> GetItemsForPermission(int userId, ItemType itemType, Guid? itemId, bool listOption1 = false)
        {
            return GetItems(userId, itemType, null, null, null, null, null, itemId);
        }

        /// <summary>
        /// The item (or the saved item view of that id, as an item of its dashboard), or null; with
        /// activeOnly, null for a deleted item too.
        /// </summary>
        public ItemDetail GetItemDetailsFromItemId(Guid itemId, bool activeOnly = false)
        {
            return Read(new UserRights(this, 0), "i.\"Id\" = @Id" + (activeOnly ? " AND i.\"IsActive\"" : string.Empty), new Dictionary<string, object> { { "Id", itemId } }).FirstOrDefault()
                ?? ItemViewDetail(itemId, activeOnly);
        }

        /// <summary>The active item of the type with the name, whatever its case (the pages' URLs are lower case), in the category when one is given; or null.</summary>
        public ItemDetail GetItemDetailsFromItemName(string name, ItemType itemType, Guid? categoryId = null)
        {
            var parameters = new Dictionary<string, object> { { "Name", name }, { "ItemTypeId", (int)itemType } };
            var where = "LOWER(i.\"Name\") = LOWER(@Name) AND i.\"ItemTypeId\" = @ItemTypeId AND i.\"IsActive\"" + TopLevel;
            if (categoryId.HasValue)
            {
                where += " AND i.\"ParentId\" = @ParentId";
                parameters.Add("ParentId", categoryId.Value);
            }

            return Read(new UserRights(this, 0), where + " ORDER BY i.\"CreatedDate\"", parameters).FirstOrDefault();
        }

        /// <summary>The file name of the item's latest version (its name and extension when it was uploaded).</summary>
        public string GetFileName(Guid itemId, ItemType itemType)
        {
            return LatestVersion(itemId).Field<string>("FileName");
        }

        /// <summary>The item types the user may publish: dashboards into some category, widgets and data sources at all.</summary>
        public Dictionary<ItemType, bool> GetItemTypesWithCreateAccess(int userId)
        {
            var rights = new UserRights(this, userId);
            return new Dictionary<ItemType, bool>
            {
                { ItemType.Dashboard, CreateAccessCategoriesOfItem(userId, ItemType.Dashboard).Count > 0 },
                { ItemType.Widget, rights.CanAdd(ItemType.Widget) },
                { ItemType.DataSource, rights.CanAdd(ItemType.DataSource) }
            };
        }

        /// <summary>Whether an active item in the category has the name, whatever its case.</summary>
        public bool IsItemNameAlreadyExists(string name, Guid categoryId)
        {
            var count = _dataProvider.ExecuteScalarQuery(
                "SELECT COUNT(*) FROM \"SyncDS_Item\" WHERE LOWER(\"Name\") = LOWER(@Name) AND \"ParentId\" = @ParentId AND \"IsActive\"",
                new Dictionary<string, object> { { "Name", name }, { "ParentId", categoryId } }).ReturnValue;
            return Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// Whether some data source of the dashboard is mapped to a shared data source; with
        /// applyToLatestVersion (after a new version), the mapped data sources' files are put in it again.
        /// </summary>
        public bool IsDashboardWithSharedDataSource(Guid itemId, bool applyToLatestVersion)
        {
            var isMapped = GetDataSources(itemId).Count > 0;
            if (isMapped && applyToLatestVersion)
            {
                ApplyDataSources(itemId);
            }

            return isMapped;
        }

        /// <summary>The dashboard's data sources that are mapped to shared data sources, by name.</summary>
        public List<DataSourceInfo> GetDataSources(Guid itemId)
        {
            var rows = _dataProvider.ExecuteReaderQuery(
                "SELECT m.\"Name\", m.\"DataSourceId\", d.\"Name\" AS \"DataSourceName\" FROM \"SyncDS_DashboardDataSource\" m "
                + "JOIN \"SyncDS_Item\" d ON d.\"Id\" = m.\"DataSourceId\" WHERE m.\"ItemId\" = @ItemId ORDER BY m.\"Name\"",
                new Dictionary<string, object> { { "ItemId", itemId } }).DataTable.AsEnumerable();
            return rows.Select(r => new DataSourceInfo { Name = r.Field<string>("Name"), DataSourceId = r.Field<Guid>("DataSourceId"), DataSourceName = r.Field<string>("DataSourceName") }).ToList();
        }

        /// <summary>
        /// Maps the dashboard's data sources (by name) to shared data sources (an empty id removes
        /// the mapping) and puts each mapped data source's file in place of the dashboard's own in
        /// its latest version.
        /// </summary>
        public bool UpdateDashboardDataSources(Guid itemId, List<DataSourceMappingInfo> dataSources, int userId)
        {
            foreach (var dataSource in dataSources ?? new List<DataSourceMappingInfo>())
            {
                var values = new Dictionary<string, object> { { "ItemId", itemId }, { "Name", dataSource.Name } };
                _dataProvider.ExecuteNonQuery("DELETE FROM \"SyncDS_DashboardDataSource\" WHERE \"ItemId\" = @ItemId AND \"Name\" = @Name", values);
                if (dataSource.DataSourceId != Guid.Empty)
                {
                    values.Add("DataSourceId", dataSource.DataSourceId);
                    Insert(DashboardDataSourceTable, values);
                }
            }

            ApplyDataSources(itemId);
            UpdateItemFields(new Dictionary<string, object> { { "ModifiedById", userId }, { "ModifiedDate", DateTime.UtcNow } }, itemId);
            return true;
        }

        /// <summary>
        /// Sets the item's columns (keys are column names; IsPublic may be 0 or 1) to the values; when
        /// no item has the id, the columns of the saved item view of that id.
        /// </summary>
        public void UpdateItemFields(Dictionary<string, object> properties, Guid itemId)
        {
            var parameters = new Dictionary<string, object>(properties) { { "Id", itemId } };
            if (parameters.ContainsKey("IsPublic"))
            {
                parameters["IsPublic"] = Convert.ToBoolean(parameters["IsPublic"]);
            }

            if (Convert.ToInt32(_dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(ItemTable, properties.Keys, new[] { "Id" }), parameters).ReturnValue) == 0)
            {
                _dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(ItemViewTable, properties.Keys, new[] { "Id" }), parameters);
            }
        }

        /// <summary>
        /// Adds an item with its first version: a dashboard's or widget's file (an archive) is
        /// unpacked into the version's folder, any other file is kept there under the item's name
        /// and extension. A file that can't be kept adds nothing.
        /// </summary>
        /// <returns>The new item's id.</returns>
        public Guid AddItem(ItemDetail itemDetail, int userId, Stream fileStream)
        {
            var itemId = Guid.NewGuid();
            var fileName = FileName(itemDetail.Name, itemDetail.Extension);
            StoreFile(itemId, 1, itemDetail.ItemType, fileStream, fileName);
            Insert(ItemTable, new Dictionary<string, object>
            {
                { "Id", itemId }, { "Name", itemDetail.Name }, { "ItemTypeId", (int)itemDetail.ItemType }, { "ParentId", itemDetail.CategoryId },
                { "Description", itemDetail.Description }, { "Extension", itemDetail.Extension }, { "CreatedById", userId }, { "ModifiedById", userId }
            });
            Insert(ItemVersionTable, new Dictionary<string, object> { { "ItemId", itemId }, { "VersionNumber", 1 }, { "FileName", fileName }, { "CreatedById", userId } });
            AddItemLog(itemId, ItemLogType.Added, userId, null);
            return itemId;
        }

        /// <summary>
        /// Adds a version of the item (of a clone: of its source) from the file, kept as
        /// <see cref="AddItem" /> keeps it, named by the item's current name and extension.
        /// </summary>
        /// <returns>The new version's number.</returns>
        public int AddItemVersion(Guid itemId, Stream fileStream, int userId, string comment)
        {
            itemId = GetCloneItemId(itemId);
            var item = GetItemDetailsFromItemId(itemId);
            var version = LatestVersion(itemId).Field<int>("VersionNumber") + 1;
            var fileName = FileName(item.Name, item.Extension);
            StoreFile(itemId, version, item.ItemType, fileStream, fileName);
            Insert(ItemVersionTable, new Dictionary<string, object> { { "ItemId", itemId }, { "VersionNumber", version }, { "FileName", fileName }, { "Comment", comment }, { "CreatedById", userId } });
            AddItemLog(itemId, ItemLogType.NewVersion, userId, version.ToString());
            return version;
        }

        /// <summary>The names of the dashboard's data sources: its .syds files, by file name.</summary>
        public List<string> GetDashboardDataSourceNames(Guid itemId)
        {
            return Directory.GetFiles(LatestFolder(itemId), "*" + DataSourceExtension, SearchOption.AllDirectories)
                .Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Adds the tabs of a multi-tab dashboard (one holding only folders, one a tab) as its
        /// child dashboards, named by their folders; a single dashboard gets none.
        /// </summary>
        public void AddChildDashboards(Guid itemId, int userId)
        {
            var folder = LatestFolder(itemId);
            if (Directory.GetFiles(folder).Length > 0)
            {
                return;
            }

            foreach (var tab in Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
            {
                Insert(ItemTable, new Dictionary<string, object>
                {
                    { "Id", Guid.NewGuid() }, { "Name", tab }, { "ItemTypeId", (int)ItemType.Dashboard }, { "ParentId", itemId }, { "CreatedById", userId }, { "ModifiedById", userId }
                });
            }
        }

        /// <summary>The active categories.</summary>
        public List<CategoryDetail> GetCategories()
        {
            return Read(new UserRights(this, 0), "i.\"ItemTypeId\" = 1 AND i.\"IsActive\"", new Dictionary<string, object>())
                .Select(c => new CategoryDetail { Id = c.Id, Name = c.Name }).ToList();
        }

        private static string FileName(string name, string extension)
        {
            return string.Join("_", (name + extension).Split(Path.GetInvalidFileNameChars()));
        }

        private static string VersionFolder(Guid itemId, int version)
        {
            return new GlobalAppSettings().GetItemsPath() + itemId + Path.DirectorySeparatorChar + version + Path.DirectorySeparatorChar;
        }

        private static void StoreFile(Guid itemId, int version, ItemType itemType, Stream fileStream, string fileName)
        {
            var folder = VersionFolder(itemId, version);
            Directory.CreateDirectory(folder);
            try
            {
                if (itemType == ItemType.Dashboard || itemType == ItemType.Widget)
                {
                    using (var archive = new ZipArchive(fileStream))
                    {
                        archive.ExtractToDirectory(folder);
                    }
                }
                else
                {
                    using (var file = File.Create(folder + fileName))
                    {
                        fileStream.CopyTo(file);
                    }
                }

                PutInContainer(folder);
            }
            catch
            {
                Directory.Delete(version == 1 ? Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar)) : folder, true);
                throw;
            }
        }

        /// <summary>The item's latest version (a clone's: its source's).</summary>
        private DataRow LatestVersion(Guid itemId)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT \"VersionNumber\", \"FileName\" FROM \"SyncDS_ItemVersion\" WHERE \"ItemId\" = @ItemId ORDER BY \"VersionNumber\" DESC LIMIT 1",
                new Dictionary<string, object> { { "ItemId", GetCloneItemId(itemId) } }).DataTable.AsEnumerable().First();
        }

        private string LatestFolder(Guid itemId)
        {
            return VersionFolder(GetCloneItemId(itemId), LatestVersion(itemId).Field<int>("VersionNumber"));
        }

        /// <summary>Puts the file of each mapped shared data source over the dashboard's data source files of that name.</summary>
        private void ApplyDataSources(Guid itemId)
        {
            var files = Directory.GetFiles(LatestFolder(itemId), "*" + DataSourceExtension, SearchOption.AllDirectories);
            foreach (var dataSource in GetDataSources(itemId))
            {
                var source = LatestFolder(dataSource.DataSourceId) + GetFileName(dataSource.DataSourceId, ItemType.DataSource);
                foreach (var file in files.Where(f => Path.GetFileNameWithoutExtension(f) == dataSource.Name))
                {
                    File.Copy(source, file, true);
                }
            }

            PutInContainer(LatestFolder(itemId));
        }

        private List<ItemDetail> ListItems(int userId, ItemType itemType, Guid? itemId)
        {
            var parameters = new Dictionary<string, object> { { "ItemTypeId", (int)itemType } };
            var where = "i.\"ItemTypeId\" = @ItemTypeId AND i.\"IsActive\"" + TopLevel;
            if (itemId.HasValue)
            {
                where += " AND i.\"Id\" = @Id";
                parameters.Add("Id", itemId.Value);
            }

            return Read(new UserRights(this, userId), where, parameters);
        }

        private List<ItemDetail> Read(UserRights rights, string where, Dictionary<string, object> parameters)
        {
            parameters["UserId"] = rights.UserId;
            return _dataProvider.ExecuteReaderQuery(ItemQuery + where, parameters).DataTable.AsEnumerable().Select(r =>
            {
                var item = new ItemDetail
                {
                    Id = r.Field<Guid>("Id"),
                    Name = r.Field<string>("Name"),
                    Description = r.Field<string>("Description"),
                    ItemType = (ItemType)r.Field<int>("ItemTypeId"),
                    CategoryId = r.Field<Guid?>("ParentId"),
                    CategoryName = r.Field<string>("CategoryName"),
                    Extension = r.Field<string>("Extension"),
                    FileName = r.Field<string>("FileName"),
                    CreatedById = r.Field<int>("CreatedById"),
                    IsPublic = r.Field<bool>("IsPublic"),
                    IsActive = r.Field<bool>("IsActive"),
                    IsFavorite = r.Field<bool>("IsFavorite")
                };
                var access = rights.Of(item);
                item.CanRead = access != 0;
                item.CanWrite = (access & PermissionAccess.WriteOnly) != 0;
                item.CanDelete = (access & PermissionAccess.DeleteOnly) != 0;
                item.CanDownload = (access & PermissionAccess.Download) != 0;
                return item;
            }).ToList();
        }

        private static EntityData<ItemDetail> Page(IEnumerable<ItemDetail> items, List<SortMethod> sorted, List<FilterMethod> filters, string searchKey, int? skip, int? take)
        {
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                items = items.Where(i => Contains(i.Name, searchKey) || Contains(i.Description, searchKey));
            }

            foreach (var filter in filters ?? new List<FilterMethod>())
            {
                var property = Property(filter.PropertyName);
                items = items.Where(i => filter.FilterType == "contains"
                    ? Contains(Convert.ToString(property.GetValue(i)), filter.FilterKey)
                    : string.Equals(Convert.ToString(property.GetValue(i)), filter.FilterKey, StringComparison.OrdinalIgnoreCase));
            }

            var ordered = items.OrderBy(i => 0);
            foreach (var sort in sorted ?? new List<SortMethod>())
            {
                var property = Property(sort.Name);
                ordered = sort.Direction == "descending" ? ordered.ThenByDescending(i => property.GetValue(i)) : ordered.ThenBy(i => property.GetValue(i));
            }

            var list = ordered.ThenBy(i => i.Name, StringComparer.OrdinalIgnoreCase).ToList();
            return new EntityData<ItemDetail> { Count = list.Count, Result = list.Skip(skip ?? 0).Take(take > 0 ? take.Value : list.Count).ToList() };
        }

        private static bool Contains(string value, string key)
        {
            return value != null && value.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static PropertyInfo Property(string name)
        {
            return typeof(ItemDetail).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private void Insert(string table, Dictionary<string, object> values)
        {
            _dataProvider.ExecuteNonQuery(_queryBuilder.AddToTable(table, values.Keys), values);
        }

        /// <summary>A user's rights: administrator or not, and the permission rows of the user and the user's groups.</summary>
        private sealed class UserRights
        {
            private readonly bool _isAdmin;
            private readonly List<DataRow> _grants = new List<DataRow>();

            public UserRights(ItemManagement items, int userId)
            {
                UserId = userId;
                if (userId > 0)
                {
                    _isAdmin = new GlobalAppSettings().IsAdmin(userId);
                    _grants = items._dataProvider.ExecuteReaderQuery(GrantQuery, new Dictionary<string, object> { { "UserId", userId } }).DataTable.AsEnumerable().ToList();
                }
            }

            public int UserId { get; }

            /// <summary>The access modes on the item.</summary>
            public PermissionAccess Of(ItemDetail item)
            {
                if (_isAdmin || (UserId > 0 && item.CreatedById == UserId))
                {
                    return PermissionAccess.AllAccess;
                }

                return Of(_grants, item);
            }

            /// <summary>The access modes that the permission rows (ItemId, PermissionAccess, the entity's ItemTypeId) grant on the item.</summary>
            public static PermissionAccess Of(IEnumerable<DataRow> grants, ItemDetail item)
            {
                return grants.Where(g =>
                {
                    var grantItem = g.Field<Guid?>("ItemId");
                    return grantItem == null ? g.Field<int?>("ItemTypeId") == (int)item.ItemType : grantItem == item.Id || grantItem == item.CategoryId;
                }).Aggregate((PermissionAccess)0, (access, g) => access | (PermissionAccess)g.Field<int>("PermissionAccess"));
            }

            /// <summary>Whether the user may publish items of the type anywhere.</summary>
            public bool CanAdd(ItemType itemType)
            {
                return _isAdmin || _grants.Any(g => g.Field<Guid?>("ItemId") == null && g.Field<int?>("ItemTypeId") == (int)itemType
                    && ((PermissionAccess)g.Field<int>("PermissionAccess") & PermissionAccess.Add) != 0);
            }
        }
    }
}
