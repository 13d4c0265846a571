using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A user's homepage. A new one (Id empty, no name) stands for no homepage.
    /// </summary>
    public class HomepageDetail
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>Gets or sets the name of the item type it was made for: Dashboard or Widget.</summary>
        public string HomepageType { get; set; }

        /// <summary>
        /// Gets or sets the layout with the pinned items, as the XML
        /// &lt;HomepageInfo Layout="11"&gt;&lt;Column&gt;&lt;Item DashboardId=".." /&gt;&lt;/Column&gt;&lt;Column /&gt;&lt;/HomepageInfo&gt;.
        /// </summary>
        public string ItemInfo { get; set; }

        public bool IsDefaultHomepage { get; set; }
    }
}
