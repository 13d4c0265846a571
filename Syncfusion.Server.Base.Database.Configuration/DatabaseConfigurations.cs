/*
 * Entry point of the credential editor. It loads the system settings and, when an AppData
 * Configuration copy exists, uses that copy instead. It decrypts the stored connection string and
 * runs the editor form for the configured database type, passing the AppData folder as the save
 * location. For Oracle, the decrypted string is split into master and client strings before the
 * form is built. MS SQL CE settings or a missing connection string end with a message and no
 * editor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using log4net;
using Microsoft.Win32;
namespace Syncfusion.Server.Base.Database.Configuration
{
    /// <summary>
    /// The program entry point.
    /// </summary>
    public static class DatabaseConfigurations
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            //Retrieve configuration setting details
            var systemSettingsSerializer = new SystemSettingsSerializer();
            // Supplies the configuration file path and the AppData folder path used below.
            var globalSettings = new GlobalAppSettings();
            var systemSetting = systemSettingsSerializer.Deserialize(globalSettings.GetConfigFilePath() + ServerSetup.Configuration);
            // Continues only when settings were read and hold a non-blank connection string;
            // otherwise the else branch just informs the user.
            if (systemSetting != null && systemSetting.SqlConfiguration != null &&
                !string.IsNullOrWhiteSpace(systemSetting.SqlConfiguration.ConnectionString))
            {
                string Foldername = systemSettingsSerializer.Deserialize(globalSettings.GetConfigFilePath() + ServerSetup.Configuration).InstallationFolder;
                // Sets the log4net global property AppDataPath so logging configuration can
                // resolve it.
                GlobalContext.Properties["AppDataPath"] = globalSettings.GetAppDataFolderPath();
                
                    string serverConnectionString = string.Empty;
                    string connectionStringMaster = string.Empty;
                    string connectionStringClient = string.Empty;
                    SystemSettings systemSettings = systemSetting;
                globalSettings.CheckAndGetAzureStorageSettings();
                TokenCryptography cryptography = new TokenCryptography();
                // The file is read a second time from the AppData Configuration folder, and the
                // form saves back to this folder, not to the path checked above. Without a copy
                // there, the settings read above are edited and saved to it.
                string rootDirectory = Path.GetFullPath(globalSettings.GetAppDataFolderPath() + @"\Configuration\");
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SystemSettings));
                    if (File.Exists(rootDirectory + ServerSetup.Configuration))
                    {
                        using (StreamReader reader = new StreamReader(rootDirectory + ServerSetup.Configuration))
                        {
                            systemSettings = (SystemSettings)xmlSerializer.Deserialize(reader);
                            reader.Close();
                        }
                    }
                // If the AppData copy is absent, systemSettings still holds the settings read
                // first, whose connection string was checked above.
                var serverType = systemSettings.SqlConfiguration.ServerType;

                // Stops before any decryption or form is created, because no editor exists for
                // this type.
                if (serverType == DatabaseType.MSSQLCE)
                {
                    MessageBox.Show("Unable to change the credentials for MS SQL CE database.", "ERROR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                    if (systemSettings != null)
                    {
                        // Decrypted with the same 128-bit key length that the editor forms use
                        // when saving.
                        string decrypted = cryptography.Decrypt(systemSettings.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128);

                        // The plain string is also stored in the shared Connection class, not only
                        // passed to the form.
                        Connection.ConnectionString = decrypted;
                        serverConnectionString = decrypted;
                    }
                    // Both calls must run before the first window is created, so they come before
                    // Application.Run.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // A type with no case here leaves Main without running any form.
                    switch (serverType)
                    {
                        case DatabaseType.MSSQLServer:
                            Application.Run(new DatabaseConfigurationMSSql(serverConnectionString, systemSettings, rootDirectory));
                            break;
                        case DatabaseType.MySQL:
                            Application.Run(new DatabaseConfigurationMySQL(serverConnectionString, systemSettings, rootDirectory));
                            break;
                        case DatabaseType.Oracle:

                            // The decrypted value has the form master:<a>current:<b>. Splitting on
                            // both markers with empty entries removed puts the master string at
                            // [0] and the client string at [1]. Example:
                            // master:DSN=X;UID=a;current:DSN=X;UID=b; gives DSN=X;UID=a; and
                            // DSN=X;UID=b;. A value lacking one part throws at index 1.
                            connectionStringMaster = cryptography.Decrypt(systemSettings.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128).Split(new[] { "master:", "current:" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            connectionStringClient = cryptography.Decrypt(systemSettings.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128).Split(new[] { "master:", "current:" }, StringSplitOptions.RemoveEmptyEntries)[1];
                            Application.Run(new DatabaseConfigurationOracle(serverConnectionString, connectionStringMaster, connectionStringClient, systemSettings, rootDirectory));
                            break;
                        case DatabaseType.PostgreSQL:
                            Application.Run(new DatabaseConfigurationPostgreSQL(serverConnectionString, systemSettings, rootDirectory));
                            break;                        
                    }
            }
            else
            {
                // Settings are read from another configuration path here only to name the
                // organization in the message.
                var systemSettings = systemSettingsSerializer.Deserialize(globalSettings.GetConfigFilePath(false, true) + ServerSetup.Configuration);
                MessageBox.Show("No database has been configured for the " + systemSettings.OrganizationName + " application.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
