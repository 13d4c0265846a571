namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the group permission table.
    /// </summary>
    public class DB_GroupPermission
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        public string GroupId { get; set; }

        public string PermissionEntityId { get; set; }
    }
}
