/*
 * Runs parameterized SQL on PostgreSQL through Npgsql and builds the SQL text those calls run. The
 * builder writes quoted names with @column placeholders, and the provider binds a dictionary of
 * values to them. Each call opens and disposes its own connection, so nothing is shared between
 * calls except the connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// Runs queries on PostgreSQL.
    /// </summary>
    public class PostgreSqlDataProvider : IDataProvider
    {
        private readonly string _connectionString;

        public PostgreSqlDataProvider(string connectionString)
        {
            _connectionString = connectionString;
        }

        public Result ExecuteReaderQuery(string query, IDictionary<string, object> parameters)
        {
            return Execute(query, parameters, command =>
            {
                // The rows are copied into a DataTable before returning, because the reader and
                // the connection are disposed when Execute ends.
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return new Result { Status = true, DataTable = table };
            });
        }

        public Result ExecuteNonQuery(string query, IDictionary<string, object> parameters)
        {
            return Execute(query, parameters, command => new Result { Status = true, ReturnValue = command.ExecuteNonQuery() });
        }

        public Result ExecuteScalarQuery(string query, IDictionary<string, object> parameters)
        {
            return Execute(query, parameters, command => new Result { Status = true, ReturnValue = command.ExecuteScalar() });
        }

        /// <summary>
        /// Parameters are bound before the connection opens. Exceptions from opening or running the
        /// query are not caught and reach the caller.
        /// </summary>
        private Result Execute(string query, IDictionary<string, object> parameters, Func<NpgsqlCommand, Result> run)
        {
            using (var connection = new NpgsqlConnection(_connectionString))
            using (var command = new NpgsqlCommand(query, connection))
            {
                // A null dictionary counts as no parameters.
                foreach (var parameter in parameters ?? new Dictionary<string, object>())
                {
                    // Keys work with or without a leading @, and a null value is sent as SQL NULL
                    // through DBNull.
                    command.Parameters.AddWithValue(parameter.Key.TrimStart('@'), parameter.Value ?? DBNull.Value);
                }
                connection.Open();
                return run(command);
            }
        }
    }

    /// <summary>
    /// Builds PostgreSQL queries; table and column names are quoted as written in the schema.
    /// </summary>
    public class PostgreSqlQueryBuilder : IQueryBuilder
    {
        public string SelectAllRecordsFromTable(string tableName, IEnumerable<string> whereColumns)
        {
            return "SELECT * FROM " + Quote(tableName) + Where(whereColumns);
        }

        public string UpdateRowInTable(string tableName, IEnumerable<string> setColumns, IEnumerable<string> whereColumns)
        {
            // A set column and a where column with the same name bind the same parameter, so they
            // can't carry different values.
            return "UPDATE " + Quote(tableName) + " SET " + string.Join(", ", setColumns.Select(c => Quote(c) + " = @" + c)) + Where(whereColumns);
        }

        public string AddToTable(string tableName, IEnumerable<string> columns)
        {
            // The columns are enumerated twice, once for the names and once for the placeholders,
            // in the same order.
            return "INSERT INTO " + Quote(tableName) + " (" + string.Join(", ", columns.Select(Quote)) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")";
        }

        private static string Where(IEnumerable<string> columns)
        {
            // With null or no where columns the clause is left out, so the SELECT returns every
            // row and the UPDATE changes every row.
            var list = (columns ?? Enumerable.Empty<string>()).ToList();
            return list.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", list.Select(c => Quote(c) + " = @" + c));
        }

        private static string Quote(string name)
        {
            // Embedded double quotes are doubled, so a"b becomes "a""b". Quoting also makes the
            // name case-sensitive in PostgreSQL.
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
