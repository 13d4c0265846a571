using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A data source of a dashboard mapped to a shared data source item, with that item's name.
    /// </summary>
    public class DataSourceInfo
    {
        public string Name { get; set; }

        public Guid DataSourceId { get; set; }

        public string DataSourceName { get; set; }
    }
}
