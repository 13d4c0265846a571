// Part of the API service stand-in (see ApiService.cs): POST /api/comments/operation, which adds,
// edits, deletes and fetches the comments of the web app's comment table with their mentions, and
// writes the comment log (the notifications) of the users who watch the item or are mentioned.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;

namespace Syncfusion.Server.Dashboards.ApiService
{
    public static class Comments
    {
        // The active comments on the item (a dashboard, a tab or a widget item) or on one of its widgets.
        private const string OnTarget = "c.\"ItemId\" = @ItemId AND c.\"WidgetId\" IS NOT DISTINCT FROM @WidgetId AND c.\"IsActive\"";

        /// <summary>
        /// Does the comment request of the user (by name, with the web app's machine key) who may
        /// read what the page shows (DashboardItemId: a dashboard, a multi-tab dashboard whose tab
        /// MultiDashboardChildId the comments are on, or a widget item; of a clone, its source's
        /// comments): fetch a page of the comments on it or on its widget ItemId (the latest first
        /// or last, each with its replies), add a comment or a reply to one, edit one's own comment,
        /// or delete one's own (an administrator: any) comment with its replies. Added and edited
        /// comments keep their mentions; their new mentions, and on adding the item's watchers, are notified.
        /// </summary>
        public static CommentResponse Operation(CommentRequest request)
        {
            try
            {
                var user = new UserManagement().FindUserByUserName(request.UserName);
                var items = new ItemManagement();
                var viewed = items.GetItemDetailsFromItemId(request.DashboardItemId, true);
                var itemId = request.IsMultiDashboard ? items.GetChildDashboardId(request.DashboardItemId, request.MultiDashboardChildId)?.DashboardId : items.GetCloneItemId(request.DashboardItemId);
                if (!Program.HasMachineKey(request.EncryptedString) || user == null || user.IsDeleted || viewed == null || itemId == null
                    || !(viewed.IsPublic || items.GetItemsForPermission(user.UserId, viewed.ItemType, viewed.Id).Result.Any(i => i.CanRead)))
                {
                    return new CommentResponse();
                }

                var isOnWidget = request.ItemType == ItemType.Widget && request.ItemId != request.DashboardItemId;
                var values = new Dictionary<string, object>
                {
                    { "Id", request.CommentId }, { "ItemId", itemId }, { "WidgetId", isOnWidget ? request.ItemId : (object)null }, { "ItemTypeId", (int)request.ItemType },
                    { "UserId", user.UserId }, { "Now", request.CurrentDate }, { "Comment", (request.Comment ?? string.Empty).Replace("''", "'") },
                    { "ParentId", request.ParentId == 0 ? (object)null : request.ParentId }, { "Watched", items.GetCloneItemId(request.DashboardItemId) }
                };
                var database = GlobalAppSettings.DataProvider;
                var writer = database.ExecuteScalarQuery("SELECT c.\"CreatedById\" FROM \"SyncDS_Comment\" c WHERE c.\"Id\" = @Id AND " + OnTarget, values).ReturnValue as int?;
                switch (request.CommentAction)
                {
                    case CommentAction.Fetch:
                        var all = Read(OnTarget, values);
                        var top = all.Where(c => c.ParentId == null);
                        top = request.OrderBy == ListSortDirection.Descending ? top.OrderByDescending(c => c.CreatedDate).ThenByDescending(c => c.Id) : top.OrderBy(c => c.CreatedDate).ThenBy(c => c.Id);
                        var page = top.Skip(request.Skip).Take(request.Take).ToList();
                        page.ForEach(c => c.Replies = all.Where(r => r.ParentId == c.Id).OrderBy(r => r.Id).ToList());
                        return new CommentResponse { Status = true, CommentList = page, TotalCount = all.Count(c => c.ParentId == null) };
                    case CommentAction.Add:
                        values["ParentId"] = request.ParentId == 0 ? null : database.ExecuteScalarQuery("SELECT c.\"Id\" FROM \"SyncDS_Comment\" c WHERE c.\"Id\" = @ParentId AND c.\"ParentId\" IS NULL AND " + OnTarget, values).ReturnValue;
                        if (string.IsNullOrWhiteSpace(request.Comment) || (request.ParentId != 0 && values["ParentId"] == null))
                        {
                            break;
                        }

                        values["Id"] = database.ExecuteScalarQuery(
                            "INSERT INTO \"SyncDS_Comment\" (\"Comment\", \"ItemId\", \"WidgetId\", \"ItemTypeId\", \"ParentId\", \"CreatedById\", \"ModifiedById\", \"CreatedDate\", \"ModifiedDate\") "
                            + "VALUES (@Comment, @ItemId, @WidgetId, @ItemTypeId, @ParentId, @UserId, @UserId, @Now, @Now) RETURNING \"Id\"", values).ReturnValue;
                        return Notify(request, values, viewed.ItemType, true);
                    case CommentAction.Edit:
                        if (writer != user.UserId || string.IsNullOrWhiteSpace(request.Comment))
                        {
                            break;
                        }

                        database.ExecuteNonQuery("UPDATE \"SyncDS_Comment\" SET \"Comment\" = @Comment, \"ModifiedById\" = @UserId, \"ModifiedDate\" = @Now WHERE \"Id\" = @Id", values);
                        return Notify(request, values, viewed.ItemType, false);
                    case CommentAction.Delete:
                        if (writer == null || (writer != user.UserId && !new GlobalAppSettings().IsAdmin(user.UserId)))
                        {
                            break;
                        }

                        database.ExecuteNonQuery("UPDATE \"SyncDS_Comment\" SET \"IsActive\" = FALSE, \"ModifiedById\" = @UserId, \"ModifiedDate\" = @Now WHERE \"Id\" = @Id OR \"ParentId\" = @Id", values);
                        return new CommentResponse { Status = true };
                }

                return new CommentResponse();
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Comment request failed", exception, System.Reflection.MethodBase.GetCurrentMethod());
                return new CommentResponse();
            }
        }

