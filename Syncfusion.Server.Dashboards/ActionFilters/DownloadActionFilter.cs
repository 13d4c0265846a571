/*
 * Checks, before an MVC action runs, whether the signed-in user may download the requested item.
 * It reads the name, category, item type and item id from the route values, resolves the item
 * through ItemManagement, finds it in the user's own item list and tests its CanDownload flag. A
 * failed check sets the permission-denied view as the result, and any exception sets the HTTP 500
 * error view; in both cases the action itself does not run.
 */
#region Directives

using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using System.Reflection;

#endregion

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public sealed class DownloadActionFilter : ActionFilterAttribute
    {
        private readonly ItemManagement _itemManagement = new ItemManagement();

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                // If the principal is not a ServerPrincipal, the cast gives null and the property
                // access throws, which leads to the 500 view.
                int loggedInUserId = (filterContext.HttpContext.User as ServerPrincipal).UserId;
                var name = filterContext.HttpContext.Request.RequestContext.RouteData.Values["name"];
                var category = filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"];
                var itemType = filterContext.HttpContext.Request.RequestContext.RouteData.Values["itemType"];
                var itemId = filterContext.HttpContext.Request.RequestContext.RouteData.Values["itemId"];

                // An empty Guid means no folder, and it is passed as null in the name lookup
                // below.
                Guid folderId = new Guid();
                if (itemType == null)
                    itemType = ItemType.Dashboard;

                if (category != null)
                    folderId =
                        _itemManagement.GetItemDetailsFromItemName(category.ToString(), ItemType.Folder, null).Id;

                if (name != null)
                {
                    // itemType is always non-null here because of the default above, so this
                    // branch runs whenever a name is given.
                    if (category != null || itemType != null)
                    {
                        // The parse ignores case; an unknown type name throws and leads to the 500
                        // view.
                        var type = (ItemType)Enum.Parse(typeof(ItemType), itemType.ToString(), true);
                        var currentItemId =
                            _itemManagement.GetItemDetailsFromItemName(name.ToString(), type,
                                                                       folderId == Guid.Empty ? (Guid?)null : folderId).Id;
                        // The item counts as accessible only if it appears in the list of items of
                        // that type returned for this user.
                        var currentItem =
                            _itemManagement.GetItems(loggedInUserId, type, null, null, string.Empty, 0, 0, null, false, false, true, false).Result.ToList().Where(
                                a => a.Id == currentItemId).FirstOrDefault();
                        if (currentItem == null || !currentItem.CanDownload)
                        {
                            filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                        }
                    }
                }
                else if (itemId != null)
                {
                    // A route itemId that is not a valid Guid throws here and leads to the 500
                    // view.
                    var itemdetail = _itemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId.ToString()), true);
                    var itemlist = _itemManagement.GetItems(loggedInUserId, itemdetail.ItemType, null, null, string.Empty, 0, 0, null, false, false, true, false).Result.ToList();
                    // An empty list means the user sees no items of this type, so access is
                    // denied.
                    if (itemlist.Count != 0)
                    {
                        var currentItem = itemlist.Where(
                                a => a.Id == Guid.Parse(itemId.ToString())).FirstOrDefault();
                        if (currentItem == null || !currentItem.CanDownload)
                        {
                            filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                        }
                    }
                    else
                    {
                        filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                    }
                }
                else
                {
                    // A request with neither a name nor an itemId is denied.
                    filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                }

            }
            catch (Exception ex)
            {
                LogExtension.LogError("exception occured in download action filter", ex, MethodBase.GetCurrentMethod(), "");
                {
                    filterContext.Result = new ViewResult { ViewName = "../Error/HttpError500" };
                }
            }
            // The base call runs on every path, including after an error.
            base.OnActionExecuting(filterContext);
        }
    }
}
