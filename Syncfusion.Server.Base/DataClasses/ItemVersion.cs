using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A version of an item, as kept in the item version table, with the name of the user who added it.
    /// </summary>
    public class ItemVersion
    {
        public int VersionNumber { get; set; }

        public string FileName { get; set; }

        public string Comment { get; set; }

        public string UserName { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
