/*
 * Carries a database server's connection details. The ODBC connection string uses only DSN,
 * UserName and Password. Port is a string, so nothing here checks that it is a number.
 */
namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The credentials entered for a database server.
    /// </summary>
    public class DatabaseConfiguration
    {
        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Port { get; set; }

        public string DSN { get; set; }

        public AuthenticationType AuthenticationType { get; set; }
    }
}
