/*
 * Provides JSON endpoints that list, read, save, update and delete saved dashboard views, plus
 * helpers for comment flags and the save-view dialog. Most view endpoints follow the same
 * sequence: they read IDs from the request, build an ItemRequest with the current user's name and
 * stored password, and remap the IDs when the dashboard is part of a multi-dashboard. They then
 * post the request to an /api/items/views path and deserialize the ItemResponse. Endpoints with
 * try/catch log any exception and return JSON null. UpdateView, GetCommentedWidgets and SaveView
 * let exceptions propagate.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Dashboards.Models;
using Syncfusion.Server.Base.Collaboration;
using System.Reflection;

namespace Syncfusion.Server.Dashboards.Controllers.Dashboard
{
    public class DashboardViewsController : BaseController
    {
        ///  <summary>
        /// Holds ItemManagement class object, which contains Item Management details.
        /// </summary>
        private readonly ItemManagement _itemManagement = new ItemManagement();

        ///  <summary>
        /// Holds UserManagement class object, which contains User Management details.
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement();
        
        /// <summary>
        /// Holds the object of the CommentManagement class, which contains the comment related information
        /// </summary>
        private readonly CommentManagement _commentManagement = new CommentManagement();

        /// <summary>
        /// Returns an empty string for anonymous requests. Authenticated users are assumed to be
        /// ServerPrincipal instances.
        /// </summary>
        private string GetCurrentUserName()
        {
            return HttpContext.User != null && HttpContext.User.Identity.IsAuthenticated
                ? ((ServerPrincipal)HttpContext.User).UserName
                : string.Empty;
        }

        public JsonResult DeleteView()
        {
            try
            {
                // Get Item ID
                var itemId = Guid.Parse(Request["itemId"]);

                // Get View ID
                var viewId = Guid.Parse(Request["ViewId"]);

                // Get Username
                var username = this.GetCurrentUserName();
                // bool.Parse throws on a missing or non-boolean value, and that exception ends in
                // the catch below with a null result.
                var isMultidashboard = bool.Parse(Request["IsMultiDashboard"]);

                // Get User password
                var password = _userManagement.GetPassword(username);

                // The view is identified by both the dashboard ID and the view ID, and the user's
                // own credentials are sent for the API to authorize.
                var itemRequest = new ItemRequest { UserName = username, Password = password, ItemType = ItemType.Dashboard, ItemId = itemId, ItemViewId = viewId };
                if (isMultidashboard)
                {
                    // For a multi-dashboard, the lookup by parentDashboardId and the child ID
                    // supplies the parent, which becomes ItemId, and the child, which goes into
                    // ChildItemId.
                    var item = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentDashboardId"]), itemRequest.ItemId);
                    itemRequest.ItemId = item.ParentId;
                    itemRequest.ChildItemId = item.DashboardId;
                }

                //  Delete view by API
                var itemResponse = JsonConvert.DeserializeObject<ItemResponse>(ApiHandler.WebClientApiRequest(itemRequest, "/api/items/views/delete"));
                // The API response is passed through inside a Success wrapper even when its Status
                // reports failure.
                return Json(new Success<ItemResponse>(itemResponse));
            }
            catch (Exception ex)
            {
                LogExtension.LogError(ex.Message, ex, MethodInfo.GetCurrentMethod(), "");

                // Clients must treat a null JSON body as the error signal.
                return Json(null);
            }
        }

        public JsonResult GetDashboardViewParameter()
        {
            try
            {              
                // Anonymous callers skip the API entirely and get the view only if both its
                // dashboard and the view itself are public.
                if (!HttpContext.Request.IsAuthenticated)
                {
                    // The view's dashboard must be public, and the view itself too.
                    var dashboard = this._itemManagement.GetItemDetailsFromItemId(this._itemManagement.GetItemViewByViewId(Guid.Parse(Request["ViewId"])).ItemId, true);
                    if (dashboard.IsPublic)
                    {
                        var itemView = this._itemManagement.GetItemViewByViewId(Guid.Parse(Request["ViewId"]));
                        // The view must also be active, so a public but inactive view is refused.
                        if (itemView != null && itemView.IsActive && itemView.IsPublic)
                        {
                            // The second value is true only on this anonymous path, telling the
                            // client the payload is an ItemView object rather than a JSON string.
                            return Json(new Success<ItemView, bool>(itemView, true));
                        }
                    }

                    // Anonymous access to a non-public view yields two empty strings rather than
                    // an error.
                    return Json(new Success<string, string>(string.Empty, string.Empty));
                }

                // Get View ID
                var viewId = Guid.Parse(Request["ViewId"]);

                // Get Username
                var username = this.GetCurrentUserName();
                var isMultidashboard = bool.Parse(Request["IsMultiDashboard"]);

                // Get User password
                var password = this._userManagement.GetPassword(username);

                // Get Item ID
                var itemId = Guid.Parse(Request["itemId"]);

                var itemRequest = new ItemRequest { UserName = username, Password = password, ItemType = ItemType.Dashboard, ItemId = itemId, ItemViewId = viewId };
                if (isMultidashboard)
                {
                    var item = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentDashboardId"]), itemRequest.ItemId);
                    itemRequest.ItemId = item.ParentId;
                    itemRequest.ChildItemId = item.DashboardId;
                }

                // Get View details by API
                var itemResponse = JsonConvert.DeserializeObject<ItemResponse>(ApiHandler.WebClientApiRequest(itemRequest, "/api/items/views/get-by-id"));

                // Content is returned only when the API reports success and actually sent content.
                // Otherwise an empty string is returned with the same false flag.
                if (itemResponse.Status && (itemResponse.ResponseContent != null))
                {
                    return Json(new Success<string, bool>(itemResponse.ResponseContent.ToString(), false));
                }

                return Json(new Success<string, bool>(string.Empty, false));
            }
            catch (Exception ex)
            {
                LogExtension.LogError(ex.Message, ex, MethodInfo.GetCurrentMethod(), "");

                return Json(null);
            }
        }

        public JsonResult GetViews()
        {
            try
            {
                // Get Item ID
                var itemId = Guid.Parse(Request["itemId"]);

                // Get Username
                var username = this.GetCurrentUserName();
                var isMultidashboard = bool.Parse(Request["IsMultiDashboard"]);

                // Get User password
                var password = string.Empty;
                // Unlike the other endpoints, anonymous callers are allowed here, and they send an
                // empty user name and password to the API.
                if (!string.IsNullOrEmpty(username))
                {
                    password = this._userManagement.GetPassword(username);
                }

                var itemRequest = new ItemRequest { UserName = username, Password = password, ItemType = ItemType.Dashboard, ItemId = itemId };
                if (isMultidashboard)
                {
                    var item = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentDashboardId"]), itemRequest.ItemId);
                    itemRequest.ItemId = item.ParentId;
                    itemRequest.ChildItemId = item.DashboardId;
                }

                // Get View details by API
                var itemResponse = JsonConvert.DeserializeObject<ItemResponse>(ApiHandler.WebClientApiRequest(itemRequest, "/api/items/views/get-by-item-id"));

                if (itemResponse.Status)
                {
                    // On success the response content is returned as a string.
                    return Json(new Success<string>(itemResponse.ResponseContent.ToString()));
                }

                // On failure, the API's status message travels in the same Success wrapper, so the
                // client must tell the two cases apart by content.
                return Json(new Success<string>(itemResponse.StatusMessage));
            }
            catch (Exception ex)
            {
                LogExtension.LogError(ex.Message, ex, MethodInfo.GetCurrentMethod(), "");

                return Json(null);
            }
        }

        /// <summary>
        /// Saves the current filter state as a new named view, with the filter carried in
        /// QueryString.
        /// </summary>
        public JsonResult OnFilterSave()
        {
            try
            {
                // Get View name
                var viewName = Request["ItemViewName"];

                // Get Item ID
                var itemId = Guid.Parse(Request["itemId"]);

                // Get Username
                var username = this.GetCurrentUserName();
                var isMultidashboard = bool.Parse(Request["IsMultiDashboard"]);

                // Get User password
                var password = this._userManagement.GetPassword(username);

                // Get view Querystring
                var querystring = Request["QueryString"];

                // Build the item request
                var itemRequest = new ItemRequest { UserName = username, Password = password, ItemType = ItemType.Dashboard, ItemId = itemId, ItemViewName = viewName, QueryString = querystring };
                if (isMultidashboard)
                {
                    var item = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentDashboardId"]), itemRequest.ItemId);
                    itemRequest.ItemId = item.ParentId;
                    itemRequest.ChildItemId = item.DashboardId;
                }

                // Save view details by API
                var itemResponse = JsonConvert.DeserializeObject<ItemResponse>(ApiHandler.WebClientApiRequest(itemRequest, "/api/items/views/add"));

                // This endpoint returns the raw ItemResponse, not a Success wrapper like its
                // siblings.
                return Json(itemResponse);
            }
            catch (Exception ex)
            {
                LogExtension.LogError(ex.Message, ex, MethodInfo.GetCurrentMethod(), "");

                return Json(null);
            }
        }

        /// <summary>
        /// Overwrites the query string of an existing view. With no try/catch here, parse or API
        /// errors propagate to the MVC pipeline instead of returning null.
        /// </summary>
        public JsonResult UpdateView()
        {
            // Get View ID
            var viewId = Guid.Parse(Request["ViewId"]);

            // Get Item ID
            var itemId = Guid.Parse(Request["itemId"]);

            // Get Username
            var username = this.GetCurrentUserName();
            var isMultidashboard = bool.Parse(Request["IsMultiDashboard"]);

            // Get User password
            var password = this._userManagement.GetPassword(username);

            // Get view Querystring
            var querystring = Request["QueryString"];

            // Build the item request
            var itemRequest = new ItemRequest { UserName = username, Password = password, ItemType = ItemType.Dashboard, ItemViewId = viewId, QueryString = querystring, ItemId = itemId };
            if (isMultidashboard)
            {
                var item = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentDashboardId"]), itemRequest.ItemId);
                itemRequest.ItemId = item.ParentId;
                itemRequest.ChildItemId = item.DashboardId;
            }

            // Update the view details of the active view by API
            var itemResponse = JsonConvert.DeserializeObject<ItemResponse>(ApiHandler.WebClientApiRequest(itemRequest, "/api/items/views/edit"));

            return Json(new Success<ItemResponse>(itemResponse));
        }

        /// <summary>
        /// To get the commented items under the parent item
        /// </summary>
        /// <returns>The list of commented items under the parent item</returns>
        public JsonResult GetCommentedWidgets()
        {
            // designerId identifies the widget whose commented siblings are being looked up.
            var widgetId = Guid.Parse(Request["designerId"]);

            /* For published items - the actual item Id will be stored within its clone item, So to get the actual item, need fetch the clone item Id of the
             * actual item through the current item Id */
            var parentItemId = this._itemManagement.GetCloneItemId(Guid.Parse(Request["parentId"]));
            // The child dashboard is resolved under the clone parent, and its DashboardId is the
            // item whose comment counts are read.
            var childItem = this._itemManagement.GetChildDashboardId(parentItemId, widgetId);
            var itemId = childItem.DashboardId;
            var rtnResult = new DataResponse();
            var result = string.Empty;
            var isDashboardCommented = string.Empty;

            // Anonymous users skip the favorite check, and rtnResult stays a fresh DataResponse.
            if (HttpContext.User.Identity.IsAuthenticated)
            {
                // To check whether the item is marked as favorite
                var channelItem = this._itemManagement.GetChildDashboardId(Guid.Parse(Request["parentId"]), widgetId);
                rtnResult = this._itemManagement.CheckFavoriteItem(
                    ((ServerPrincipal)this.HttpContext.User).UserId,
                    channelItem.DashboardId);
            }

            // Yields the lowercase text "true" only when the check succeeded and returned true.
            // For example, Value true gives "True" from ToString, which becomes "true". Any other
            // outcome gives "false".
            result = (rtnResult.Success ? (bool)rtnResult.Value : false).ToString().ToLower();

            var commentCounts = this._commentManagement.GetCommentsCountOfItem(itemId, ItemType.Dashboard);
            // Collects every item other than the dashboard itself that has at least one active
            // comment.
            Guid[] commentedWidgets =
                commentCounts.Where(x => x.ItemId != itemId && x.ActiveCommentsCount > 0).Select(a => a.ItemId).ToArray();
            var parentComment = commentCounts.Where(x => x.ItemId == itemId).ToList();
            // Gives "true" only when the dashboard's own entry exists and has active comments. A
            // missing entry or a zero count gives "false".
            isDashboardCommented = parentComment.Count > 0 ? parentComment.Where(x => x.ActiveCommentsCount > 0).ToList().Count > 0 ? "true" : "false" : "false";

            // The client receives the commented widget IDs, the favorite flag and the
            // dashboard-commented flag, in that order.
            return Json(new Success<Guid[], string, string>(commentedWidgets, result, isDashboardCommented));
        }

        /// <summary>
        /// Renders the save-view dialog with the target dashboard's category and name and the
        /// current user's identity.
        /// </summary>
        public PartialViewResult SaveView(string itemId, string isMultidashboardId, string parentId)
        {
            var id = Guid.Parse(itemId);
            // Convert.ToBoolean treats a null string as false, but any other non-boolean text
            // throws.
            var isMultidashboard = Convert.ToBoolean(isMultidashboardId);
            var pid = Guid.Empty;
            // Without a parentId, Guid.Empty is used as the parent for the multi-dashboard lookup.
            if (!string.IsNullOrEmpty(parentId))
            {
                pid = Guid.Parse(parentId);
            }

            if (isMultidashboard)
            {
                // For a multi-dashboard, the dialog shows the parent dashboard's name and category
                // rather than the child's.
                var item = this._itemManagement.GetChildDashboardId(pid, id);
                var parent = item.ParentId;
                var itm = this._itemManagement.GetItemDetailsFromItemId(parent, true);
                ViewBag.CategoryName = itm.CategoryName;
                ViewBag.Name = itm.Name;
            }
            else
            {
                var itm = this._itemManagement.GetItemDetailsFromItemId(id, true);
                ViewBag.CategoryName = itm.CategoryName;
                ViewBag.Name = itm.Name;
            }
            
            // This method needs an authenticated ServerPrincipal, because the cast throws for any
            // other principal type.
            ViewBag.userName = ((ServerPrincipal)this.HttpContext.User).UserName;
            ViewBag.userId = ((ServerPrincipal)this.HttpContext.User).UserId;
            return PartialView("_saveview");
        }
    }
}
