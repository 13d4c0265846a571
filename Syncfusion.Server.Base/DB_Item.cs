/*
 * Each string property holds one column name of the item table, and DBColumns exposes an instance
 * of this class as DB_Item.
 */
namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the item table.
    /// </summary>
    public class DB_Item
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Extension { get; set; }

        public string ParentId { get; set; }

        /// <summary>
        /// This holds the name of a column, not a flag value, which is why it is a string like the
        /// other properties.
        /// </summary>
        public string IsPublic { get; set; }

        public string CreatedById { get; set; }

        public string ModifiedById { get; set; }

        public string ModifiedDate { get; set; }
    }
}
