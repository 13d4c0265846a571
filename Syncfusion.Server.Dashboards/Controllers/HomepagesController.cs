/*
 * Serves the browser's per-user homepage features: creating, renaming, duplicating and deleting
 * homepages, changing their column layout, pinning, moving and unpinning widgets or dashboards,
 * choosing a default homepage, and previewing dashboards. Each action reads the signed-in user's
 * id from HttpContext.User and hands the storage work to ItemManagement or UserManagement, which
 * the constructor creates and the public setters can replace. Most JSON actions catch ApiException
 * and any other exception, log them, and return false, an empty detail or a failed DataResponse
 * instead of throwing. The Homepages view action fills ViewBag with the user's homepages and picks
 * one to show: the one named in the URL, else the user's default.
 */
using System;
using System.Web.Mvc;
using Syncfusion.Server.Base.Logger;
using System.Collections.Generic;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using System.Linq;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Resources.Storage;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user. The actions get the user id with an `as` cast to
    /// ServerPrincipal, so they assume the principal is of that type; otherwise the cast gives null
    /// and reading UserId throws.
    /// </summary>
    [Authorize]
    public class HomepagesController : BaseController
    {
        /// <summary>
        /// Creates the default implementations of both services. Because the properties have public
        /// setters, other implementations can be assigned after construction.
        /// </summary>
        public HomepagesController()
        {
            this.ItemManagement = new ItemManagement();
            this.UserManagement = new UserManagement();
        }

        public IItemManagement ItemManagement { get; set; }

        public IUserManagement UserManagement { get; set; }

        /// <summary>
        /// Creates an empty homepage for the current user and can also make it the default.
        /// isDashboardHomepage picks the stored item type string, Dashboard or Widget, and the JSON
        /// reply carries the Result status and the new homepage's id.
        /// </summary>
        public JsonResult AddHomepage(string homepageName, bool checkedStatus = false, bool isDashboardHomepage = false, bool? isTwoColumn = false)
        {
            Result result = new Result();
            try
            {
                int userId = (HttpContext.User as ServerPrincipal).UserId;
                // Only an explicit true picks two columns. A null or false isTwoColumn fails the
                // `== true` test, so the seed XML gets Layout "111" and three empty Column
                // elements. The Layout value has one digit per Column element.
                string emptyData = isTwoColumn == true ? "<HomepageInfo Layout=\"11\"><Column /><Column /></HomepageInfo>" : "<HomepageInfo Layout=\"111\"><Column /><Column /><Column /></HomepageInfo>";
                result = ItemManagement.AddHomepage(homepageName, userId, emptyData, isDashboardHomepage ? ItemType.Dashboard.ToString() : ItemType.Widget.ToString());
                // The new id is parsed from ReturnValue. If ReturnValue is null or not a Guid
                // string, this throws and the general catch logs it. The homepage may already
                // exist at that point, but it is not made the default.
                var homepageItemId = new Guid(result.ReturnValue.ToString());
                if (checkedStatus)
                {
                    // Runs after the homepage exists, because the default must point at the id
                    // that AddHomepage has just returned.
                    this.UserManagement.UpdateDefaultHomepage(userId, homepageItemId);
                }             
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
                // The exception is stored on result, but the reply sends only Status and
                // ReturnValue. The client sees whatever those held when the call failed, which is
                // the freshly constructed Result.
                result.Exception = ex;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while adding homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = result.Status, Value = result.ReturnValue });
        }

        /// <summary>
        /// Renders the pin dialog with the user's homepages and a flag for whether any homepage
        /// exists. There is no try block, so failures go to the MVC pipeline.
        /// </summary>
        public PartialViewResult PinWidgetToHomepage()
        {
            int userId = (HttpContext.User as ServerPrincipal).UserId;
            ViewBag.UserHomepage = ItemManagement.GetAllHomepages(userId);
            ViewBag.IsHomepageExists = this.ItemManagement.IsHomepageExists(userId);
            return PartialView("_pinwidget");
        }

        public PartialViewResult HomepageAddItem()
        {
            ViewBag.BaseUrl = new UriBuilder(HttpContext.Request.Url.Scheme, HttpContext.Request.Url.Host, HttpContext.Request.Url.Port).ToString().TrimEnd('/');
            return PartialView("_homepageadditem");
        }

        public JsonResult CheckHomepageNameExist(string homepageName)
        {
            bool isExists = false;
            try
            {
                int userId = (HttpContext.User as ServerPrincipal).UserId;
                // The match ignores case and outer spaces: a request for " Sales " finds a
                // homepage named "sales". A null homepageName or stored Name throws, and that is
                // caught, so false means either no match or a failed lookup.
                isExists = ItemManagement.GetAllHomepages(userId).FirstOrDefault(f => f.Name.ToLower().Trim() == homepageName.ToLower().Trim()) != null;
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while check homepage name exist", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(isExists);
        }

        public JsonResult DeleteHomepage(Guid homepageId)
        {
            bool issuccess = false;
            try
            {
                // The result is ItemManagement's boolean, and it stays false if any exception is
                // caught.
                issuccess = ItemManagement.DeleteHomepage(homepageId);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while deleting homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(issuccess);
        }

        public JsonResult DuplicateHomepage(Guid homepageId, string homepageName)
        {
            Result result = new Result();
            try
            {
                int userId = (HttpContext.User as ServerPrincipal).UserId;
                // Copies the homepage identified by homepageId under the new name for the current
                // user. The Result's ReturnValue is sent back as Value.
                result = ItemManagement.DuplicateHomepage(homepageName, userId, homepageId);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
                result.Exception = ex;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while duplicating homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = result.Status, Value = result.ReturnValue });
        }

        public JsonResult EditHomepage(Guid homepageId, string homepageName)
        {
            bool issuccess = false;
            try
            {
                // Renames the homepage by id. The reply is a bare boolean, not a DataResponse.
                issuccess = ItemManagement.EditHomepage(homepageId, homepageName);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while editing homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(issuccess);
        }

        public JsonResult GetHomepageDetails(Guid homepageId)
        {
            // Starts from an empty HomepageDetail, so a failed lookup still returns a JSON object
            // rather than an error.
            HomepageDetail homepageDetail = new HomepageDetail();
            try
            {
                homepageDetail = ItemManagement.GetHomepageInfo(homepageId, (HttpContext.User as ServerPrincipal).UserId);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while getting specific homepage details", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(homepageDetail);
        }

        /// <summary>
        /// Renders the homepages page. A non-empty name takes precedence over the user's default
        /// homepage, and with neither the view gets IsDefaultHomepage false.
        /// </summary>
        public ActionResult Homepages(string name)
        {
            try
            {
                int userId = (HttpContext.User as ServerPrincipal).UserId;

                ViewBag.IsHomepageExists = this.ItemManagement.IsHomepageExists(userId);
                List<HomepageDetail> homepages = ItemManagement.GetAllHomepages(userId);
                // The list is serialized here so the view can embed it for client script. The
                // count is taken from the same list.
                ViewBag.UserHomepages = GlobalAppSettings.Serializer.Serialize(homepages);
                ViewBag.UserHomepageCount = homepages.Count;
                ViewBag.BaseUrl = new UriBuilder(HttpContext.Request.Url.Scheme, HttpContext.Request.Url.Host, HttpContext.Request.Url.Port).ToString().TrimEnd('/');
                ViewBag.ItemAddOptions = ItemManagement.GetItemTypesWithCreateAccess(userId);

                // The default is fetched on every request, even when a name is supplied and the
                // result goes unused.
                HomepageDetail defaultHomepageDetail = ItemManagement.GetDefaultHomepageDetail(userId);

                if (!string.IsNullOrEmpty(name))
                {
                    ViewBag.IsHomepageInfoByName = true;
                    ViewBag.HomepageInfo = ItemManagement.GetHomepageInfoByName(name, userId);
                    // A name lookup that finds nothing returns a detail with a null Name and an
                    // empty Id. The redirect drops the name, so the next request falls through to
                    // the default-homepage branch.
                    if (ViewBag.HomepageInfo.Name == null && ViewBag.HomepageInfo.Id == Guid.Empty)
                    {
                        return RedirectToAction("homepages", "homepages");
                    }
                }

                else if (defaultHomepageDetail.IsDefaultHomepage)
                {
                    // The whole default detail goes to the view only when the user actually has a
                    // default homepage.
                    ViewBag.IsDefaultHomepage = defaultHomepageDetail.IsDefaultHomepage;
                    ViewBag.DefaultHomepageDetail = defaultHomepageDetail;
                }
                else
                {
                    ViewBag.IsDefaultHomepage = false;
                }
                return View("homepages");

            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
                // Any failure while building the page renders the shared 500 error view instead of
                // a partial page.
                return View("../Error/HttpError500");
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Error in getting homepage details", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
                return View("../Error/HttpError500");
            }
        }

        public JsonResult OnDragAndDrop(Guid homepageId, WidgetPosition moveFrom, WidgetPosition moveTo)
        {
            bool issuccess = false;
            try
            {
                // Moves a widget on the homepage from one position to another. Only the success
                // flag is returned, so the client has to keep its own layout in step.
                issuccess = ItemManagement.DragAndDrop(homepageId, moveFrom, moveTo);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while drag and drop operation" ,ex , System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = issuccess });
        }

        public JsonResult OnUnpin(Guid homepageId, WidgetPosition position)
        {
            bool issuccess = false;
            try
            {
                // Removes whatever sits at the given position on the homepage.
                issuccess = ItemManagement.Unpin(homepageId, position);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while unpin operation" , ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = issuccess });
        }

        /// <summary>
        /// Every item reference is optional and is passed straight to PinItem, which decides what
        /// is pinned from the combination supplied. A null column leaves the placement to PinItem.
        /// </summary>
        public JsonResult PinItemToHomepage(Guid homepageId, Guid? widgetId = null, Guid? dashboardId = null, Guid? tabId = null, int? column = null, string widgetName=null, string queryString=null)
        {
            Result result = new Result();
            try
            {
                result = ItemManagement.PinItem(homepageId, widgetId, dashboardId, tabId,column,widgetName, queryString);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while pin widget to homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            // After an exception, result is still the freshly constructed Result, so the reply
            // reflects its default Status and ReturnValue.
            return Json(new DataResponse { Success = result.Status, Value = result.ReturnValue });
        }
        
        public JsonResult OnLayoutChange(Guid homepageId, int layout)
        {
            bool issuccess = false;
            try
            {
                // The layout number goes to ChangeLayout unchanged. This action does not check it.
                issuccess = ItemManagement.ChangeLayout(homepageId, layout);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while changing layout of the homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = issuccess });
        }
        
        /// <summary>
        /// Returns an encrypted storage path for a dashboard, or the marker "ViewPermissionDenied".
        /// The read check is skipped only when the item is public and the system setting allows
        /// public items.
        /// </summary>
        public JsonResult PreviewItem(Guid itemId)
        {
            try
            {
                string url = string.Empty;
                string location = string.Empty;
                ItemDetail itemDetailsFromItemId = ItemManagement.GetItemDetailsFromItemId(itemId, true);
                if (!itemDetailsFromItemId.IsPublic || !GlobalAppSettings.SystemSettings.IsMarkItemsPublic)
                {
                    // Asks for dashboards filtered to this item id and looks for a readable entry
                    // with the same id.
                    var result = ItemManagement.GetItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard, null, null, null, null, null, itemId, false, false, false, false);
                    // A tab is read as its multi-tab dashboard (its CategoryId) is.
                    if (!result.Result.Any(a => a.Id == itemId && a.CanRead)
                        && !ItemManagement.GetItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard, null, null, null, null, null, itemDetailsFromItemId.CategoryId, false, false, false, false).Result.Any(a => a.Id == itemDetailsFromItemId.CategoryId && a.CanRead))
                    {
                        // This still returns Success true, so the client must compare Value with
                        // this marker string to tell denial from a path.
                        url = "ViewPermissionDenied";
                    }
                    else
                    {
                        location = ItemManagement.GetItemLocation(itemId, ItemType.Dashboard, 0);
                        // For Azure Blob storage the full blob address is encrypted: storage URI,
                        // container name and location, joined with "/". For other storage types
                        // only the location is encrypted.
                        url = (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob ? TokenCryptography.DoEncryption(GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/" + location, EncryptionKeyLength.Big) : TokenCryptography.DoEncryption(location, EncryptionKeyLength.Big));
                    }
                }
                else
                {
                    // The public-item branch builds the same encrypted path as the permitted
                    // branch, but without any read check.
                    location = ItemManagement.GetItemLocation(itemId, ItemType.Dashboard, 0);
                    url = (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob ? TokenCryptography.DoEncryption(GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/" + location, EncryptionKeyLength.Big) : TokenCryptography.DoEncryption(location, EncryptionKeyLength.Big)); 
                }
                return Json(new DataResponse { Success = true, Value = url });
            }
            catch (System.Exception ex)
            {
                // ApiException is not handled separately here. Every failure is logged with one
                // message and gives Success false.
                LogExtension.LogError("Error in getting encrypted path of the item", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = false });
        }

        public JsonResult SetRemoveDefaultHomepage(Guid? homepageItemId = null)
        {
            bool issuccess = false;
            try
            {
                // The nullable id is passed unchanged, and it is null when the parameter is
                // omitted. UpdateDefaultHomepage decides what a null means for the user's default.
                issuccess = this.UserManagement.UpdateDefaultHomepage((HttpContext.User as ServerPrincipal).UserId, homepageItemId);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (System.Exception ex)
            {
                LogExtension.LogError("Exception occured while setting or removing default of the Homepage", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            return Json(new DataResponse { Success = issuccess });
        }

        public JsonResult GetChildDashboards(Guid parentItemId)
        {
            try
            {
                // Loads every multi-dashboard item and filters by ParentId in memory. A parent
                // with no children gives an empty list with Success true.
                List<DashboardItem> items = new List<DashboardItem>(ItemManagement.GetAllMultiDashboard().Where(results => results.ParentId == parentItemId));
                return Json(new DataResponse { Success = true, Value = items });
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("\nError code:" + ex.ErrorCode + ",\nStatus message:" + ex.ErrorMessage + ",\nReturned from:" + ex.ReturnedFrom + "\n", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while getting child dashboards", ex, System.Reflection.MethodBase.GetCurrentMethod(), String.Empty);
            }
            // Reached only after a caught exception. The reply then carries no Value.
            return Json(new DataResponse { Success = false });
        }
    }
}
