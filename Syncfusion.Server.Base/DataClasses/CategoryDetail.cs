using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A category of dashboards.
    /// </summary>
    public class CategoryDetail
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
