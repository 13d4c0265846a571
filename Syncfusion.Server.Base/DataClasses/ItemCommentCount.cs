using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// How many active comments an item (a dashboard, one of its widgets, or a widget) has.
    /// </summary>
    public class ItemCommentCount
    {
        public Guid ItemId { get; set; }

        public int ActiveCommentsCount { get; set; }
    }
}
