using System;
using System.Data.Odbc;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// Reaches the external database of a user directory through ODBC (a system DSN).
    /// </summary>
    public class ImportUsersFromDatabase
    {
        /// <summary>The ODBC connection string of the DSN and its credentials.</summary>
        public static string ConnectionString(DatabaseConfiguration configuration)
        {
            return new OdbcConnectionStringBuilder { Dsn = configuration.DSN, ["UID"] = configuration.UserName, ["PWD"] = configuration.Password }.ConnectionString;
        }

        /// <summary>Opens a connection to the database.</summary>
        public DataResponse TestDatabaseConnection(DatabaseConfiguration configuration)
        {
            try
            {
                using (var connection = new OdbcConnection(ConnectionString(configuration)))
                {
                    connection.Open();
                    return new DataResponse { Success = true, Message = "[[[Connection successful]]]" };
                }
            }
            catch (Exception exception)
            {
                return new DataResponse { Success = false, Message = exception.Message };
            }
        }
    }
}
