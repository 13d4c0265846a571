namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Where a dashboard that is no longer in a category can be found by the user: its new category.
    /// </summary>
    public class MovedItemResult
    {
        /// <summary>Gets or sets whether the user may read a dashboard of that name in another category.</summary>
        public bool Status { get; set; }

        public string CategoryName { get; set; }
    }
}
