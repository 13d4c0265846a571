namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// What a permission is on; the value is the permission entity table's Id. The entities of
    /// the items name the item type they grant on (its ItemTypeId).
    /// </summary>
    public enum PermissionEntity
    {
        Dashboard = 1,

        /// <summary>The dashboard publisher's name of <see cref="Dashboard" />.</summary>
        Personal = Dashboard,

        DataSource = 2,

        /// <summary>The data source publisher's name of <see cref="DataSource" />.</summary>
        UserNameAccess = DataSource,

        Widgets = 3,

        /// <summary>The widget publisher's name of <see cref="Widgets" />.</summary>
        Item = Widgets,

        ItemView = 4,

        Report = 5,

        ReportCategory = 6,

        Cube = 7,

        Kpi = 8,

        KpiCategory = 9,

        Admin = 10,

        Administration = 11,

        Account = 12,

        OLAPDrilldownPageSetting = 13,

        WidgetFormatting = 14,

        ReportPagesAndSettings = 15,

        ReportFormatting = 16
    }
}
