/*
 * Serves the signed-in user's data source pages as MVC actions. These render the upload dialog,
 * publish an uploaded file as a new data source item with Manage permission for the uploader,
 * apply posted edits to an existing item, load one item for editing, and return a paged, filtered
 * list as JSON. Each action reads the caller's user id by casting the current principal to
 * ServerPrincipal, then passes the work to the item model and item-management helpers held in
 * fields. Most failures are logged and turned into a fallback view or empty JSON rather than
 * rethrown, and ViewBag.IsSuccess reports the outcome to the views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Dashboards.Models;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// Class for managing datasources in the dashboard
    /// </summary>
    [Authorize]
    public class DataSourcesController : BaseController
    {
        #region "Member variables"

        /// <summary>
        /// Created along with the controller and used by the actions below: _item publishes and
        /// updates files, _itemManagement answers access and item queries, and _permissionBase
        /// writes permission entries.
        /// </summary>
        private readonly ItemModel _item = new ItemModel();
        private readonly IItemManagement _itemManagement = new ItemManagement();
        private readonly PermissionSet _permissionBase = new PermissionSet();

        #endregion

        #region Actions

        /// <summary>
        /// Action method for getting the upload pop up of a datasource
        /// </summary>
        public ActionResult AddDataSource()
        {
            // Declared before the try so the catch can still render the partial, with an empty
            // list if the category lookup threw.
            var categories = new List<ItemDetail>();
            try
            {
                categories =
                    _itemManagement.CreateAccessCategoriesOfItem(
                        ((ServerPrincipal) HttpContext.User).UserId, ItemType.Dashboard);
                var itemTypeCreateAccessItems =
                    _itemManagement.GetItemTypesWithCreateAccess(
                        ((ServerPrincipal) HttpContext.User).UserId);
                // Create access stays false when the map is null or has no DataSource entry, and
                // that case also sets IsSuccess to false.
                var create = false;
                if (itemTypeCreateAccessItems != null && itemTypeCreateAccessItems.ContainsKey(ItemType.DataSource))
                    create = itemTypeCreateAccessItems[ItemType.DataSource];
                else
                    ViewBag.IsSuccess = false;
                ViewBag.CreateAccess = create;
                return PartialView("_AddDataSource", categories);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in adding datasource", ex, MethodBase.GetCurrentMethod(), "");
                return PartialView("_AddDataSource", categories);
            }
        }

        /// <summary>
        /// Action method for uploading a datasource
        /// </summary>
        /// <param name="dataSourceName">datasource name</param>
        /// <param name="description">datasource description</param>
        [HttpPost]
        public ActionResult AddDataSource(string dataSourceName, string description = null)
        {
            try
            {
                // Used as is when the request carries no files, so a named data source with no
                // upload is published with an empty stream.
                Stream fileStream = new MemoryStream();
                var itemDetail = new ItemDetail
                {
                    Name = dataSourceName,
                    Description = description != null ? description.Replace(Environment.NewLine, string.Empty) : null
                };

                // With an empty or null name nothing is published or granted, the ItemId and
                // DataSourceName view data stay unset, and IsSuccess ends up false.
                if (!string.IsNullOrEmpty(dataSourceName))
                {
                    // Each non-null file overwrites the stream and extension, so with several
                    // uploads only the last one is published.
                    for (var i = 0; i < HttpContext.Request.Files.Count; i++)
                    {
                        var file = HttpContext.Request.Files[i];
                        if (file == null) continue;
                        fileStream = file.InputStream;
                        itemDetail.Extension = Path.GetExtension(file.FileName);
                    }
                    itemDetail.ItemType = ItemType.DataSource;
                    // PublishFile returns the id of the new item, which the permission entry and
                    // the view data below depend on.
                    var itemResponse = _item.PublishFile(itemDetail,
                        ((ServerPrincipal) HttpContext.User).UserId, fileStream);
                    // Gives the uploading user Manage access to the item just published.
                    var addAccess = new Permission
                    {
                        IsUserPermission = true,
                        ItemId = itemResponse.PublishedItemId,
                        PermissionAccess = PermissionAccess.Manage,
                        PermissionEntity = PermissionEntity.UserNameAccess,
                        TargetId = ((ServerPrincipal) HttpContext.User).UserId
                    };
                    _permissionBase.AddPermissionToUser(addAccess);
                    ViewData["ItemId"] = itemResponse.PublishedItemId;
                    ViewData["DataSourceName"] = itemDetail.Name;
                }
                ViewBag.IsSuccess = !string.IsNullOrEmpty(dataSourceName);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error occured while adding datasource", ex, MethodBase.GetCurrentMethod(), "");
                // Resets the view data so the view reads an empty id and name after a failure
                // instead of missing entries.
                ViewData["ItemId"] = Guid.Empty;
                ViewData["DataSourceName"] = string.Empty;
                ViewBag.IsSuccess = false;
            }
            return View("_AddDataSource");
        }

        /// <summary>
        /// Action method for the DataSources page
        /// </summary>
        /// <param name="userName">userName is the identification for a person logged in</param>
        public ActionResult DataSources(string userName)
        {
            try
            {
                // Maps each item type to whether the user may create it, so the page can offer its
                // add options.
                ViewBag.ItemAddOptions =
                    _itemManagement.GetItemTypesWithCreateAccess(
                        ((ServerPrincipal) HttpContext.User).UserId);
                return View();
            }
            catch (ApiException ex)
            {
                LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), "");
                // Only ApiException is handled here; on that path the page gets an empty map and
                // offers no add options.
                ViewBag.ItemAddOptions = new Dictionary<ItemType, bool>();
                return View();
            }
        }

        /// <summary>
        /// Action method for editing datasources
        /// </summary>
        [HttpPost]
        public ActionResult EditDataSource()
        {
            try
            {
                // The modifier's id is sent on every update, whatever else changed.
                var updatedValues = new Dictionary<string, object>
                {
                    {GlobalAppSettings.DBColumns.DB_Item.ModifiedById,((ServerPrincipal) HttpContext.User).UserId}
                };
                // A missing or non-boolean flag makes bool.Parse throw, and the catch turns that
                // into IsSuccess false.
                if (bool.Parse(Request["IsSourceChanged"]))
                {
                    Stream fileStream = new MemoryStream();
                    var extension = string.Empty;
                    for (var i = 0; i < HttpContext.Request.Files.Count; i++)
                    {
                        var file = HttpContext.Request.Files[i];
                        if (file == null) continue;
                        fileStream = file.InputStream;
                        extension = Path.GetExtension(file.FileName);
                        // The Extension column is only sent when the uploaded file name has a
                        // non-blank extension.
                        if (!string.IsNullOrWhiteSpace(extension))
                            updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.Extension, extension);
                    }
                    // Stored under a plain key next to the column values; it stays an empty stream
                    // if no file was posted.
                    updatedValues.Add("fileStream", fileStream);
                }
                if (bool.Parse(Request["IsNameChanged"]))
                    updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.Name, Request["Name"]);
                if (bool.Parse(Request["IsDescriptionChanged"]))
                    updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.Description,
                        Request["Description"].Replace(Environment.NewLine, string.Empty));
                // Passed on as the raw request string, not the parsed bool.
                updatedValues.Add("isSourceChanged", Request["IsSourceChanged"]);
                // The version comment is only included when the source changed.
                if (Convert.ToBoolean(Request["isSourceChanged"]))
                    updatedValues.Add("versionComment", Request["versionComment"]);
                // new Guid throws on a missing or malformed itemId, which also ends in IsSuccess
                // false.
                var response = _item.UpdateItem(updatedValues, new Guid(Request["itemId"]), ItemType.DataSource);
                ViewBag.IsSuccess = response.Status;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while saving selectd active directory groups", ex, MethodBase.GetCurrentMethod(), "");
                ViewBag.IsSuccess = false;
            }
            return View("_EditDataSource");
        }

        /// <summary>
        /// Action method for getting the details of a datasource
        /// </summary>
        public ActionResult GetDataSourceDetails()
        {
            try
            {
                // The file name is not part of the returned details, so it is looked up by id and
                // item type and set afterwards.
                var itemdetail = _itemManagement.GetItemDetailsFromItemId(Guid.Parse(Request["itemId"]), true);
                itemdetail.FileName = _itemManagement.GetFileName(itemdetail.Id, itemdetail.ItemType);
                ViewData["itemdetail"] = itemdetail;
                ViewBag.IsSuccess = false;
            }
            catch (ApiException ex)
            {
                LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), "");
                // Only ApiException is caught; on that path the edit view receives an empty
                // ItemDetail. Other exceptions propagate.
                ViewData["itemdetail"] = new ItemDetail();
                ViewBag.IsSuccess = false;
            }
            return View("_EditDataSource");
        }

        /// <summary>
        /// Action method for getting datasources
        /// </summary>
        /// <param name="searchKey">search key to filter data source</param>
        /// <param name="skip">skip value for paging</param>
        /// <param name="take">take value for paging</param>
        /// <param name="sorted">collection of sorted objects</param>
        /// <param name="filterCollection">collection of filtered objects</param>
        /// <returns>Json object containing datasources</returns>
        public JsonResult GetItems(string searchKey, int? skip, int? take, List<SortMethod> sorted,
            List<FilterMethod> filterCollection)
        {
            try
            {
                // Null skip and take are passed through unchanged. The result and the total count
                // come back together, so the grid can page.
                var entityData = _itemManagement.GetItems(((ServerPrincipal) HttpContext.User).UserId,
                    ItemType.DataSource, sorted, filterCollection, searchKey,
                    skip, take, default(Guid?), false, false, true,
                    true);
                // Json is called without a request-behavior argument, so under the MVC default
                // this result is refused for GET requests.
                return Json(new {result = entityData.Result, count = entityData.Count});
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in getting datasources", ex, MethodBase.GetCurrentMethod(), "");
                // On failure the caller still gets the same shape, an empty result with count 0.
                var result = new List<ItemDetail>();
                return Json(new {result, count = result.Count});
            }
        }

        #endregion
    }
}
