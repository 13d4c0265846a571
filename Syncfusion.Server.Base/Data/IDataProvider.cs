using System.Collections.Generic;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// Runs queries on the server's database; the values are passed as parameters (@name).
    /// </summary>
    public interface IDataProvider
    {
        Result ExecuteReaderQuery(string query, IDictionary<string, object> parameters);

        Result ExecuteNonQuery(string query, IDictionary<string, object> parameters);

        Result ExecuteScalarQuery(string query, IDictionary<string, object> parameters);
    }

    /// <summary>
    /// Builds the SQL text of the queries, in the server database's dialect. Each value is a
    /// parameter named @ followed by its column name.
    /// </summary>
    public interface IQueryBuilder
    {
        string SelectAllRecordsFromTable(string tableName, IEnumerable<string> whereColumns);

        string UpdateRowInTable(string tableName, IEnumerable<string> setColumns, IEnumerable<string> whereColumns);

        string AddToTable(string tableName, IEnumerable<string> columns);
    }
}
