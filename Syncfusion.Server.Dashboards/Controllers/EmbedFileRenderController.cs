/*
 * Renders a dashboard or a single widget as an HTML view for embedding. Each action resolves the
 * requested item by name or by id and then fills ViewBag with what the view's script needs. The
 * steps run in the same order in both: item details, culture, encrypted storage location for the
 * requested version, leftover query-string pairs as a filter string, active comment counts, and an
 * access token for a signed-in user on a non-public item. The dashboard action also handles
 * multi-dashboards, where a tab, a viewid or a comment id in the query string selects the child
 * dashboard shown. Any exception is logged and the HTTP 500 error view is returned.
 */
namespace Syncfusion.Server.Dashboards.Controllers
{
    using Base;
    using Base.Collaboration;
    using Base.DataClasses;
    using Base.Encryption;
    using Base.Item;
    using Base.Logger;
    using Base.Resources.Storage;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Mvc;
    using System.Web.Script.Serialization;
    using System.Web.SessionState;

    /// <summary>
    /// it is the controller to render the file as html
    /// </summary>
    public class EmbedFileRenderController : BaseController
    {
        /// <summary>
        /// Supplies the active comment counts that mark the dashboard or widget as commented.
        /// </summary>
        private readonly ICommentManagement _commentManagement = new CommentManagement();

        /// <summary>
        /// Does every item lookup: by name, by id, clone, child dashboards, favourites and storage
        /// location.
        /// </summary>
        private readonly IItemManagement _itemManagement = new ItemManagement();

        /// <summary>
        /// Deserializes the token API's JSON reply into an ApiServiceResponse.
        /// </summary>
        private readonly JavaScriptSerializer _javaScriptSerializer = new JavaScriptSerializer();

        /// <summary>
        /// Supplies the signed-in user's language preference for ViewBag.Culture.
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement();
        /// <summary>
        /// Supplies the system settings table, read for the Language row when nobody is signed in.
        /// </summary>
        private readonly GlobalAppSettings _globalSettings = new GlobalAppSettings();

        /// <summary>
        /// Dashboard the specified category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="dashboard">The dashboard.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="version">The version.</param>
        /// <param name="tab">The tab.</param>
        /// <returns>Returns the dashboards action result</returns>
        [ActionFilters.ItemFileRenderActionFilter]
        public ActionResult Dashboard(string category, string dashboard, Guid? id, string version, string tab)
        {
            // Stays empty and becomes ViewBag.AccessToken for anonymous requests and when the
            // token API returns nothing.
            var accessToken = string.Empty;
            try
            {
                // A saved view named in 'view' with no 'viewid' is shown by the Dashboards page,
                // so the request is redirected there with the view name.
                if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["view"]) &&
                        string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["viewid"]))
                {
                    return RedirectToAction("Dashboards", "Dashboards",
                        new { category, dashboard, view = HttpContext.Request.QueryString["view"] });
                }

                // The names as received are kept so the lookup can retry with them if the
                // re-decoded names match nothing.
                var dashboardName = dashboard;
                var categoryName = category;
                // On Azure Blob storage, names are re-read by encoding them with the system code
                // page and decoding the bytes as UTF-8. On a Windows-1252 system, "Ã©" becomes
                // "é".
                if (
                    GlobalAppSettings.SystemSettings.StorageType ==
                    (int)StorageType.AzureBlob && id == null && dashboard != null && category != null)
                {
                    var bytes = Encoding.Default.GetBytes(dashboard);
                    dashboard = Encoding.UTF8.GetString(bytes);
                    var bytesCategory = Encoding.Default.GetBytes(category);
                    category = Encoding.UTF8.GetString(bytesCategory);
                }

                var tabDetail = new ItemDetail();
                var dashboardDetail = new ItemDetail();

                if (dashboard != null && category != null)
                {
                    // A null result from the re-decoded names falls back to the names as received.
                    dashboardDetail = _itemManagement.GetItemIdWithName(dashboard, category, true);
                    if (dashboardDetail == null)
                    {
                        dashboardDetail = _itemManagement.GetItemIdWithName(dashboardName, categoryName, true);
                    }
                }
                else
                {
                    // Without both names an id is required; with neither, the user goes to the
                    // dashboards listing.
                    if (id == null)
                    {
                        return RedirectToAction("Dashboards", "Dashboards");
                    }

                    dashboardDetail = _itemManagement.GetItemDetailsFromItemId(id.GetValueOrDefault(), true);
                }

