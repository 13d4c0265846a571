namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The API service's answer about a dashboard's saved views.
    /// </summary>
    public class ItemResponse
    {
        public bool Status { get; set; }

        public string StatusMessage { get; set; }

        /// <summary>Gets or sets what was asked for: a view, the views, or the id of the view saved.</summary>
        public object ResponseContent { get; set; }
    }
}
