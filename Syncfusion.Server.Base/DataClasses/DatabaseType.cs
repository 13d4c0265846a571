namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The database server that holds the product's data.
    /// </summary>
    public enum DatabaseType
    {
        MSSQLServer,
        MSSQLCE,
        MySQL,
        Oracle,
        PostgreSQL
    }
}
