using System;
using System.Data.Odbc;
using System.Linq;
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

        /// <summary>Opens a connection to the database and, given a schema, reads its user table's columns.</summary>
        public DataResponse TestDatabaseConnection(DatabaseConfiguration configuration, ImportUserQuerySchema schema = null)
        {
            try
            {
                using (var connection = new OdbcConnection(ConnectionString(configuration)))
                {
                    connection.Open();
                    if (schema != null)
                    {
                        // Names can't be parameters: each is quoted as the driver quotes identifiers.
                        var builder = new OdbcCommandBuilder();
                        var columns = new[] { schema.UserNameColumn, schema.EmailColumn, schema.FirstNameColumn, schema.LastNameColumn }.Select(c => builder.QuoteIdentifier(c, connection));
                        using (var command = new OdbcCommand("SELECT " + string.Join(", ", columns) + " FROM " + builder.QuoteIdentifier(schema.TableName, connection) + " WHERE 1 = 0", connection))
                        {
                            command.ExecuteReader().Dispose();
                        }
                    }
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
