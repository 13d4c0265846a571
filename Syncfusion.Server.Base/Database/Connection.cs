namespace Syncfusion.Server.Base.Database
{
    /// <summary>
    /// The decrypted connection string of the product's database, once a program has read it.
    /// </summary>
    public static class Connection
    {
        public static string ConnectionString { get; set; }
    }
}
