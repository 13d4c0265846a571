/*
 * Loads the stored system settings from the configuration folder and reads the application name
 * from the app settings. It opens the backup window only when both the settings and their SQL
 * configuration were found; otherwise it shows an error and exits.
 */
using System;
using System.Web.Configuration;
using System.Windows.Forms;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Database.Backup
{
    /// <summary>
    /// Program class for database backup.
    /// </summary>
    public static class ServerBackup
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            SystemSettingsSerializer serializer = new SystemSettingsSerializer();
            string configPath = new GlobalAppSettings().GetConfigFilePath(false, false);
            SystemSettings systemSettings = serializer.Deserialize(configPath + ServerSetup.Configuration, false);
            // Null when the key is absent; the window still opens, but CreateZipFile then does
            // nothing.
            string appName = WebConfigurationManager.AppSettings["ApplicationName"];
            if (systemSettings != null && systemSettings.SqlConfiguration != null)
            {
                // Set before the window runs, so logging during the backup can use the app data
                // folder as a context property.
                log4net.GlobalContext.Properties["AppDataPath"] = new GlobalAppSettings().GetAppDataFolderPath();
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);               
                Application.Run(new DatabaseBackup(systemSettings, appName));
            }
            else
            {
                MessageBox.Show("Database not found", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
    }
}
