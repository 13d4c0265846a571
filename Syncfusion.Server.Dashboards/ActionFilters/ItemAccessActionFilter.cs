/*
 * Checks access to an item before an MVC action runs. It finds the dashboard, widget or data
 * source named by the request's route values and query string. It then lets the action run,
 * replaces the action's result with a redirect or an error view, or sends the user to sign in.
 * OnActionExecuting finds the item from a Guid id, from a name with a category, from a name with
 * an item type, or from a bare name taken as a widget, and checks that the item is active, public
 * or readable by the current user. When access is granted, UpdateQueryParameters builds a
 * FileRender route for the item and copies the remaining query-string pairs into it. Any exception
 * raised by these checks ends in a redirect to the dashboards list or the widgets list.
 */
namespace Syncfusion.Server.Dashboards.ActionFilters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Base;
    using Base.Item;
    using Base.Logger;
    using Models;
    using Collaboration = Base.Collaboration;
    using DataClasses = Base.DataClasses;

    /// <summary>
    /// Item Access Action Filter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method)]
    public sealed class ItemAccessActionFilter : ActionFilterAttribute
    {
        /// <summary>
        /// The execute controller.
        /// </summary>
        private ActionExecutingContext _filterContext;

        /// <summary>
        /// The on action executing.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The item type is read before the try block so the catch handler can still use it to
            // pick the dashboards list or the widgets list.
            var itemType = filterContext.HttpContext.Request.RequestContext.RouteData.Values["itemtype"];
            try
            {
                // One ItemManagement instance serves every item lookup below.
                // UpdateQueryParameters creates its own instance.
                var itemManagement = new ItemManagement(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider);

                string id;
                // A route "id" value takes precedence. Otherwise the Request indexer is used,
                // which looks through the query string, form, cookies and server variables in
                // turn.
                if (filterContext.HttpContext.Request.RequestContext.RouteData.Values["id"] != null)
                {
                    id = filterContext.HttpContext.Request.RequestContext.RouteData.Values["id"].ToString();
                }
                else
                {
                    id = filterContext.HttpContext.Request["id"];
                }

                // The comment id arrives as a raw string. A value that is not an integer makes
                // int.Parse throw, and the request then goes to the outer catch.
                var comment = filterContext.HttpContext.Request["comment"];
                // An absent tab becomes an empty string, so UpdateQueryParameters skips the
                // tab-name lookup.
                var tab = filterContext.HttpContext.Request["tab"] != null ? filterContext.HttpContext.Request["tab"] : string.Empty;

                // These names are passed on as the "view" route value rather than as "category"
                // when redirecting a dashboard request that has no id and no name.
                var predefinedSystemFolders = new[] { "favorites", "recent", "categories", "public", "all" };

                if (comment != null)
                {
                    // get item types using comment id
                    var commentsResponse = new Collaboration.CommentManagement().GetItemTypeByCommentId(int.Parse(comment));
                    // The category is read from the item that owns the comment. Comments on items
                    // without a category are never checked for an inactive item.
                    var categoryId = itemManagement.GetItemDetailsFromItemId(commentsResponse.ItemId).CategoryId;

                    if (categoryId != null)
                    {
                        if (commentsResponse.ItemType == DataClasses.ItemType.Dashboard || commentsResponse.ItemType == DataClasses.ItemType.Widget)
                        {
                            // Only dashboards and widgets in a category are checked here. An
                            // inactive one shows the comment-not-found page.
                            if (!itemManagement.GetItemDetailsFromItemId(commentsResponse.ItemId).IsActive)
                            {
                                filterContext.Result = new ViewResult { ViewName = "../Home/CommentNotFound" };
                                return;
                            }
                        }
                    }
                }

                // This is Guid.Empty. It stays empty unless the id parses as a Guid below, and the
                // lookup at the item-detail step tests for exactly that.
                var dashBoardOrWidgetId = new Guid();
                var absolutePath = new System.Uri(HttpContext.Current.Request.Url.ToString()).AbsolutePath;
                // View URLs never take a category from the route. This makes the view-redirect
                // block below apply to them.
                var category = absolutePath.ToLower().Contains("/dashboards/view") ? null : filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"];
                // Dashboard paths carry the item name in the "dashboard" route value. All other
                // paths carry it in "name".
                var itemName = absolutePath.ToLower().Contains("/dashboards") ? filterContext.HttpContext.Request.RequestContext.RouteData.Values["dashboard"] : filterContext.HttpContext.Request.RequestContext.RouteData.Values["name"];
                // A category with no item type is treated as a dashboard request.
                if (itemType == null && category != null)
                {
                    itemType = "dashboard";
                    // The category text is turned into bytes using the system default encoding,
                    // and those bytes are then read back as UTF-8.
                    var bytes = System.Text.Encoding.Default.GetBytes(category.ToString());
                    category = System.Text.Encoding.UTF8.GetString(bytes);
                }

                // Redirect to the list page when the Id is missing or invalid in a view URL such as /dashboards/view.
                if (category == null && absolutePath.ToLower().Contains("/dashboards/view"))
                {
                    // Invalid Id in the URL
                    if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out dashBoardOrWidgetId))
                    {
                        // The Replace removes "/view" from the path and the query is kept. For
                        // example, /dashboards/view?id=abc becomes /dashboards?id=abc.
                        filterContext.Result = new RedirectResult(filterContext.HttpContext.Request.Url.AbsolutePath.Replace("/view", string.Empty) + filterContext.HttpContext.Request.Url.Query);
                        return;
                    }
                }

                // Do the redirection if Id is null or invalid
                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out dashBoardOrWidgetId))
                {
                    // handle if item name is null
                    if (itemName == null)
                    {
                        // if item type is passed, we need to redirect to pane based on the type...
                        if (itemType != null)
                        {
                            // Item types are compared as lower-case text, so "DataSource",
                            // "datasource" and "DATASOURCE" all match the data source case.
                            if (itemType.ToString().ToLower() == DataClasses.ItemType.DataSource.ToString().ToLower())
                            {
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "DataSources" }, { "action", "DataSources" } });
                                return;
                            }

                            if (itemType.ToString().ToLower() == DataClasses.ItemType.Dashboard.ToString().ToLower())
                            {
                                // A null category makes ToString throw here. Because the item type
                                // is a dashboard type, the outer catch then redirects to the
                                // dashboards list.
                                if (predefinedSystemFolders.Contains(category.ToString(), StringComparer.OrdinalIgnoreCase))
                                {
                                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "dashboards" }, { "action", "dashboards" }, { "view", category } });
                                    return;
                                }

                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "dashboards" }, { "action", "dashboards" }, { "category", category } });
                                return;
                            }

                            if (itemType.ToString().ToLower() == DataClasses.ItemType.Widget.ToString().ToLower())
                            {
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "widgets" }, { "action", "widgets" } });
                                return;
                            }

                            // An item type that is neither a data source, a dashboard nor a widget
                            // leaves Result unset, so the action runs.
                            return;
                        }

                        // redirection based on the url segments...
                        if (filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"] != null || absolutePath.ToLower() == "/dashboards/view")
                        {
                            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "dashboards" }, { "action", "dashboards" } });
                            return;
                        }

                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "widgets" }, { "action", "widgets" } });
                        return;
                    }
                }

                {
                    // The category is read from the route again, this time without the view-path
                    // rule used for category above.
                    var currentCategory = filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"];
                    string tempitemname = string.Empty;
                    string tempcategoryname = string.Empty;
                    // When the storage type setting is 1, the name and category are re-read as
                    // UTF-8 in the same way as the category above. The values as received are kept
                    // in the temp variables for fallback lookups.
                    if (GlobalAppSettings.SystemSettings.StorageType == 1)
                    {
                        if (itemName != null)
                        {
                            tempitemname = itemName.ToString();
                            var bytes = System.Text.Encoding.Default.GetBytes(itemName.ToString());
                            itemName = System.Text.Encoding.UTF8.GetString(bytes);
                        }

                        if (currentCategory != null)
                        {
                            tempcategoryname = currentCategory.ToString();
                            var bytes = System.Text.Encoding.Default.GetBytes(currentCategory.ToString());
                            currentCategory = System.Text.Encoding.UTF8.GetString(bytes);
                        }
                    }

                    // The lookups below are tried in order: by id, by name and category, by name
                    // and item type, and by name alone as a widget. If none applies, this empty
                    // detail reaches the not-found check.
                    var itemDetail = new DataClasses.ItemDetail();

                    // if id is not null, get the item details with id.
                    if (dashBoardOrWidgetId != Guid.Empty)
                    {
                        itemDetail = itemManagement.GetItemDetailsFromItemId(dashBoardOrWidgetId, true);
                    }
                    else if (itemName != null && currentCategory != null)
                    {
                        // If nothing is found with the re-read name and category, the lookup is
                        // retried with the values as received.
                        itemDetail = itemManagement.GetItemIdWithName(itemName.ToString(), currentCategory.ToString(), true);
                        if (itemDetail == null)
                        {
                            itemDetail = itemManagement.GetItemIdWithName(tempitemname, tempcategoryname, true);
                        }
                    }
                    else if (itemName != null && itemType != null)
                    {
                        // Enum.Parse ignores case here. An item type that does not name an
                        // ItemType member throws, and the request goes to the outer catch.
                        itemDetail = itemManagement.GetItemDetailsFromItemName(itemName.ToString(), (DataClasses.ItemType)Enum.Parse(typeof(DataClasses.ItemType), itemType.ToString(), true));
                    }
                    else if (itemName != null)
                    {
                        // Setting the item type to Widget also means a later failure is sent to
                        // the widgets list by the outer catch.
                        itemType = DataClasses.ItemType.Widget;
                        try
                        {
                            // If the lookup with the re-read name throws, it is retried with the
                            // name as received. A failure in that retry reaches the outer catch.
                            itemDetail = itemManagement.GetItemDetailsFromItemName(itemName.ToString(), DataClasses.ItemType.Widget);
                        }
                        catch
                        {
                            itemDetail = itemManagement.GetItemDetailsFromItemName(tempitemname, DataClasses.ItemType.Widget);
                        }
                    }

                    // A null detail, or one whose Id is Guid.Empty, means the item was not found,
                    // so the request is routed to a moved, renamed or not-found result.
                    if ((itemDetail?.Id == Guid.Empty) || (itemDetail == null))
                    {
                        // This lookup runs before the try block on purpose. Its result is what the
                        // catch handler uses to pick between the "deleted" page and the "moved and
                        // renamed" page. A dashboard view URL has only an id, no name or category:
                        // the item is looked up by its id, the name lookups in the try then fail,
                        // and the catch picks the page.
                        var itemOldDetails = absolutePath.ToLower().Contains("/dashboards/view") ? itemManagement.GetItemDetailsFromItemId(dashBoardOrWidgetId) : itemManagement.GetItemIdWithName(itemName.ToString(), category.ToString(), false);

                        try
                        {
                            // A null result here means the item is not in the requested category.
                            // The request is then sent to the item's new category if the user has
                            // a moved copy of it there.
                            var itemNewdetails = itemManagement.GetItemIdWithName(itemName.ToString(), category.ToString(), true);
                            if (itemNewdetails == null)
                            {
                                List<DataClasses.ItemDetail> itemOldListDetails = itemManagement.GetItemDetailsListFromItemName(itemName.ToString());

                                // The category name is looked up as an item of type Category, and
                                // its id is passed on to GetMovedItemOfUser.
                                var defaultCategory = itemManagement.GetItemIdFromItemName(category.ToString(), DataClasses.ItemType.Category);

                                var listItemDetails = new Models.ItemModel().GetMovedItemOfUser(itemName.ToString(), itemOldListDetails, defaultCategory, (filterContext.HttpContext.User as ServerPrincipal).UserId);

                                if (!listItemDetails.Status)
                                {
                                    filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                                }
                                else
                                {
                                    // The redirect keeps the requested item name and swaps in the
                                    // category reported by GetMovedItemOfUser.
                                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "FileRender" }, { "action", "Index" }, { "category", listItemDetails.CategoryName }, { "dashboard", itemName } });
                                }

                                return;
                            }

                            // The item exists under this name and category but is not active.
                            if (!itemNewdetails.IsActive)
                            {
                                filterContext.Result = new ViewResult { ViewName = "../FileRender/DashboardNotFound" };
                                return;
                            }

                            // When a comment id is present, Result is left unset and the action
                            // runs for the found item.
                            if (string.IsNullOrWhiteSpace(comment))
                            {
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "dashboards" }, { "action", "dashboards" } });
                            }
                        }
                        catch (Exception exception)
                        {
                            // A non-null old-details lookup leads to the "deleted" page, and a
                            // null one leads to the "moved and renamed" page.
                            if (itemOldDetails != null)
                            {
                                LogExtension.LogError("Item is Deleted.", exception, MethodBase.GetCurrentMethod());
                                filterContext.Result = new ViewResult { ViewName = "../FileRender/DashboardNotFound" };
                            }
                            else
                            {
                                LogExtension.LogError("Item is Moved and Renamed.", exception, MethodBase.GetCurrentMethod());
                                filterContext.Result = new ViewResult { ViewName = "../Items/ItemRenameAndMoved" };
                            }
                        }

                        // Every not-found case stops here, whether or not a Result was set.
                        return;
                    }

                    // public item...
                    if (itemDetail.IsPublic)
                    {
                        // When the setting to mark items public is on, a public item is opened
                        // without any permission check. Otherwise the user still needs read
                        // permission on it.
                        if (GlobalAppSettings.SystemSettings.IsMarkItemsPublic)
                        {
                            if (!string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                            {
                                var viewid = filterContext.HttpContext.Request.QueryString["viewid"];
                                // Users that are not a ServerPrincipal get user id 0 for the view
                                // ownership check.
                                int userId = filterContext.HttpContext.User is ServerPrincipal ? Convert.ToInt32((filterContext.HttpContext.User as ServerPrincipal)?.UserId) : 0;
                                var viewItem = new DataClasses.ItemView();
                                if (!string.IsNullOrWhiteSpace(viewid))
                                {
                                    // new Guid throws FormatException on a malformed viewid, which
                                    // sends the request to the outer catch. The tab action
                                    // parameter is replaced with the name of the view's child
                                    // dashboard.
                                    viewItem = itemManagement.GetItemViewByViewId(new Guid(viewid));
                                    filterContext.ActionParameters["tab"] = itemManagement.GetChildDashboardDetail(viewItem.ItemId)?.Name;
                                }

                                // The view is accepted only if it is among the views the user has
                                // on that item. Otherwise the user is redirected to the plain
                                // dashboard, without the view.
                                if (itemManagement.GetItemViewByItemId(viewItem.ItemId, userId).Any(a => a.ViewId == new Guid(viewid)))
                                {
                                    _filterContext = this.UpdateQueryParameters(filterContext, itemDetail, id, tab);
                                }
                                else if (filterContext.HttpContext.Request.QueryString != null && filterContext.HttpContext.Request.QueryString.Count > 0 && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                                {
                                    string version = string.Empty;

                                    // The version route value is sent empty.
                                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "FileRender" }, { "action", "Index" }, { "category", itemDetail.CategoryName }, { "dashboard", itemDetail.Name }, { "version", version } });
                                    _filterContext = filterContext;
                                }
                            }
                            else
                            {
                                // UpdateQueryParameters sets a redirect only when the id is not
                                // blank. With a null id, Result stays unset and the action runs.
                                if (id != null)
                                {
                                    _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                                }

                                _filterContext = filterContext;
                            }
                        }
                        else
                        {
                            // Check permission with permission setting..
                            if (filterContext.HttpContext.Request.IsAuthenticated &&
                                filterContext.HttpContext.User != null &&
                                filterContext.HttpContext.User.Identity != null &&
                                filterContext.HttpContext.User.Identity.IsAuthenticated)
                            {
                                // Only this item's id is requested. The user needs an entry for it
                                // with CanRead set to true.
                                if (!itemManagement.GetItemsForPermission((filterContext.HttpContext.User as ServerPrincipal).UserId, itemDetail.ItemType, itemDetail.Id).Result.Any(a => a.Id == (itemDetail.Id) && a.CanRead == true))
                                {
                                    filterContext.Result = new ViewResult { ViewName = "../Home/PublicDashboardViewDenied" };
                                }
                                else
                                {
                                    _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                                    _filterContext = filterContext;
                                }
                            }
                            else
                            {
                                // Unauthenticated users go to the login action. The full path and
                                // query become ReturnUrl, so the same item is requested again
                                // after sign-in.
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "Accounts", action = "login", ReturnUrl = filterContext.HttpContext.Request.Url.PathAndQuery }));
                            }
                        }
                    }
                    else
                    {
                        // Check permission with permission setting..
                        if (filterContext.HttpContext.Request.IsAuthenticated &&
                            filterContext.HttpContext.User != null &&
                            filterContext.HttpContext.User.Identity != null &&
                            filterContext.HttpContext.User.Identity.IsAuthenticated)
                        {
                            // All items of this type that the user has permission entries for are
                            // fetched once. Each branch below searches that list for this item
                            // with CanRead set to true.
                            DataClasses.EntityData<DataClasses.ItemDetail> itemPermissions = itemManagement.GetItemsForPermission((filterContext.HttpContext.User as ServerPrincipal).UserId, itemDetail.ItemType, null, true);
                            if (!string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                            {
                                var viewid = filterContext.HttpContext.Request.QueryString["viewid"];
                                var viewItem = new DataClasses.ItemView();
                                if (!string.IsNullOrWhiteSpace(viewid))
                                {
                                    // new Guid throws on a malformed viewid, and the request then
                                    // goes to the outer catch. The tab action parameter becomes
                                    // the view's child dashboard name.
                                    viewItem = itemManagement.GetItemViewByViewId(new Guid(viewid));
                                    filterContext.ActionParameters["tab"] = itemManagement.GetChildDashboardDetail(viewItem.ItemId)?.Name;
                                }

                                // A view owned by the user still requires read permission on the
                                // item. A view the user does not own is dropped: the request is
                                // either denied or redirected to the dashboard without it.
                                if (itemManagement.GetItemViewByItemId(viewItem.ItemId, (filterContext.HttpContext.User as ServerPrincipal).UserId).Any(a => a.ViewId == new Guid(viewid)))
                                {
                                    if (itemPermissions.Result.Any(a => a.Id == (itemDetail.Id) && a.CanRead == true))
                                    {
                                        _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                                    }
                                    else
                                    {
                                        filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                                    }
                                }
                                else if (!itemPermissions.Result.Any(a => a.Id == (itemDetail.Id) && a.CanRead == true))
                                {
                                    filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                                }
                                else if (filterContext.HttpContext.Request.QueryString != null && filterContext.HttpContext.Request.QueryString.Count > 0 && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                                {
                                    string version = string.Empty;

                                    // A reader who asked for a view they do not own is redirected
                                    // to the dashboard with an empty version and no viewid.
                                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary { { "controller", "FileRender" }, { "action", "Index" }, { "category", itemDetail.CategoryName }, { "dashboard", itemDetail.Name }, { "version", version } });
                                    _filterContext = filterContext;
                                }
                            }
                            else if (!itemPermissions.Result.Any(a => a.Id == (itemDetail.Id) && a.CanRead == true))
                            {
                                filterContext.Result = new ViewResult { ViewName = "../Home/PermissionDenied" };
                            }
                            else
                            {
                                // A reader without a viewid gets the FileRender redirect from
                                // UpdateQueryParameters, or the action itself when the id is
                                // blank.
                                _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                            }
                        }
                        else
                        {
                            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary(new { controller = "Accounts", action = "login", ReturnUrl = filterContext.HttpContext.Request.Url.PathAndQuery }));
                        }
                    }

                    // Every path through the try block returns, so the base call after the catch
                    // runs only when an exception was caught.
                    return;
                }
            }
            catch (Exception exception)
            {
                // The error is logged together with the current method's metadata before the
                // fallback redirect is chosen.
                LogExtension.LogError("exception occured in item access action filter", exception, MethodBase.GetCurrentMethod());
                // Any exception in the checks above ends here. A dashboard request, whatever the
                // case of its item type, goes back to the dashboards list. Every other value,
                // including null, goes to the widgets list.
                filterContext.Result = string.Equals(Convert.ToString(itemType), DataClasses.ItemType.Dashboard.ToString(), StringComparison.OrdinalIgnoreCase) ?
                    (ActionResult)new RedirectToRouteResult(new RouteValueDictionary { { "controller", "dashboards" }, { "action", "dashboards" } })
                    : new RedirectToRouteResult(new RouteValueDictionary { { "controller", "widgets" }, { "action", "widgets" } });
            }

            // The base filter is given this request's own context: the attribute instance, and
            // its stored context, are shared by the requests.
            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// The update query parameters.
        /// </summary>
        /// <param name="filterContext">
        /// The filter context.
        /// </param>
        /// <param name="itemDetail">
        /// The item detail.
        /// </param>
        /// <param name="id">
        /// The item Unique id.
        /// </param>
        /// <param name="tab">
        /// The tab name.
        /// </param>
        /// <returns>
        /// Action Executing context.
        /// </returns>
        private ActionExecutingContext UpdateQueryParameters(ActionExecutingContext filterContext, DataClasses.ItemDetail itemDetail, string id, string tab)
        {
            // The version starts empty in both routes. A "version" pair in the query string
            // replaces it.
            var version = string.Empty;
            var tabGuid = Guid.Empty;
            var itemManagement = new ItemManagement(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider);
            var tabName = string.Empty;
            if (!string.IsNullOrWhiteSpace(tab))
            {
                // A tab that parses as a Guid is treated as the child dashboard's id and replaced
                // by that dashboard's name. Any other text is used as the tab name directly.
                tabName = Guid.TryParse(tab, out tabGuid) ? itemManagement.GetChildDashboardDetail(null, tabGuid).Name : tab;
            }

            // This route is used for items without a category name, such as widgets: FileRender's
            // widgets action, keyed by name.
            var widgetSectionDictionary = new RouteValueDictionary
                               {
                                   { "controller", "FileRender" },
                                   { "action", "widgets" },
                                   { "name", itemDetail.Name },
                                   { "version", version }
                               };
            // This route is used for items with a category name: FileRender's Index action, keyed
            // by category and dashboard name, with the resolved tab.
            var dashboardSectionDictionary = new RouteValueDictionary
                              {
                                  { "controller", "FileRender" },
                                  { "action", "Index" },
                                  { "category", itemDetail.CategoryName },
                                  { "dashboard", itemDetail.Name },
                                  { "version", version },
                                  { "tab", tabName }
                              };
            // Only the URL's own query string is copied. Form values are not included.
            if (filterContext.HttpContext.Request.Url != null && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.Url.Query))
            {
                // Substring(1) drops the leading "?". Pairs are split on "&", and the values are
                // carried over without URL-decoding.
                var queryStrings = filterContext.HttpContext.Request.Url.Query.Substring(1).Split('&').ToList();
                List<string> keyValue = new List<string>();

                foreach (var splittedresult in queryStrings)
                {
                    // Pairs without "=" are ignored. For "a=b=c", keyValue[1] is "b", so anything
                    // after a second "=" is lost.
                    if (splittedresult.IndexOf('=') != -1)
                    {
                        keyValue = splittedresult.Split('=').ToList();
                        // id, version and tab are left out because the routes already set them.
                        // Pairs with an empty key or an empty value are skipped. A key that is
                        // already in a dictionary, such as a repeated key or "controller", keeps
                        // the value it has there.
                        if ((keyValue[0].ToLower() != "id") && (keyValue[0].ToLower() != "version") && (keyValue[0].ToLower() != "tab") && !string.IsNullOrEmpty(keyValue[0]) && !string.IsNullOrEmpty(keyValue[1]))
                        {
                            // RouteValueDictionary compares keys without regard to case, so
                            // "Name=x" does not replace the item name already in the widget route.
                            if (!widgetSectionDictionary.ContainsKey(keyValue[0])) widgetSectionDictionary.Add(keyValue[0], keyValue[1]);
                            if (!dashboardSectionDictionary.ContainsKey(keyValue[0])) dashboardSectionDictionary.Add(keyValue[0], keyValue[1]);
                        }

                        if ((keyValue[0].ToLower() == "version") && !string.IsNullOrEmpty(keyValue[1]))
                        {
                            // The requested version goes into both redirects.
                            dashboardSectionDictionary["version"] = widgetSectionDictionary["version"] = keyValue[1];
                        }
                    }
                }
            }

            // A redirect is set only when an id was supplied. Otherwise Result is left as it was
            // and the action runs.
            if (!string.IsNullOrWhiteSpace(id))
            {
                // A null category name is what selects the widget route over the dashboard route.
                if (itemDetail.CategoryName == null)
                {
                    filterContext.Result = new RedirectToRouteResult(widgetSectionDictionary);
                }
                else
                {
                    filterContext.Result = new RedirectToRouteResult(dashboardSectionDictionary);
                }
            }

            // The context is stored in the attribute's field and then returned. The returned
            // object is the same filterContext that was passed in.
            _filterContext = filterContext;

            return _filterContext;
        }
    }
}
