/*
 * An MVC controller for dashboard items, open only to signed-in users. It lists, adds, edits and
 * describes dashboards, and it manages their data source mappings. Each action reads the current
 * user id from the ServerPrincipal on HttpContext.User. It passes that id to the item, permission
 * and user services that the constructor creates, then returns a view, a partial view or JSON.
 * Most actions catch failures, log them through LogExtension and still return the same view or
 * JSON shape with empty or false values, so the client always gets a usable response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Dashboards.Models;


namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// Callers must be authenticated. The actions cast HttpContext.User to ServerPrincipal, so the
    /// principal must be of that type or the cast throws.
    /// </summary>
    [Authorize]
    public class DashboardsController : BaseController
    {
        /// <summary>
        /// Creates concrete service instances for every dependency. The properties are public and
        /// settable, so other implementations can be assigned after construction.
        /// </summary>
        public DashboardsController()
        {
            this.ItemManagement = new ItemManagement();
            this.Items = new ItemModel();
            this.PermissionBase = new PermissionSet();
            this.UserManagement = new UserManagement();
            this.SystemSettingSerializer = new SystemSettingsSerializer();
            this.GlobalSettings = new GlobalAppSettings();
        }

        /// <summary>
        /// Gets or sets the ItemManagement object - The ‘ItemManagement' class contains various APIs specific to Manage repository items.
        /// </summary>
        public IItemManagement ItemManagement { get; set; }

        /// <summary>
        /// Gets or sets the Items value - To get the ItemModel Details
        /// </summary>
        public ItemModel Items { get; set; }

        public IPermissionSet PermissionBase { get; set; }

        public IUserManagement UserManagement { get; set; }

        public SystemSettingsSerializer SystemSettingSerializer { get; set; }

        public GlobalAppSettings GlobalSettings { get; set; }

        /// <summary>
        /// method to add a dashboard
        /// </summary>
        /// <returns>Partial View</returns>
        public ActionResult AddDashboard()
        {
            // Starts as an empty list, so the catch block can still render the form with no
            // categories if the lookup throws.
            List<ItemDetail> itemDetails = new List<ItemDetail>();
            try
            {
                // Fetches the categories in which this user may create dashboards and sorts them
                // by name for the category picker.
                itemDetails = this.ItemManagement.CreateAccessCategoriesOfItem(((ServerPrincipal)HttpContext.User).UserId, ItemType.Dashboard);
                return PartialView("_AddDashboard", itemDetails.OrderBy(r => r.Name).ToList());
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while getting access categories of dashboard", ex, MethodBase.GetCurrentMethod());
                return PartialView("_AddDashboard", itemDetails);
            }
        }

        /// <summary>
        /// method to post a dashboard
        /// </summary>
        /// <param name="fileName">Dashboard Name</param>
        /// <param name="description">Dashboard Description</param>
        /// <returns>returns value based on the action result value</returns>
        [HttpPost]
        public ActionResult AddDashboard(string fileName, string description = null)
        {
            // Declared outside the try block so that both the success path and the error path
            // render the same view with the category list.
            List<ItemDetail> itemDetails = new List<ItemDetail>();
            try
            {
                Guid itemId = Guid.Empty;
                itemDetails = this.ItemManagement.CreateAccessCategoriesOfItem(((ServerPrincipal)HttpContext.User).UserId, ItemType.Dashboard);
                Stream fileStream = new MemoryStream();
                // Guid.Parse throws if the categoryId form value is missing or malformed. The
                // catch block then reports failure and resets CategoryId to Guid.Empty.
                ViewBag.CategoryId = Guid.Parse(HttpContext.Request["categoryId"]);
                var categoryId = Guid.Parse(HttpContext.Request["categoryId"]);
                ItemDetail itemDetail = new ItemDetail { Name = fileName, Description = description == null ? null : description.Replace(Environment.NewLine, string.Empty), ItemType = ItemType.Dashboard, CategoryId = Guid.Parse(HttpContext.Request["categoryId"]) };
                // IsItemExistInSameCategory returns JSON that wraps an anonymous object. Its
                // ToString gives text such as "{ isSuccess = False }", and splitting on whitespace
                // yields "{", "isSuccess", "=", "False", "}". Element 3 is therefore the existence
                // flag.
                var itemStatus = IsItemExistInSameCategory(categoryId, fileName).Data.ToString().Split(new char[0]);
                // Publishes only when a name was given and no item with that name exists in the
                // category. If the existence check itself failed, it reports true, so nothing is
                // published.
                if (!string.IsNullOrEmpty(fileName) && itemStatus.ElementAt(3).ToLower() == "false")
                {
                    // If several files are posted, each non-null one overwrites the stream and
                    // extension, so the last one wins. With no file, the empty MemoryStream is
                    // published.
                    for (int i = 0; i < HttpContext.Request.Files.Count; i++)
                    {
                        // Checks if a file exists in request
                        var file = HttpContext.Request.Files[i];
                        if (file != null)
                        {
                            fileStream = file.InputStream;
                            itemDetail.Extension = Path.GetExtension(file.FileName);
                        }
                    }
                    itemDetail.ItemType = ItemType.Dashboard;
                    // PublishFile stores the item and returns the new item id. That id keys the
                    // permission grant and the call that follows it.
                    itemId = this.Items.PublishFile(itemDetail, ((ServerPrincipal)HttpContext.User).UserId, fileStream).PublishedItemId;
                    // Gives the creator a personal, user-level permission that combines the Add,
                    // Edit and Delete flags on the new dashboard.
                    Permission permission = new Permission
                    {
                        IsUserPermission = true,
                        ItemId = itemId,
                        PermissionAccess = PermissionAccess.Add | PermissionAccess.Edit | PermissionAccess.Delete,
                        PermissionEntity = PermissionEntity.Personal,
                        TargetId = ((ServerPrincipal)HttpContext.User).UserId
                    };
                    this.PermissionBase.AddPermissionToUser(permission);
                    Items.AddMultiDashboardItems(itemId, fileName, ((ServerPrincipal)HttpContext.User).UserId);
                }

                // IsSuccess means the request completed without an exception. Whether a duplicate
                // name blocked publishing is reported separately through isExists, as the
                // lowercase "true" or "false" text.
                ViewBag.IsSuccess = true;
                ViewBag.isExists = itemStatus.ElementAt(3).ToLower();
                ViewBag.TargetCategoryId = itemDetail.CategoryId.ToString();
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error occured while adding dashboard", ex, MethodBase.GetCurrentMethod());
                ItemDetail itemDetail = new ItemDetail();
                ViewBag.IsSuccess = false;
                ViewBag.TargetCategoryId = itemDetail.CategoryId.ToString();
                ViewBag.CategoryId = Guid.Empty;
                ViewBag.isExists = false;
            }
            // Renders the same view on success and on failure. The ViewBag flags set above tell it
            // which outcome occurred.
            return this.View("_AddDashboard", itemDetails);
        }

        /// <summary>
        /// method for dashboard Page
        /// </summary>
        /// <returns>returns dashboard page with items</returns>
        public ActionResult Dashboards(string category, string dashboard, string view)
        {
            try
            {
                // Loads the system settings file. A settings object with no SQL configuration
                // means setup has not finished, so the user is signed out and sent to the startup
                // page.
                SystemSettings systemsettings = this.SystemSettingSerializer.Deserialize(this.GlobalSettings.GetConfigFilePath(false, false) + ServerSetup.Configuration, false);
                // Reserved section names that a category route value must not be taken as.
                // Matching ignores case.
                string[] urlparams = new string[] { "favorites", "recent", "categories", "public", "all" };
                if (systemsettings != null && systemsettings.SqlConfiguration == null)
                {
                    FormsAuthentication.SignOut();
                    return this.RedirectToAction("startup", "ServerConfiguration");
                }
                ServerPrincipal serverPrincipal = (ServerPrincipal)HttpContext.User;
                var categories = new List<CategoryDetail>();
                // Used below both to decide where a bare dashboards URL redirects and to fill
                // hasDashboards and HasFavoriteItem.
                var availableDashboards = ItemManagement.GetAllItemsForCount(serverPrincipal.UserId, ItemType.Dashboard);
                var url = HttpContext.Request.Url.ToString();
                // The category name from the route is the default. It is replaced when a category
                // query value names a real category.
                string categoryName = HttpContext.Request.RequestContext.RouteData.Values["categoryName"] == null ? null: HttpContext.Request.RequestContext.RouteData.Values["categoryName"].ToString();
                // Routing logic runs in two cases: a bare /Dashboards request with no query from a
                // non-mobile device, or any request that names a category or a dashboard. All
                // other requests go straight to populating the view.
                if ((HttpContext.Request.RequestContext.RouteData.Values["categoryName"] == null && (HttpContext.Request.Url.AbsolutePath == Url.Action("Dashboards", "Dashboards") && string.IsNullOrEmpty(HttpContext.Request.Url.Query)) && !DeviceDetection.IsMobile) || (dashboard != null || !string.IsNullOrWhiteSpace(category)))
                {
                    bool hasFavorites = availableDashboards.Where(i => i.IsFavorite).ToList().Count() > 0;
                  // A bare URL goes to the favorites section when the user has at least one
                  // favorite dashboard, and to all dashboards otherwise.
                  if (HttpContext.Request.RequestContext.RouteData.Values["categoryName"] == null && (HttpContext.Request.Url.AbsolutePath == Url.Action("Dashboards", "Dashboards") && string.IsNullOrEmpty(HttpContext.Request.Url.Query)) && !DeviceDetection.IsMobile)
                    {
                        if (hasFavorites)
                        {
                            // Redirect with endResponse set to true ends the response, so the null
                            // return never reaches a rendered result.
                            Response.Redirect(Url.Action("Dashboards", "Dashboards") + "?view=favorites", true);
                            return null;
                        }

                        Response.Redirect(Url.Action("Dashboards", "Dashboards") + "?view=all", true);
                        return null;
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(category) || (dashboard != null) || (view != null && view.ToLower() == "categories"))
                        {
                            var categoryDetails = Items.GetCategoryDetails(null);
                            if (!string.IsNullOrWhiteSpace(category) || (view != null && view.ToLower() == "categories"))
                            {
                                // A category name that matches no known category, with no
                                // dashboard named, is handed to Items.CheckDashboardURL.
                                if (categoryDetails.Find(s => s.Name == category) == null && string.IsNullOrWhiteSpace(dashboard))
								{
                                    Items.CheckDashboardURL();
                                }

                                // A category value that is not a reserved section name, sent
                                // without a view, must be an existing category. For example,
                                // category=Sales becomes categoryName when Sales exists; otherwise
                                // the user is redirected to view=all.
                                if (!(urlparams.Contains(category, StringComparer.OrdinalIgnoreCase)) && string.IsNullOrWhiteSpace(view))
                                {
                                    if (categoryDetails.Find(s => s.Name == category) != null)
                                    {
                                        categoryName = category;
                                        view = null;
                                    }
                                    else
                                    {
                                        return this.RedirectToAction("dashboards", "dashboards", new { view = "all" });
                                    }
                                }

                                categories = categoryDetails;
                            }

                            // By operator precedence, & binds tighter than &&. This calls
                            // CheckDashboardURL when the route category is not known, or when
                            // neither category nor dashboard is given and the path has more than
                            // three segments. For example, "/a/b/c" splits into "", "a", "b", "c",
                            // which is four segments.
                            if (!string.IsNullOrWhiteSpace(categoryName) && categoryDetails.Find(s => s.Name == categoryName) == null ||
                                string.IsNullOrWhiteSpace(category) && string.IsNullOrWhiteSpace(dashboard) & HttpContext.Request.Url.AbsolutePath.Split('/').Length > 3)
                            {
                                Items.CheckDashboardURL();
                            }

                            // For a request that has category and dashboard but no view query
                            // value, and whose path contains "view", the "/view" segment is
                            // removed from the URL. This redirect does not end the response.
                            if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["category"]) && !string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["dashboard"]) && string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["view"]) && HttpContext.Request.Url.AbsolutePath.Contains("view"))
                            {
                                Response.Redirect(url.Replace("/view", string.Empty));
                            }

                            // A categoryName given only as a query value is turned into the path
                            // form, such as /Dashboards/Sales, by a redirect that ends the
                            // response.
                            if (!string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["categoryName"]) && string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["category"]) && string.IsNullOrWhiteSpace(HttpContext.Request.QueryString["dashboard"]))
                            {
                                Response.Redirect(HttpContext.Request.Url.AbsolutePath + "/" + HttpContext.Request.QueryString["categoryName"], true);
                            }

                            if (dashboard != null)
                            {
                                // Resolves the category id by name without regard to case. When no
                                // category matches, FirstOrDefault supplies the default id for the
                                // lookup.
                                var itemDetail = ItemManagement.GetItemDetailsFromItemName(dashboard, ItemType.Dashboard, categoryDetails.Where(a => string.Equals(a.Name, category, StringComparison.OrdinalIgnoreCase)).Select(s => s.Id).FirstOrDefault());

                                // Public dashboards skip the access check. Otherwise the user
                                // needs a readable entry with the same id among the dashboards
                                // they hold permissions for, or they get the permission-denied
                                // view.
                                if (!itemDetail.IsPublic)
                                {
                                    var availableAccess = ItemManagement.GetItemsForPermission(((ServerPrincipal)HttpContext.User).UserId, ItemType.Dashboard, null, true).Result.Any(a => a.Id == itemDetail.Id && a.CanRead);
                                    if (!availableAccess)
                                    {
                                        return this.View("../Home/PermissionDenied");
                                    }
                                }

                                // Keeps the section segment of the URL consistent with the item. A
                                // dashboard that is not a favorite is moved from favorites to
                                // categories, a non-public one from public to categories, and one
                                // whose category is unknown from categories to all.
                                if (!itemDetail.IsFavorite && url.IndexOf("favorites") > -1 && !string.IsNullOrWhiteSpace(category) && !string.IsNullOrWhiteSpace(dashboard))
                                {
                                    Response.Redirect(url.Replace("favorites", "categories"), true);
                                }
                                else if (!itemDetail.IsPublic && url.IndexOf("public") > -1 && !string.IsNullOrWhiteSpace(category) && !string.IsNullOrWhiteSpace(dashboard))
                                {
                                    Response.Redirect(url.Replace("public", "categories"), true);
                                }
                                else if (categoryDetails.Find(s => s.Name == itemDetail.CategoryName) == null && url.IndexOf("categories") > -1 && !string.IsNullOrWhiteSpace(category) && !string.IsNullOrWhiteSpace(dashboard))
                                {
                                    Response.Redirect(url.Replace("categories", "all"), true);
                                }
                            }
                        }
                    }
                }

                // These ViewBag values feed the page's client script: the category list, the
                // current URL and the names of the section, tab and item.
                this.ViewBag.Categories = categories != null ? categories : null;
                this.ViewBag.Url = url;
                this.ViewBag.CategoryName = categoryName;
                this.ViewBag.tabName = HttpContext.Request.QueryString["tab"];
                // When a category name is in effect, the section is always "categories". Otherwise
                // the view query value is used, falling back to the view parameter.
                this.ViewBag.sectionName = string.IsNullOrWhiteSpace(categoryName) ? HttpContext.Request.QueryString["view"] ?? view : "categories";
                this.ViewBag.category = category;
                this.ViewBag.itemName = dashboard;
                this.ViewBag.IsViewRequest = true;
                this.ViewBag.Culture = this.UserManagement.GetUserPreferenceDetails(serverPrincipal.UserId).LanguageSettings.Language;
                this.ViewBag.currentUserId = serverPrincipal.UserId;
                var itemTypes = ItemManagement.GetItemTypesWithCreateAccess(((ServerPrincipal)HttpContext.User).UserId);
                // The item-type map says which item types the user may create. Its Dashboard entry
                // decides whether the sample-dashboard option is offered.
                this.ViewBag.CanInsertSampleDashboard = itemTypes[ItemType.Dashboard];
                this.ViewBag.ItemAddOptions = itemTypes;
                this.ViewBag.HidePageLoader = true;
                this.ViewBag.hasDashboards = availableDashboards.Count > 0;
                this.ViewBag.HasFavoriteItem = availableDashboards.Where(i => i.IsFavorite).ToList().Count() > 0;
                return View();
            }
            catch (ApiException e)
            {
                // Only ApiException is caught here. For the specific action error code,
                // CheckDashboardURL runs first; every ApiException is then logged and shown as the
                // HTTP 500 error view.
                if (e.ErrorCode == ServerErrorCodes.Cannot_complete_this_action)
                {
                    Items.CheckDashboardURL();
                }

                LogExtension.LogError(e.ErrorMessage, e, MethodBase.GetCurrentMethod());
                return this.View("../Error/HttpError500");
            }
        }

        /// <summary>
        /// method to update a dashboard
        /// </summary>
        /// <returns>returns partial view</returns>
        [HttpPost]
        public ActionResult EditDashboard()
        {
            // Stays empty on success. It is loaded with the stored item only when the update
            // fails, so the edit form can show the current values again.
            ItemDetail itemDetail = new ItemDetail();
            try
            {
                // Collects only the changed columns, keyed by database column name, and always
                // starts with the modifying user's id.
                var updatedValues = new Dictionary<string, object> { { GlobalAppSettings.DBColumns.DB_Item.ModifiedById, ((ServerPrincipal)HttpContext.User).UserId } };

                // A rename is checked for a duplicate name in the target category. If that check
                // fails with an ApiException, the name is treated as taken, so the rename is
                // refused rather than risked.
                if (Convert.ToBoolean(Request["IsNameChanged"]))
                {
                    var isItemNameAlreadyExists = true;

                    try
                    {
                        isItemNameAlreadyExists = ItemManagement.IsItemNameAlreadyExists(Request["Name"], Guid.Parse(Request["CategoryId"]));
                    }
                    catch (ApiException e)
                    {
                        isItemNameAlreadyExists = true;
                        LogExtension.LogError("Error Edit Dashboard", e, MethodBase.GetCurrentMethod());
                    }

                    if (isItemNameAlreadyExists)
                    {
                      // Returns JSON instead of the partial view, so the client can flag the
                      // duplicate name without reloading the form.
                      return this.Json(new { IsValid = false, IsDuplicate = true });
                    }

                    updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.Name, Request["Name"]);
                }

                if (Convert.ToBoolean(Request["IsCategoryChanged"]))
                {
                    updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.ParentId, Request["categoryId"]);
                }

                if (Convert.ToBoolean(Request["IsDescriptionChanged"]))
                {
                    updatedValues.Add(GlobalAppSettings.DBColumns.DB_Item.Description, Request["Description"].Replace(Environment.NewLine, string.Empty));
                }

                Stream fileStream = new MemoryStream();
                var fileExtension = string.Empty;
                // Each non-null uploaded file replaces the stream. The extension column is set
                // only when the file name has an extension, and the indexer overwrites rather than
                // adding a duplicate key.
                for (int i = 0; i < HttpContext.Request.Files.Count; i++)
                {
                    // Checks if a file exists in request
                    var file = HttpContext.Request.Files[i];
                    if (file != null)
                    {
                        fileStream = file.InputStream;
                        fileExtension = Path.GetExtension(file.FileName);
                        if (!string.IsNullOrWhiteSpace(fileExtension))
                        {
                            updatedValues[GlobalAppSettings.DBColumns.DB_Item.Extension] = fileExtension;
                        }
                    }
                }

                // The stream and flags go into the same dictionary as the column values.
                // UpdateItem receives them under these literal keys, and the stream is an empty
                // MemoryStream when no file was posted.
                updatedValues.Add("fileStream", fileStream);
                updatedValues.Add("isSourceChanged", Request["isSourceChanged"]);

                // A version comment is added only when it has visible text.
                if (!string.IsNullOrWhiteSpace(Request["versionComment"]))
                {
                    updatedValues.Add("versionComment", Request["versionComment"]);
                }

                // Request["itemId"] must be a valid Guid. Otherwise the Guid constructor throws an
                // exception that is not an ApiException, and the catch block below does not handle
                // it.
                var response = this.Items.UpdateItem(updatedValues, new Guid(Request["itemId"]), ItemType.Dashboard);
                ViewData["IsSuccess"] = response.Status;
                ViewData["IsDatasourceUpdated"] = this.ItemManagement.IsDashboardWithSharedDataSource(Guid.Parse(Request["itemId"]), true);
                // On failure the editable category list and the stored item are reloaded, so the
                // form can be shown again with an error message.
                if (!response.Status)
                {
                    ViewData["IsValid"] = false;
                    ViewData["ErrorMessage"] = "Internal server error. Please try again.";
                    ViewData["CategoryList"] = this.ItemManagement.CreateAccessCategoriesOfItem(((ServerPrincipal)HttpContext.User).UserId, ItemType.Dashboard);
                    itemDetail = this.ItemManagement.GetItemDetailsFromItemId(Guid.Parse(Request["itemId"]), true);
                }
                else
                {
                    ViewData["IsValid"] = true;
                    ViewData["CategoryList"] = new List<ItemDetail>();
                    ViewData["TargetCategoryId"] = Request["categoryId"];
                    ViewData["ItemId"] = Guid.Parse(Request["itemId"]);
                }

                return View("_EditDashboard", itemDetail);
            }
            catch (ApiException ex)
            {
                LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod());
                this.ViewData["IsValid"] = false;
                this.ViewData["ErrorMessage"] = "[[[Internal server error. Please try again]]]";
                this.ViewData["CategoryList"] = new List<ItemDetail>();
                itemDetail = new ItemDetail();
                return View("_EditDashboard", itemDetail);
            }
        }

        /// <summary>
        /// Method to get a details of respective dashboard
        /// </summary>
        /// <returns>returns partial view</returns>
        public ActionResult GetDashboardDetails()
        {
            // Stays a blank item if loading fails, so the edit view still renders.
            ItemDetail itemDetail = new ItemDetail();
            try
            {
                itemDetail = this.ItemManagement.GetItemDetailsFromItemId(Guid.Parse(Request["itemId"]), true);
                Guid? categoryId = itemDetail.CategoryId;
                // The stored file name is looked up separately and set on the item before the edit
                // form is rendered.
                itemDetail.FileName = this.ItemManagement.GetFileName(itemDetail.Id, itemDetail.ItemType);
                ViewData["IsSuccess"] = false;
                ViewData["IsValid"] = true;
                List<ItemDetail> categoryLists = this.ItemManagement.CreateAccessCategoriesOfItem(((ServerPrincipal)HttpContext.User).UserId, ItemType.Dashboard).OrderBy(r => r.Name).ToList();

                // If the item's current category is not one the user may add to, it is fetched and
                // appended, so the picker can still show the existing choice. A null CategoryId
                // becomes an empty string, Guid.Parse throws on it, and the catch block shows an
                // empty list.
                if (categoryLists.Find(item => item.Id == categoryId) == null)
                {
                    ItemDetail currentCategory = this.ItemManagement.GetItemDetailsFromItemId(Guid.Parse(categoryId.ToString()), true);
                    categoryLists.Add(currentCategory);
                    ViewData["CategoryList"] = categoryLists;
                }
                else
                {
                    ViewData["CategoryList"] = categoryLists;
                }
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in get dashboard details", ex, MethodBase.GetCurrentMethod());
                ViewData["IsSuccess"] = false;
                ViewData["IsValid"] = true;
                ViewData["CategoryList"] = new List<ItemDetail>();
            }

            return View("_EditDashboard", itemDetail);
        }

        /// <summary>
        /// Method to get a datasources for respective dashboards
        /// </summary>
        /// <returns>returns partial view</returns>
        public ActionResult GetDataSources(Guid itemId)
        {
            try
            {
                // Gathers the dashboard's data source names, all data sources visible to the user,
                // and whether the dashboard uses shared data sources.
                ItemDetail itemDetails = this.ItemManagement.GetItemDetailsFromItemId(itemId, true);
                List<string> dataSources = Items.GetDashboardDataSource(itemId);
                this.ViewBag.FullItemName = itemDetails.Name;
                EntityData<ItemDetail> availableDataSources = this.ItemManagement.GetItems(((ServerPrincipal)HttpContext.User).UserId, ItemType.DataSource, null, null, null, 0, 0, null, false, false, true, false);
                bool isItemUpdated = this.ItemManagement.IsDashboardWithSharedDataSource(itemId, false);

                // The existing mapping details are loaded only for dashboards flagged as using
                // shared data sources.
                if (isItemUpdated)
                {
                    List<DataSourceInfo> updatedDataSourceDetails = this.ItemManagement.GetDataSources(itemId);
                    this.ViewBag.UpdatedDataSourceDetails = updatedDataSourceDetails;
                }
 
                ViewData["ItemId"] = itemDetails.Id;
                ViewData["ItemsList"] = availableDataSources.Result;
                ViewData["DataSourceName"] = dataSources;
                ViewData["IsDatasourceUpdated"] = isItemUpdated;
                return View("_UpdateDataSource");
            }
            catch (Exception ex)
            {
                // On any error the view gets empty lists and a false shared flag, so the data
                // source dialog opens with no entries instead of failing.
                LogExtension.LogError("Error occured while getting the datasource details", ex, MethodBase.GetCurrentMethod());
                ItemDetail itemDetails = new ItemDetail();
                List<ItemDetail> availableDataSources = new List<ItemDetail>();
                List<string> dataSources = new List<string>();
                ViewData["ItemId"] = itemDetails.Id;
                ViewData["ItemsList"] = availableDataSources;
                ViewData["DataSourceName"] = dataSources;
                ViewData["IsDatasourceUpdated"] = false;
                return View("_UpdateDataSource");
            }
        }

        /// <summary>
        /// Method to get a items
        /// </summary>
        /// <returns>returns Json Result</returns>
        public JsonResult GetItems(string searchKey, int? skip, int? take, List<SortMethod> sorted, List<FilterMethod> filterCollection, DisplayCategory displayCategory = DisplayCategory.Category)
        {
            try
            {
                int userId = ((ServerPrincipal)HttpContext.User).UserId;
                EntityData<ItemDetail> availableItems;
                // Favorites and public items have their own queries. All, recent, most-viewed and
                // any other value run the same GetItems call, so those views differ only in the
                // sort, filter, search and paging values the client sends.
                switch (displayCategory)
                {
                    case DisplayCategory.FavouriteCategory:
                        availableItems = ItemManagement.GetAllFavoriteItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true);
                        break;
                    case DisplayCategory.PublicCategory:
                        availableItems = ItemManagement.GetAllPublicItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true);
                        break;
                    case DisplayCategory.All:
                        availableItems = ItemManagement.GetItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true, true);
                        break;
                    case DisplayCategory.RecentCategory:
                        availableItems = ItemManagement.GetItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true, true);
                        break;
                    case DisplayCategory.MostViewed:
                        availableItems = ItemManagement.GetItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true, true);
                        break;
                    default:
                        availableItems = ItemManagement.GetItems(userId, ItemType.Dashboard, sorted, filterCollection, searchKey, skip, take, null, true, false, true, true);
                        break;
                }

                // Returns one page of items together with the total count for paging.
                return Json(new { items = availableItems.Result, count = availableItems.Count });
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while getting dashboards", ex, MethodBase.GetCurrentMethod());
                List<ItemDetail> itemDetails = new List<ItemDetail>();
                // On failure, returns an empty item list with a count of 0 in the same JSON shape,
                // so client paging still works.
                return this.Json(new { items = itemDetails, count = itemDetails.Count });
            }
        }

        /// <summary>
        /// Returns the shared-data-source flag as DataResponse.Success. Any exception is logged and
        /// reported as false.
        /// </summary>
        public JsonResult IsDashboardWithSharedDataSource(Guid itemId)
        {
            try
            {
                bool isUpdated = this.ItemManagement.IsDashboardWithSharedDataSource(itemId, false);
                return Json(new DataResponse
                {
                    Success = isUpdated
                });
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in checking the dashboard has shared datasource", ex, MethodBase.GetCurrentMethod());
                return Json(new DataResponse
                {
                    Success = false
                });
            }
        }

        /// <summary>
        /// Method to get an item existence status
        /// </summary>
        /// <returns>returns Json Result</returns>
        public JsonResult IsItemExistInSameCategory(Guid categoryId, string itemName)
        {
            // isSuccess is true when the name is already used in the category. AddDashboard parses
            // the text of this same result, so its shape must stay a single isSuccess member.
            try
            {
                return Json(new { isSuccess = ItemManagement.IsItemNameAlreadyExists(itemName, categoryId) });
            }
            catch (ApiException ex)
            {
                LogExtension.LogError("Exception occured while checking item already exist or not", ex, MethodBase.GetCurrentMethod());
                // A failed check reports the name as taken, which blocks adding an item when
                // existence cannot be confirmed.
                return Json(new { isSuccess = true });
            }
        }

        /// <summary>
        /// Returns categories in the requested sort order, or an empty JSON array if the lookup
        /// throws.
        /// </summary>
        public JsonResult RefreshCategoryList(List<SortMethod> sorted)
        {
            List<CategoryDetail> categoryLists = new List<CategoryDetail>();
            try
            {
                categoryLists = Items.GetCategoryDetails(sorted);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("error occured while getting the category list", ex, MethodBase.GetCurrentMethod());
            }

            return Json(categoryLists);
        }

        /// <summary>
        /// Applies the posted data source mappings to the dashboard on behalf of the current user.
        /// Success carries the service's result, or false if an exception is logged.
        /// </summary>
        public JsonResult UpdateDatasource(Guid itemId, List<DataSourceMappingInfo> updatedDataSources)
        {
            try
            {
                bool isItemUpdated = this.ItemManagement.UpdateDashboardDataSources(itemId, updatedDataSources, ((ServerPrincipal)HttpContext.User).UserId);
                return Json(new DataResponse
                {
                    Success = isItemUpdated
                });
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in getting the update the datasource", ex, MethodBase.GetCurrentMethod());
                return Json(new DataResponse
                {
                    Success = false
                });
            }
        }
    }
}
