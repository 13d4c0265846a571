using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// The external database user directory: its connection (the password encrypted), where its
    /// users are, and whether imported users start active; kept as XML in the system settings table.
    /// </summary>
    public class DbSettings
    {
        public DatabaseConfiguration Connection { get; set; }

        public ImportUserQuerySchema Schema { get; set; }

        public string ActiveStatus { get; set; }
    }
}
