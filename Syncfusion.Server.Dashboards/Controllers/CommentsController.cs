/*
 * Handles the server side of commenting on dashboards and widgets: adding, editing, deleting and
 * listing comments, uploading pasted images, suggesting users and groups to mention, and rendering
 * the comment panels. The add, edit, delete and fetch actions share one pattern. Each builds a
 * CommentRequest from the posted fields and the signed-in principal, and attaches an encrypted
 * copy of the machine key pair. When the "isMultiDashboard" request field is true, it retargets
 * the ids onto the parent dashboard and its child. It then posts the request to the
 * "/api/comments/operation" path through ApiHandler and deserializes the reply into a
 * CommentResponse. Failures are logged and turned into a false status or an empty string, except
 * for argument checks made before a try block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Base.Notification;
using Syncfusion.Server.Base.Resources.Storage;
using Syncfusion.Server.Dashboards.Models;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user; the actions cast HttpContext.User to
    /// ServerPrincipal to read the user id and user name, so they rely on the principal being of
    /// that type.
    /// </summary>
    [Authorize]
    public class CommentsController : BaseController
    {
        #region Constructors

        /// <summary>
        /// Creates the settings object that the image upload and the partial views use for the
        /// admin check and the comment image folder.
        /// </summary>
        public CommentsController()
        {
            GlobalSettings = new GlobalAppSettings();
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Used to handle the comment log info
        /// </summary>
        private readonly CommentLogManagement _commentLogManagement = new CommentLogManagement();

        /// <summary>
        /// Used to handle the group actions
        /// </summary>
        private readonly GroupManagement _groupManagement = new GroupManagement();

        /// <summary>
        /// Used to handle the action on item
        /// </summary>
        private readonly IItemManagement _itemManagement = new ItemManagement();

        /// <summary>
        /// Shared by the comment actions to deserialize the API replies, and by the mention action
        /// to serialize its suggestion list.
        /// </summary>
        private readonly JavaScriptSerializer _javaScriptSerializer = new JavaScriptSerializer();

        /// <summary>
        /// Used only for public items, where mention suggestions are drawn from every user rather
        /// than from the item's accessible users.
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement();

        /// <summary>
        /// Turns the mentioned user names, group names and the "mention all" flag into the list of
        /// user ids stored with an added or edited comment.
        /// </summary>
        private readonly UserManagementModel _userManagementModel = new UserManagementModel();

        #endregion

        /// <summary>
        /// Public and settable, so the instance created in the constructor can be replaced before
        /// an action runs.
        /// </summary>
        public GlobalAppSettings GlobalSettings { get; set; }

        /// <summary>
        /// Method to add comment
        /// </summary>
        /// <param name="itemId">unique id of dashboard/widget</param>
        /// <param name="commentText">comment text</param>
        /// <param name="parentId">parent of comment id. Used to handle reply.</param>
        /// <param name="itemType">Dashboard or widget</param>
        /// <param name="dashboardItemId">Dashboard item id</param>
        /// <param name="uniqueUsersValue">unique users</param>
        /// <param name="uniqueGroupValue">unique groups</param>
        /// <param name="mentionedAll">Is mentionedAll</param>
        /// <param name="url">URL</param>
        /// <returns>True is success else False</returns>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult AddComment(string itemId, string commentText, string parentId, string itemType, string dashboardItemId, string url, List<string> uniqueUsersValue, List<string> uniqueGroupValue, bool mentionedAll)
        {
            // Everything, including GUID, integer and boolean parsing of the posted fields, runs
            // inside this try, so any bad input ends in a JSON reply with Status false rather than
            // an error page.
            try
            {
                LogExtension.LogInfo("AddComment action has been intiated", (System.Reflection.MethodBase.GetCurrentMethod()), "ItemId - " + itemId);
                var commentRequest = new CommentRequest();
                var currentUserId = ((ServerPrincipal)HttpContext.User).UserId;
                var uniqueUserIds = new List<int>();
                // Resolves mentions against the item in itemId. A null result is kept as is and
                // sent as a null UserMention.
                uniqueUserIds = _userManagementModel.GetUniqueUserIdAndUniqueGroupId(Guid.Parse(itemId), uniqueUsersValue, uniqueGroupValue, mentionedAll, currentUserId);
                if (uniqueUserIds != null)
                {
                   // Drops the author from the mention list, so writing a comment that mentions
                   // yourself or "all" never lists you among the mentioned users.
                   uniqueUserIds.RemoveAll(item => item == currentUserId);
                }
                // Doubles every single quote before the text is stored or logged, so "it's" is
                // sent as "it''s".
                commentText = commentText.Replace("'", "''");
                // Both machine keys are read from the system.web/machineKey section. They are
                // embedded in a small JSON string, and the TokenCryptography result of that string
                // goes into EncryptedString on every request this controller sends to the comments
                // API.
                var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                var validationKey = machineKeySection.ValidationKey;
                var decryptionKey = machineKeySection.DecryptionKey;

                // A non-null parentId makes the comment a reply; Convert.ToInt32 turns an empty or
                // non-numeric value into an exception that the catch reports as a failed add.
                // Apart from ParentId the two initializers set the same fields.
                if (parentId != null)
                {
                    // Any itemType other than "dashboard", in any letter case, becomes Widget, so
                    // "individual-widget" is sent as a widget comment.
                    commentRequest = new CommentRequest
                    {
                        ItemId = Guid.Parse(itemId),
                        Comment = commentText,
                        ParentId = Convert.ToInt32(parentId),
                        ItemType = ((itemType.ToLower() == "dashboard" ? ItemType.Dashboard : ItemType.Widget)),
                        DashboardItemId = Guid.Parse(dashboardItemId),
                        UserName = ((ServerPrincipal)HttpContext.User).UserName,
                        CommentAction = CommentAction.Add,
                        CurrentDate = DateTime.UtcNow,
                        EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}"),
                        Url = url,
                        UserMention = uniqueUserIds
                    };
                }
                else
                {
                    commentRequest = new CommentRequest
                    {
                        ItemId = Guid.Parse(itemId),
                        Comment = commentText,
                        ItemType = itemType.ToLower() == "dashboard" ? ItemType.Dashboard : ItemType.Widget,
                        DashboardItemId = Guid.Parse(dashboardItemId),
                        UserName = ((ServerPrincipal)HttpContext.User).UserName,
                        CommentAction = CommentAction.Add,
                        CurrentDate = DateTime.UtcNow,
                        Url = url,
                        EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}"),
                        UserMention = uniqueUserIds
                    };
                }
                // The flag must be present: a missing "isMultiDashboard" field makes bool.Parse
                // throw and the add is reported as failed. The two branches below are exclusive
                // because ItemType was set to exactly one of the two values.
                if (bool.Parse(Request["isMultiDashboard"]))
                {
                    // The clone id of the parent dashboard is the key for finding which child
                    // dashboard the posted id belongs to.
                    Guid cloneItemId = _itemManagement.GetCloneItemId(Guid.Parse(Request["parentDashboardId"]));
                    if (commentRequest.ItemType == ItemType.Widget)
                    {
                        // For a widget, the child dashboard is found from the widget's dashboard
                        // id. The request is then re-pointed so DashboardItemId names the parent
                        // dashboard and MultiDashboardChildId names the child.
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, Guid.Parse(dashboardItemId));
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                    if (commentRequest.ItemType == ItemType.Dashboard)
                    {
                        // For a dashboard comment the ItemId itself is swapped for the child
                        // dashboard id, in addition to the same parent and child fields set for
                        // widgets.
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, commentRequest.ItemId);
                        commentRequest.ItemId = childDashboardDetail.DashboardId;
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                }



                LogExtension.LogInfo("CommentRequest has been created", (System.Reflection.MethodBase.GetCurrentMethod()), "ItemId - " + itemId + "commentText - "+ commentText);

                // The request is sent as a whole to the operation path, and the returned string is
                // deserialized. The CommentAction value set above is the only field that tells
                // add, edit, delete and fetch apart.
                var commentResponse = _javaScriptSerializer.Deserialize<CommentResponse>(ApiHandler.WebClientApiRequest(commentRequest, "/api/comments/operation"));
                LogExtension.LogInfo("Result from the API comment module for add comment", (System.Reflection.MethodBase.GetCurrentMethod()), "ItemId - " + itemId + "result - " + commentResponse);

                // A reply that deserializes to null is reported to the client as a failure instead
                // of as an empty result.
                if (commentResponse == null)
                {
                    commentResponse = new CommentResponse { Status = false };
                }

                // MaxJsonLength is raised to the largest int so that a large reply is not rejected
                // by the JSON result's default length limit.
                return new JsonResult { Data = commentResponse, MaxJsonLength = Int32.MaxValue };
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while add new comment", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return new JsonResult { Data = new CommentResponse { Status = false }, MaxJsonLength = Int32.MaxValue };
            }
        }

        /// <summary>
        /// Get the partial view for delete the comment
        /// </summary>
        /// <returns>The partial view</returns>
        public PartialViewResult CommentDeletePartialView()
        {
            // Returns the "_CommentAction" view without a model.
            return PartialView("_CommentAction");
        }

        /// <summary>
        /// Method to upload image in comments - summernote plugin
        /// </summary>
        /// <param name="dataUrl">image url</param>
        /// <param name="itemId">unique id of dashboard/widget</param>
        /// <param name="itemType">type of widget/ dashboard</param>
        /// <returns>image upload success message</returns>
        [HttpPost]
        [ValidateInput(false)]
        public string CommentImages(string dataUrl, Guid itemId, string itemType)
        {
            // These checks run outside the try, so a blank argument surfaces as an
            // ArgumentNullException instead of the empty string returned for other failures.
            if (string.IsNullOrWhiteSpace(dataUrl))
            {
                throw new ArgumentNullException("DataUrl is null");
            }
            if (string.IsNullOrWhiteSpace(itemType))
            {
                throw new ArgumentNullException("ItemType is null");
            }
            if (itemId == Guid.Empty)
            {
                throw new ArgumentNullException("itemId is null");
            }

            try
            {
                // The lazy type group stops at the first comma, so for a value of the form
                // "data:image/png;base64,AAAA" the data group is "AAAA". If the pattern does not
                // match, the data group is empty, the decoded array is empty and decoding the
                // image fails below, which the catch turns into an empty string.
                var imageBytes = Convert.FromBase64String(Regex.Match(dataUrl, "data:image/(?<type>.+?),(?<data>.+)").Groups["data"].Value);
                // The stream and the image are using declarations, so both are disposed when the
                // try block ends, after the file has been saved and uploaded.
                using var memoryStream = new MemoryStream(imageBytes, 0, imageBytes.Length);
                memoryStream.Write(imageBytes, 0, imageBytes.Length);
                using Image image = Image.FromStream(memoryStream, true);
                // The folder is the configured comment image path followed by itemType and itemId.
                // Backslashes are written first and then all converted to the platform separator,
                // so on a forward-slash system "dashboard\\<id>" becomes "dashboard/<id>".
                var imageBasePath = GlobalSettings.GetCommentsImagePath();
                var imagePath = (imageBasePath + itemType + "\\" + itemId).Replace('\\', Path.DirectorySeparatorChar);
                // Because itemType comes from the request, the combined path is resolved and must
                // stay under the base folder. A value with ".." segments that leads outside it
                // throws here, and the catch returns an empty string.
                if (!IsWithinFolder(imageBasePath, imagePath))
                {
                    throw new ArgumentException("Invalid item type");
                }
                // CreateDirectory also creates any missing parent folders, such as the itemType
                // folder the first time an item of that type gets an image.
                if (!Directory.Exists(imagePath))
                {
                    Directory.CreateDirectory(imagePath);
                }

                // The current UTC time in the server's default format is made file-name friendly:
                // backslashes are removed, and slashes, colons and spaces each become a hyphen.
                string fileName = DateTime.UtcNow.ToString().Replace("\\", string.Empty).Replace("/", "-").Replace(":", "-").Replace(" ", "-");

                // The time has seconds only: a unique part keeps two images of one second apart.
                fileName = "image-" + fileName + "-" + Guid.NewGuid().ToString("N") + ".png";

                // The image is re-encoded as PNG whatever format the data URL declared, matching
                // the ".png" extension given to the name.
                image.Save(Path.Combine(imagePath, fileName), ImageFormat.Png);

                #region Storage Settings
                // With blob storage configured, the saved file is uploaded under the storage mode
                // prefix plus Content\Images\CommentImages\<itemType>\<itemId>\, and the local
                // copy is then deleted. The same file name is returned in both cases.
                if (GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob)
                {
                    var objAzureStorage = new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString, GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName);
                    var filePath = "\\Content\\Images\\CommentImages\\" + itemType + "\\" + itemId + "\\";
                    objAzureStorage.UploadFromFile(imagePath + "\\" + fileName, GlobalAppSettings.GetStorageMode() + filePath + fileName);
                    System.IO.File.Delete(imagePath + "\\" + fileName);
                }
                #endregion

                // Only the bare file name is returned; the caller must know the item type and id
                // to rebuild the folder.
                return fileName;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while uploading image", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and checks by prefix, ignoring case. An empty or null
        /// base means the current directory. The base always gets exactly one trailing separator,
        /// so a base of "C:\\img" becomes "C:\\img\\" and a sibling such as "C:\\img2\\x" does not
        /// pass.
        /// </summary>
        private static bool IsWithinFolder(string basePath, string path)
        {
            var baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Method to get the partial view for comments
        /// </summary>
        /// <param name="itemId">Dashboard id</param>
        /// <returns>The partial view</returns>
        public PartialViewResult CommentPartialView(string itemId)
        {
            // Sets the admin flag and the watch state the comment view reads from ViewBag.
            var currentUserId = ((ServerPrincipal)HttpContext.User).UserId;
            ViewBag.isAdmin = GlobalSettings.IsAdmin(currentUserId);
            // If the id belongs to a child dashboard, the view and its watch state use the parent
            // dashboard's id instead. Guid.Parse on a malformed id throws here, since this action
            // has no try block.
            DashboardItem childDashboard = _itemManagement.GetChildDashboardDetail(null, Guid.Parse(itemId));
            if (childDashboard != null)
            {
                itemId = Convert.ToString(childDashboard.ParentId);
            }
            ViewBag.IsWatched = _commentLogManagement.IsUserWatchedTheItem(currentUserId, new Guid(itemId), ItemType.Dashboard);
            ViewBag.ItemType = "dashboard";
            return PartialView("_Comments", itemId);
        }

        /// <summary>
        /// Method to delete the comment
        /// </summary>
        /// <param name="commentId">The id of the comment needs to be deleted</param>
        /// <param name="itemId">The dashboard/widget id</param>
        /// <param name="itemType">The item type.</param>
        /// <param name="dashboardItemId">The dashboard/widget id</param>
        /// <param name="url">The URL</param>
        /// <returns>Returns a flag to indicate the success of delete the comment</returns>
        [HttpPost]
        public bool DeleteComment(string commentId, string itemId, string itemType, string dashboardItemId, string url)
        {
            // All parsing and the API call are inside this try, so any failure, including a reply
            // that deserializes to null and throws when its Status is read, returns false.
            try
            {
                LogExtension.LogInfo("DeleteComment action has been intiated", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId);
                var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                var validationKey = machineKeySection.ValidationKey;
                var decryptionKey = machineKeySection.DecryptionKey;
                // A delete carries only identifiers, the user name and the encrypted key string;
                // no comment text or mentions are sent.
                var commentRequest = new CommentRequest
                {

                    CommentId = Convert.ToInt32(commentId),
                    ItemId = Guid.Parse(itemId),
                    ItemType = (itemType.ToLower() == "dashboard" ? ItemType.Dashboard : ItemType.Widget),
                    DashboardItemId = Guid.Parse(dashboardItemId),
                    UserName = ((ServerPrincipal)HttpContext.User).UserName,
                    CommentAction = CommentAction.Delete,
                    CurrentDate = DateTime.UtcNow,
                    EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}"),
                    Url = url
                };
                // Same retargeting as in AddComment. A missing "isMultiDashboard" field throws and
                // the delete returns false.
                if (bool.Parse(Request["isMultiDashboard"]))
                {
                    Guid cloneItemId = _itemManagement.GetCloneItemId(Guid.Parse(Request["parentDashboardId"]));
                    if (commentRequest.ItemType == ItemType.Widget)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, Guid.Parse(dashboardItemId));
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                    if (commentRequest.ItemType == ItemType.Dashboard)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, commentRequest.ItemId);
                        commentRequest.ItemId = childDashboardDetail.DashboardId;
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                }
                LogExtension.LogInfo("CommentRequest has been created", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId + "itemId - " + itemId);

                var commentResponse = _javaScriptSerializer.Deserialize<CommentResponse>(ApiHandler.WebClientApiRequest(commentRequest, "/api/comments/operation"));
                LogExtension.LogInfo("Result from the API comment module for delete comment", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId + "result - " + commentResponse);

                return commentResponse.Status;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while delete the comment", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return false;
            }
        }

        /// <summary>
        /// Method to edit comment
        /// </summary>
        /// <param name="commentId">comment id</param>
        /// <param name="commentText">comment text</param>
        /// <param name="itemId">unique Id of dashborad/widget</param>
        /// <param name="itemType">item type</param>
        /// <param name="dashboardItemId">Db dashboard item id</param>
        /// <param name="url">URL</param>
        /// <returns>True is success else False</returns>
        [HttpPost]
        [ValidateInput(false)]
        public JsonResult EditComment(string commentId, string commentText, string itemId, string itemType, string dashboardItemId, string url, List<string> uniqueUsersValue, List<string> uniqueGroupValue, bool mentionedAll)
        {
            // Follows AddComment's steps, with CommentAction.Edit and the existing CommentId.
            // Unlike AddComment, a reply that deserializes to null is returned as a null Data
            // value rather than replaced with Status false.
            try
            {
                LogExtension.LogInfo("EditComment action has been intiated", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId);
                var currentUserId = ((ServerPrincipal)HttpContext.User).UserId;
                var uniqueUserIds = new List<int>();
                // Mentions are recomputed from the edited text's posted lists, and the author is
                // again removed, so the stored mention list reflects the new version of the
                // comment.
                uniqueUserIds = _userManagementModel.GetUniqueUserIdAndUniqueGroupId(Guid.Parse(itemId), uniqueUsersValue, uniqueGroupValue, mentionedAll, currentUserId);
                if (uniqueUserIds != null)
                {
                   uniqueUserIds.RemoveAll(item => item == currentUserId);
                }
                // Quotes are doubled exactly as for a new comment, so edited and added text are
                // sent in the same form.
                commentText = commentText.Replace("'", "''");
                var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                var validationKey = machineKeySection.ValidationKey;
                var decryptionKey = machineKeySection.DecryptionKey;
                var commentRequest = new CommentRequest
                {
                    CommentId = Convert.ToInt32(commentId),
                    ItemId = Guid.Parse(itemId),
                    Comment = commentText,
                    ItemType = itemType.ToLower() == "dashboard" ? ItemType.Dashboard : ItemType.Widget,
                    DashboardItemId = Guid.Parse(dashboardItemId),
                    UserName = ((ServerPrincipal)HttpContext.User).UserName,
                    CommentAction = CommentAction.Edit,
                    CurrentDate = DateTime.UtcNow,
                    EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}"),
                    Url = url,
                    UserMention = uniqueUserIds
                };
                // As in the add and delete actions, a missing "isMultiDashboard" field throws here
                // and the edit is reported as failed.
                if (bool.Parse(Request["isMultiDashboard"]))
                {
                    Guid cloneItemId = _itemManagement.GetCloneItemId(Guid.Parse(Request["parentDashboardId"]));
                    if (commentRequest.ItemType == ItemType.Widget)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, Guid.Parse(dashboardItemId));
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                    if (commentRequest.ItemType == ItemType.Dashboard)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, commentRequest.ItemId);
                        commentRequest.ItemId = childDashboardDetail.DashboardId;
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                }
                LogExtension.LogInfo("CommentRequest has been created", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId + "commentText - " + commentText);

                var commentResponse = _javaScriptSerializer.Deserialize<CommentResponse>(ApiHandler.WebClientApiRequest(commentRequest, "/api/comments/operation"));
                LogExtension.LogInfo("Result from the API comment module for edit comment", (System.Reflection.MethodBase.GetCurrentMethod()), "commentId - " + commentId + "result - " + commentResponse);

                return new JsonResult { Data = commentResponse, MaxJsonLength = Int32.MaxValue };
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while edit the comment", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return new JsonResult { Data = new CommentResponse { Status = false }, MaxJsonLength = Int32.MaxValue };
            }

        }

        /// <summary>
        /// Method to get all the comments form datebase
        /// </summary>
        /// <param name="itemId">The unique id of dashboard/widget</param>
        /// <param name="itemType">The type of dashboard / widget</param>
        /// <param name="dashboardItemId">The dasboard/widget id</param>
        /// <param name="orderBy">To order the comments fetched</param>
        /// <param name="skip">How much record skip</param>
        /// <param name="take">How much record has to fetch</param>
        /// <returns>Returns the CommentResponse object</returns>
        [HttpPost]
        public JsonResult GetAllComments(string itemId, string itemType, string dashboardItemId, string orderBy, string skip, string take)
        {
            // Any parse error, including a non-numeric skip or take, or an API failure ends in the
            // catch and returns Json with Status false.
            try
            {
                LogExtension.LogInfo("GetAllComments action has been intiated", (System.Reflection.MethodBase.GetCurrentMethod()), "itemId - " + itemId + "orderBy - " + orderBy);
                var machineKeySection = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
                var validationKey = machineKeySection.ValidationKey;
                var decryptionKey = machineKeySection.DecryptionKey;
                // Only "desc", in any letter case, gives descending order; any other orderBy
                // value, including an empty one, sorts ascending. Skip and Take page through the
                // result on the API side.
                var commentRequest = new CommentRequest
                {
                    ItemId = Guid.Parse(itemId),
                    ItemType = (itemType.ToLower() == "dashboard" ? ItemType.Dashboard : ItemType.Widget),
                    DashboardItemId = Guid.Parse(dashboardItemId),
                    UserName = ((ServerPrincipal)HttpContext.User).UserName,
                    CommentAction = CommentAction.Fetch,
                    OrderBy = (orderBy.ToLower() == "desc" ? ListSortDirection.Descending : ListSortDirection.Ascending),
                    CurrentDate = DateTime.UtcNow,
                    Skip = int.Parse(skip),
                    Take = int.Parse(take),
                    EncryptedString = TokenCryptography.DoEncryption("{\"validationKey\":\"" + validationKey + "\",\"decryptionKey\":\"" + decryptionKey + "\"}")

                };
                // Unlike the write actions, a missing or blank "isMultiDashboard" field is treated
                // as false instead of throwing.
                if (!string.IsNullOrWhiteSpace(Request["isMultiDashboard"]) && bool.Parse(Request["isMultiDashboard"]))
                {
                    Guid cloneItemId = _itemManagement.GetCloneItemId(Guid.Parse(Request["parentDashboardId"]));
                    if (commentRequest.ItemType == ItemType.Widget)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, Guid.Parse(dashboardItemId));
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                    if (commentRequest.ItemType == ItemType.Dashboard)
                    {
                        DashboardItem childDashboardDetail = _itemManagement.GetChildDashboardId(cloneItemId, commentRequest.ItemId);
                        commentRequest.ItemId = childDashboardDetail.DashboardId;
                        commentRequest.DashboardItemId = Guid.Parse(Request["parentDashboardId"]);
                        commentRequest.MultiDashboardChildId = childDashboardDetail.DashboardId;
                        commentRequest.IsMultiDashboard = true;
                    }
                }

                LogExtension.LogInfo("CommentRequest has been created", (System.Reflection.MethodBase.GetCurrentMethod()), "orderBy - " + orderBy + "itemId - " + itemId);

                var commentResponse = _javaScriptSerializer.Deserialize<CommentResponse>(ApiHandler.WebClientApiRequest(commentRequest, "/api/comments/operation"));

                // Reading Status here throws when the reply deserialized to null, which sends a
                // null reply down the failure path.
                LogExtension.LogInfo("Result from the API comment module for GetAllComments comment", (System.Reflection.MethodBase.GetCurrentMethod()), "itemId - " + itemId + "result - " + commentResponse.Status);

                // This uses the controller's Json helper, so the default JSON length limit applies
                // here rather than the raised limit used by AddComment and EditComment.
                return Json(commentResponse);
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Exception occured while get all the comment", ex, System.Reflection.MethodBase.GetCurrentMethod());

                var commentDetailsResponse = new CommentResponse
                {
                    Status = false
                };

                return Json(commentDetailsResponse);
            }
        }

        /// <summary>
        /// Method to Get user and group list - mention plugin
        /// </summary>
        /// <param name="itemId">unique Id of dashboard/widget</param>
        /// <param name="searchWord">Search Word</param>
        /// <returns>User and Group list</returns>
        public string GetUserMentionSuggestionList(Guid itemId, string searchWord)
        {
            // These checks sit outside the try and propagate as exceptions. An empty search word
            // is allowed, and then every candidate matches every prefix test below.
            if (itemId == Guid.Empty)
            {
                throw new ArgumentNullException("itemId is null");
            }
            if (searchWord == null)
            {
                throw new ArgumentNullException("searchWord is null");
            }
            try
            {
                var userMention = new List<UserMention>();
                // For a multi-dashboard the suggestions come from the parent dashboard's item, not
                // from the posted item.
                if (!string.IsNullOrWhiteSpace(Request["isMultiDashboard"]) && bool.Parse(Request["isMultiDashboard"]))
                {
                    itemId = Guid.Parse(Request["parentDashboardId"]);
                }
                ItemDetail item = _itemManagement.GetItemDetailsFromItemId(itemId, true);
                // Public items suggest from all users and all active groups; other items suggest
                // only from the users and groups that can access the item, as seen by the current
                // user.
                if (item.IsPublic)
                {
                    // A user matches when the user name, first name, last name or email starts
                    // with the search word, ignoring case, with null fields treated as empty.
                    // Grouping by user name keeps one entry per user name.
                    List<User> userList = _userManagement.GetAllUsers().AsEnumerable().Where(r => (r.UserName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.FirstName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.LastName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.Email ?? string.Empty).ToLower().StartsWith(searchWord.ToLower())).GroupBy(a => a.UserName).Select(r => new User
                    {
                        FirstName = r.FirstOrDefault().FirstName,
                        LastName = r.FirstOrDefault().LastName,
                        UserName = r.FirstOrDefault().UserName
                    }).ToList();
                    // Active groups match on the group name prefix only; grouping by name removes
                    // duplicate names.
                    List<ItemUsers> groupList = _groupManagement.GetAllActiveGroups().AsEnumerable().Where(r => (r.GroupName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower())).GroupBy(a => a.GroupName).Select(r => new ItemUsers
                    {
                        TargetGroupName = r.FirstOrDefault().GroupName
                    }
                    ).ToList();
                    foreach (User user in userList)
                    {
                        // The display name is first and last name joined by a space. The Type
                        // holds a "User-" or "Group-" prefix before the user or group name, which
                        // keeps the two kinds apart when a user and a group share a name.
                        userMention.Add(new UserMention { Name = user.FirstName+" "+user.LastName, Type = "User" + "-" + user.UserName });
                    }
                    foreach (ItemUsers group in groupList)
                    {
                        userMention.Add(new UserMention { Name = group.TargetGroupName, Type = "Group" + "-" + group.TargetGroupName });
                    }
                }
                else
                {
                    // Both lists are fetched for the current user before filtering, and they use
                    // the same prefix rules as the public branch.
                    List<ItemUsers> users = _itemManagement.GetAllAccessibleUsersOfItem(item, ((ServerPrincipal)HttpContext.User).UserId);
                    List<ItemUsers> groups = _itemManagement.GetAllAccessibleGroupsOfItem(item, ((ServerPrincipal)HttpContext.User).UserId);
                    List<ItemUsers> userList = users.AsEnumerable().Where(r => (r.UserName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.FirstName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.LastName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower()) || (r.Email ?? string.Empty).ToLower().StartsWith(searchWord.ToLower())).GroupBy(a => a.UserName).Select(r => new ItemUsers
                    {
                        FirstName = r.FirstOrDefault().FirstName,
                        LastName = r.FirstOrDefault().LastName,
                        UserName = r.FirstOrDefault().UserName
                    }
                       ).ToList();
                    // Groups are deduplicated by name; the first entry's id is kept with the name.
                    List<ItemUsers> groupList = groups.AsEnumerable().Where(r => (r.TargetGroupName ?? string.Empty).ToLower().StartsWith(searchWord.ToLower())).GroupBy(a => a.TargetGroupName).Select(r => new ItemUsers
                    {
                        TargetGroupName = r.FirstOrDefault().TargetGroupName,
                        TargetGroupId = r.FirstOrDefault().TargetGroupId
                    }
                      ).ToList();
                    foreach (ItemUsers user in userList)
                    {
                        userMention.Add(new UserMention { Name = user.FirstName+" "+user.LastName, Type = "User" + "-" + user.UserName });
                    }
                    foreach (ItemUsers group in groupList)
                    {
                        userMention.Add(new UserMention { Name = group.TargetGroupName, Type = "Group" + "-" + group.TargetGroupName });
                    }
                }
                // Entries whose display name starts with the search word come first, followed by
                // those matched only through user name, last name or email. For the word "jo", a
                // user whose first name starts with "Jo" is listed ahead of one matched only by an
                // email starting with "jo". Except removes the already-taken entries by reference,
                // and order within each part is unchanged.
                List<UserMention> matching = userMention.Where(i => (i.Name.StartsWith(searchWord, StringComparison.OrdinalIgnoreCase))).ToList();
                List<UserMention> orderedMentions = new List<UserMention>();
                IEnumerable<UserMention> nonMatching = userMention.Except(matching);
                orderedMentions.AddRange(matching);
                orderedMentions.AddRange(nonMatching);
                // At most ten suggestions are returned, so prefix matches on the display name fill
                // the list before the others.
                return _javaScriptSerializer.Serialize(orderedMentions.Take(10).ToList());
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while user and group list", ex, System.Reflection.MethodBase.GetCurrentMethod());
                return string.Empty;
            }
        }

        /// <summary>
        /// Method to get the partial view for comments
        /// </summary>
        /// <param name="itemId">Dashboard id</param>
        /// <returns>The partial view</returns>
        public PartialViewResult IndividualWidgetCommentPartialView(string itemId)
        {
            // Used for a widget shown on its own; the watch state is checked for the id as given
            // with the Widget type, and no parent lookup is done.
            var currentUserId = ((ServerPrincipal)HttpContext.User).UserId;
            ViewBag.isAdmin = GlobalSettings.IsAdmin(currentUserId);
            ViewBag.IsWatched = _commentLogManagement.IsUserWatchedTheItem(currentUserId, new Guid(itemId), ItemType.Widget);
            // This value is not "dashboard", so the comment requests built from this view are
            // typed as Widget by the add, edit, delete and fetch actions.
            ViewBag.ItemType = "individual-widget";
            return PartialView("_Comments", itemId);
        }

        /// <summary>
        /// Method to get the partial view for comments
        /// </summary>
        /// <param name="itemId">Dashboard id</param>
        /// <returns>The partial view</returns>
        public PartialViewResult WidgetCommentPartialView(string itemId)
        {
            // Supplies only the admin flag; this view gets no watch state or item type in ViewBag.
            var currentUserId = ((ServerPrincipal)HttpContext.User).UserId;
            ViewBag.isAdmin = GlobalSettings.IsAdmin(currentUserId);
            return PartialView("_WidgetComments", itemId);
        }
    }
}
