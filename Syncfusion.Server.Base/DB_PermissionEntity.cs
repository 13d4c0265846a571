namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the permission entity table.
    /// </summary>
    public class DB_PermissionEntity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string EntityType { get; set; }
    }
}
