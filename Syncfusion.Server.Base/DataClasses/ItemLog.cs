using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// An entry of an item's activity log: what was done (with its detail), by whom and when.
    /// </summary>
    public class ItemLog
    {
        public ItemLogType LogType { get; set; }

        public string Detail { get; set; }

        public string UserName { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
