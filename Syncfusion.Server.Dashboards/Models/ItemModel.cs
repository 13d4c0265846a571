using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Publishes and changes the repository's items for the pages, through <see cref="Base.Item.ItemManagement" />.
    /// </summary>
    public partial class ItemModel
    {
        private const string FileStreamKey = "fileStream";
        private const string SourceChangedKey = "isSourceChanged";
        private const string VersionCommentKey = "versionComment";
        private const string DataSourceChangedKey = "isDataSourceChanged";

        public ItemModel()
        {
            ItemManagement = new ItemManagement();
        }

        public ItemManagement ItemManagement { get; set; }

        /// <summary>Adds the item (its name, type, category, description and extension) with the file as its first version.</summary>
        public ItemPublishResult PublishFile(ItemDetail itemDetail, int userId, Stream fileStream)
        {
            return new ItemPublishResult { PublishedItemId = ItemManagement.AddItem(itemDetail, userId, fileStream) };
        }

        /// <summary>
        /// Sets the item's columns from the values (keys are column names; a category id may be
        /// text), and with "isSourceChanged" true adds the "fileStream" file as a new version with
        /// the "versionComment", made by the ModifiedById user ("isDataSourceChanged" is no column).
        /// </summary>
        /// <returns>The status; false with the exception when the change failed.</returns>
        public Result UpdateItem(Dictionary<string, object> values, Guid itemId, ItemType itemType)
        {
            try
            {
                var columns = GlobalAppSettings.DBColumns.DB_Item;
                var fields = values.Where(v => v.Key != FileStreamKey && v.Key != SourceChangedKey && v.Key != VersionCommentKey && v.Key != DataSourceChangedKey).ToDictionary(v => v.Key, v => v.Value);
                if (fields.ContainsKey(columns.ParentId))
                {
                    fields[columns.ParentId] = Guid.Parse(fields[columns.ParentId].ToString());
                }

                fields[columns.ModifiedDate] = DateTime.UtcNow;
                ItemManagement.UpdateItemFields(fields, itemId);
                object isSourceChanged, fileStream, comment;
                values.TryGetValue(VersionCommentKey, out comment);
                if (values.TryGetValue(SourceChangedKey, out isSourceChanged) && Convert.ToBoolean(isSourceChanged) && values.TryGetValue(FileStreamKey, out fileStream))
                {
                    ItemManagement.AddItemVersion(itemId, (Stream)fileStream, Convert.ToInt32(fields[columns.ModifiedById]), comment as string);
                }

                return new Result { Status = true };
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while updating the item", ex, MethodBase.GetCurrentMethod());
                return new Result { Status = false, Exception = ex };
            }
        }

        /// <summary>The categories, by name (descending when the first sort says so).</summary>
        public List<CategoryDetail> GetCategoryDetails(List<SortMethod> sorted)
        {
            var categories = ItemManagement.GetCategories().OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToList();
            if (sorted != null && sorted.Count > 0 && sorted[0].Direction == "descending")
            {
                categories.Reverse();
            }

            return categories;
        }

        /// <summary>Sends the request to the list of all dashboards when its URL names a category that doesn't exist.</summary>
        public void CheckDashboardURL()
        {
            var category = HttpContext.Current.Request.QueryString["category"];
            if (!string.IsNullOrWhiteSpace(category) && GetCategoryDetails(null).All(c => c.Name != category))
            {
                HttpContext.Current.Response.Redirect(VirtualPathUtility.ToAbsolute("~/dashboards") + "?view=all", true);
            }
        }

        /// <summary>The names of the dashboard's data sources (the .syds files of its latest version).</summary>
        public List<string> GetDashboardDataSource(Guid itemId)
        {
            return ItemManagement.GetDashboardDataSourceNames(itemId);
        }

        /// <summary>Adds the tabs of the published dashboard, when it is a multi-tab one, as its child dashboards.</summary>
        /// <param name="itemId">The dashboard.</param>
        /// <param name="itemName">The dashboard's name (its tabs take the names of their folders).</param>
        /// <param name="userId">The publisher.</param>
        public void AddMultiDashboardItems(Guid itemId, string itemName, int userId)
        {
            ItemManagement.AddChildDashboards(itemId, userId);
        }

        /// <summary>Whether an item of the type has the name.</summary>
        public bool IsItemNameExistAlready(string name, ItemType itemType)
        {
            return ItemManagement.GetItemDetailsFromItemName(name, itemType) != null;
        }
    }
}
