namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The table and column names of the product's database, loaded from the schema file.
    /// </summary>
    public class DBColumns
    {
        public DB_SystemSettings DB_SystemSettings { get; set; }

        public DB_User DB_User { get; set; }

        public DB_UserPreference DB_UserPreference { get; set; }

        public DB_Item DB_Item { get; set; }

        public DB_UserPermission DB_UserPermission { get; set; }

        public DB_GroupPermission DB_GroupPermission { get; set; }

        public DB_PermissionEntity DB_PermissionEntity { get; set; }

        public DB_PermissionAccess DB_PermissionAccess { get; set; }
    }
}
