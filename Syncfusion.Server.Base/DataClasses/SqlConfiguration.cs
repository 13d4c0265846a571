namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The database part of the configuration.
    /// </summary>
    public partial class SqlConfiguration
    {
        /// <summary>
        /// Gets or sets the connection string, encrypted with <see cref="Encryption.TokenCryptography.DoEncryption" />.
        /// </summary>
        public string ConnectionString { get; set; }

        public DatabaseType ServerType { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        public string DatabaseName { get; set; }
    }
}
