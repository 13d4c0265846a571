using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A request about comments to the API service (e.g. /api/comments/get-item-type-by-id).
    /// </summary>
    public class CommentRequest
    {
        public int CommentId { get; set; }

        public DateTime CurrentDate { get; set; }
    }
}
