/*
 * Produces JSON strings for permission screens: the items that can be scoped for a permission
 * entity, the permission entities with a fixed set of administrative ones removed, and an entity's
 * access modes with one entry per name. Rows come from IPermissionSet as DataTables and item lists
 * from IItemManagement, both held in settable properties that the constructor fills with default
 * implementations. Each method serializes its result with one shared JavaScriptSerializer and
 * returns an empty string on error.
 */
#region

using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;

#endregion

namespace Syncfusion.Server.Dashboards.Models
{
    public class PermissionModel
    {
        /// <summary>
        /// Shared by every method to turn ItemDetail lists and anonymous-object lists into JSON
        /// arrays.
        /// </summary>
        private readonly JavaScriptSerializer _javascriptSerializer = new JavaScriptSerializer();

        #region Constructor

        public PermissionModel()
        {
            ItemManagement = new ItemManagement();
            PermissionBase = new PermissionSet();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Settable, so another IItemManagement, or the IPermissionSet below, can replace the
        /// defaults after construction. Both are read on each call, not cached.
        /// </summary>
        public IItemManagement ItemManagement { get; set; }

        public IPermissionSet PermissionBase { get; set; }

        #endregion Properties

        /// <summary>
        /// Maps a permission entity to the item type whose items form its scope and returns them as
        /// a JSON array. ReportCategory and Report both list report items, and KpiCategory lists
        /// collections of dashboards. Any other entity returns an empty string, the same value an
        /// error gives.
        /// </summary>
        public string GetItemScope(PermissionEntity permissionEntity)
        {
            try
            {
                var results = new List<ItemDetail>();
                if (permissionEntity == PermissionEntity.ReportCategory || permissionEntity == PermissionEntity.Report)
                {
                    results = ItemManagement.GetAllItems(ItemType.Report);
                }
                else if (permissionEntity == PermissionEntity.Cube)
                {
                    results = ItemManagement.GetAllItems(ItemType.Cube);
                }
                else if (permissionEntity == PermissionEntity.Kpi)
                {
                    // KPI items are sorted by category name, then item name, before filtering, and
                    // the JSON keeps that order.
                    results = ItemManagement.GetAllItems(ItemType.Kpi).OrderBy(s => s.CategoryName).ThenBy(s => s.Name).ToList();
                    // Drops items whose CategoryId equals the ParentId of any multi-dashboard.
                    // Example: if one multi-dashboard has ParentId P, every KPI item in category P
                    // is removed. A null multi-dashboard list filters nothing.
                    var multiDashboards = ItemManagement.GetAllMultiDashboard();
                    if (multiDashboards != null)
                    {
                        var allParentId = multiDashboards.Select(a => a.ParentId).ToList();
                        results.RemoveAll(a => allParentId.Any(x => x == a.CategoryId));
                    }
                }
                else if (permissionEntity == PermissionEntity.DataSource)
                {
                    results = ItemManagement.GetAllItems(ItemType.DataSource);
                }
                else if (permissionEntity == PermissionEntity.Widgets)
                {
                    results = ItemManagement.GetAllItems(ItemType.Widget);
                }
                else if (permissionEntity == PermissionEntity.KpiCategory)
                {
                    results = ItemManagement.GetAllItems(ItemType.CollectionOfDashboard);
                }
                else
                {
                    return string.Empty;
                }
                return _javascriptSerializer.Serialize(results);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Error occured while getting the scope of an item", ex, System.Reflection.MethodBase.GetCurrentMethod(), "");
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists the permission entities for an access mode, item level by default, as JSON objects
        /// with Id, Name and EntityType, sorted by Name.
        /// </summary>
        public string GetPermissionEntity(int accessMode = (int)PermissionLevel.Item)
        {
            try
            {
                // Id and EntityType are read as object and parsed from their string form, so any
                // numeric column type works, but a null or non-numeric value throws. The query is
                // deferred, so that parsing runs at ToList below, still inside the try.
                var query = PermissionBase.GetPermissionEntity(accessMode)
                           .AsEnumerable()
                           .Select(row => new
                           {
                               Id = int.Parse(row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionEntity.Id).ToString()),
                               Name = row.Field<string>(GlobalAppSettings.DBColumns.DB_PermissionEntity.Name),
                               EntityType = int.Parse(row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionEntity.EntityType).ToString())
                           })
                       .OrderBy(s => s.Name);
                var permissionEntities = query.ToList();
                // Removes administrative entities by display name. The GetDescription text has its
                // [[[ and ]]] markers stripped before comparing, so a description of [[[X]]]
                // matches a row named X. Find returns null when no row matches, and removing null
                // leaves the list unchanged, so an absent entity is harmless. Only the first row
                // with a matching name is removed.
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Admin).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Administration).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Account).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.OLAPDrilldownPageSetting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.WidgetFormatting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.ReportPagesAndSettings).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.ReportFormatting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                return _javascriptSerializer.Serialize(permissionEntities);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Error in getting permission entity", ex, System.Reflection.MethodBase.GetCurrentMethod(), "");
                return string.Empty;
            }
        }

        /// <summary>
        /// Same shape, sorting and filtering as GetPermissionEntity, but over all permission
        /// entities with no access-mode filter. The hidden-entity list is repeated here, so a
        /// change to it must be made in both methods.
        /// </summary>
        public string GetAllPermissionEntity()
        {
            try
            {
                var query = PermissionBase.GetAllPermissionEntity()
                           .AsEnumerable()
                           .Select(row => new
                           {
                               Id = int.Parse(row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionEntity.Id).ToString()),
                               Name = row.Field<string>(GlobalAppSettings.DBColumns.DB_PermissionEntity.Name),
                               EntityType = int.Parse(row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionEntity.EntityType).ToString())
                           })
                       .OrderBy(s => s.Name);
                var permissionEntities = query.ToList();
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Admin).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Administration).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.Account).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.OLAPDrilldownPageSetting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.WidgetFormatting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.ReportPagesAndSettings).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                permissionEntities.Remove(
                    permissionEntities.Find(
                        f => f.Name.ToString() == new GlobalAppSettings().GetDescription(PermissionEntity.ReportFormatting).Replace("[[[", string.Empty).Replace("]]]", string.Empty)));
                return _javascriptSerializer.Serialize(permissionEntities);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Error in getting all permission entity", ex, System.Reflection.MethodBase.GetCurrentMethod(), "");
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the access modes for an entity, Dashboard by default, as JSON objects with
        /// AccessId and Name.
        /// </summary>
        public string GetPermissionAccess(int entityId = (int)PermissionEntity.Dashboard)
        {
            try
            {
                // Rows that share a Name collapse to the first one in row order, and groups keep
                // the order in which each name first appears. Example: rows (1, Read), (5, Read),
                // (2, Write) give [(1, Read), (2, Write)], so the AccessId kept depends on the
                // order the rows arrive in.
                var query = PermissionBase.GetPermissionAccess(entityId)
                           .AsEnumerable()
                           .Select(row => new
                           {
                               AccessId = int.Parse(row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionAccess.AccessId).ToString()),
                               Name = row.Field<string>(GlobalAppSettings.DBColumns.DB_PermissionAccess.Name)
                           })
                       .GroupBy(x => x.Name)
                       .Select(g => g.FirstOrDefault());

                // ToList runs the deferred parsing and grouping here, inside the try, so a bad row
                // is logged and yields an empty string.
                return _javascriptSerializer.Serialize(query.ToList());
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Error in getting permission access modes", ex, System.Reflection.MethodBase.GetCurrentMethod(), "");
                return string.Empty;
            }
        }
    }
}
