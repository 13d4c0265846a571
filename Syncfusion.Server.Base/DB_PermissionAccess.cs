namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the permission access table.
    /// </summary>
    public class DB_PermissionAccess
    {
        public string AccessId { get; set; }

        public string Name { get; set; }
    }
}