        /// <summary>
        /// Keeps the comment's mentions (the request's users but its writer) and notifies the users
        /// newly mentioned and, for a new comment, the item's watchers; answers with the comment.
        /// </summary>
        private static CommentResponse Notify(CommentRequest request, Dictionary<string, object> values, ItemType itemType, bool isNew)
        {
            var database = GlobalAppSettings.DataProvider;
            var mentioned = (request.UserMention ?? new List<int>()).Where(id => id != (int)values["UserId"]).Distinct().ToList();
            var known = Ids("SELECT \"UserId\" FROM \"SyncDS_CommentMention\" WHERE \"CommentId\" = @Id", values);
            database.ExecuteNonQuery("DELETE FROM \"SyncDS_CommentMention\" WHERE \"CommentId\" = @Id", values);
            var watchers = isNew ? Ids("SELECT \"UserId\" FROM \"SyncDS_ItemWatch\" WHERE \"ItemId\" = @Watched AND \"IsWatched\" AND \"UserId\" <> @UserId", values) : new List<int>();
            foreach (var userId in mentioned.Union(watchers))
            {
                var parameters = new Dictionary<string, object>(values) { { "To", userId }, { "Url", request.Url }, { "LogItemTypeId", (int)itemType }, { "IsMention", mentioned.Contains(userId) } };
                if (mentioned.Contains(userId))
                {
                    database.ExecuteNonQuery("INSERT INTO \"SyncDS_CommentMention\" (\"CommentId\", \"UserId\") VALUES (@Id, @To)", parameters);
                }

                if (!known.Contains(userId) || !mentioned.Contains(userId))
                {
                    database.ExecuteNonQuery(
                        "INSERT INTO \"SyncDS_CommentLog\" (\"CommentId\", \"UserId\", \"ItemId\", \"ItemTypeId\", \"Url\", \"IsMention\", \"CreatedDate\") "
                        + "VALUES (@Id, @To, @Watched, @LogItemTypeId, @Url, @IsMention, @Now)", parameters);
                }
            }

            return new CommentResponse { Status = true, CommentList = Read("c.\"Id\" = @Id", values) };
        }

        private static List<int> Ids(string query, Dictionary<string, object> values)
        {
            return GlobalAppSettings.DataProvider.ExecuteReaderQuery(query, values).DataTable.AsEnumerable().Select(r => r.Field<int>("UserId")).ToList();
        }

        private static List<ItemComment> Read(string where, Dictionary<string, object> values)
        {
            return GlobalAppSettings.DataProvider.ExecuteReaderQuery(
                "SELECT c.*, u.\"UserName\" FROM \"SyncDS_Comment\" c JOIN \"SyncDS_User\" u ON u.\"Id\" = c.\"CreatedById\" WHERE " + where, values).DataTable.AsEnumerable()
                .Select(r => new ItemComment
                {
                    Id = r.Field<int>("Id"),
                    ParentId = r.Field<int?>("ParentId"),
                    Comment = r.Field<string>("Comment"),
                    UserName = r.Field<string>("UserName"),
                    CreatedDate = r.Field<DateTime>("CreatedDate"),
                    ModifiedDate = r.Field<DateTime>("ModifiedDate")
                }).ToList();
        }
    }
}
