namespace Syncfusion.Server.Base
{
    /// <summary>
    /// File names of the server's setup files.
    /// </summary>
    public static class ServerSetup
    {
        /// <summary>
        /// Gets or sets the file name of the configuration (the serialized <see cref="DataClasses.SystemSettings" />).
        /// </summary>
        public static string Configuration { get; set; } = "Config.xml";

        /// <summary>
        /// Gets or sets the file name of the schema (the serialized <see cref="DBColumns" />).
        /// </summary>
        public static string DBSchema { get; set; } = "DBSchema.xml";
    }
}
