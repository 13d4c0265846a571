using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    public partial interface IPermissionSet
    {
        bool AddPermissionToGroup(Permission permission);

        bool IsUserPermissionExist(Permission permission);

        bool IsGroupPermissionExist(Permission permission);

        bool RemovePermissionFromUser(List<Permission> permissions);

        bool RemovePermissionFromGroup(List<Permission> permissions);

        DataTable GetUserItemViewPermissions(Guid itemViewId, int? userId, string searchKey, List<FilterMethod> filters);

        DataTable GetGroupItemViewPermissions(Guid itemViewId, int? groupId, string searchKey, List<FilterMethod> filters);

        int? GetItemViewCreatorOfPermission(int permissionId, bool isUserPermission);

        DataTable GetPermissionEntity(int accessMode);

        DataTable GetAllPermissionEntity();

        DataTable GetPermissionEntityByTypeId(int itemTypeId, int entityType);

        DataTable GetPermissionAccess(int permissionEntityId);
    }

    /// <summary>
    /// The group permission rows, the rows that share saved item views, and the permission entities
    /// with their access modes.
    /// </summary>
    public partial class PermissionSet
    {
        private const string GroupPermissionTable = "SyncDS_GroupPermission";

        /// <summary>Grants the group (the permission's target) its access modes; an empty item id grants on every item of the entity's type.</summary>
        public bool AddPermissionToGroup(Permission permission)
        {
            var values = Row(permission, "GroupId");
            return Convert.ToInt32(_dataProvider.ExecuteNonQuery(_queryBuilder.AddToTable(GroupPermissionTable, values.Keys), values).ReturnValue) > 0;
        }

        /// <summary>Whether the user holds a row with the permission's entity, item and access modes.</summary>
        public bool IsUserPermissionExist(Permission permission)
        {
            return Exists(UserPermissionTable, Row(permission, "UserId"));
        }

        /// <summary>Whether the group holds a row with the permission's entity, item and access modes.</summary>
        public bool IsGroupPermissionExist(Permission permission)
        {
            return Exists(GroupPermissionTable, Row(permission, "GroupId"));
        }

        /// <summary>Removes the user permission rows of the permissions' ids; true when some were removed.</summary>
        public bool RemovePermissionFromUser(List<Permission> permissions)
        {
            return Remove(UserPermissionTable, permissions);
        }

        /// <summary>Removes the group permission rows of the permissions' ids; true when some were removed.</summary>
        public bool RemovePermissionFromGroup(List<Permission> permissions)
        {
            return Remove(GroupPermissionTable, permissions);
        }

        /// <summary>
        /// The rows sharing the saved item view with users (of the one user, when given): Id,
        /// UserId, UserName, DisplayName, PermissionAccess, PermissionEntityId, ItemId and the view's
        /// CreatedById; searched in the user and display names and filtered.
        /// </summary>
        public DataTable GetUserItemViewPermissions(Guid itemViewId, int? userId, string searchKey, List<FilterMethod> filters)
        {
            return ItemViewPermissions(
                "SELECT p.\"Id\", p.\"UserId\", u.\"UserName\", u.\"DisplayName\", p.\"PermissionAccess\", p.\"PermissionEntityId\", p.\"ItemId\", v.\"CreatedById\" "
                + "FROM \"SyncDS_UserPermission\" p JOIN \"SyncDS_User\" u ON u.\"Id\" = p.\"UserId\" JOIN \"SyncDS_ItemView\" v ON v.\"Id\" = p.\"ItemId\" "
                + "WHERE p.\"ItemId\" = @ItemId AND p.\"PermissionEntityId\" = @Entity " + (userId.HasValue ? "AND p.\"UserId\" = @TargetId " : string.Empty) + "ORDER BY u.\"UserName\"",
                itemViewId, userId, searchKey, filters);
        }

        /// <summary>
        /// The rows sharing the saved item view with groups (with the one group, when given): Id,
        /// GroupId, Name (the group's), PermissionAccess, PermissionEntityId, ItemId and the view's
        /// CreatedById; searched in the group names and filtered.
        /// </summary>
        public DataTable GetGroupItemViewPermissions(Guid itemViewId, int? groupId, string searchKey, List<FilterMethod> filters)
        {
            return ItemViewPermissions(
                "SELECT p.\"Id\", p.\"GroupId\", g.\"Name\", p.\"PermissionAccess\", p.\"PermissionEntityId\", p.\"ItemId\", v.\"CreatedById\" "
                + "FROM \"SyncDS_GroupPermission\" p JOIN \"SyncDS_Group\" g ON g.\"Id\" = p.\"GroupId\" JOIN \"SyncDS_ItemView\" v ON v.\"Id\" = p.\"ItemId\" "
                + "WHERE p.\"ItemId\" = @ItemId AND p.\"PermissionEntityId\" = @Entity " + (groupId.HasValue ? "AND p.\"GroupId\" = @TargetId " : string.Empty) + "ORDER BY g.\"Name\"",
                itemViewId, groupId, searchKey, filters);
        }

        /// <summary>The creator of the saved item view that the user's (or group's) Item View permission row of the id shares; null for no such row.</summary>
        public int? GetItemViewCreatorOfPermission(int permissionId, bool isUserPermission)
        {
            var creator = _dataProvider.ExecuteScalarQuery(
                "SELECT v.\"CreatedById\" FROM \"" + (isUserPermission ? UserPermissionTable : GroupPermissionTable) + "\" p JOIN \"SyncDS_ItemView\" v ON v.\"Id\" = p.\"ItemId\" WHERE p.\"Id\" = @Id AND p.\"PermissionEntityId\" = @Entity",
                new Dictionary<string, object> { { "Id", permissionId }, { "Entity", (int)PermissionEntity.ItemView } }).ReturnValue;
            return creator == null ? (int?)null : Convert.ToInt32(creator);
        }

        /// <summary>The permission entities of the level (EntityType): Id, Name, EntityType.</summary>
        public DataTable GetPermissionEntity(int accessMode)
        {
            return Entities("WHERE \"EntityType\" = @Value", new Dictionary<string, object> { { "Value", accessMode } });
        }

        /// <summary>The permission entities of every level: Id, Name, EntityType.</summary>
        public DataTable GetAllPermissionEntity()
        {
            return Entities(string.Empty, null);
        }

        /// <summary>The permission entities that grant on items of the type (of the level, unless it is 0): Id, Name, EntityType.</summary>
        public DataTable GetPermissionEntityByTypeId(int itemTypeId, int entityType)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT \"Id\", \"Name\", \"EntityType\" FROM \"SyncDS_PermissionEntity\" WHERE \"ItemTypeId\" = @ItemTypeId AND (@EntityType = 0 OR \"EntityType\" = @EntityType) ORDER BY \"Id\"",
                new Dictionary<string, object> { { "ItemTypeId", itemTypeId }, { "EntityType", entityType } }).DataTable;
        }

        /// <summary>The access modes the entity offers: AccessId (the PermissionAccess flags) and Name.</summary>
        public DataTable GetPermissionAccess(int permissionEntityId)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT \"AccessId\", \"Name\" FROM \"SyncDS_PermissionAccess\" WHERE \"PermissionEntityId\" = @Id ORDER BY \"AccessId\"",
                new Dictionary<string, object> { { "Id", permissionEntityId } }).DataTable;
        }

        private static Dictionary<string, object> Row(Permission permission, string targetColumn)
        {
            return new Dictionary<string, object>
            {
                { targetColumn, permission.TargetId },
                { "PermissionEntityId", (int)permission.PermissionEntity },
                { "PermissionAccess", (int)permission.PermissionAccess },
                { "ItemId", permission.ItemId == Guid.Empty ? (object)null : permission.ItemId }
            };
        }

        private bool Exists(string table, Dictionary<string, object> row)
        {
            var where = string.Join(" AND ", row.Select(c => "\"" + c.Key + "\"" + (c.Value == null ? " IS NULL" : " = @" + c.Key)));
            return Convert.ToInt32(_dataProvider.ExecuteScalarQuery("SELECT COUNT(*) FROM \"" + table + "\" WHERE " + where, row.Where(c => c.Value != null).ToDictionary(c => c.Key, c => c.Value)).ReturnValue) > 0;
        }

        private bool Remove(string table, List<Permission> permissions)
        {
            var removed = permissions.Sum(p => Convert.ToInt32(_dataProvider.ExecuteNonQuery(
                "DELETE FROM \"" + table + "\" WHERE \"Id\" = @Id", new Dictionary<string, object> { { "Id", p.PermissionId } }).ReturnValue));
            return removed > 0;
        }

        private DataTable Entities(string where, Dictionary<string, object> parameters)
        {
            return _dataProvider.ExecuteReaderQuery("SELECT \"Id\", \"Name\", \"EntityType\" FROM \"SyncDS_PermissionEntity\" " + where + " ORDER BY \"Id\"", parameters).DataTable;
        }

        /// <summary>The rows of the query on the view's Item View permissions, those whose name holds the search key, and those whose columns equal (or, with "contains", hold) the filters' keys.</summary>
        private DataTable ItemViewPermissions(string query, Guid itemViewId, int? targetId, string searchKey, List<FilterMethod> filters)
        {
            var parameters = new Dictionary<string, object> { { "ItemId", itemViewId }, { "Entity", (int)PermissionEntity.ItemView } };
            if (targetId.HasValue)
            {
                parameters.Add("TargetId", targetId.Value);
            }

            var table = _dataProvider.ExecuteReaderQuery(query, parameters).DataTable;
            var names = table.Columns.Cast<DataColumn>().Where(c => c.ColumnName.EndsWith("Name")).ToList();
            var rows = table.AsEnumerable().Where(r => string.IsNullOrEmpty(searchKey)
                || names.Any(c => Convert.ToString(r[c]).IndexOf(searchKey, StringComparison.OrdinalIgnoreCase) >= 0));
            foreach (var filter in filters ?? new List<FilterMethod>())
            {
                rows = rows.Where(r => filter.FilterType == "contains"
                    ? Convert.ToString(r[filter.PropertyName]).IndexOf(filter.FilterKey, StringComparison.OrdinalIgnoreCase) >= 0
                    : string.Equals(Convert.ToString(r[filter.PropertyName]), filter.FilterKey, StringComparison.OrdinalIgnoreCase));
            }

            var result = table.Clone();
            foreach (var row in rows.ToList())
            {
                result.ImportRow(row);
            }

            return result;
        }
    }
}
