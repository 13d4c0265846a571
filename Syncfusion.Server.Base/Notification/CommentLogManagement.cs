using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Item;

namespace Syncfusion.Server.Base.Notification
{
    /// <summary>
    /// The users' notifications of comments, kept in the comment log table (written by the API
    /// service's comment operations): one entry per comment and user notified, because the user
    /// watches the item or is mentioned; read or not. Notifications of deleted comments are left out.
    /// </summary>
    public class CommentLogManagement
    {
        private const string LogQuery = "SELECT l.*, c.\"Comment\", u.\"UserName\" FROM \"SyncDS_CommentLog\" l "
            + "JOIN \"SyncDS_Comment\" c ON c.\"Id\" = l.\"CommentId\" JOIN \"SyncDS_User\" u ON u.\"Id\" = c.\"CreatedById\" WHERE c.\"IsActive\" AND ";

        private readonly IDataProvider _dataProvider;

        public CommentLogManagement()
        {
            _dataProvider = GlobalAppSettings.DataProvider;
        }

        /// <summary>Whether the user watches the item (a clone: its source) for its comments; the type is that of the item.</summary>
        public bool IsUserWatchedTheItem(int userId, Guid itemId, ItemType itemType)
        {
            return _dataProvider.ExecuteScalarQuery("SELECT \"IsWatched\" FROM \"SyncDS_ItemWatch\" WHERE \"ItemId\" = @ItemId AND \"UserId\" = @UserId",
                new Dictionary<string, object> { { "ItemId", new ItemManagement().GetCloneItemId(itemId) }, { "UserId", userId } }).ReturnValue as bool? ?? false;
        }

        /// <summary>The user's notifications, the latest first, paged.</summary>
        public LogResponse GetAllNotificationsOfUser(int userId, int skip, int take)
        {
            return new LogResponse
            {
                Status = true,
                LogList = Read("l.\"UserId\" = @UserId ORDER BY l.\"Id\" DESC OFFSET @Skip LIMIT @Take",
                    new Dictionary<string, object> { { "UserId", userId }, { "Skip", skip }, { "Take", take } })
            };
        }

        /// <summary>The notification of the id, as the value of a successful response; unsuccessful for none.</summary>
        public DataResponse GetNotificationDetailsFromLogId(int logId)
        {
            var log = Read("l.\"Id\" = @Id", new Dictionary<string, object> { { "Id", logId } }).FirstOrDefault();
            return new DataResponse { Success = log != null, Value = log };
        }

        /// <summary>How many of the user's notifications are unread, as the value of a successful response.</summary>
        public DataResponse GetUnReadNotificationCount(int userId)
        {
            return new DataResponse { Success = true, Value = Read("l.\"UserId\" = @UserId AND NOT l.\"IsRead\"", new Dictionary<string, object> { { "UserId", userId } }).Count };
        }

        /// <summary>Marks the user's notification of the id (0: all the user's notifications) read.</summary>
        public bool MarkNotificationAsRead(int userId, int logId)
        {
            return _dataProvider.ExecuteNonQuery("UPDATE \"SyncDS_CommentLog\" SET \"IsRead\" = TRUE WHERE \"UserId\" = @UserId AND (@Id = 0 OR \"Id\" = @Id)",
                new Dictionary<string, object> { { "UserId", userId }, { "Id", logId } }).Status;
        }

        private List<NotificationContent> Read(string where, Dictionary<string, object> parameters)
        {
            return _dataProvider.ExecuteReaderQuery(LogQuery + where, parameters).DataTable.AsEnumerable().Select(r => new NotificationContent
            {
                Id = r.Field<int>("Id"),
                ItemId = r.Field<Guid>("ItemId"),
                ItemTypeId = r.Field<int>("ItemTypeId"),
                TargetFieldId = r.Field<int>("CommentId"),
                Url = r.Field<string>("Url") ?? string.Empty,
                IsMention = r.Field<bool>("IsMention"),
                UserName = r.Field<string>("UserName"),
                Comment = r.Field<string>("Comment"),
                IsRead = r.Field<bool>("IsRead"),
                CreatedDate = r.Field<DateTime>("CreatedDate")
            }).ToList();
        }
    }
}
