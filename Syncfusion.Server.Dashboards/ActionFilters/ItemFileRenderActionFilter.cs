/*
 * Works out which dashboard or widget a file-render request points to, using the route values id,
 * category, dashboard or name and itemtype and the query string, then either lets the action run
 * or replaces it with a redirect or view. Requests with no usable id and no item name are sent to
 * a dashboards or widgets listing before any item lookup. A found item is resolved by id, by name
 * and category, or by name and type. UpdateQueryParameters then turns a request that carried an id
 * into a redirect to the name-based FileRender route, carrying the other query parameters over.
 * Missing items and exceptions end at a listing page.
 */
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Collaboration;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Resources.Storage;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    /// <summary>
    /// This is the custom filter for the item for filter the dashboard and widget according to the category based permission.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ItemFileRenderActionFilter : ActionFilterAttribute
    {
        #region PRIVATE VARIABLES
        /// <summary>
        /// Set to the current request's context by UpdateQueryParameters and by several item
        /// branches below; it points to the same object as the filterContext argument.
        /// </summary>
        private ActionExecutingContext _filterContext;
        #endregion

        #region METHODS
        /// <summary>
        /// filter each action method execution
        /// </summary>
        /// <param name="filterContext">context of the operation</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Read outside the try so the catch can choose the dashboards or widgets listing from
            // it. Assignments inside the try may replace it, and the catch sees the replaced
            // value.
            var itemType = filterContext.HttpContext.Request.RequestContext.RouteData.Values["itemtype"];
            ItemManagement itemManagement = null;
            try
            {
                itemManagement = new ItemManagement(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider);
                // The route's id wins; otherwise the request indexer is used, which also checks
                // the query string and form. The value may be null or text that is not a Guid, and
                // both cases are handled below.
                var id = filterContext.HttpContext.Request.RequestContext.RouteData.Values["id"] != null ? filterContext.HttpContext.Request.RequestContext.RouteData.Values["id"].ToString() : filterContext.HttpContext.Request["id"];
                var commentId = filterContext.HttpContext.Request["comment"];
                // An absent tab becomes empty, which makes UpdateQueryParameters skip its tab
                // lookup.
                var tab = filterContext.HttpContext.Request["tab"] != null ? filterContext.HttpContext.Request["tab"] : string.Empty;
                // Category names that stand for built-in dashboard lists rather than real
                // categories; they are matched case-insensitively when a dashboard URL has neither
                // id nor name.
                var predefinedSystemFolders = new string[]
                {
                    "favorites",
                    "recent",
                    "categories",
                    "public",
                    "all"
                };
                // A comment link on an inactive dashboard or widget shows the comment-not-found
                // page.
                if (commentId != null)
                {
                    // int.Parse throws on a non-numeric comment value, which lands in the catch
                    // and redirects to a listing.
                    var commentsResponse = new CommentManagement().GetItemTypeByCommentId(int.Parse(commentId));
                    // Only items with a category go on to the active check, and only dashboards
                    // and widgets are checked; the item is read a second time for IsActive.
                    var categoryId = itemManagement.GetItemDetailsFromItemId(commentsResponse.ItemId, false).CategoryId;
                    if (categoryId != null)
                    {
                        if (commentsResponse.ItemType == ItemType.Dashboard || commentsResponse.ItemType == ItemType.Widget)
                        {
                            if (!itemManagement.GetItemDetailsFromItemId(commentsResponse.ItemId, false).IsActive)
                            {
                                filterContext.Result = new ViewResult { ViewName = "../Home/CommentNotFound" };
                                return;
                            }
                        }
                    }
                }
                // Stays Guid.Empty unless id parses as a Guid; an empty value later chooses a
                // lookup by name instead of by id.
                Guid dashBoardOrWidgetId = Guid.Empty;
                // The path is lowercased before each comparison below, so "/Dashboards/View"
                // matches too.
                var absolutePath = new Uri(HttpContext.Current.Request.Url.ToString()).AbsolutePath;
                // On a view path the category route value is ignored, which sends the request into
                // the id check that follows. The item name comes from the dashboard route value
                // for any path containing /dashboards, and from name otherwise.
                var categoryName = absolutePath.ToLower().Contains("/dashboards/view") ? null : filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"];
                var itemName = absolutePath.ToLower().Contains("/dashboards") ? filterContext.HttpContext.Request.RequestContext.RouteData.Values["dashboard"] : filterContext.HttpContext.Request.RequestContext.RouteData.Values["name"];
                // Without an itemtype route value, a category implies a dashboard. The category
                // text is turned into bytes with the system default code page and read back as
                // UTF-8.
                if (itemType == null && categoryName != null)
                {
                    itemType = "dashboard";
                    byte[] sourceBytes = Encoding.Default.GetBytes(categoryName.ToString());
                    categoryName = Encoding.UTF8.GetString(sourceBytes);
                }
                if (categoryName == null && absolutePath.ToLower().Contains("/dashboards/view"))
                {
                    // A view URL without a usable Guid id is sent to the same URL with "/view"
                    // removed from its path.
                    if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out dashBoardOrWidgetId))
                    {
                        // Replace removes every "/view" in the path; for example
                        // /dashboards/view?tab=a with no id becomes /dashboards?tab=a.
                        filterContext.Result = new RedirectResult(filterContext.HttpContext.Request.Url.AbsolutePath.Replace("/view", string.Empty) + filterContext.HttpContext.Request.Url.Query);
                        return;
                    }
                }
                // Outside view paths this is where id is parsed. A parsed id skips the block; with
                // no id the request still continues if an item name is present.
                if (string.IsNullOrWhiteSpace(id) || !Guid.TryParse(id, out dashBoardOrWidgetId))
                {
                    if (itemName == null)
                    {
                        if (itemType != null)
                        {
                            if (itemType.ToString().ToLower() == ItemType.Dashboard.ToString().ToLower())
                            {
                                // For example, a category of "Favorites" is sent as the view route
                                // value, and any other name as category. A null categoryName makes
                                // ToString throw, and the catch then picks the dashboards listing.
                                if (predefinedSystemFolders.Contains(categoryName.ToString(), StringComparer.OrdinalIgnoreCase))
                                {
                                    filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                        { "controller", "dashboards" },
                                        { "action", "dashboards" },
                                        { "view", categoryName }
                                    });
                                    return;
                                }
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                    { "controller", "dashboards" },
                                    { "action", "dashboards" },
                                    { "category", categoryName }
                                });
                                return;
                            }
                            else if (itemType.ToString().ToLower() == ItemType.Widget.ToString().ToLower())
                            {
                                // Widgets redirect to the widgets listing without a category.
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                    { "controller", "widgets" },
                                    { "action", "widgets" }
                                });
                                return;
                            }
                            // Any other itemtype leaves Result unset and returns before
                            // base.OnActionExecuting, so the action runs.
                            return;
                        }
                        else if (filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"] != null || absolutePath.ToLower() == "/dashboards/view")
                        {
                            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                { "controller", "dashboards"},
                                { "action", "dashboards" }
                            });
                            return;
                        }
                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                            { "controller", "widgets"},
                            { "action", "widgets" }
                        });
                        return;
                    }
                }
                // Read straight from the route, unlike categoryName, which is null on view paths
                // and may already have been re-encoded.
                var currentCategory = filterContext.HttpContext.Request.RequestContext.RouteData.Values["category"];
                // Both stay empty unless storage is Azure Blob, so the retries below then search
                // with empty strings.
                var oldName = string.Empty;
                var oldCategory = string.Empty;
                // With Azure Blob storage, the name and category are re-read as UTF-8. The original
                // strings are kept so the lookup can retry with them if the converted text matches
                // nothing.
                if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                {
                    if (itemName != null)
                    {
                        oldName = itemName.ToString();
                        byte[] sourceBytes = Encoding.Default.GetBytes(itemName.ToString());
                        itemName = Encoding.UTF8.GetString(sourceBytes);
                    }
                    if (currentCategory != null)
                    {
                        oldCategory = currentCategory.ToString();
                        byte[] sourceBytes = Encoding.Default.GetBytes(currentCategory.ToString());
                        currentCategory = Encoding.UTF8.GetString(sourceBytes);
                    }
                }
                var itemDetail = new ItemDetail();
                // Lookup order: id first, then name with category, then name with itemtype, then
                // name alone as a widget. With neither id nor name, the fresh ItemDetail above is
                // kept.
                if (dashBoardOrWidgetId != Guid.Empty)
                {
                    itemDetail = itemManagement.GetItemDetailsFromItemId(dashBoardOrWidgetId, true);
                }
                else if (itemName != null && currentCategory != null)
                {
                    itemDetail = itemManagement.GetItemIdWithName(itemName.ToString(), currentCategory.ToString(), true);
                    if (itemDetail == null)
                    {
                        itemDetail = itemManagement.GetItemIdWithName(oldName, oldCategory, true);
                    }
                }
                else if (itemName != null && itemType != null)
                {
                    // Enum.Parse ignores case here; an itemtype that names no ItemType throws into
                    // the catch.
                    itemDetail = itemManagement.GetItemDetailsFromItemName(itemName.ToString(), (ItemType)Enum.Parse(typeof(ItemType), itemType.ToString(), true));
                }
                else if (itemName != null)
                {
                    // Setting the enum value makes the catch compare "Widget" and choose the
                    // widgets listing.
                    itemType = ItemType.Widget;
                    // A failure with the converted name retries with the text kept before
                    // conversion; a second failure reaches the outer catch.
                    try
                    {
                        itemDetail = itemManagement.GetItemDetailsFromItemName(itemName.ToString(), ItemType.Widget);
                    }
                    catch
                    {
                        itemDetail = itemManagement.GetItemDetailsFromItemName(oldName, ItemType.Widget);
                    }
                }
                // A null item, or one with an empty Id, goes to the dashboards listing. A request
                // carrying a comment id gets no result here, and the action runs.
                if ((itemDetail != null && itemDetail.Id == Guid.Empty || itemDetail == null))
                {
                    if (string.IsNullOrWhiteSpace(commentId))
                    {
                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                            { "controller", "dashboards"},
                            { "action", "dashboards" }
                        });
                    }
                }
                else if (itemDetail.IsPublic)
                {
                    // When public marking is on, viewid, SSO and default requests are handled
                    // separately; when it is off, every public item goes straight through
                    // UpdateQueryParameters.
                    if (GlobalAppSettings.SystemSettings.IsMarkItemsPublic)
                    {
                        // A viewid selects a saved view, and its item's child dashboard name
                        // replaces the action's tab parameter. new Guid throws on a malformed
                        // viewid, which lands in the catch. UpdateQueryParameters still receives
                        // the tab read from the request.
                        if (!string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                        {
                            var viewId = filterContext.HttpContext.Request.QueryString["viewid"];
                            var itemView = new ItemView();
                            if (!string.IsNullOrWhiteSpace(viewId))
                            {
                                itemView = itemManagement.GetItemViewByViewId(new Guid(viewId));
                                filterContext.ActionParameters["tab"] = itemManagement.GetChildDashboardDetail(itemView.ItemId, null)?.Name;
                            }                            
                            _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                        }
                        else if (filterContext.HttpContext.Request.QueryString != null && filterContext.HttpContext.Request.QueryString.Count > 0 && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                        {
                            var version = string.Empty;
                            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                { "controller", "FileRender" },
                                { "action", "Index" },
                                { "category", itemDetail.CategoryName },
                                { "dashboard", itemDetail.Name },
                                { "version", version }
                            });
                            _filterContext = filterContext;
                        }
                        else if (filterContext.HttpContext.Request.QueryString != null && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["hassso"]) && filterContext.HttpContext.Request.QueryString["hassso"] == "true")
                        {
                            var externalLoginType = filterContext.HttpContext.Request.QueryString["externallogin"].ToLower();
                            var loginStatus = filterContext.HttpContext.Request.QueryString["loginstatus"];
                            // For azuread with no loginstatus, the user is sent to external login
                            // with a return URL that gains "&loginstatus=success". For example,
                            // ...?hassso=true&externallogin=azuread returns as
                            // ...&loginstatus=success, which skips this redirect and lets the
                            // action run.
                            if (externalLoginType == "azuread" && loginStatus == null)
                            {
                                var returnUrl = HttpContext.Current.Request.RawUrl;
                                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                    { "controller", "accounts" },
                                    { "action", "externallogin" },
                                    { "provider", "Azure ADFS" },
                                    { "returnUrl", returnUrl + "&loginstatus=success" }
                                });
                            }
                        }
                        else
                        {
                            // With an id, UpdateQueryParameters redirects to the name-based route;
                            // without one, Result stays unset and the action runs.
                            if(id != null)
                            {
                                _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                            }                             
                            _filterContext = filterContext;
                        }
                    }
                    else
                    {
                        // With public marking off, UpdateQueryParameters redirects only when id is
                        // set.
                        _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                        _filterContext = filterContext;
                    }
                }
                else
                {
                    // Non-public items take the same viewid, SSO and default steps as the public
                    // branch above.
                    if (!string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                    {
                        var viewId = filterContext.HttpContext.Request.QueryString["viewid"];
                        var itemView = new ItemView();
                        if (!string.IsNullOrWhiteSpace(viewId))
                        {
                            itemView = itemManagement.GetItemViewByViewId(new Guid(viewId));
                            filterContext.ActionParameters["tab"] = itemManagement.GetChildDashboardDetail(itemView.ItemId, null)?.Name;
                        }                        
                        _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                    }
                    else if (filterContext.HttpContext.Request.QueryString != null && filterContext.HttpContext.Request.QueryString.Count > 0 && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["viewid"]))
                    {
                        var version = string.Empty;
                        filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                            { "controller", "FileRender" },
                            { "action", "Index" },
                            { "category", itemDetail.CategoryName },
                            { "dashboard", itemDetail.Name },
                            { "version", version }
                        });
                        _filterContext = filterContext;
                    }
                    else if (filterContext.HttpContext.Request.QueryString != null && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.QueryString["hassso"]) && filterContext.HttpContext.Request.QueryString["hassso"] == "true")
                    {
                        var externalLoginType = filterContext.HttpContext.Request.QueryString["externallogin"].ToLower();
                        var loginStatus = filterContext.HttpContext.Request.QueryString["loginstatus"];
                        if (externalLoginType == "azuread" && loginStatus == null)
                        {
                            var returnUrl = HttpContext.Current.Request.RawUrl;
                            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary {
                                { "controller", "accounts" },
                                { "action", "externallogin" },
                                { "provider", "Azure ADFS" },
                                { "returnUrl", returnUrl + "&loginstatus=success" }
                            });
                        }
                    }
                    else
                    {
                        // This is the default path for non-public items: redirect when the request
                        // carried an id, otherwise let the action run.
                        _filterContext = UpdateQueryParameters(filterContext, itemDetail, id, tab);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtension.LogError("exception occured in item access action filter", ex, MethodBase.GetCurrentMethod(), string.Empty);
                // Picks the dashboards listing only when itemType reads "Dashboard", ignoring
                // case; a null or any other type goes to the widgets listing.
                filterContext.Result = string.Equals(itemType?.ToString(), ItemType.Dashboard.ToString(), StringComparison.OrdinalIgnoreCase) ?
                    new RedirectToRouteResult(new RouteValueDictionary {
                        { "controller", "dashboards"},
                        { "action", "dashboards" }
                    }) : new RedirectToRouteResult(new RouteValueDictionary {
                        { "controller", "widgets"},
                        { "action", "widgets" }
                    });
            }
            // _filterContext is shared by every request that uses this attribute instance, so
            // the base filter is given this request's own context.
            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// Builds two FileRender routes, one for widgets keyed by name and one for dashboards keyed
        /// by category, name and tab, and copies the request's query pairs into both. Result is set
        /// only when id is non-blank, using the widget route for an item without a category name;
        /// otherwise the context comes back unchanged. The effect is that an id-based URL is
        /// redirected to a name-based one that keeps its other parameters.
        /// </summary>
        private ActionExecutingContext UpdateQueryParameters(ActionExecutingContext filterContext, ItemDetail itemDetail, string id, string tab)
        {
            var filterParameters = string.Empty;
            var version = string.Empty;
            Guid tabId = Guid.Empty;
            ItemManagement itemManagement = new ItemManagement(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider);
            string tabName = string.Empty;
            if (!string.IsNullOrWhiteSpace(tab))
            {
                // A Guid tab is resolved to its child dashboard's name; any other text is used as
                // the name, so tab "Sales" stays "Sales".
                tabName = Guid.TryParse(tab, out tabId) ? itemManagement.GetChildDashboardDetail(null, tabId).Name : tab;
            }
            RouteValueDictionary widgetSectionDictionary = new RouteValueDictionary {
                    { "controller", "FileRender" },
                    { "action", "widgets" },
                    { "name", itemDetail.Name },
                    { "version", version }
                };
            RouteValueDictionary dashboardSectionDictionary = new RouteValueDictionary {
                        { "controller", "FileRender" },
                        { "action", "Index" },
                        { "category", itemDetail.CategoryName },
                        { "dashboard", itemDetail.Name },
                        { "version", version },
                        { "tab", tabName }
                    };
            if (filterContext.HttpContext.Request.Url != null && !string.IsNullOrWhiteSpace(filterContext.HttpContext.Request.Url.Query))
            {
                filterParameters += "?";
                // Substring(1) drops the leading '?'. Pairs are split on '&', and values are used
                // as they appear in the URL, without decoding.
                var queryStrings = filterContext.HttpContext.Request.Url.Query.Substring(1).Split('&').ToList();
                var keyValuePair = new System.Collections.Generic.List<string>();
                int key = 1;
                foreach (var queryParameter in queryStrings)
                {

                    // Pairs without '=' are dropped. id, version and tab are dropped because they
                    // are set in the route values themselves. A key already in a dictionary (a
                    // repeated key, or a route key such as "name") keeps the value it has there.
                    if (queryParameter.IndexOf('=') != -1)
                    {
                        // Only the text between the first and second '=' is kept as the value, so
                        // "a=b=c" gives key a and value b. For example, ?id=5&version=2&region=eu
                        // yields version 2 and region eu in both routes, with id dropped.
                        keyValuePair = queryParameter.Split('=').ToList();
                        if (keyValuePair[0].ToLower() != "id" && keyValuePair[0].ToLower() != "version" && keyValuePair[0].ToLower() != "tab" && !string.IsNullOrEmpty(keyValuePair[0]) && !string.IsNullOrEmpty(keyValuePair[1]))
                        {
                            if (!widgetSectionDictionary.ContainsKey(keyValuePair[0])) widgetSectionDictionary.Add(keyValuePair[0], keyValuePair[1]);
                            if (!dashboardSectionDictionary.ContainsKey(keyValuePair[0])) dashboardSectionDictionary.Add(keyValuePair[0], keyValuePair[1]);
                        }
                        if (keyValuePair[0].ToLower() == "version" && !string.IsNullOrEmpty(keyValuePair[1]))
                        {
                            // The requested version goes into both redirects.
                            widgetSectionDictionary["version"] = dashboardSectionDictionary["version"] = keyValuePair[1];
                        }
                    }

                    key++;
                }
            }
            // Only a request that carried an id is redirected; without one, Result is left as it
            // was.
            if (!string.IsNullOrWhiteSpace(id))
            {
                if (filterParameters == "?")
                {
                    filterParameters = string.Empty;
                }

                // A null CategoryName marks a widget, which goes to FileRender widgets by name;
                // anything else goes to FileRender Index with category, dashboard and tab.
                if (itemDetail.CategoryName == null)
                {
                    filterContext.Result = new RedirectToRouteResult(widgetSectionDictionary);
                }
                else
                {
                    filterContext.Result = new RedirectToRouteResult(dashboardSectionDictionary);
                }
            }
            // Stores and returns the same context object that was passed in.
            return _filterContext = filterContext;
        }
        #endregion
    }
}