                // The clone id is the item used for the multi-dashboard checks, tab lookup and
                // comment counts. If GetCloneOfItem has no value, .Value throws and the request
                // ends in the error view.
                var cloneItemId = _itemManagement.GetCloneOfItem(dashboardDetail.Id).Value;
                var isMultidashboard = _itemManagement.IsMultiDashboard(cloneItemId);

                var currentView = new DashboardItem();
                var designerId = Guid.Empty;

                // A multi-dashboard opens on its first child dashboard, whose designer id is what
                // the view loads.
                if (isMultidashboard)
                {
                    currentView = _itemManagement.GetAllChildDashboardDetail(cloneItemId).FirstOrDefault();
                    designerId = currentView.DesignerId;
                    ViewBag.ParentId = dashboardDetail.Id;
                }
                else
                {
                    designerId = dashboardDetail.Id;
                }

                // A named tab is looked up under the clone. Its id then replaces cloneItemId, so
                // comment counts later target the tab. ChildDesignerId is Guid.Empty when the tab
                // is not a child dashboard.
                if (!string.IsNullOrWhiteSpace(tab))
                {
                    tabDetail = _itemManagement.GetItemIdFromItemName(tab, null, cloneItemId);
                    ViewBag.ChildDesignerId = _itemManagement.IsChildDashboard(tabDetail.Id)
                        ? _itemManagement.GetChildDashboardDetail(tabDetail.Id).DesignerId
                        : Guid.Empty;

                    ViewBag.ItemId = dashboardDetail.Id;
                    cloneItemId = tabDetail.Id;
                }

