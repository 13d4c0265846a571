namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The credentials entered for an Oracle database: one DSN with an admin and a client login.
    /// </summary>
    public class OracleDatabaseConfiguration
    {
        public string DSN { get; set; }

        public string AdminUserName { get; set; }

        public string AdminPassword { get; set; }

        public string ClientUserName { get; set; }

        public string ClientPassword { get; set; }
    }
}
