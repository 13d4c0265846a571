using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Collaboration
{
    public partial interface ICommentManagement
    {
        List<ItemCommentCount> GetCommentsCountOfItem(Guid itemId, ItemType itemType);

        CommentResponse GetItemTypeByCommentId(int commentId);
    }

    /// <summary>
    /// The comments on the items, kept in the comment table: on a dashboard (or tab), on one of its
    /// widgets (WidgetId), or on a widget item; a reply has its parent comment; a deleted comment is
    /// kept inactive.
    /// </summary>
    public partial class CommentManagement : ICommentManagement
    {
        private readonly IDataProvider _dataProvider;

        public CommentManagement()
            : this(GlobalAppSettings.DataProvider)
        {
        }

        public CommentManagement(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// The active comments on the item (a dashboard or tab, or a widget item) counted by what
        /// they are on: the item itself, or each of its widgets. The type is that of the item; the
        /// counts are the same for each value.
        /// </summary>
        public List<ItemCommentCount> GetCommentsCountOfItem(Guid itemId, ItemType itemType)
        {
            return _dataProvider.ExecuteReaderQuery(
                "SELECT COALESCE(\"WidgetId\", \"ItemId\") AS \"Id\", COUNT(*) AS \"Count\" FROM \"SyncDS_Comment\" WHERE \"ItemId\" = @ItemId AND \"IsActive\" GROUP BY 1",
                new Dictionary<string, object> { { "ItemId", itemId } }).DataTable.AsEnumerable()
                .Select(r => new ItemCommentCount { ItemId = r.Field<Guid>("Id"), ActiveCommentsCount = Convert.ToInt32(r["Count"]) }).ToList();
        }

        /// <summary>The item the comment (active or not) is on and what it is on (a dashboard or a widget); null for no comment.</summary>
        public CommentResponse GetItemTypeByCommentId(int commentId)
        {
            return _dataProvider.ExecuteReaderQuery("SELECT \"ItemId\", \"ItemTypeId\" FROM \"SyncDS_Comment\" WHERE \"Id\" = @Id",
                new Dictionary<string, object> { { "Id", commentId } }).DataTable.AsEnumerable()
                .Select(r => new CommentResponse { ItemId = r.Field<Guid>("ItemId"), ItemType = (ItemType)r.Field<int>("ItemTypeId") }).FirstOrDefault();
        }
    }
}
