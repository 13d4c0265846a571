/*
 * An MVC controller that serves stored dashboards, data sources, widgets and other items, either
 * as file downloads or as the viewer pages that render them. Each action first resolves a target
 * item, by name (with an optional category) or by an id. It then looks up the item's detail and
 * its storage location for a version, which is 0 when none is given. Downloads read the bytes from
 * Azure Blob storage or from the local file system, zipping folders into a per-request temporary
 * file that is deleted afterwards. The viewer actions fill the ViewBag with culture, an encrypted
 * item location, filter parameters, comment state and, for signed-in users, an access token, then
 * return the Index or Widget view.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Collaboration;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Resources.Storage;
using Syncfusion.Server.Dashboards.ActionFilters;
using Syncfusion.Server.Dashboards.Models;
using System.IO.Abstractions;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// The collaborators are public settable properties that the constructor fills with default
    /// implementations. Code that builds the controller can therefore replace the file system,
    /// item, user or comment services afterwards.
    /// </summary>
    public class FileRenderController : BaseController
    {
        /// <summary>
        /// One serializer is shared by every action of a controller instance. It is used to read
        /// the JSON replies of the API calls for comment types and user keys.
        /// </summary>
        private readonly JavaScriptSerializer _javaScriptSerializer = new JavaScriptSerializer();

        /// <summary>
        /// Builds a concrete instance of each service. Nothing here reads the request, so the
        /// properties are usable before any action runs.
        /// </summary>
        public FileRenderController()
        {
            FileSystem = new FileSystem();
            CommentManagement = new CommentManagement();
            ItemManagement = new ItemManagement();
            UserManagement = new UserManagement();
            GlobalSettings = new GlobalAppSettings();
            ZipManager = new ZipManager();
        }

        /// <summary>
        /// File access goes through this abstraction for the existence checks, deletes and byte
        /// reads. Directory creation and path building call System.IO directly.
        /// </summary>
        public IFileSystem FileSystem { get; set; }

        public ICommentManagement CommentManagement { get; set; }

        public IItemManagement ItemManagement { get; set; }

        public IUserManagement UserManagement { get; set; }

        public GlobalAppSettings GlobalSettings { get; set; }

        public ZipManager ZipManager { get; set; }

        /// <summary>
        /// Returns an item as an octet-stream attachment. Dashboards get a .sydx name, data sources
        /// .syds and widgets .sydw; any other type is sent as a zip, or under its stored file name
        /// when it comes from blob storage. A name takes priority over an id. With neither, the
        /// user is sent to the dashboards list, and any failure is logged and answered with the
        /// HTTP 500 error view.
        /// </summary>
        [ItemAccessActionFilter]
        [DownloadActionFilter]
        public ActionResult Download(string name, Guid? id, string version = null, string category = null, string itemType = "dashboard")
        {
            try
            {
                // For blob storage the name and category are re-decoded: their bytes in the system
                // default code page are read again as UTF-8. The lookups below then use the
                // re-decoded text instead of the value bound from the request.
                if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob && name != null)
                {
                    var itemnamebytearray = System.Text.Encoding.Default.GetBytes(name);
                    name = System.Text.Encoding.UTF8.GetString(itemnamebytearray);
                    if (category != null)
                    {
                        var categorynamebytearray = System.Text.Encoding.Default.GetBytes(category);
                        category = System.Text.Encoding.UTF8.GetString(categorynamebytearray);

                    }
                }
                // An empty Guid stays in place only on paths that return before it is used. Every
                // path that continues assigns it from a name lookup or from the id.
                Guid itemId = new Guid();
                if (name != null)
                {
                    // With a category, the category is resolved first and its Id narrows the item
                    // lookup, so names that repeat across categories resolve to the copy in this
                    // one. itemType is parsed case-insensitively, so "Widget" and "widget" both
                    // match, but an unknown text throws and ends in the 500 view.
                    if (category != null)
                    {
                        var categoryItem = ItemManagement.GetItemDetailsFromItemName(category, ItemType.Category);
                        var categoryid = categoryItem.Id;
                        itemId = ItemManagement.GetItemDetailsFromItemName(name, (ItemType)Enum.Parse(typeof(ItemType), itemType, true), categoryid).Id;
                    }
                    else
                    {
                        itemId = ItemManagement.GetItemDetailsFromItemName(name, (ItemType)Enum.Parse(typeof(ItemType), itemType, true)).Id;

                    }
                }
                else if (id != null)
                {
                    itemId = id.Value;
                }
                else
                    return RedirectToAction("Dashboards", "Dashboards");

                // The location is resolved from this detail's own Id and ItemType, not from the
                // itemType argument. The argument only affects how a name is matched.
                var itemDetail = ItemManagement.GetItemDetailsFromItemId(itemId, true);
                var filePath = string.Empty;
                // A missing, blank or non-numeric version leaves intVersion at 0. For example, "3"
                // gives 3 and "abc" gives 0.
                var intVersion = 0;
                if (!string.IsNullOrWhiteSpace(version))
                    int.TryParse(version, out intVersion);

                // With file-system storage this is a local path: a folder for dashboards and
                // widgets, a single file for data sources and other items. With blob storage it is
                // the blob name passed to DownloadToByteArray.
                filePath = ItemManagement.GetItemLocation(itemDetail.Id, itemDetail.ItemType, intVersion);

                if (itemDetail.ItemType == ItemType.Dashboard)
                {
                    // Temporary zips go into a Temporary_Files folder under the items path,
                    // created on first use. The text is appended straight onto GetItemsPath(), so
                    // that path must already end with a separator for the folder to land inside
                    // it.
                    var tempDownloadFileLocation = Path.Combine(new GlobalAppSettings()
                    .GetItemsPath() + "Temporary_Files");

                    if (!Directory.Exists(tempDownloadFileLocation))
                        Directory.CreateDirectory(tempDownloadFileLocation);

                    // The zip name joins the signed-in user's id, the item id and the UTC time to
                    // the second. This keeps downloads by different users or of different items
                    // apart. The cast assumes HttpContext.User is a ServerPrincipal.
                    var downloadFolderTemp = Path.Combine(tempDownloadFileLocation +
                    "\\Item_download_" + ((ServerPrincipal)HttpContext.User).UserId +
                    "_" + itemDetail.Id + "_" + DateTime.UtcNow.ToString("ddMMyyyyhhmmss") + ".zip");

                    // Any leftover file at the same path is removed so that the zip step below
                    // writes a fresh archive.
                    if (FileSystem.File.Exists(downloadFolderTemp))
                        FileSystem.File.Delete(downloadFolderTemp);

                    // Only file-system storage zips the dashboard folder. With blob storage no
                    // temporary file is written and the blob bytes are sent as they are.
                    if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.FileSystem)
                        ZipManager.CreateZipFromDirectory(filePath, downloadFolderTemp);

                    try
                    {
                        byte[] fileDataByte;

                        // The blob client is built fresh from the configured connection string and
                        // container, and the bytes are taken from the Value of its reply.
                        if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                            fileDataByte = (byte[])new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString,
                                GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName).DownloadToByteArray(filePath).Value;
                        else
                            fileDataByte = FileSystem.File.ReadAllBytes(downloadFolderTemp);
                        // The bytes are fully read into memory before the response is built. The
                        // finally block can then delete the temporary zip right after this return
                        // value is formed.
                        return File(fileDataByte, "application/octet-stream", itemDetail.Name + ".sydx");
                    }
                    finally
                    {
                        // Cleanup runs on success and on an exception. A thrown exception still
                        // reaches the outer catch, which logs it and returns the 500 view.
                        if (FileSystem.File.Exists(downloadFolderTemp))
                            FileSystem.File.Delete(downloadFolderTemp);
                    }
                }
                else if (itemDetail.ItemType == ItemType.DataSource)
                {
                    // Data sources are single files, so no zip or temporary file is involved. The
                    // stored bytes are sent under a .syds name.
                    byte[] fileDataByte;
                    if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                        fileDataByte = (byte[])new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString,
                            GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName).DownloadToByteArray(filePath).Value;
                    else
                        fileDataByte = FileSystem.File.ReadAllBytes(filePath);

                    return File(fileDataByte, "application/octet-stream", itemDetail.Name + ".syds");
                }
                else if (itemDetail.ItemType == ItemType.Widget)
                {
                    // Widgets follow the same temporary-zip flow as dashboards and differ only in
                    // the .sydw extension.
                    var tempDownloadFileLocation = Path.Combine(new GlobalAppSettings()
                    .GetItemsPath() + "Temporary_Files");

                    if (!Directory.Exists(tempDownloadFileLocation))
                        Directory.CreateDirectory(tempDownloadFileLocation);

                    var downloadFolderTemp = Path.Combine(tempDownloadFileLocation +
                    "\\Item_download_" + ((ServerPrincipal)HttpContext.User).UserId +
                    "_" + itemDetail.Id + "_" + DateTime.UtcNow.ToString("ddMMyyyyhhmmss") + ".zip");

                    if (FileSystem.File.Exists(downloadFolderTemp))
                        FileSystem.File.Delete(downloadFolderTemp);

                    if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.FileSystem)
                        ZipManager.CreateZipFromDirectory(filePath, downloadFolderTemp);

                    try
                    {
                        byte[] fileDataByte;

                        if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                            fileDataByte = (byte[])new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString,
                                GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName).DownloadToByteArray(filePath).Value;
                        else
                            fileDataByte = FileSystem.File.ReadAllBytes(downloadFolderTemp);

                        return File(fileDataByte, "application/octet-stream", itemDetail.Name + ".sydw");
                    }
                    finally
                    {
                        if (FileSystem.File.Exists(downloadFolderTemp))
                            FileSystem.File.Delete(downloadFolderTemp);
                    }
                }
                else
                {
                    // Any other item type is zipped from a single file rather than a folder when
                    // it comes from local storage.
                    var tempDownloadFileLocation = Path.Combine(new GlobalAppSettings()
                    .GetItemsPath() + "Temporary_Files");

                    if (!Directory.Exists(tempDownloadFileLocation))
                        Directory.CreateDirectory(tempDownloadFileLocation);

                    var downloadFolderTemp = Path.Combine(tempDownloadFileLocation +
                    "\\Item_download_" + ((ServerPrincipal)HttpContext.User).UserId + "_" + itemDetail.Id + "_" + DateTime.UtcNow.ToString("ddMMyyyyhhmmss") + ".zip");

                    if (FileSystem.File.Exists(downloadFolderTemp))
                        FileSystem.File.Delete(downloadFolderTemp);

                    try
                    {
                        // Blob content is returned unzipped under the blob path's file name. The
                        // finally block still runs, but finds no temporary file to delete.
                        if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                        {
                            byte[] fileDataByte = (byte[])new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString,
                                GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName).DownloadToByteArray(filePath).Value;
                            return File(fileDataByte, "application/octet-stream", Path.GetFileName(filePath));
                        }
                        // Local items are packed into a one-file zip, read back and sent under the
                        // item name plus .zip.
                        ZipManager.CreateZipFromFile(filePath, downloadFolderTemp);
                        var fileDataByte1 = FileSystem.File.ReadAllBytes(downloadFolderTemp);
                        return File(fileDataByte1, "application/octet-stream", itemDetail.Name + ".zip");
                    }
                    catch (Exception fileException)
                    {
                        // Failures in this branch are logged with their own message and answered
                        // here. They therefore never reach the outer catch of the method.
                        LogExtension.LogError("Error occured while download the file item", fileException, MethodBase.GetCurrentMethod(), AppResource.DashboardsExceptionLogName);
                        return View("../Error/HttpError500");
                    }
                    finally
                    {
                        if (FileSystem.File.Exists(downloadFolderTemp))
                            FileSystem.File.Delete(downloadFolderTemp);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches lookup and parse failures from every branch, such as an unknown
                // itemType, a name that resolves to no item, or errors thrown by the dashboard,
                // data source and widget branches.
                LogExtension.LogError("Error occured while download the item", ex, MethodBase.GetCurrentMethod(), AppResource.DashboardsExceptionLogName);
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        /// Renders a dashboard in the viewer. The item is resolved by category and name, or by id.
        /// Its clone and, for multi-dashboards, its child views and tabs are worked out, and the
        /// ViewBag is filled with culture, favorite state, filters, comment markers and an access
        /// token. The same view serves single and multi-dashboards.
        /// </summary>
        [ItemAccessActionFilter]
        public ActionResult Index(string category, string dashboard, Guid? id, string version, string tab)
        {
            var token = string.Empty;

            // A "view" parameter without a "viewid" is sent back to the dashboards list, carrying
            // the category, dashboard and view so that the list can open the saved view.
            if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["view"]) && string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["viewid"]))
                return RedirectToAction("Dashboards", "Dashboards", new { category, dashboard, view = HttpContext.Request.QueryString["view"] });
            try
            {
                // The raw names are kept so that they can be used for a second lookup if the
                // re-decoded blob-storage names find nothing.
                var dashboardname = dashboard;
                var categoryname = category;
                // Re-decoding happens only for blob storage and only when both names are given and
                // no id is, which is the only case where the names are used for the lookup.
                if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob && id == null && dashboard != null && category != null)
                {
                    var itemnamebytearray = System.Text.Encoding.Default.GetBytes(dashboard);
                    dashboard = System.Text.Encoding.UTF8.GetString(itemnamebytearray);
                    var categorynamebytearray = System.Text.Encoding.Default.GetBytes(category);
                    category = System.Text.Encoding.UTF8.GetString(categorynamebytearray);
                }
                var tabDetail = new ItemDetail();
                var designerTabDetail = new ItemDetail();
                var item = new ItemDetail();
                // Category plus name takes priority over the id. When both are missing the user is
                // sent to the dashboards list. For example, if a re-decoded name returns null, the
                // lookup is tried again with the name as it was bound.
                if (dashboard != null && category != null)
                {
                    item = ItemManagement.GetItemIdWithName(dashboard, category, true);
                    if (item == null)
                        item = ItemManagement.GetItemIdWithName(dashboardname, categoryname, true);
                }
                else if (id != null)
                    item = ItemManagement.GetItemDetailsFromItemId(id.Value, true);
                else
                    return RedirectToAction("Dashboards", "Dashboards");

                // Rendering state is taken from the clone of the dashboard, while favorites and
                // the stored location use the item itself. Value assumes a clone exists; a null
                // result throws and ends in the 500 view.
                var cloneItemId = ItemManagement.GetCloneOfItem(item.Id).Value;
                bool isMultiDashboard = ItemManagement.IsMultiDashboard(cloneItemId);
                var currentView = new DashboardItem();
                var designerInfo = new DashboardItem();
                var associatedView = new Guid();

                // For a multi-dashboard the first child of the clone gives the default view and
                // its designer id. The first child of the item gives the designer info used for
                // favorites. A single dashboard is its own associated view.
                if (isMultiDashboard)
                {
                    currentView = ItemManagement.GetAllChildDashboardDetail(cloneItemId).FirstOrDefault();
                    designerInfo = ItemManagement.GetAllChildDashboardDetail(item.Id).FirstOrDefault();
                    associatedView = currentView.DesignerId;
                    ViewBag.ParentId = item.Id;
                }
                else
                    associatedView = item.Id;

                // A named tab is looked up twice by name: under the clone, for rendering and
                // comments, and under the item, for favorites. The clone id then switches to the
                // tab. ChildDesignerId is set only when the tab is a child dashboard, and
                // Guid.Empty otherwise.
                if (!string.IsNullOrWhiteSpace(tab))
                {
                    tabDetail = ItemManagement.GetItemIdFromItemName(tab, null, cloneItemId);
                    designerTabDetail = ItemManagement.GetItemIdFromItemName(tab, null, item.Id);
                    ViewBag.ChildDesignerId = ItemManagement.IsChildDashboard(tabDetail.Id) ? ItemManagement.GetChildDashboardDetail(tabDetail.Id).DesignerId : Guid.Empty;
                    ViewBag.ItemId = item.Id;
                    cloneItemId = tabDetail.Id;
                }

                ViewBag.IsMultiDashboard = isMultiDashboard;
                DataResponse dataResponse = new DataResponse();

                // Signed-in users get their own language preference and favorite state. Anonymous
                // users get the system-wide Language setting and no favorite check, so
                // dataResponse stays new.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var userId = ((ServerPrincipal)HttpContext.User).UserId;
                    ViewBag.Culture = UserManagement.GetUserPreferenceDetails(userId).LanguageSettings.Language;
                    if (isMultiDashboard)
                    {
                        // With a tab, favorites are checked against the tab found under the item.
                        // Without one they are checked against the item's first child dashboard,
                        // while ChildId records the clone-side id being shown.
                        Guid itemIdValue = !string.IsNullOrWhiteSpace(tab) ? tabDetail.Id : currentView.DashboardId;
                        ViewBag.ChildId = itemIdValue;
                        Guid dashValue = !string.IsNullOrWhiteSpace(tab) ? designerTabDetail.Id : designerInfo.DashboardId;
                        dataResponse = ItemManagement.CheckFavoriteItem(userId, dashValue);
                    }
                    else
                        dataResponse = ItemManagement.CheckFavoriteItem(userId, item.Id);
                }
                else
                {
                    // Reads the system settings table and keeps the row whose Key is exactly
                    // "Language". If no such row exists, culture is null and the next line throws,
                    // which leads to the 500 view.
                    var culture = (from row in GlobalSettings.GetSystemSettings().DataTable.AsEnumerable()
                                   select new
                                   {
                                       Key = row.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                       Value = row.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                       ModifiedDate = row.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                                   }).Where(setting => setting.Key == "Language").FirstOrDefault();
                    ViewBag.Culture = culture.Value;
                }
                // Public state is passed as the lower-case text "true" or "false" rather than a
                // bool.
                ViewBag.IsPublic = item.IsPublic.ToString().ToLower();
                ViewBag.ItemName = item.Name;
                ViewBag.ItemDescription = item.Description;
                // Only a null version is skipped. A blank or non-numeric value fails TryParse and
                // leaves 0.
                var intVersion = 0;
                if (version != null)
                    int.TryParse(version, out intVersion);
                // With blob storage the location becomes a full URI of storage address, container
                // and blob name. Otherwise it is the local path. It is always resolved as a
                // dashboard location for the item itself, not the clone or tab.
                string filepath = GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob
                    ? GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/"
                    + ItemManagement.GetItemLocation(item.Id, ItemType.Dashboard, intVersion) :
                    ItemManagement.GetItemLocation(item.Id, ItemType.Dashboard, intVersion);

                // The location is handed to the view only in encrypted form, using a 128-bit key
                // length.
                ViewBag.ItemLocation = TokenCryptography.DoEncryption(filepath, EncryptionKeyLength.Bit128);
                // This replaces any ItemId set in the tab branch with the associated view: the
                // first child's designer for multi-dashboards, or the item id for single ones.
                ViewBag.ItemId = associatedView;
                ViewBag.ViewId = null;
                // A viewid overrides the designer for a multi-dashboard with the child that owns
                // that view. For signed-in users it also re-checks favorites against that child's
                // dashboard. Guid.Parse throws on a malformed viewid.
                if (HttpContext.Request.QueryString != null && HttpContext.Request.QueryString.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["viewid"]))
                    {
                        ViewBag.ViewId = HttpContext.Request.QueryString["viewid"];
                        if (isMultiDashboard)
                        {
                            var dbItem = ItemManagement.GetChildByViewId(Guid.Parse(HttpContext.Request.QueryString["viewid"]));
                            ViewBag.ChildDesignerId = dbItem.DesignerId;
                            ViewBag.ItemId = dbItem.DesignerId;

                            if (HttpContext.User.Identity.IsAuthenticated)
                            {
                                var userId = ((ServerPrincipal)HttpContext.User).UserId;
                                dataResponse = ItemManagement.CheckFavoriteItem(userId, dbItem.DashboardId);
                            }
                        }
                    }
                }
                // Favorite is true only when the check succeeded and its Value is true, so
                // anonymous requests and failed checks both give false.
                ViewBag.IsFavorite = dataResponse.Success ? (bool)dataResponse.Value : false;
                ViewBag.Version = intVersion;
                ViewBag.itemDetail = item;

                // Builds the filter string from the raw query. Each key=value pair is kept except
                // those whose key is id, version, comment or tab (compared lower-case), those with
                // an empty key or value, and those without '='. For example,
                // "?id=5&Region=East&tab=Sales&x=" becomes "Region=East&" and is trimmed below to
                // "Region=East".
                string queryString = System.String.Empty;
                if (Request.Url != null && !System.String.IsNullOrWhiteSpace(Request.Url.Query))
                {
                    List<string> parameterlist = Request.Url.Query.Substring(1).Split('&').ToList();
                    List<string> keyValue = new List<string>();
                    foreach (var data in parameterlist)
                    {
                        if (data.IndexOf('=') != -1)
                        {
                            keyValue = data.Split('=').ToList();
                            var strKey = keyValue[0].ToLower();
                            // Only the text between the first and second '=' is kept as the value,
                            // so "a=b=c" is added as "a=b".
                            if (strKey != "id" && strKey != "version" && !string.IsNullOrEmpty(strKey) && strKey != "comment" && strKey != "tab" && !string.IsNullOrEmpty(keyValue[1]))
                            {
                                queryString = queryString + keyValue[0] + "=" + keyValue[1] + "&";
                            }
                        }
                    }
                }
                // The base URL is scheme, host and port with no trailing slash, so the view can
                // append paths that start with '/'.
                if (HttpContext.Request.Url != null)
                {
                    ViewBag.BaseUrl = new UriBuilder(HttpContext.Request.Url.Scheme, HttpContext.Request.Url.Host,
                    HttpContext.Request.Url.Port).ToString().TrimEnd('/');

                    // When a comment id is given, the comment API reports which item type and item
                    // it belongs to, so the view can open the right thread. Convert.ToInt32 throws
                    // on a non-numeric value, which leads to the 500 view.
                    var commentValue = HttpUtility.ParseQueryString(HttpContext.Request.Url.Query)["comment"];
                    if (commentValue != null)
                    {
                        var comment = Convert.ToInt32(commentValue);
                        var commentRequest = new CommentRequest() { CommentId = comment, CurrentDate = DateTime.UtcNow };
                        var commentResponse = _javaScriptSerializer.Deserialize<CommentResponse>(ApiHandler.WebClientApiRequest(commentRequest, "/api/comments/get-item-type-by-id"));
                        ViewBag.ItemType = commentResponse.ItemType;
                        ViewBag.DataItemId = commentResponse.ItemId;
                    }
                }
                // Drops the trailing '&' left by the loop. An empty result is kept as it is.
                queryString = !string.IsNullOrWhiteSpace(queryString) ? queryString.Substring(0, queryString.Length - 1) : queryString;
                // Values are URL-decoded and then escaped for a JavaScript string literal, because
                // the view embeds the filter in script.
                ViewBag.FilterQuery = HttpUtility.JavaScriptStringEncode(Server.UrlDecode(queryString));
                // A multi-dashboard without a tab counts comments on its default child view rather
                // than on the parent clone.
                if (isMultiDashboard && string.IsNullOrWhiteSpace(tab))
                    cloneItemId = currentView.DashboardId;


                if (HttpContext.Request.QueryString != null && HttpContext.Request.QueryString.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["comment"]))
                    {
                        if (isMultiDashboard)
                        {
                            // For a comment on a multi-dashboard, the owning child is found. When
                            // the commented item is not itself a dashboard, its CategoryId is
                            // taken as the parent dashboard. That child's designer and dashboard
                            // then replace the current ones, so the commented tab is shown.
                            var commentResponse = (new CommentManagement().GetItemTypeByCommentId(int.Parse(HttpContext.Request.QueryString["comment"])));
                            var itemDetail = ItemManagement.GetItemDetailsFromItemId(commentResponse.ItemId, false);
                            var itemManagement = new ItemManagement();
                            var commentedDashboardId = itemDetail.ItemType != ItemType.Dashboard ? itemDetail.CategoryId.Value : itemDetail.Id;
                            var childDesignerId = itemManagement.GetChildDashboardDesignerId(commentedDashboardId);
                            ViewBag.ChildDesignerId = childDesignerId;
                            ViewBag.ItemId = childDesignerId;
                            cloneItemId = itemDetail.ItemType != ItemType.Dashboard ? itemDetail.CategoryId.Value : itemDetail.Id;
                        }
                    }
                }

                // Comment counts of the chosen dashboard and its widgets are fetched together.
                // Rows for the dashboard itself set IsDashboardCommented, and the rest list the
                // widgets that have active comments.
                var commentResponseDetail = CommentManagement.GetCommentsCountOfItem(cloneItemId, ItemType.Dashboard);
                ViewBag.IsDashboardCommented = (commentResponseDetail.ToList().Where(x => x.ItemId == cloneItemId && x.ActiveCommentsCount > 0).ToList().Count > 0).ToString().ToLower();
                // Produces a quoted, comma-separated id list for the view. For example, ids A and
                // B give "A","B" with the quotes included, and no ids give just two quote
                // characters.
                ViewBag.CommentedWidgets = string.Format(
                @"""{0}""", string.Join("\",\"", commentResponseDetail.ToList().Where(x => x.ItemId != cloneItemId && x.ActiveCommentsCount > 0).ToList().Select(x => x.ItemId)));

                // The machine key's decryption and validation keys are sent with the user id so
                // that the user-key API can issue a token. Anonymous users get an empty token.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                    var userToken = new UserToken()
                    {
                        DecryptionKey = machineKeySection.DecryptionKey,
                        ValidationKey = machineKeySection.ValidationKey,
                        UserId = Convert.ToString(((ServerPrincipal)HttpContext.User).UserId)
                    };
                    // A token is requested when the item is not public, or is public while the
                    // system setting for public items is off. A signed-in user viewing a public
                    // item with that setting on gets no AccessToken entry at all.
                    if (item.IsPublic != true || (item.IsPublic && !GlobalAppSettings.SystemSettings.IsMarkItemsPublic))
                    {
                        var tokenResponse = _javaScriptSerializer.Deserialize<ApiServiceResponse>(ApiHandler.WebClientApiRequest(userToken, "/api/get-user-key"));
                        if (tokenResponse != null)
                        {
                            // The API's Token field is itself JSON, and only its access_token
                            // property is passed to the view.
                            Newtonsoft.Json.Linq.JObject jObject = Newtonsoft.Json.Linq.JObject.Parse(tokenResponse.Token);
                            ViewBag.AccessToken = jObject["access_token"];
                        }
                        else
                            ViewBag.AccessToken = token;
                    }
                }
                else
                {
                    ViewBag.AccessToken = token;
                }

                return View("Index");
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error occured in index while rendering dashboard.", ex, MethodBase.GetCurrentMethod(), AppResource.DashboardsExceptionLogName);
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        /// Renders a single widget in the viewer. It resolves the widget by name or id, passes its
        /// encrypted location, filters, culture, comment flag and, for non-public widgets, a user
        /// token to the Widget view. Unlike Index there are no clone, tab or multi-dashboard steps.
        /// </summary>
        [ItemAccessActionFilter]
        public ActionResult Widgets(string name, Guid? id, string version)
        {
            var token = string.Empty;
            try
            {
                var widgetname = name;
                // As in Download, blob-storage names are re-decoded from the default code page as
                // UTF-8. The raw name is kept for a retry.
                if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob && name != null)
                {
                    var itemnamebytearray = System.Text.Encoding.Default.GetBytes(name);
                    name = System.Text.Encoding.UTF8.GetString(itemnamebytearray);
                }
                var itemId = new Guid();
                if (name != null)
                {
                    // If the lookup with the re-decoded name throws, it is tried again with the
                    // name as it was bound. A second failure reaches the outer catch and the 500
                    // view.
                    try
                    {
                        itemId = ItemManagement.GetItemDetailsFromItemName(name, ItemType.Widget).Id;
                    }
                    catch
                    {
                        itemId = ItemManagement.GetItemDetailsFromItemName(widgetname, ItemType.Widget).Id;
                    }
                }
                else if (id != null)
                    itemId = id.Value;
                else
                    return RedirectToAction("Widgets", "Widgets");

                // The name lookup and this detail lookup are separate steps. The first yields only
                // an id; this one returns the name, description and public flag used below.
                var itemDetail = ItemManagement.GetItemDetailsFromItemId(itemId, true);
                ViewBag.ItemName = itemDetail.Name;
                ViewBag.ItemDescription = itemDetail.Description;
                var intVersion = 0;
                if (version != null)
                    int.TryParse(version, out intVersion);

                // Built as in Index, but located as a widget from the resolved itemId and the
                // parsed version, which is 0 when missing or non-numeric.
                var filePath = GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob
                    ? GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/"
                    + ItemManagement.GetItemLocation(itemId, ItemType.Widget, intVersion) :
                    ItemManagement.GetItemLocation(itemId, ItemType.Widget, intVersion);

                ViewBag.ItemLocation = TokenCryptography.DoEncryption(filePath, EncryptionKeyLength.Bit128);

                ViewBag.ItemId = itemId;
                ViewBag.itemDetail = itemDetail;
                string queryString = System.String.Empty;

                // Uses the same filter rules as Index, except that tab is not excluded here. The
                // result is trimmed of its trailing '&' but passed to the view without
                // URL-decoding or script escaping.
                if (Request.Url != null && !System.String.IsNullOrWhiteSpace(Request.Url.Query))
                {
                    List<string> parameterlist = Request.Url.Query.Substring(1).Split('&').ToList();
                    List<string> keyValue = new List<string>();
                    foreach (var data in parameterlist)
                    {
                        if (data.IndexOf('=') != -1)
                        {
                            keyValue = data.Split('=').ToList();
                            if (keyValue[0].ToLower() != "id" && keyValue[0].ToLower() != "version" && keyValue[0].ToLower() != "comment" && !string.IsNullOrEmpty(keyValue[0]) && !string.IsNullOrEmpty(keyValue[1]))
                            {
                                queryString = queryString + keyValue[0] + "=" + keyValue[1] + "&";
                            }
                        }

                    }
                }

                if (HttpContext.Request.Url != null)
                    ViewBag.BaseUrl = new UriBuilder(HttpContext.Request.Url.Scheme, HttpContext.Request.Url.Host,
                    HttpContext.Request.Url.Port).ToString().TrimEnd('/');

                queryString = !string.IsNullOrWhiteSpace(queryString) ? queryString.Substring(0, queryString.Length - 1) : queryString;
                ViewBag.FilterQuery = queryString;

                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var userId = ((ServerPrincipal)HttpContext.User).UserId;
                    ViewBag.Culture = UserManagement.GetUserPreferenceDetails(userId).LanguageSettings.Language;
                }
                else
                {
                    var culture = (from row in GlobalSettings.GetSystemSettings().DataTable.AsEnumerable()
                                   select new
                                   {
                                       Key = row.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                       Value = row.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                       ModifiedDate = row.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate)
                                   }).Where(setting => setting.Key == "Language").FirstOrDefault();
                    ViewBag.Culture = culture.Value;
                }

                // Only comments on this widget's own id set the flag, which is passed as the
                // lower-case text "true" or "false".
                var commentResponseDetail = CommentManagement.GetCommentsCountOfItem(itemId, ItemType.Widget);
                ViewBag.isWidgetCommented = (commentResponseDetail.ToList().Where(x => x.ItemId == itemId && x.ActiveCommentsCount > 0).ToList().Count > 0).ToString().ToLower();
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                    var userToken = new UserToken()
                    {
                        DecryptionKey = machineKeySection.DecryptionKey,
                        ValidationKey = machineKeySection.ValidationKey,
                        UserId = Convert.ToString(((ServerPrincipal)HttpContext.User).UserId)
                    };
                    // Unlike Index, only the widget's own public flag decides whether a token is
                    // requested. A signed-in user viewing a public widget gets no AccessToken
                    // entry.
                    if (itemDetail.IsPublic != true)
                    {
                        var tokenResponse = _javaScriptSerializer.Deserialize<ApiServiceResponse>(ApiHandler.WebClientApiRequest(userToken, "/api/get-user-key"));
                        if (tokenResponse != null)
                        {
                            Newtonsoft.Json.Linq.JObject jObject = Newtonsoft.Json.Linq.JObject.Parse(tokenResponse.Token);
                            ViewBag.AccessToken = jObject["access_token"];
                        }
                        else
                            ViewBag.AccessToken = token;
                    }
                }
                else
                    ViewBag.AccessToken = token;

                return View("Widget");
            }
            catch (Exception ex)
            {
                // Any failure, from an unresolved widget to a missing Language setting or a
                // malformed token reply, is logged and shown as the HTTP 500 view.
                LogExtension.LogError("Error occured while rendering the widgets", ex, MethodBase.GetCurrentMethod(), AppResource.DashboardsExceptionLogName);
                return View("../Error/HttpError500");
            }
        }
    }
}
