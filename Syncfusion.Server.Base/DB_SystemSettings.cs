namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the system settings table.
    /// </summary>
    public class DB_SystemSettings
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string ModifiedDate { get; set; }
    }
}
