namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The type of a repository item; the value is the item table's ItemTypeId.
    /// </summary>
    public enum ItemType
    {
        Category = 1,

        /// <summary>The other name of <see cref="Category" />.</summary>
        Folder = Category,

        Dashboard = 2,

        Report = 3,

        DataSource = 4,

        Widget = 5,

        Cube = 6,

        Kpi = 7,

        CollectionOfDashboard = 8,

        DataBinding = 9,

        ExternalWidget = 10,

        OdataConnection = 11
    }
}
