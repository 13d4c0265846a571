/*
 * Serves the widget pages of the dashboard server for signed-in users, and most actions take the
 * current user's id from the ServerPrincipal. Adding a widget publishes the uploaded file as a
 * Widget item and then gives the uploader full access to it. Editing builds a dictionary of only
 * the changed columns from request flags and hands it to UpdateItem. Listing returns paged, sorted
 * and filtered items as JSON, and the details action fills the edit form. Errors are logged and
 * turned into a view with IsSuccess false or an empty list rather than an error response.
 */
#region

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

#endregion

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// The casts of HttpContext.User to ServerPrincipal throw InvalidCastException if the principal
    /// is of any other type.
    /// </summary>
    [Authorize]
    public class WidgetsController : BaseController
    {
        /// <summary>
        /// These helpers are created with the controller and shared by all its actions; no action
        /// replaces them.
        /// </summary>
        private readonly ItemModel _item = new ItemModel();
        private readonly IItemManagement _itemManagement = new ItemManagement();
        private readonly PermissionSet _permissionBase = new PermissionSet();

        public ActionResult AddWidget()
        {
            // Declared before the try so the catch can still render the partial, with an empty
            // list if the lookup failed.
            List<ItemDetail> categories = new List<ItemDetail>();
            try
            {
                categories = _itemManagement.CreateAccessCategoriesOfItem(
                    ((ServerPrincipal) HttpContext.User).UserId,
                    ItemType.Widget);
                return PartialView("_AddWidget", categories);
            }
            catch (Exception e)
            {
                LogExtension.LogError("Error in adding widgets", e, MethodBase.GetCurrentMethod(), "");
                return PartialView("_AddWidget", categories);
            }
        }

        [HttpPost]
        public ActionResult AddWidget(string widgetName, string description = null)
        {
            try
            {
                Stream stream = new MemoryStream();
                // Newlines are stripped from the description, and a null description stays null
                // instead of calling Replace on it.
                var widgetDetails = new ItemDetail {Name = widgetName, Description = description == null ? null : description.Replace(Environment.NewLine, string.Empty)};

                // An empty name skips publishing and permission entirely, which later sets
                // IsSuccess to false without throwing.
                if (!string.IsNullOrEmpty(widgetName))
                {
                    // With several posted files, each pass overwrites stream and extension, so the
                    // last non-null file wins; with none, the empty MemoryStream is published.
                    for (var i = 0; i < HttpContext.Request.Files.Count; i++)
                    {
                        var file = HttpContext.Request.Files[i];
                        if (file != null)
                        {
                            stream = file.InputStream;
                            widgetDetails.Extension = Path.GetExtension(file.FileName);
                        }
                    }
                    widgetDetails.ItemType = ItemType.Widget;

                    // Publishing must come first because the permission below needs
                    // widget.PublishedItemId.
                    var widget = _item.PublishFile(widgetDetails, ((ServerPrincipal) HttpContext.User).UserId, stream);

                    // A user-level AllAccess permission on the new item, targeted at the uploader.
                    var permissionDetails = new Permission
                    {
                        IsUserPermission = true,
                        ItemId = widget.PublishedItemId,
                        PermissionAccess = PermissionAccess.AllAccess,
                        PermissionEntity = PermissionEntity.Item,
                        TargetId = ((ServerPrincipal)HttpContext.User).UserId
                    };
                    _permissionBase.AddPermissionToUser(permissionDetails);
                }
                // Reflects only whether a name was given; a failure while publishing reaches the
                // catch instead.
                ViewBag.IsSuccess = !string.IsNullOrEmpty(widgetName);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while adding widget", ex, MethodBase.GetCurrentMethod(), "");
                ViewBag.IsSuccess = false;

            }
            return View("_AddWidget");
        }

        [HttpPost]
        public ActionResult EditWidget()
        {
            try
            {
                // Keys are DB column names, plus a few plain keys, and ModifiedById is always
                // present so each update records the editor.
                var args = new Dictionary<string, object> { { GlobalAppSettings.DBColumns.DB_Item.ModifiedById, ( (ServerPrincipal)HttpContext.User ).UserId } };

                // bool.Parse needs each flag sent as "true" or "false" (any case).
                if (bool.Parse(Request["IsSourceChanged"]))
                {
                    Stream stream = new MemoryStream();
                    var extension = string.Empty;
                    for (var i = 0; i < HttpContext.Request.Files.Count; i++)
                    {
                        var file = HttpContext.Request.Files[i];
                        if (file != null)
                        {
                            stream = file.InputStream;
                            extension = Path.GetExtension(file.FileName);
                            // A file name with no extension leaves the Extension column out of the
                            // update.
                            if (!string.IsNullOrWhiteSpace(extension))
                            {
                                args.Add(GlobalAppSettings.DBColumns.DB_Item.Extension, extension);
                            }
                        }
                    }
                    // Added whenever the source flag is true, even if no file was posted, in which
                    // case it is the empty MemoryStream.
                    args.Add("fileStream", stream);
                }
                if (bool.Parse(Request["IsNameChanged"]))
                {
                    args.Add(GlobalAppSettings.DBColumns.DB_Item.Name, Request["Name"]);
                }
                if (bool.Parse(Request["IsDescriptionChanged"]))
                {
                    args.Add(GlobalAppSettings.DBColumns.DB_Item.Description, Request["Description"].Replace(Environment.NewLine, string.Empty));
                }
                // The flag's raw string is passed on too; Convert.ToBoolean returns false for a
                // missing value, so versionComment is then left out.
                args.Add("isSourceChanged", Request["IsSourceChanged"]);
                if (Convert.ToBoolean(Request["isSourceChanged"]))
                {
                    args.Add("versionComment", Request["versionComment"]);
                }

                // itemId must be a GUID string; new Guid throws FormatException otherwise.
                var response = _item.UpdateItem(args, new Guid(Request["itemId"]), ItemType.Widget);
                ViewBag.IsSuccess = response.Status;
                if (!response.Status)
                {
                    ViewData["IsValid"] = false;
                    ViewData["ErrorMessage"] = "Internal server error. Please try again.";
                }
                return View("_EditWidget");
            }
            catch (ApiException apiEx)
            {
                LogExtension.LogError("Error while editing the widget", apiEx, MethodBase.GetCurrentMethod(), "");
                ViewBag.IsSuccess = false;
                ViewData["IsValid"] = false;
                ViewData["ErrorMessage"] = "Internal server error. Please try again.";
                return View("_EditWidget");
            }
        }

        public JsonResult GetItems(string searchKey, int? skip, int? take,
          List<SortMethod> sorted, List<FilterMethod> filterCollection, DisplayCategory displayCategory = DisplayCategory.AllItem)
        {
            try
            {
                EntityData<ItemDetail> items;
                int userId = ((ServerPrincipal)HttpContext.User).UserId;

                // AllPublicItem uses the public-items query; every other value, including the
                // default AllItem, calls GetItems with the same arguments.
                switch (displayCategory)
                {
                    case DisplayCategory.AllPublicItem:
                        items = _itemManagement.GetAllPublicItems(
                         userId, ItemType.Widget, sorted, filterCollection, searchKey, skip,
                         take, null, false, true, true);
                        break;
                    case DisplayCategory.AllItem:
                        items = _itemManagement.GetItems(userId, ItemType.Widget,
                        sorted, filterCollection, searchKey, skip,
                        take, null, false, true, true);
                        break;
                    default:
                        items = _itemManagement.GetItems(userId, ItemType.Widget,
                        sorted, filterCollection, searchKey, skip,
                        take, null, false, true, true);
                        break;
                }

                // The client receives the page of rows as result and the total as count; skip and
                // take may be null and are passed through unchanged.
                return Json(new
                {
                    result = items.Result,
                    count = items.Count
                });
            }
            catch (Exception e)
            {
                LogExtension.LogError("Error in getting widget list", e, MethodBase.GetCurrentMethod(), "");
                List<ItemDetail> widgets = new List<ItemDetail>();

                // On any exception the client still gets the same shape, with an empty result and
                // a count of 0.
                return Json(new
                {
                    result = widgets,
                    count = widgets.Count
                });
            }
        }

        public ActionResult GetWidgetDetails()
        {
            try
            {
                // Guid.Parse throws on a missing or malformed itemId, which the catch handles.
                var itemDetail = _itemManagement.GetItemDetailsFromItemId(Guid.Parse(Request["itemId"]), true);
                // The file name is looked up separately from the detail and stored on it for the
                // form.
                itemDetail.FileName = _itemManagement.GetFileName(itemDetail.Id, itemDetail.ItemType);
                ViewData["itemdetail"] = itemDetail;
                // False here because this only loads the form; the same _EditWidget view receives
                // the real result from the EditWidget post.
                ViewBag.IsSuccess = false;
                return View("_EditWidget");
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in getting widget details", ex, MethodBase.GetCurrentMethod(), "");
                // An empty ItemDetail lets the view render without a null detail.
                ViewData["itemdetail"] = new ItemDetail();
                ViewBag.IsSuccess = false;
                return View("_EditWidget");
            }
        }

        public ActionResult Widgets(string userName)
        {
            try
            {
                // The lower-cased request path is handed to the view.
                ViewBag.AbsolutePath = HttpContext.Request.Url.AbsolutePath.ToLower();
                ViewBag.ItemAddOptions = _itemManagement.GetItemTypesWithCreateAccess
                    (((ServerPrincipal) HttpContext.User).UserId);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), "");
            }
            return View();
        }
    }
}
