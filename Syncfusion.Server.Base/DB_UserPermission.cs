namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the user permission table.
    /// </summary>
    public class DB_UserPermission
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string PermissionEntityId { get; set; }
    }
}
