/*
 * Serves ASP.NET MVC actions for dashboards and related items: copying, cloning, moving, deleting,
 * favoriting, publishing, versioning, watching and sharing item views, plus the partial views that
 * collect input for those operations. Each action reads the signed-in user's id from the
 * ServerPrincipal on HttpContext.User. It passes that id, with the request values, to the
 * ItemManagement, PermissionSet, UserManagement and GroupManagement services held in the
 * controller's properties. Copy, clone and move can then grant the acting user a Permission row.
 * The sharing actions compare the requested users and groups with the stored item-view
 * permissions. Many actions catch service errors, log them and answer with a JSON object or a
 * fallback view.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Utilities;
using Syncfusion.Server.Dashboards.ActionFilters;
using Syncfusion.Server.Dashboards.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using Logger = Syncfusion.Server.Base.Logger;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// Every action requires an authenticated request. The code casts HttpContext.User to
    /// ServerPrincipal with 'as', so a principal of any other type would surface as a
    /// NullReferenceException at the first UserId or UserName access.
    /// </summary>
    [AuthorizeAttribute]
    public class ItemsController : BaseController
    {
        /// <summary>
        /// Supplies the email template model that AddItemViewPermission uses to notify newly added
        /// recipients. One instance serves every call on this controller.
        /// </summary>
        private readonly EmailManagement _emailManagement = new EmailManagement();
        /// <summary>
        /// Parses the JSON text returned by the watch and un-watch API calls into ItemWatchResponse
        /// objects so that Status can be read.
        /// </summary>
        private readonly System.Web.Script.Serialization.JavaScriptSerializer _javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemsController"/> class.
        /// </summary>
        public ItemsController()
        {
            // Creates concrete service instances directly. Because the properties have public
            // setters, another implementation can be assigned after construction, and the actions
            // use whatever the properties hold. The exceptions are AddItemViewPermission's extra
            // UserManagement and GlobalAppSettings instances, which it creates inline.
            ItemManagement = new ItemManagement();
            Items = new ItemModel();
            PermissionBase = new PermissionSet();
            UserManagement = new UserManagement();
            GroupManagement = new GroupManagement();
            GlobalSettings = new GlobalAppSettings();
            SearchManager = new SearchManager();
        }

        /// <summary>
        /// Gets or sets the ItemManagement
        /// </summary>
        public IItemManagement ItemManagement { get; set; }

        /// <summary>
        /// Gets or sets the Model Items
        /// </summary>
        public ItemModel Items { get; set; }

        /// <summary>
        /// Gets or sets the PermissionBase
        /// </summary>
        public IPermissionSet PermissionBase { get; set; }

        /// <summary>
        /// Gets or sets the UserManagement
        /// </summary>
        public IUserManagement UserManagement { get; set; }

        /// <summary>
        /// Gets or sets the GroupManagement
        /// </summary>
        public IGroupManagement GroupManagement { get; set; }

        /// <summary>
        /// Gets or sets the GlobalSettings
        /// </summary>
        public GlobalAppSettings GlobalSettings { get; set; }

        /// <summary>
        /// Gets or sets the SearchManager
        /// </summary>
        public SearchManager SearchManager { get; set; }

        /// <summary>
        /// Method for Adding Item View Permission
        /// </summary>
        /// <param name="shareList">Lists of share options</param>
        /// <returns>Return boolean value</returns>
        public bool AddItemViewPermission(string shareList)
        {
            // Expects shareList to be a JSON object with the keys UserList (user names), GroupList
            // (integer group ids), IsPublic and itemViewId. A missing key makes the dictionary
            // indexer throw, and the outer catch turns that into a false return.
            try
            {
                bool result = false;
                // Nested arrays arrive as JSON tokens in the object-valued dictionary. Each one is
                // turned back into text with ToString and deserialized again into a typed list.
                var options = JsonConvert.DeserializeObject<Dictionary<string, object>>(shareList);
                var userList = new List<string>();
                var groupList = new List<int>();
                // A JSON null for either list leaves the empty list from the declarations, so that
                // side of the share is treated as nobody selected. Any stored grants for that side
                // are then removed below.
                if (options["UserList"] != null)
                {
                    userList = JsonConvert.DeserializeObject<List<string>>(options["UserList"].ToString());
                }

                if (options["GroupList"] != null)
                {
                    groupList = JsonConvert.DeserializeObject<List<int>>(options["GroupList"].ToString());
                }

                // IsPublic is later read through ToString and bool.Parse. A JSON true or false, or
                // the strings true or false in any letter case, is accepted; any other value
                // throws and the method returns false.
                var isPublic = options["IsPublic"];
                // Only the view's creator or an administrator shares it.
                var currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                var itemView = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(options["itemViewId"].ToString()));
                // A missing view, or a caller who is neither its creator nor an administrator,
                // gets false before anything is written.
                if (itemView == null || (itemView.CreatedById != currentUserId && !GlobalSettings.IsAdmin(currentUserId)))
                {
                    return false;
                }

                // The public flag is stored as 1 or 0, together with the modifier id and a UTC
                // timestamp.
                var properties = new Dictionary<string, object>();
                properties.Add(GlobalAppSettings.DBColumns.DB_Item.IsPublic, Convert.ToInt32(bool.Parse(isPublic.ToString())));
                properties.Add(GlobalAppSettings.DBColumns.DB_Item.ModifiedById, (HttpContext.User as ServerPrincipal).UserId);
                properties.Add(GlobalAppSettings.DBColumns.DB_Item.ModifiedDate, DateTime.UtcNow);
                // This runs before the permission diff. An exception in the later steps therefore
                // leaves the new public setting in place while the method returns false.
                ItemManagement.UpdateItemFields(properties, Guid.Parse(options["itemViewId"].ToString()));
                var itemViewId = Guid.Parse(options["itemViewId"].ToString());
                // Reads the current user grants on the view without paging or filters. Their user
                // names become the baseline that the requested list is compared against.
                var userDetails = PermissionBase.GetUserItemViewPermissions(itemViewId, null, string.Empty, null);
                var existUserList = userDetails.AsEnumerable().Select(a => a.Field<string>(GlobalAppSettings.DBColumns.DB_User.UserName)).ToList();
                // Group ids come back in an object-typed column. Each one is converted through its
                // string form to an int so it can be compared with the requested ids.
                var existgroupList = PermissionBase.GetGroupItemViewPermissions(itemViewId, null, null, null).AsEnumerable().Select(a => int.Parse(a.Field<object>(GlobalAppSettings.DBColumns.DB_GroupPermission.GroupId).ToString())).ToList();
                
                // Takes the owner id from the CreatedById column of the first user-permission row.
                // With no rows, FirstOrDefault yields 0, and the removal loop's owner guard
                // compares against whatever name UserManagement returns for 0.
                var itemOwnerId = userDetails.AsEnumerable().Select(a => int.Parse(a.Field<object>(GlobalAppSettings.DBColumns.DB_Item.CreatedById).ToString())).FirstOrDefault();
                var itemOwnerName = UserManagement.GetUserName(itemOwnerId);
                // Set differences decide the work. For requested users [a, b] and stored users [b,
                // c], newUserPermission is [a] and deleteUserPermission is [c], while b is left as
                // it is. Groups are compared the same way, by id.
                var newUserPermission = userList.Except(existUserList).ToList();
                var deleteUserPermission = existUserList.Except(userList).ToList();
                var newGroupPermission = groupList.Except(existgroupList).ToList();
                var deleteGroupPermission = existgroupList.Except(groupList).ToList();
                if (newUserPermission.Count > 0)
                {
                    foreach (string user in newUserPermission)
                    {
                        // Each new user gets read-only access to the item view. The user name is
                        // resolved to an id here, with one lookup per user.
                        var perm = new Permission
                                       {
                                           IsUserPermission = true,
                                           ItemId = new Guid(options["itemViewId"].ToString()),
                                           PermissionAccess = PermissionAccess.ReadOnly,
                                           PermissionEntity = PermissionEntity.ItemView,
                                           TargetId = UserManagement.GetUserId(user.ToString())
                                       };
                        // Skips users who already hold a matching permission, so a repeated
                        // submission adds no second row.
                        if (!PermissionBase.IsUserPermissionExist(perm))
                        {
                            // Each add or remove call overwrites result, so after all loops it
                            // holds only the outcome of the last call made. It decides whether
                            // notification emails are sent; it does not decide the return value.
                            result = PermissionBase.AddPermissionToUser(perm);
                        }
                    }
                }

                if (newGroupPermission.Count > 0)
                {
                    foreach (int group in newGroupPermission)
                    {
                        // Group grants mirror the user grants, with IsUserPermission false and the
                        // group id as the target.
                        var perm = new Permission
                        {
                            IsUserPermission = false,
                            ItemId = new Guid(options["itemViewId"].ToString()),
                            PermissionAccess = PermissionAccess.ReadOnly,
                            PermissionEntity = PermissionEntity.ItemView,
                            TargetId = group
                        };
                        if (!PermissionBase.IsGroupPermissionExist(perm))
                        {
                            result = PermissionBase.AddPermissionToGroup(perm);
                        }
                    }
                }

                // Removes users that were dropped from the request, except the owner's name. The
                // owner's grant is never removed by this method, even when the owner is absent
                // from UserList.
                foreach (string deleteUser in deleteUserPermission)
                    {
                   if (deleteUser != itemOwnerName)
                   {
                       // Three equality filters narrow the view's user grants to the single row
                       // for this user name, the item-view entity and this view id. Only that
                       // row's permission id is passed to the removal.
                       var filterQuery = new List<FilterMethod>()
                                                 {
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_User.UserName,
                                                             FilterKey = deleteUser,
                                                             FilterType = "equal",
                                                         },
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_UserPermission.PermissionEntityId,
                                                             FilterKey =
                                                             ((int)PermissionEntity.ItemView).ToString(),
                                                             FilterType = "equal",
                                                         },
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_UserPermission.ItemId,
                                                             FilterKey = itemViewId.ToString(),
                                                             FilterType = "equal",
                                                         }
                                                 };
                       var permissionSets = PermissionBase.GetUserItemViewPermissions(itemViewId, null, string.Empty, filterQuery);
                        // When no row matches, FirstOrDefault gives 0 and the removal call
                        // receives permission id 0.
                        var permissionId = permissionSets.AsEnumerable().Select(a => int.Parse(a.Field<object>(GlobalAppSettings.DBColumns.DB_UserPermission.Id).ToString())).FirstOrDefault();
                        var permissionList = new List<Permission>() { new Permission() { PermissionId = permissionId } };
                        result = PermissionBase.RemovePermissionFromUser(permissionList);
                       }
                   }

                // Removes dropped groups the same way: each group's row is found by group, entity
                // and view filters, and its id is passed to RemovePermissionFromGroup. Unlike
                // users, groups have no owner exception.
                foreach (int deleteGroup in deleteGroupPermission)
                {
                        var filterQuery = new List<FilterMethod>()
                                                 {
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_GroupPermission.GroupId,
                                                             FilterKey = deleteGroup.ToString(),
                                                             FilterType = "equals",
                                                         },
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_GroupPermission.PermissionEntityId,
                                                             FilterKey =
                                                             ((int)PermissionEntity.ItemView).ToString(),
                                                             FilterType = "equals",
                                                         },
                                                     new FilterMethod()
                                                         {
                                                             PropertyName = GlobalAppSettings.DBColumns.DB_GroupPermission.ItemId,
                                                             FilterKey = itemViewId.ToString(),
                                                             FilterType = "equals",
                                                         }
                                                 };
                       var permissionSets = PermissionBase.GetGroupItemViewPermissions(itemViewId, null, string.Empty, filterQuery);
                        var permissionId = permissionSets.AsEnumerable().Select(a => int.Parse(a.Field<object>(GlobalAppSettings.DBColumns.DB_GroupPermission.Id).ToString())).FirstOrDefault();
                        var permissionList = new List<Permission>() { new Permission() { PermissionId = permissionId } };
                        result = PermissionBase.RemovePermissionFromGroup(permissionList);
                }

                // Notifications are sent only when the last add or remove call returned true.
                // Failures inside this block are logged and never change what the method returns.
                if (result)
                {
                    try
                    {
                        
                        var userModel = new List<User>();
                        var emailTemplateModel = new EmailTemplateModel();
                        var entityId = (int)PermissionEntity.ItemView;
                        if (userList != null)
                        {
                            // Direct recipients are the requested users who were not in the stored
                            // list, that is, the users added by this call.
                            foreach (var user in userList)
                            {
                                if (!existUserList.Any(x => x.Equals(user)))
                                {
                                    var userId = new UserManagement().GetUserId(user);
                                    userModel.Add(UserManagement.GetUserByUserId(userId));
                                }
                            }
                        }
                        if (groupList != null)
                        {
                            // Every member of a newly added group becomes a recipient. The paging,
                            // sorting and filter arguments are null or empty, so the group's whole
                            // membership is requested.
                            foreach (var group in groupList)
                            {
                                var groupId = group;
                                if (!existgroupList.Any(x => x == groupId))
                                {
                                    int totalCount;
                                    userModel.AddRange(GroupManagement.GetAllUsersOfGroup(groupId, null, null, null, string.Empty, null, out totalCount));
                                }
                            }
                        }
                        // Keeps the first user for each email address. Someone added directly and
                        // also through a group, or through two groups, receives one message.
                        userModel = userModel.GroupBy(a => a.Email).Select(b => b.First()).ToList();
                        {
                            // Builds the template model once from the item type, the sharer's
                            // display name from session, the item-view entity and the view id. The
                            // loop then overwrites its name and language fields for each
                            // recipient, so those fields must be set before BuildHtmlUsingTemplate
                            // in every pass.
                            emailTemplateModel = _emailManagement.GetEmailTemplateModel(ItemType.Dashboard.ToString(), Convert.ToString(HttpContext.Session["displayName"]), entityId, itemViewId);
                            foreach (var user in userModel)
                            {
                                var userPreferenceDetails = UserManagement.GetUserPreferenceDetails(user.UserId);
                                emailTemplateModel.FirstName = user.FirstName;
                                emailTemplateModel.LastName = user.LastName;
                                // Takes the language from the recipient's own preference details,
                                // so the template receives each user's own setting rather than the
                                // sharer's.
                                emailTemplateModel.Language = userPreferenceDetails.LanguageSettings.Language;

                                var builder = new TemplateEngine<EmailTemplateModel>();
                                var template = builder.BuildHtmlUsingTemplate(emailTemplateModel.TemplatePath, emailTemplateModel);
                                GlobalAppSettings globalAppSettings = new GlobalAppSettings();
                                globalAppSettings.SendCustomMail(user.Email, template, emailTemplateModel.Subject);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs an email failure under its own message so that it can be told apart
                        // from a failure to save the permissions.
                        Logger.LogExtension.LogError("Error while sending permission assigned notification email", ex, MethodBase.GetCurrentMethod(), string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Error occurred while trying to save the user/group permission of item view", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return false;
            }

            // Reaching this point means no exception escaped, whatever the individual add or
            // remove calls returned.
            return true;
        }

        /// <summary>
        /// Initiate Clone Item action
        /// Clone Item which has the access of downloading the items as UserItemView
        /// </summary>
        /// <param name="itemId">The itemId which need to be cloned.</param>
        /// <param name="toCategoryId">The categoryId from clone item performed.</param>
        /// <param name="inputUserId">Current userId of logged in.</param>
        /// <param name="itemName">The Item name from clone item tab.</param>
        /// <returns>JsonResult with boolean values</returns>
        public JsonResult CloneItem(string itemId, string toCategoryId, string inputUserId, string itemName)
        {
            // Clones a dashboard into another category under a trimmed name. It then grants the
            // cloning user a dashboard permission on the clone that mirrors their rights on the
            // source.
            try
            {
                // A null itemName throws here, and the generic catch reports it as error true.
                itemName = itemName.Trim();
                int userId = (HttpContext.User as ServerPrincipal).UserId;
                var itemIdGuid = Guid.Parse(itemId);
                // The result carries Status and ReturnValue. On success, ReturnValue holds the new
                // item's id; on failure, the text name or exception tells the client which error
                // flag to set.
                var result = ItemManagement.CloneItem(Guid.Parse(itemId), Guid.Parse(toCategoryId), userId, itemName);
                if (result.Status)
                {
                    // Reads the caller's rights on the source item, restricted to its id, to
                    // derive the permission for the clone.
                    var accessItems = ItemManagement.GetItems(userId, ItemType.Dashboard, null, null, null, null, null, itemIdGuid, false, false, true);
                    // Delete implies read and write, write implies read, and read-only is the
                    // minimum. For example, a source row with CanWrite true and CanDelete false
                    // yields ReadOnly | WriteOnly.
                    var permissionAccess = accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDelete) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.DeleteOnly : accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanWrite) ? PermissionAccess.ReadOnly | PermissionAccess.WriteOnly : PermissionAccess.ReadOnly;
                    // Adds Download to the same ladder. Continuing the example, CanDownload true
                    // turns ReadOnly | WriteOnly into ReadOnly | WriteOnly | Download.
                    if (accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDownload))
                    {
                        permissionAccess = accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDelete) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.Download | PermissionAccess.DeleteOnly : accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanWrite) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.Download : PermissionAccess.ReadOnly | PermissionAccess.Download;
                    }

                    // The permission targets the clone's id from ReturnValue, not the source id.
                    // It is added without an existence check because the item has just been
                    // created.
                    var permission = new Permission
                    {
                        IsUserPermission = true,
                        ItemId = new Guid(result.ReturnValue.ToString()),
                        PermissionAccess = permissionAccess,
                        PermissionEntity = PermissionEntity.Dashboard,
                        TargetId = userId
                    };
                    PermissionBase.AddPermissionToUser(permission);
                    // Called with the clone's id, name and owner, only after the owner's grant has
                    // been written.
                    Items.AddMultiDashboardItems(Guid.Parse(result.ReturnValue.ToString()), itemName, userId);
                }

                // Compares ReturnValue with name and exception ignoring case. A success id matches
                // neither, so both flags come back false.
                return
                    Json(
                        new
                        {
                            status = result.Status,
                            duplicateError = result.ReturnValue.ToString().ToLower() == "name" ? true : false,
                            error = result.ReturnValue.ToString().ToLower() == "exception" ? true : false
                        });
            }
            catch (ApiException ex)
            {
                // A service error carrying the duplicate-name code sets duplicateError, so the
                // client can report a name conflict instead of a general failure.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);

                return Json(new
                {
                    status = false,
                    duplicateError = ex.ErrorCode == ServerErrorCodes.DuplicateItemName ? true : false,
                    error = true
                });
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Exception occured while cloning the item", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new
                {
                    status = false,
                    duplicateError = false,
                    error = true
                });
            }
        }

        /// <summary>
        /// Initiate CopyItem action
        /// </summary>
        /// <param name="itemId">The item id which need to be copied.</param>
        /// <param name="toCategoryId">The category id which need to be created item.</param>
        /// <param name="userId">The current userid which need to be validated in permission.</param>
        /// <param name="itemName">The itemname which need to be save.</param>
        /// <returns>Returns JsonResult</returns>
        public JsonResult CopyItem(string itemId, string toCategoryId, string userId, string itemName)
        {
            // Copies an item into a target category. The acting user is always the principal's id,
            // not a value from the request.
            try
            {
                // Leading and trailing spaces are dropped before the name is sent to CopyItem and
                // stored for the new dashboard entry.
                itemName = itemName.Trim();
                int currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                var result = ItemManagement.CopyItem(Guid.Parse(itemId), Guid.Parse(toCategoryId), currentUserId, itemName);
                if (result.Status)
                {
                    // Unlike a clone, a copy always gives its creator the full set of read,
                    // download, write and delete on the new item id taken from ReturnValue.
                    var permission = new Permission
                                         {
                                             IsUserPermission = true,
                                             ItemId = new Guid(result.ReturnValue.ToString()),
                                             PermissionAccess = PermissionAccess.ReadOnly | PermissionAccess.Download | PermissionAccess.WriteOnly | PermissionAccess.DeleteOnly,
                                        PermissionEntity = PermissionEntity.Dashboard,
                                             TargetId = currentUserId
                                         };
                    PermissionBase.AddPermissionToUser(permission);
                    // Registers the copy under its new id and name for the acting user, as
                    // CloneItem does.
                    Items.AddMultiDashboardItems(Guid.Parse(result.ReturnValue.ToString()), itemName, currentUserId);
                }

                return
                    Json(
                        new
                        {
                            status = result.Status,
                            duplicateError = result.ReturnValue.ToString().ToLower() == "name" ? true : false,
                            error = result.ReturnValue.ToString().ToLower() == "exception" ? true : false
                        });
            }
            catch (ApiException ex)
            {
                // Follows the same error mapping as CloneItem: the duplicate-name code sets
                // duplicateError, and every service error sets error.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new
                {
                    status = false,
                    duplicateError = ex.ErrorCode == ServerErrorCodes.DuplicateItemName ? true : false,
                    error = true
                });
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Exception occured while copying the item", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new
                {
                    status = false,
                    duplicateError = false,
                    error = true
                });
            }
        }

        /// <summary>
        /// Initiate CopyViewItem action
        /// </summary>
        /// <param name="itemId">The itemId which need to be validated.</param>
        /// <param name="itemAction">Item Action type may be Copy/Clone.</param>
        /// <returns>return PartialView</returns>
        public PartialViewResult CopyViewItem(string itemId, string itemAction)
        {
            // Prepares the copy or clone dialog. ViewBag carries the source item's name (shortened
            // for display), id, action and category, plus the categories the user may create items
            // in.
            try
            {
                var itemDetails = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true);
                string actionKey = itemDetails.Name;
                // Names longer than 33 characters are cut to 33 and followed by three dots. A
                // 40-character name shows as its first 33 characters plus the dots, while
                // FullItemName keeps the whole name.
                ViewBag.ItemName = (actionKey.Length > 33) ? actionKey.Substring(0, 33) + "..." : actionKey;
                ViewBag.FullItemName = actionKey;
                ViewBag.ItemId = itemDetails.Id;
                ViewBag.Action = itemAction;
                ViewBag.CurrentCategoryName = itemDetails.CategoryName;
                // Sorts the categories by name for the dropdown. Unlike MoveViewItem, the item's
                // current category stays in the list, so copying or cloning into the same category
                // is offered.
                var categories = ItemManagement.CreateAccessCategoriesOfItem((HttpContext.User as ServerPrincipal).UserId, itemDetails.ItemType).OrderBy(o => o.Name).ToList();
                ViewBag.CategoryDetails = categories;
                // When no category allows creation, an error message is queued in TempData. Its
                // wording depends on whether itemAction is exactly Copy or Clone; any other action
                // sets no message.
                if (!categories.Any())
                {
                    if (itemAction == "Copy")
                    {
                        TempData["ErrorMessage"] = "[[[You do not have permission to create dashboards in a category. So you could not copy dashboards in any category ]]]";

                    }
                    else if (itemAction == "Clone")
                    {
                        TempData["ErrorMessage"] = "[[[You do not have permission to create dashboards in a category. So you could not clone dashboards in any category]]] ";

                    }
                }
            }
            catch (ApiException ex)
            {
                // On a service error the dialog still renders, with empty item fields, no
                // categories and the service's error message. Only ApiException is handled here.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                var itemDetails = new ItemDetail();
                ViewBag.ItemName = itemDetails.Name;
                ViewBag.FullItemName = itemDetails.Name;
                ViewBag.ItemId = itemDetails.Id;
                ViewBag.Action = itemAction;
                ViewBag.CurrentCategoryName = itemDetails.CategoryName;
                var categories = new List<ItemDetail>();
                ViewBag.CategoryDetails = categories;
                TempData["ErrorMessage"] = ex.ErrorMessage;
            }

            return PartialView("_CopyItem");
        }

        /// <summary>
        /// Gets Delete Confirmation view.
        /// </summary>
        /// <returns>Returns  partial view.</returns>
        public ActionResult DeleteConfirmation()
        {
            // itemTypeId comes from the request; a missing value converts to 0 before the cast to
            // ItemType.
            var itemType = (ItemType)Convert.ToInt32(Request["itemTypeId"]);
            var isDelete = false;
            // OData connection items are always reported as deletable without calling
            // ItemDeleteValidation. Every other type asks the service whether this item can be
            // removed.
            if (ItemType.OdataConnection == itemType)
            {
                isDelete = true;
            }
            else
            {
                isDelete = ItemManagement.ItemDeleteValidation(Guid.Parse(Request["itemId"]), itemType);
            }

            ViewBag.ItemName = Request["itemName"];
            ViewBag.ItemId = Request["itemId"];
            // The view receives the verdict as Success and the item type as Value. The name and id
            // are echoed back from the request unchanged.
            return View("_DeleteItem", new DataResponse() { Success = isDelete, Value = itemType });
        }

        /// <summary>
        /// Deletes item
        /// </summary>
        /// <returns>Returns Json result</returns>
        [DeleteActionFilter]
        public JsonResult DeleteItem()
        {
            // Deletes the item as the current user and returns the refreshed favorite and public
            // dashboard counts in the same reply.
            try
            {
                var status = ItemManagement.DeleteItem(Guid.Parse(Request["itemId"]), (HttpContext.User as ServerPrincipal).UserId);
                // Recomputes both counts after the delete, for the current user and for dashboard
                // items only.
                var itemCount = ItemManagement.GetAllFavoriteItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard).Count;
                var publicItemCount = ItemManagement.GetAllPublicItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard).Count;

                return Json(new
                {
                    success = status,
                    value = itemCount,
                    publicCount = publicItemCount,
                    hasPermission = true
                });
            }
            catch (ApiException ex)
            {
                // Only ApiException is caught; other exceptions propagate to the MVC pipeline.
                // This error reply has zero counts and no hasPermission key.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new { success = false, value = 0, publicCount = 0 });
            }
        }

        /// <summary>
        /// Delete Item View Permission of Group/User
        /// </summary>
        /// <param name="permission">Parameter Permission</param>
        /// <param name="deleteItem">Parameter Item</param>
        /// <returns>return the true/false value</returns>
        public bool DeleteItemViewPermission(string permission, string deleteItem)
        {
            // permission is the numeric permission id. Convert.ToInt32 treats null as 0 and throws
            // on non-numeric text, which the catch turns into false.
            try
            {
                // Wraps the single id in a list because both removal calls take a list of
                // permissions.
                var deletelist = new List<Permission>() { new Permission() { PermissionId = Convert.ToInt32(permission) } };
                // Only the shared view's creator or an administrator removes its permissions.
                var currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                // Tells the creator lookup whether the id belongs to a user grant (deleteItem is
                // user) or to a group grant. The caller must be that view's creator or an
                // administrator. A null deleteItem throws here and ends in false.
                if (PermissionBase.GetItemViewCreatorOfPermission(deletelist[0].PermissionId, deleteItem.ToLower() == "user") != currentUserId && !GlobalSettings.IsAdmin(currentUserId))
                {
                    return false;
                }
                // Matching ignores case. A kind other than group or user removes nothing and
                // returns true.
                switch (deleteItem.ToLower())
                {
                    case "group":
                        return PermissionBase.RemovePermissionFromGroup(deletelist);
                    case "user":
                        return PermissionBase.RemovePermissionFromUser(deletelist);
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Error occured while removing itemview permission", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Gets the group item view permissions
        /// </summary>
        /// <param name="itemViewId">ItemViewId for getting group Item View Permissions</param>
        /// <param name="skip">count to skip</param>
        /// <param name="take">takes number of count</param>
        /// <param name="sorted">Detailes of the sorted item</param>
        /// <param name="searchKey">searched item detailes</param>
        /// <param name="filterCollection">Filter collection Count</param>
        /// <returns>Json Result with permissionSets and length</returns>
        public JsonResult GetGroupItemViewPermissions(string itemViewId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filterCollection)
        {
            // Returns one page of a view's group grants, with sorting, search and filters applied.
            // length carries the count the model reports through its out parameter, next to the
            // rows in permissionSets.
            var id = Guid.Parse(itemViewId);
            int dataCount;
            var permissionSets = Items.GetGroupItemViewPermissions(id, skip, take, sorted, searchKey, filterCollection, out dataCount);
            return Json(new { permissionSets = permissionSets, length = dataCount });
        }

        /// <summary>
        /// Gets the user item view permissions
        /// </summary>
        /// <param name="itemViewId">ItemViewId for getting group Item View Permissions</param>
        /// <param name="skip">count to skip</param>
        /// <param name="take">takes number of count</param>
        /// <param name="sorted">Detailes of the sorted item</param>
        /// <param name="searchKey">searched item detailes</param>
        /// <param name="filterCollection">Filter collection Count</param>
        /// <returns>Json Result with permissionSets and length</returns>
        public JsonResult GetUserItemViewPermissions(string itemViewId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filterCollection)
        {
            // Has the same shape as the group variant, but returns the view's user grants.
            var id = Guid.Parse(itemViewId);
            int dataCount;
            var permissionSets = Items.GetUserItemViewPermissions(id, skip, take, sorted, searchKey, filterCollection, out dataCount);
            return Json(new { permissionSets = permissionSets, length = dataCount });
        }

        /// <summary>
        /// To Get Views By Dashboard Id
        /// </summary>
        /// <param name="itemId">Dashboard Id</param>
        /// <returns>JsonResult</returns>
        public JsonResult GetViewsByItemId(Guid itemId)
        {
            // Returns the views of a dashboard as the current user sees them. Like the other
            // JsonResult actions here, it calls Json without JsonRequestBehavior.AllowGet, so
            // ASP.NET MVC refuses to return the result for a GET request.
            var itemViewList = ItemManagement.GetItemViewByItemId(itemId, (HttpContext.User as ServerPrincipal).UserId);
            return Json(new { data = itemViewList });
        }

        /// <summary>
        /// To Check the whether the Data Source File exists or not 
        /// </summary>
        /// <param name="fileName">Token FileName</param>
        /// <returns>JsonResult</returns>
        [HttpPost]
        public JsonResult IsDataSourceExist(string fileName)
        {
            // The reply key is spelled resutl, and the client has to read that exact name. The
            // three Is...Exist actions differ only in the item type whose names are checked.
            return Json(new { resutl = Items.IsItemNameExistAlready(fileName, ItemType.DataSource) });
        }

        /// <summary>
        /// To Check the whether the Dashboard File exists or not 
        /// </summary>
        /// <param name="fileName">Token FileName</param>
        /// <returns>JsonResult</returns>
        [HttpPost]
        public JsonResult IsFileExist(string fileName)
        {
            // Checks the name against existing dashboard items.
            return Json(new { resutl = Items.IsItemNameExistAlready(fileName, ItemType.Dashboard) });
        }

        /// <summary>
        /// To Check the whether the Widget File exists or not 
        /// </summary>
        /// <param name="fileName">Token FileName</param>
        /// <returns>JsonResult</returns>

        [HttpPost]
        public JsonResult IsWidgetExist(string fileName)
        {
            // Checks the name against existing widget items.
            return Json(new { resutl = Items.IsItemNameExistAlready(fileName, ItemType.Widget) });
        }

        /// <summary>
        /// To return the Add Options View
        /// </summary>
        /// <returns>Partial View Item Add Options</returns>
        public ActionResult ItemAddOptions()
        {
            // Starts with an empty map, so when the service throws ApiException the view still
            // renders, offering no item types.
            var itemModel = new Dictionary<ItemType, bool>();
            try
            {
                itemModel = ItemManagement.GetItemTypesWithCreateAccess((HttpContext.User as ServerPrincipal).UserId);
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
            }

            return View("_ItemAddOptions", itemModel);
        }

        /// <summary>
        /// Action to List all Groups who have access for an Item
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Json Result</returns>
        [HttpPost]
        public JsonResult ItemGroupPermissionList(string itemId)
        {
            try
            {
                // Loads the item details first and passes them whole to the group lookup with the
                // caller's id. On ApiException the client receives an empty JSON array.
                var result = ItemManagement.GetAllAccessibleGroupsOfItem(ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true), (HttpContext.User as ServerPrincipal).UserId);
                return Json(result);
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                var emptyusers = new List<ItemUsers>();
                return Json(emptyusers);
            }
        }

        /// <summary>
        /// Method to get item logs
        /// </summary>
        /// <param name="itemId">Parameter ItemId</param>
        /// <param name="skip">Parameter Skip</param>
        /// <param name="take">Parameter Take</param>
        /// <param name="sorted">Parameter Sorted</param>
        /// <returns>return json result for item logs</returns>
        public JsonResult ItemLogs(string itemId, int? skip, int? take, List<SortMethod> sorted)
        {
            // Missing paging values default to the first page of ten: skip 0, take 10.
            var skip1 = skip ?? 0;
            var take1 = take ?? 10;
            var result = Items.GetItemLog(Guid.Parse(itemId), skip1, take1, sorted);
            // length is the Count reported by the log result, sent next to the page of rows in
            // data.
            return Json(new { data = result.Result, length = result.Count });
        }

        /// <summary>
        /// Action to open Permission View
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Partial View</returns>
        public PartialViewResult ItemPermissionView(string itemId)
        {
            try
            {
                // Builds the manage-permissions dialog for one item. The accessible users and
                // groups become the model, and ViewBag carries the title, the ids, the dropdown
                // sources and the access levels valid for the item's type.
                var currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                var itemDetail = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true);
                var users = ItemManagement.GetAllAccessibleUsersOfItem(itemDetail, currentUserId);
                var groups = ItemManagement.GetAllAccessibleGroupsOfItem(itemDetail, currentUserId);
                ViewBag.FullItemName = "[[[Manage Permissions]]] - " + itemDetail.Name;
                ViewBag.ItemId = itemDetail.Id;
                ViewBag.ItemTypeId = (int)itemDetail.ItemType;
                var isOwner = itemDetail.CreatedById == currentUserId;
                var allOwner = GlobalSettings.IsAdmin(currentUserId);
                // Only the creator or an administrator continues; everyone else gets the
                // permission-denied partial.
                if (!isOwner && !allOwner)
                {
                    return PartialView("../Home/PermissionDenied");
                }

                // Only the creator or an administrator reaches this point, so IsOwner is true
                // whenever the normal view is rendered.
                if (isOwner | allOwner)
                {
                    ViewBag.IsOwner = true;
                    string currentUserName = UserManagement.GetUserName(currentUserId);
                    var activeUsers = SearchManager.GetAllActiveUsers();
                    // Removes the current user from the selectable users by matching the user name
                    // with the option key, so they cannot select themselves.
                    activeUsers.RemoveAll(a => a.Key == currentUserName);
                    var activeGroups = SearchManager.GetAllActiveGroups();
                    ViewBag.allUser = SearchDropDown.GetDropDownOptions(activeUsers);
                    ViewBag.allGroup = SearchDropDown.GetDropDownOptions(activeGroups);
                }

                // Resolves the permission entity for the item type from the first row returned for
                // the type id. An empty result throws here, and the catch below renders the
                // fallback view.
                var permissionEntityId = int.Parse(PermissionBase.GetPermissionEntityByTypeId((int)itemDetail.ItemType, 0).AsEnumerable().FirstOrDefault().Field<object>(GlobalAppSettings.DBColumns.DB_PermissionEntity.Id).ToString());
                // Keys the access names by access id. GroupBy keeps the first name for each id, so
                // duplicate rows with the same access id produce a single dropdown option.
                var permissionAccessName = PermissionBase.GetPermissionAccess(permissionEntityId).AsEnumerable().Select(row => new SearchObject
                {
                    Value = row.Field<string>(GlobalAppSettings.DBColumns.DB_PermissionAccess.Name),
                    Key = row.Field<object>(GlobalAppSettings.DBColumns.DB_PermissionAccess.AccessId).ToString()
                }).GroupBy(x => x.Key).Select(g => g.FirstOrDefault()).ToList();
                ViewBag.PermissionAccess = SearchDropDown.GetDropDownOptions(permissionAccessName);
                return PartialView("_ItemPermission", new Tuple<List<ItemUsers>, List<ItemUsers>>(users, groups));
            }
            catch (Exception ex)
            {
                // Any failure renders the same partial with blank item data, ItemTypeId 0, IsOwner
                // false and the full active user and group lists, with nobody removed from them.
                Logger.LogExtension.LogError("Error in getting item view permission", ex, MethodBase.GetCurrentMethod(), string.Empty);

                var itemDetails = new ItemDetail();
                ViewBag.FullItemName = itemDetails.Name;
                ViewBag.ItemId = itemDetails.Id;
                ViewBag.ItemTypeId = 0;
                ViewBag.IsOwner = false;
                var users = SearchManager.GetAllActiveUsers();
                var groups = SearchManager.GetAllActiveGroups();
                ViewBag.allUser = SearchDropDown.GetDropDownOptions(users);
                ViewBag.allGroup = SearchDropDown.GetDropDownOptions(groups);
                var emptyUserList = new List<ItemUsers>();
                var emptyGroupList = new List<ItemUsers>();
                return PartialView("_ItemPermission", new Tuple<List<ItemUsers>, List<ItemUsers>>(emptyUserList, emptyGroupList));
            }
        }

        /// <summary>
        /// Initiated by jStree Json data binding user view.
        /// </summary>
        /// <param name="itemId">Id of Item selected in Jstree</param>
        /// <returns>Json result with list of user details those have access for the selected item</returns>
        [HttpPost]
        public JsonResult ItemUserPermissionList(string itemId)
        {
            // result starts empty, so the ApiException path still returns a JSON array.
            var result = new List<ItemUsers>();
            try
            {
                result = ItemManagement.GetAllAccessibleUsersOfItem(ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true), (HttpContext.User as ServerPrincipal).UserId);
                return Json(result);
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(result);
            }
        }

        /// <summary>
        /// Action to open Item Version View
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Partial View</returns>
        public PartialViewResult ItemVersion(string itemId)
        {
            // itemDetail starts as an empty object, so the view gets a model even when loading
            // fails before it is reassigned.
            var itemDetail = new ItemDetail();
            try
            {
                int currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                itemDetail = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true);
                // Looks the item up by id among the items the caller can access, with skip 0 and
                // take 10, and reads CanDownload from the row whose id matches.
                var canUserDownload = ItemManagement.GetItems(currentUserId, itemDetail.ItemType, null, null, string.Empty, 0, 10, itemDetail.Id, false, false, true, false).Result.ToList().Where(a => a.Id == itemDetail.Id).FirstOrDefault().CanDownload;
                ViewBag.CanDownload = canUserDownload;
                // Display names longer than 48 characters are cut to 48 and followed by three
                // dots; FullItemName keeps the whole name.
                ViewBag.ItemName = itemDetail.Name.Length > 48 ? (itemDetail.Name.Substring(0, 48) + "...") : itemDetail.Name;
                ViewBag.CategoryName = itemDetail.CategoryName;
                ViewBag.FullItemName = itemDetail.Name;
           }
            catch (ApiException ex)
            {
                // Only ApiException is handled. The fallback uses whatever itemDetail held when
                // the error occurred: the loaded item or the empty one.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                ViewBag.ItemName = itemDetail.Name;
                ViewBag.CategoryName = itemDetail.CategoryName;
                ViewBag.FullItemName = itemDetail.Name;
                }
            return PartialView("_ItemVersion", itemDetail);
        }

        /// <summary>
        ///  Is to make an item as Favorite
        /// </summary>
        /// <param name="itemId"> GUID</param>
        /// <param name="value">Bool</param>
        /// <returns>Json</returns>
        public JsonResult MakeFavorite(Guid itemId, bool value)
        {


            try
            {
                int currentUserId = (HttpContext.User as ServerPrincipal).UserId;
                // For a dashboard shown inside a multi-dashboard, the request carries
                // isMultiDashboard and parentId. The favorite is then applied to the child
                // dashboard id that the service resolves from the parent and the given id.
                // bool.Parse accepts only true or false, in any letter case.
                if (!string.IsNullOrWhiteSpace(Request["isMultiDashboard"]) && bool.Parse(Request["isMultiDashboard"]))
                {
                    itemId = ItemManagement.GetChildDashboardId(Guid.Parse(Request["parentId"]), itemId).DashboardId;
                }
                // A value of true marks the item and false unmarks it. The reply carries the
                // caller's new count of favorite dashboards.
                var status = ItemManagement.UpdateFavorite(currentUserId, itemId, value);
                var itemCount = ItemManagement.GetAllFavoriteItems(currentUserId, ItemType.Dashboard).Count;
                return Json(new { success = status, value = itemCount });
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new { success = false, value = 0 });
            }
        }

        /// <summary>
        /// Initiate Make Item Public Action
        /// </summary>
        /// <returns>Returns Partial View.</returns>
        public ActionResult MakeItemPublic()
        {
            // Renders the confirmation dialog only; nothing changes until MakePublicItem is
            // called.
            var itemType = (ItemType)Convert.ToInt32(Request["itemTypeId"]);
            ViewBag.ItemName = Request["itemName"];
            ViewBag.ItemId = Request["itemId"];
            return View("_MakeItemPublic", new DataResponse() { Value = itemType });
        }

        /// <summary>
        /// Initiate Make Items Public Action
        /// </summary>
        /// <returns>Returns Json result.</returns>
        public JsonResult MakePublicItem()
        {
            try
            {
                var itemType = (ItemType)Convert.ToInt32(Request["itemTypeId"]);
                ViewBag.ItemName = Request["itemName"];
                ViewBag.ItemId = Request["itemId"];
                var status = false;
                // Only the item's creator may publish it. The item is fetched by id from the
                // caller's own listing, and its CreatedById is compared with the caller. If the
                // listing returns nothing, the comparison throws and the catch replies success
                // false.
                if (ItemManagement.GetItems((HttpContext.User as ServerPrincipal).UserId, itemType, null, null, null, null, null, Guid.Parse(Request["itemId"]), false, false, true, false).Result.FirstOrDefault().CreatedById == (HttpContext.User as ServerPrincipal).UserId)
                {
                    status = ItemManagement.ChangePublicAccess(Guid.Parse(Request["itemId"]), (HttpContext.User as ServerPrincipal).UserId, true);
                    // Refreshes the caller's public dashboard count for the reply after access has
                    // changed.
                    var itemCount = ItemManagement.GetAllPublicItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard, null, null, null, null, null, null, false, false, true).Count;
                    return Json(new { success = status, hasPermission = true, publicCount = itemCount });
                }

                // hasPermission false tells the client that the caller is not the item's creator.
                return Json(new { success = status, hasPermission = false });
            }
            catch (Exception ex)
            {
                // Logs the item id and user id with the error so the failing request can be
                // traced.
                Logger.LogExtension.LogError("Cannot Make this item as Public", ex, MethodBase.GetCurrentMethod(), "ItemId - " + Request["itemId"] + " UserId - " + (HttpContext.User as ServerPrincipal).UserId);
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// Initiated by a jQuery Ajax post for moving the item. 
        /// Validates whether the item is already moved to the same category. 
        /// If not moves the item to the request sent category specified by the id. 
        /// Copy the permission of previous and grants it to the current user 
        /// if in case he doesnot have permission to view the item in new category.
        /// </summary>
        /// <param name="itemId">Id of the item to be moved</param>
        /// <param name="toCategoryId">Id of the category to which item need to moved</param>
        /// <param name="itemName">Name of the item to be moved</param>
        /// <returns>Json result with a proper response to indicate whether operation is successfull or not</returns>
        public JsonResult MoveItem(string itemId, string toCategoryId, string itemName)
        {
            try
            {
                // A null itemName throws here, and the generic catch replies status false and
                // error true.
                itemName = itemName.Trim();
                int userId = (HttpContext.User as ServerPrincipal).UserId;
                var itemIdGuid = Guid.Parse(itemId);
                // Moves the item itself, so its id stays the same. On success, the caller's rights
                // are re-derived from their access to that item.
                var result = ItemManagement.MoveItem(itemIdGuid, Guid.Parse(toCategoryId), userId, itemName);
                if (result.Status)
                {
                    var accessItems = ItemManagement.GetItems(userId, ItemType.Dashboard, null, null, null, null, null, itemIdGuid, false, false, true);
                    // Applies the same delete, write and read ladder as CloneItem, but to the
                    // moved item's own id.
                    var permissionAccess = accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDelete) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.DeleteOnly : accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanWrite) ? PermissionAccess.ReadOnly | PermissionAccess.WriteOnly : PermissionAccess.ReadOnly;
                    if (accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDownload))
                    {
                        permissionAccess = accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanDelete) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.Download | PermissionAccess.DeleteOnly : accessItems.Result.Any(a => a.Id == itemIdGuid && a.CanWrite) ? PermissionAccess.WriteOnly | PermissionAccess.ReadOnly | PermissionAccess.Download : PermissionAccess.ReadOnly | PermissionAccess.Download;
                    }

                    var permission = new Permission
                    {
                        IsUserPermission = true,
                        ItemId = itemIdGuid,
                        PermissionAccess = permissionAccess,
                        PermissionEntity = PermissionEntity.Dashboard,
                        TargetId = userId
                    };
                    // Adds the grant only when IsUserPermissionExist reports no matching
                    // permission, so repeated moves do not stack rows for the caller.
                    if (!PermissionBase.IsUserPermissionExist(permission))
                    {
                        PermissionBase.AddPermissionToUser(permission);
                    }

                    // Reloads the details after the move and renames the item only when the
                    // trimmed requested name differs from the stored one. The two change flags are
                    // false because only the name is updated.
                    var itemDetails = ItemManagement.GetItemDetailsFromItemId(itemIdGuid, true);
                    if (itemName != itemDetails.Name)
                    {
                        var updateItemnameProp = new Dictionary<string, object>() { { GlobalAppSettings.DBColumns.DB_Item.ModifiedById, (HttpContext.User as ServerPrincipal).UserId } };
                        updateItemnameProp.Add("isSourceChanged", false);
                        updateItemnameProp.Add("isDataSourceChanged", false);
                        updateItemnameProp.Add(GlobalAppSettings.DBColumns.DB_Item.Name, itemName);
                        Items.UpdateItem(updateItemnameProp, itemIdGuid, ItemType.Dashboard);
                    }
                }

                return
                    Json(
                        new
                        {
                            status = result.Status,
                            duplicateError = result.ReturnValue.ToString().ToLower() == "name",
                            error = result.ReturnValue.ToString().ToLower() == "exception"
                        });
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new
                {
                    status = false,
                    duplicateError = ex.ErrorCode == ServerErrorCodes.DuplicateItemName ? true : false,
                    error = true
                });
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Error occured while moving the item", ex, MethodBase.GetCurrentMethod(), string.Empty);
                // The generic error reply has no duplicateError key, unlike the ApiException reply
                // above.
                return Json(new { status = false, error = true });
            }
        }

        /// <summary>
        /// Initiate MoveViewItem action
        /// </summary>
        /// <param name="itemId">The id of the item which needs to be moved.</param>
        /// <param name="itemAction">Move type may Copy or Move</param>
        /// <returns>Returns Partial View.</returns>
        public PartialViewResult MoveViewItem(string itemId, string itemAction)
        {
            try
            {
                // Prepares the move dialog from the item's details and the categories the user may
                // create items in.
                var itemDetails = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true);
                string actionKey = string.Empty;
                // actionKey is the name followed by a suffix of 14 characters.
                actionKey = itemDetails.Name + " - [[[Moved]]]";
                ViewBag.ItemName = (itemDetails.Name.Length > 33) ? itemDetails.Name.Substring(0, 33) + "..." : itemDetails.Name;
                // Caps FullItemName at 255 characters by trimming the name before the suffix. A
                // 250-character name gives a 264-character key, which is 9 over, so the name is
                // cut to 241 and the suffix added again, for exactly 255.
                ViewBag.FullItemName = actionKey.Length > 255 ? (itemDetails.Name.Substring(0, itemDetails.Name.Length - (actionKey.Length - 255)) + " - [[[Moved]]]") : actionKey;
                ViewBag.ItemId = itemDetails.Id;
                ViewBag.Action = itemAction;
                ViewBag.CurrentCategoryName = itemDetails.CategoryName;
                var categories = ItemManagement.CreateAccessCategoriesOfItem((HttpContext.User as ServerPrincipal).UserId, itemDetails.ItemType).OrderBy(o => o.Name).ToList();
                // Drops the item's current category from the targets. When that category is not in
                // the list, Find returns null and Remove leaves the list unchanged.
                categories.Remove(categories.Find(f => f.Id == itemDetails.CategoryId));
                ViewBag.CategoryDetails = categories;
                // An empty list here means either that no category allows creation or that the
                // current one was the only one. The single message covers both cases.
                if (!categories.Any())
                {
                    TempData["ErrorMessage"] = "[[[You do not have permission to create dashboards in any category or there is no category to move.]]]";
                }

                return PartialView("_MoveItem");
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                var itemDetails = new ItemDetail();
                ViewBag.ItemName = itemDetails.Name;
                ViewBag.FullItemName = itemDetails.Name;
                ViewBag.ItemId = itemDetails.Id;
                ViewBag.Action = itemAction;
                ViewBag.CurrentCategoryName = itemDetails.CategoryName;
                var categories = new List<ItemDetail>();
                ViewBag.CategoryDetails = categories;
                TempData["ErrorMessage"] = ex.ErrorMessage;
                return PartialView("_MoveItem");
            }
        }

        /// <summary>
        /// Initiate Remove Public Item Action
        /// </summary>
        /// <returns>Returns Json result.</returns>
        public JsonResult RemoveItemPublic()
        {
            try
            {
                // itemType only narrows the ownership lookup; the count returned below is always
                // for dashboards.
                var itemType = (ItemType)Convert.ToInt32(Request["itemTypeId"]);
                ViewBag.ItemName = Request["itemName"];
                ViewBag.ItemId = Request["itemId"];
                var status = false;
                // Applies the same creator check as MakePublicItem, then passes false to
                // ChangePublicAccess to withdraw public access.
                if (ItemManagement.GetItems((HttpContext.User as ServerPrincipal).UserId, itemType, null, null, null, null, null, Guid.Parse(Request["itemId"]), false, false, true, false).Result.FirstOrDefault().CreatedById == (HttpContext.User as ServerPrincipal).UserId)
                {
                    status = ItemManagement.ChangePublicAccess(Guid.Parse(Request["itemId"]), (HttpContext.User as ServerPrincipal).UserId, false);
                    var itemCount = ItemManagement.GetAllPublicItems((HttpContext.User as ServerPrincipal).UserId, ItemType.Dashboard, null, null, null, null, null, null, false, false, true).Count;
                    return Json(new { success = status, hasPermission = true, publicCount = itemCount });
                }

                return Json(new { success = status, hasPermission = false });
            }
            catch (Exception ex)
            {
                // Logs the item id and user id with the error, as MakePublicItem does.
                Logger.LogExtension.LogError("Cannot Remove the item from Public", ex, MethodBase.GetCurrentMethod(), "ItemId - " + Request["itemId"] + " UserId - " + (HttpContext.User as ServerPrincipal).UserId);
                return Json(new { success = false });
            }
        }

        /// <summary>
        /// Initiate Remove Public Item Action
        /// </summary>
        /// <returns>Returns Partial View.</returns>
        public ActionResult RemovePublic()
        {
            // Renders the confirmation dialog for withdrawing public access; the change itself is
            // made in RemoveItemPublic.
            var itemType = (ItemType)Convert.ToInt32(Request["itemTypeId"]);
            ViewBag.ItemName = Request["itemName"];
            ViewBag.ItemId = Request["itemId"];
            return View("_RemovePublic", new DataResponse() { Value = itemType });
        }

        /// <summary>
        /// Method for Rollback Item
        /// </summary>
        /// <param name="itemId">Parameter for Item Id</param>
        /// <param name="versionId">Parameter for Version Id</param>
        /// <returns>Returns the Result</returns>
        public bool RollbackItem(Guid itemId, int versionId)
        {
            try
            {
                // The rollback targets the clone id that the service reports for itemId, not
                // itemId itself. An exception from either call yields false.
                var cloneitemId = ItemManagement.GetCloneItemId(itemId);
                Items.ItemRollback(cloneitemId, versionId);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Error while getting clone item id", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Action to open Share Item View
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Partial View</returns>
        public PartialViewResult ShareItemView(string itemId)
        {
            try
            {
                // Preselects the users and groups that already hold grants on the view, read
                // without paging.
                var selectedUsers = PermissionBase.GetUserItemViewPermissions(Guid.Parse(itemId), null, null, null).AsEnumerable().Select(a => a.Field<string>(GlobalAppSettings.DBColumns.DB_User.UserName)).ToList();
                var selectedGroups = PermissionBase.GetGroupItemViewPermissions(Guid.Parse(itemId), null, null, null).AsEnumerable().Select(a => int.Parse(a.Field<object>(GlobalAppSettings.DBColumns.DB_GroupPermission.GroupId).ToString())).ToList();
                var itemDetails = ItemManagement.GetItemDetailsFromItemId(Guid.Parse(itemId), true);
                // Removes the view's creator from the selectable users by name and passes the name
                // separately as OwnerName. This pairs with AddItemViewPermission, which never
                // removes the owner's grant.
                string ownerName = UserManagement.GetUserName(itemDetails.CreatedById);
                var users = SearchManager.GetAllActiveUsers();
                users.RemoveAll(a => a.Key == ownerName);
                var groups = SearchManager.GetAllActiveGroups();
                ViewBag.allUser = SearchDropDown.GetDropDownOptions(users);
                ViewBag.allGroup = SearchDropDown.GetDropDownOptions(groups);
                ViewBag.SelectedUsers = selectedUsers;
                ViewBag.SelectedGroups = selectedGroups;
                ViewBag.OwnerName = ownerName;
                ViewBag.IsPublic = itemDetails.IsPublic;
                ViewBag.ViewName = itemDetails.Name;
            }
            catch (ApiException ex)
            {
                // On ApiException the dialog renders with empty lists, no owner, and the default
                // name and public flag of a new ItemDetail.
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                var itemDetails = new ItemDetail();
                var users = new List<SearchObject>();
                var groups = new List<SearchObject>();
                var selectedUsers = new List<string>();
                var selectedGroups = new List<int>();
                ViewBag.allUser = SearchDropDown.GetDropDownOptions(users);
                ViewBag.allGroup = SearchDropDown.GetDropDownOptions(groups);
                ViewBag.SelectedUsers = selectedUsers;
                ViewBag.SelectedGroups = selectedGroups;
                ViewBag.OwnerName = string.Empty;
                ViewBag.IsPublic = itemDetails.IsPublic;
                ViewBag.ViewName = itemDetails.Name;
            }

            return PartialView("_shareItemView");
        }

        /// <summary>
        /// Gets Unwatch an item
        /// </summary>
        /// <param name="itemId">Indicater item</param>
        /// <returns>True</returns>
        [HttpPost]
        public bool UnWatch(string itemId)
        {
            try
            {
                // When the item has a clone, the un-watch is applied to the clone's id instead.
                var cloneId = ItemManagement.GetCloneOfItem(new Guid(itemId));
                if (cloneId.HasValue)
                {
                    itemId = cloneId.ToString();
                }

                Logger.LogExtension.LogInfo("UnWatch action has been intiated", MethodBase.GetCurrentMethod(), "itemId - " + itemId);
                // Looks the user up by the principal's user name to obtain the stored password
                // value that the API request carries.
                string userName = (HttpContext.User as ServerPrincipal).UserName;
                var user = UserManagement.FindUserByUserName(userName);
                // Reads the machineKey validation and decryption keys from configuration. They are
                // packed into a small JSON object and encrypted before they are placed in the
                // request.
                var machineKey = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                string validationKey = machineKey.ValidationKey;
                string decryptionKey = machineKey.DecryptionKey;


                // The request identifies the user by name and stored password value, sets IsWatch
                // to false for un-watching and stamps the current UTC time.
                var request = new ItemWatchRequest()
                {
                    ItemId = Guid.Parse(itemId),
                    UserName = userName,
                    Password = user.Password,
                    IsWatch = false,
                    CurrentDate = DateTime.UtcNow,
                    EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}", EncryptionKeyLength.High)

                };
                Logger.LogExtension.LogInfo("WatchRequest has been created", MethodBase.GetCurrentMethod(), "itemId - " + itemId + "userName - " + userName);

                // ApiHandler sends the request to the un-watch endpoint and returns the response
                // text, which is deserialized so that Status can be read.
                var response = _javaScriptSerializer.Deserialize<ItemWatchResponse>(ApiHandler.WebClientApiRequest(request, "/api/items/un-watch"));

                Logger.LogExtension.LogInfo("Result from the API watch module for UnWatch", MethodBase.GetCurrentMethod(),
                  "itemId - " + itemId + "result - " + response.Status);

                return response.Status;
            }
            catch (Exception ex)
            {
                // Any failure, such as a user not found by name or a response that cannot be
                // parsed, is logged and reported as false.
                Logger.LogExtension.LogError("Error while adding unwatch", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return false;
            }
        }


        /// <summary>
        /// Initiate VersionItems action
        /// </summary>
        /// <param name="itemId">itemId which need to be validated.</param>
        /// <param name="skip">count to skip</param>
        /// <param name="take">takes number of count</param>
        /// <param name="sorted">Detailes of the sorted item</param>
        /// <returns>return json result</returns>
        public JsonResult VersionItems(Guid itemId, int? skip, int? take, List<SortMethod> sorted)
        {
            // Defaults to the first page of ten when skip or take is omitted.
            var skip1 = skip ?? 0;
            var take1 = take ?? 10;
            int userId = (HttpContext.User as ServerPrincipal).UserId;
            var versionItemLst = new List<ItemVersion>();
            int totalCount;
            try
            {
                // The service fills totalCount through the out parameter. The ApiException reply
                // instead sends the still-empty list and length 0.
                versionItemLst = ItemManagement.FindItemPreviousVersion(itemId, userId, out totalCount, null, skip1, take1, sorted);
                return Json(new { versionItemList = versionItemLst, length = totalCount });
            }
            catch (ApiException ex)
            {
                Logger.LogExtension.LogError(ex.ErrorMessage, ex, MethodBase.GetCurrentMethod(), string.Empty);
                return Json(new { versionItemList = versionItemLst, length = 0 });
            }
        }

        /// <summary>
        /// Gets Watch an item
        /// </summary>
        /// <param name="itemId">Indicater item</param>
        /// <returns>True</returns>
        [HttpPost]
        public bool Watch(string itemId)
        {
            try
            {
                // Mirrors UnWatch step for step, including the switch to the clone's id, but sets
                // IsWatch to true and calls the watch endpoint.
                var cloneId = ItemManagement.GetCloneOfItem(new Guid(itemId));
                if (cloneId.HasValue)
                {
                    itemId = cloneId.ToString();
                }

                Logger.LogExtension.LogInfo("Watch action has been intiated", MethodBase.GetCurrentMethod(), "itemId - " + itemId);
                string userName = (HttpContext.User as ServerPrincipal).UserName;
                var user = UserManagement.FindUserByUserName(userName);
                var machineKey = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                string validationKey = machineKey.ValidationKey;
                string decryptionKey = machineKey.DecryptionKey;
                

                var request = new ItemWatchRequest()
                {
                    ItemId = Guid.Parse(itemId),
                    UserName = userName,
                    Password = user.Password,
                    IsWatch = true,
                    CurrentDate = DateTime.UtcNow,
                    EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}", EncryptionKeyLength.High)
                };
                Logger.LogExtension.LogInfo("WatchRequest has been created", MethodBase.GetCurrentMethod(), "itemId - " + itemId + "userName - " + userName);

                // Posts the watch request and reads Status from the deserialized reply; any
                // exception along the way yields false.
                var response = _javaScriptSerializer.Deserialize<ItemWatchResponse>(ApiHandler.WebClientApiRequest(request, "/api/items/watch"));

                Logger.LogExtension.LogInfo("Result from the API watch module for Watch", MethodBase.GetCurrentMethod(),
                  "itemId - " + itemId + "result - " + response.Status);

                return response.Status;
            }
            catch (Exception ex)
            {
                Logger.LogExtension.LogError("Error while adding watch", ex, MethodBase.GetCurrentMethod(), string.Empty);
                return false;
            }
        }

        /// <summary>
        /// Gets the link view
        /// </summary>
        /// <returns>Returns the partial view.</returns>
        public ActionResult GetLinkView()
        {
            // Returns the link dialog with no model or ViewBag data.
            return View("_GetLink");
        }

        /// <summary>
        /// Returns the Html code for embedding the dashboard to view it in web pages.
        /// </summary>
        /// <returns>Returns the partial view.</returns>
        public ActionResult EmbeddedLinkView()
        {
            // Returns the embed-code dialog with no model or ViewBag data.
            return View("_GetEmbedCode");
        }
    }
}
