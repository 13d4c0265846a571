using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A repository item as read from the item table, with the rights of the user it was read for.
    /// </summary>
    public class ItemDetail
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>Gets or sets the parent item: a dashboard's category, a tab's multi-tab dashboard.</summary>
        public Guid? CategoryId { get; set; }

        public string CategoryName { get; set; }

        public string Extension { get; set; }

        /// <summary>Gets or sets the file name of the latest version.</summary>
        public string FileName { get; set; }

        public int CreatedById { get; set; }

        public bool IsPublic { get; set; }

        public bool IsActive { get; set; }

        public bool IsFavorite { get; set; }

        public bool CanRead { get; set; }

        public bool CanWrite { get; set; }

        public bool CanDelete { get; set; }

        public bool CanDownload { get; set; }
    }
}