                ViewBag.IsMultiDashboard = isMultidashboard;
                var dataResponse = new DataResponse();
                // The culture comes from the user's preferences. The favourite state is checked on
                // the tab, the first child, or the dashboard itself.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var userId = ((ServerPrincipal)HttpContext.User).UserId;
                    ViewBag.Culture = _userManagement.GetUserPreferenceDetails(userId).LanguageSettings.Language;
                    if (isMultidashboard)
                    {
                        var availableTab = !string.IsNullOrWhiteSpace(tab)
                            ? tabDetail.Id
                            : currentView.DashboardId;
                        ViewBag.ChildId = availableTab;
                        dataResponse = _itemManagement.CheckFavoriteItem(userId, availableTab);
                    }
                    else
                    {
                        dataResponse = _itemManagement.CheckFavoriteItem(userId, dashboardDetail.Id);
                    }
                }
                else
                {
                    // For anonymous requests the culture is the Value of the system settings row
                    // whose Key is "Language".
                    var languageCulture = _globalSettings.GetSystemSettings()
                                       .DataTable.AsEnumerable()
                                       .Select(a => new
                                       {
                                           Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                           Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                           LastModifiedDateTime =
                                               a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings
                                                   .ModifiedDate),
                                       })
                                       .FirstOrDefault(a => a.Key == "Language");
                    ViewBag.Culture = languageCulture.Value;
                }

                // Lower-cased so the view can use it as a script boolean, "true" or "false".
                ViewBag.IsPublic = dashboardDetail.IsPublic.ToString().ToLower();
                ViewBag.ItemName = dashboardDetail.Name;
                ViewBag.ItemDescription = dashboardDetail.Description;
                // A missing or unparsable version leaves reportVersion at 0 for the location
                // lookup.
                int reportVersion = 0;
                if (version != null)
                {
                    int.TryParse(version, out reportVersion);
                }

                // On Azure Blob storage the location is prefixed with the storage URI and
                // container name; otherwise it is used as returned. The path is encrypted before
                // it reaches the page.
                string path = GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob ?
                    GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/"
                    + _itemManagement.GetItemLocation(dashboardDetail.Id, ItemType.Dashboard, reportVersion) : _itemManagement.GetItemLocation(dashboardDetail.Id, ItemType.Dashboard, reportVersion);
                ViewBag.ItemLocation = TokenCryptography.DoEncryption(path, EncryptionKeyLength.Steps128);
                // This is the first child's designer id for a multi-dashboard, or the dashboard id
                // otherwise.
                ViewBag.ItemId = designerId;

                // A viewid names a saved view. For a multi-dashboard, the child that owns it
                // replaces the designer id and the favourite state is checked again on that child.
                // A malformed viewid makes Guid.Parse throw into the error view.
                if (HttpContext.Request.QueryString != null && (HttpContext.Request.QueryString.Count > 0 &&
                    !string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["viewid"])))
                {
                    ViewBag.ViewId = HttpContext.Request.QueryString["viewid"];
                    if (isMultidashboard)
                    {
                        var child = _itemManagement.GetChildByViewId(Guid.Parse(HttpContext.Request.QueryString["viewid"]));
                        ViewBag.ChildDesignerId = child.DesignerId;
                        ViewBag.ItemId = child.DesignerId;
                        if (HttpContext.User.Identity.IsAuthenticated)
                        {
                            var userId = ((ServerPrincipal)HttpContext.User).UserId;
                            dataResponse = _itemManagement.CheckFavoriteItem(userId, child.DashboardId);
                        }
                    }
                }
                else
                {
                    ViewBag.ViewId = null;
                }

                // IsFavorite is true only when the last favourite check succeeded and returned
                // true.
                ViewBag.IsFavorite = dataResponse.Success && (bool)dataResponse.Value;
                ViewBag.Version = reportVersion;

                ViewBag.itemDetail = dashboardDetail;
                var filterQuery = string.Empty;
                // Builds the filter query from the raw query string, kept URL-encoded. Pairs named
                // id, version, comment or tab (any case) and pairs with an empty name or value are
                // dropped, and parts without '=' are skipped. "?id=5&Region=East&tab=&x" gives
                // "Region=East&". With "a=b=c", only "a=b" is kept.
                if (this.Request.Url != null && !string.IsNullOrWhiteSpace(this.Request.Url.Query))
                {
                    var query = this.Request.Url.Query.Substring(1).Split('&').ToList();
                    var queryParameters = new List<string>();
                    foreach (var parameter in query)
                    {
                        if (parameter.IndexOf('=') != -1)
                        {
                            queryParameters = parameter.Split('=').ToList();
                            if (queryParameters[0].ToLower() != "id" && queryParameters[0].ToLower() != "version"
                                && !string.IsNullOrEmpty(queryParameters[0]) &&
                                queryParameters[0].ToLower() != "comment" && queryParameters[0].ToLower() != "tab" &&
                                !string.IsNullOrEmpty(queryParameters[1]))
                            {
                                filterQuery += queryParameters[0] + "=" + queryParameters[1] + "&";
                            }
                        }
                    }
                }

                if (HttpContext.Request.Url != null)
                {
                    // BaseUrl is scheme, host and port with any trailing slash trimmed, so the
                    // view can append paths.
                    ViewBag.BaseUrl =
                        new UriBuilder(
                            HttpContext.Request.Url.Scheme,
                            HttpContext.Request.Url.Host,
                            HttpContext.Request.Url.Port)
                            .ToString().TrimEnd('/');

                    // When a comment id is present, the item type and id are exposed for the
                    // comment panel. A non-numeric id makes Convert.ToInt32 throw into the error
                    // view.
                    string parentCommentId = HttpUtility.ParseQueryString(HttpContext.Request.Url.Query)["comment"];

                    if (parentCommentId != null)
                    {
                        var commentRequest = new CommentRequest
                        {
                            CommentId = Convert.ToInt32(parentCommentId),
                            CurrentDate = DateTime.UtcNow
                        };
                        ViewBag.ItemType = dashboardDetail.ItemType;
                        ViewBag.DataItemId = dashboardDetail.Id;
                    }
                }

                // Drops the trailing '&', so "Region=East&" becomes "Region=East".
                filterQuery = !string.IsNullOrWhiteSpace(filterQuery)
                    ? filterQuery.Substring(0, filterQuery.Length - 1)
                    : filterQuery;
                ViewBag.FilterQuery = filterQuery;

                // With no tab, comments of a multi-dashboard are counted on the first child
                // dashboard.
                if (isMultidashboard && string.IsNullOrWhiteSpace(tab))
                {
                    cloneItemId = currentView.DashboardId;
                }

                // For a multi-dashboard, the commented item decides the child shown. A commented
                // widget's CategoryId holds its child dashboard, and a commented dashboard is used
                // directly. That child's designer id becomes the view's item, and the child
                // becomes cloneItemId for comment counts.
                if (HttpContext.Request.QueryString != null && (HttpContext.Request.QueryString.Count > 0 &&
                         !string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["comment"])))
                {
                    if (isMultidashboard)
                    {
                        var comment = new CommentManagement().GetItemTypeByCommentId(int.Parse(HttpContext.Request.QueryString["comment"]));
                        var itemDetails = _itemManagement.GetItemDetailsFromItemId(comment.ItemId, false);
                        var childDesignerId = new ItemManagement().GetChildDashboardDesignerId(itemDetails.ItemType != ItemType.Dashboard
                           ? itemDetails.CategoryId.Value
                           : itemDetails.Id);
                        ViewBag.ChildDesignerId = childDesignerId;
                        ViewBag.ItemId = childDesignerId;
                        cloneItemId = itemDetails.ItemType != ItemType.Dashboard
                           ? itemDetails.CategoryId.Value
                           : itemDetails.Id;
                    }
                }

                // IsDashboardCommented is "true" when the entry for cloneItemId itself has active
                // comments. CommentedWidgets quotes and comma-joins the other ids with active
                // comments: ids a and b give "a","b", and none gives "".
                var commentedItems = _commentManagement.GetCommentsCountOfItem(cloneItemId, ItemType.Dashboard);
                ViewBag.IsDashboardCommented = (commentedItems.Where(x => x.ItemId == cloneItemId && x.ActiveCommentsCount > 0).ToList().Count > 0).ToString().ToLower();
                ViewBag.CommentedWidgets = string.Format("\"{0}\"", string.Join("\",\"", commentedItems.Where(x => x.ItemId != cloneItemId && x.ActiveCommentsCount > 0).ToList().Select(x => x.ItemId)));
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    // The machine key's decryption and validation keys and the user id form the
                    // token request sent to the API.
                    var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                    var userToken = new UserToken
                    {
                        DecryptionKey = machineKeySection.DecryptionKey,
                        ValidationKey = machineKeySection.ValidationKey,
                        UserId = Convert.ToString(((ServerPrincipal)HttpContext.User).UserId)
                    };

                    // A token is fetched only for non-public items, so a signed-in user on a
                    // public item gets no AccessToken. The reply's Token is JSON whose
                    // access_token property is passed to the view.
                    if (!dashboardDetail.IsPublic)
                    {
                        var apiServiceResponse = _javaScriptSerializer.Deserialize<ApiServiceResponse>(Models.ApiHandler.WebClientApiRequest(userToken, "/api/get-user-key"));
                        if (apiServiceResponse != null)
                        {
                            var details = JObject.Parse(apiServiceResponse.Token);
                            ViewBag.AccessToken = details["access_token"];
                        }
                        else
                        {
                            ViewBag.AccessToken = accessToken;
                        }
                    }
                }
                else
                {
                    ViewBag.AccessToken = accessToken;
                }

                return View("Dashboard");
            }
            catch (Exception ex)
            {
                // Every failure above, including throwing lookups and parses, is logged and the
                // generic 500 view is returned.
                LogExtension.LogError("Error occured in index while rendering dashboard.", ex,
                    MethodBase.GetCurrentMethod(),
                    "");
                return View("../Error/HttpError500");
            }
        }

        /// <summary>
        /// Widgets the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="version">The version.</param>
        /// <returns>Returns the widgets action result</returns>
        [ActionFilters.ItemFileRenderActionFilter]
        public ActionResult Widgets(string name, Guid? id, string version)
        {
            // Stays empty and becomes ViewBag.AccessToken for anonymous requests and when the
            // token API returns nothing.
            string accessToken = string.Empty;
            // Keeps the name as received, for the retry when the re-decoded name fails.
            var widgetName = name;
            try
            {
                // Remains an empty Guid until the widget is resolved by name or id.
                var itemId = new Guid();
                if (
                    GlobalAppSettings.SystemSettings.StorageType ==
                    (int)StorageType.AzureBlob && name != null)
                {
                    // Same UTF-8 re-decoding as for dashboards, for a widget requested by name.
                    var bytes = Encoding.Default.GetBytes(name);
                    name = Encoding.UTF8.GetString(bytes);
                }

                if (name != null)
                {
                    // The re-decoded name is tried first. Any exception from that lookup retries
                    // with the name as received, and a second failure reaches the outer catch.
                    try
                    {
                        itemId = _itemManagement.GetItemDetailsFromItemName(name, ItemType.Widget).Id;
                    }
                    catch
                    {
                        itemId = _itemManagement.GetItemDetailsFromItemName(widgetName, ItemType.Widget).Id;
                    }
                }
                else
                {
                    // Without a name an id is required; with neither, the user goes to the widgets
                    // listing.
                    if (id == null)
                    {
                        return RedirectToAction("Widgets", "Widgets");
                    }
                    itemId = id.GetValueOrDefault();
                }

                // The details are loaded by id whichever way the id was found, and give the name,
                // description, public flag and type for the view.
                var itemDetail = _itemManagement.GetItemDetailsFromItemId(itemId, true);
                ViewBag.ItemName = itemDetail.Name;
                ViewBag.ItemDescription = itemDetail.Description;
                // A missing or unparsable version leaves reportVersion at 0.
                int reportVersion = 0;
                if (version != null)
                {
                    int.TryParse(version, out reportVersion);
                }

                // On Azure Blob storage the location is prefixed with the storage URI and
                // container name, then encrypted as for dashboards.
                string path = GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob ?
                       GlobalAppSettings.AzureBlob.AzureBlobStorageUri + "/" + GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName + "/"
                       + _itemManagement.GetItemLocation(itemId, ItemType.Widget, reportVersion) : _itemManagement.GetItemLocation(itemId, ItemType.Widget, reportVersion);
                ViewBag.ItemLocation = TokenCryptography.DoEncryption(path, EncryptionKeyLength.Steps128);
                ViewBag.ItemId = itemId;
                ViewBag.itemDetail = itemDetail;
                var filterQuery = string.Empty;
                // Same filtering as for dashboards, but only id, version and comment are dropped,
                // so a 'tab' pair passes through here.
                if (this.Request.Url != null && !string.IsNullOrWhiteSpace(this.Request.Url.Query))
                {
                    var query = this.Request.Url.Query.Substring(1).Split('&').ToList();
                    var queryParameters = new List<string>();
                    foreach (var parameter in query)
                    {
                        if (parameter.IndexOf('=') != -1)
                        {
                            queryParameters = parameter.Split('=').ToList();
                            if (queryParameters[0].ToLower() != "id" && queryParameters[0].ToLower() != "version" && queryParameters[0].ToLower() != "comment"
                                && !string.IsNullOrEmpty(queryParameters[0]) && !string.IsNullOrEmpty(queryParameters[1]))
                            {
                                filterQuery += queryParameters[0] + "=" + queryParameters[1] + "&";
                            }
                        }
                    }
                }

                // BaseUrl is scheme, host and port without a trailing slash.
                if (HttpContext.Request.Url != null)
                    ViewBag.BaseUrl =
                        new UriBuilder(
                            HttpContext.Request.Url.Scheme,
                            HttpContext.Request.Url.Host,
                            HttpContext.Request.Url.Port)
                            .ToString().TrimEnd('/');

                // Drops the trailing '&' from the filter string.
                filterQuery = !string.IsNullOrWhiteSpace(filterQuery)
                    ? filterQuery.Substring(0, filterQuery.Length - 1)
                    : filterQuery;

                ViewBag.FilterQuery = filterQuery;
                // The culture comes from the user's preference or from the system Language
                // setting.
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var userId = ((ServerPrincipal)HttpContext.User).UserId;
                    ViewBag.Culture = _userManagement.GetUserPreferenceDetails(userId).LanguageSettings.Language;
                }
                else
                {
                    var languageCulture = _globalSettings.GetSystemSettings()
                                    .DataTable.AsEnumerable()
                                    .Select(a => new
                                    {
                                        Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                        Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                                        LastModifiedDateTime =
                                            a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings
                                                .ModifiedDate),
                                    })
                                    .FirstOrDefault(a => a.Key == "Language");
                    ViewBag.Culture = languageCulture.Value;
                }

                // isWidgetCommented is "true" when the widget's own entry has active comments.
                var commentedWidgets = _commentManagement.GetCommentsCountOfItem(itemId, ItemType.Widget);
                ViewBag.isWidgetCommented = (commentedWidgets.Where(x => x.ItemId == itemId && x.ActiveCommentsCount > 0).ToList().Count > 0).ToString().ToLower();
                if (HttpContext.User.Identity.IsAuthenticated)
                {
                    var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                    var userToken = new UserToken
                    {
                        DecryptionKey = machineKeySection.DecryptionKey,
                        ValidationKey = machineKeySection.ValidationKey,
                        UserId = Convert.ToString(((ServerPrincipal)HttpContext.User).UserId)
                    };
                    // For non-public widgets, a signed-in user's access token is read from the
                    // token API's access_token property.
                    if (!itemDetail.IsPublic)
                    {
                        var apiServiceResponse = _javaScriptSerializer.Deserialize<ApiServiceResponse>(Models.ApiHandler.WebClientApiRequest(userToken, "/api/get-user-key"));
                        if (apiServiceResponse != null)
                        {
                            var details = JObject.Parse(apiServiceResponse.Token);
                            ViewBag.AccessToken = details["access_token"];
                        }
                        else
                        {
                            ViewBag.AccessToken = accessToken;
                        }
                    }
                }
                else
                {
                    ViewBag.AccessToken = accessToken;
                }

                return View("Widgets");
            }
            catch (Exception ex)
            {
                // Logs the failure and returns the generic 500 view.
                LogExtension.LogError("Error occured while rendering the widgets", ex, System.Reflection.MethodBase.GetCurrentMethod(), "");
                return View("../Error/HttpError500");
            }
        }
    }
}
