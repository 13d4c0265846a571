using System.Collections.Generic;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Finds a dashboard whose page was asked for in a category it is no longer in.
    /// </summary>
    public partial class ItemModel
    {
        /// <summary>
        /// Among the dashboards of the name, the active one outside the category asked for that
        /// the user may read; with none, a result whose status is false.
        /// </summary>
        public MovedItemResult GetMovedItemOfUser(string itemName, List<ItemDetail> items, ItemDetail category, int userId)
        {
            var readable = ItemManagement.GetItems(userId, ItemType.Dashboard).Result;
            var moved = items.FirstOrDefault(i => i.IsActive && (category == null || i.CategoryId != category.Id) && readable.Any(r => r.Id == i.Id));
            return moved == null ? new MovedItemResult() : new MovedItemResult { Status = true, CategoryName = moved.CategoryName };
        }
    }
}
