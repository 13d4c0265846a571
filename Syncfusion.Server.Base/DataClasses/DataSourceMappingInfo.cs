using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A data source of a dashboard (its name in the dashboard file) and the shared data source
    /// item it is to use.
    /// </summary>
    public class DataSourceMappingInfo
    {
        public string Name { get; set; }

        public Guid DataSourceId { get; set; }
    }
}
