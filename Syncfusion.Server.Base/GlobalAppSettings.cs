using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The settings every program shares: where the app data folder and the configuration are, and
    /// the settings and schema columns loaded from them.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>
        /// The environment variable that points every program at the app data folder.
        /// </summary>
        public const string AppDataFolderVariable = "DASHBOARDS_APPDATA";

        /// <summary>The file of the Azure Blob storage settings in the configuration folder.</summary>
        public const string AzureBlobSettingsFile = "AzureBlobSettings.xml";

        public static SystemSettings SystemSettings { get; set; }

        public static DBColumns DBColumns { get; set; }

        public static AzureBlobSettings AzureBlob { get; set; }

        /// <summary>
        /// Gets the app data folder (configuration, uploaded items, logs), ending in a separator:
        /// the folder named by DASHBOARDS_APPDATA, else "Dashboards" in the user's local application data.
        /// </summary>
        /// <returns>The folder path.</returns>
        public string GetAppDataFolderPath()
        {
            string folder = Environment.GetEnvironmentVariable(AppDataFolderVariable);
            if (string.IsNullOrWhiteSpace(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dashboards");
            }

            return folder.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Gets the folder of the configuration file, ending in a separator.
        /// </summary>
        /// <param name="createFolder">True creates the configuration folder in the app data folder when it is missing.</param>
        /// <param name="isDefault">True gives the default configuration shipped beside the program (its SystemConfigurationPath app setting); false the Configuration folder in the app data folder.</param>
        /// <returns>The folder path.</returns>
        public string GetConfigFilePath(bool createFolder = false, bool isDefault = false)
        {
            if (isDefault)
            {
                return AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["SystemConfigurationPath"];
            }

            string folder = this.GetAppDataFolderPath() + "Configuration" + Path.DirectorySeparatorChar;
            if (createFolder)
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }

        /// <summary>
        /// Loads the configuration file into <see cref="SystemSettings" />.
        /// </summary>
        /// <param name="configFilePath">The configuration file.</param>
        public void InitializeSystemSettings(string configFilePath)
        {
            SystemSettings = new SystemSettingsSerializer().Deserialize(configFilePath);
            LoadDatabaseSettings();
        }

        /// <summary>
        /// Loads the schema file into <see cref="DBColumns" />.
        /// </summary>
        /// <param name="schemaFilePath">The schema file.</param>
        public void InitializeDatabaseColumns(string schemaFilePath)
        {
            using (var reader = new StreamReader(schemaFilePath))
            {
                DBColumns = (DBColumns)new XmlSerializer(typeof(DBColumns)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Puts the default configuration in the app data folder when no configuration is there yet.
        /// </summary>
        public void UpdateConfig()
        {
            string configFile = this.GetConfigFilePath(true) + ServerSetup.Configuration;
            string defaultFile = this.GetConfigFilePath(false, true) + ServerSetup.Configuration;
            if (!File.Exists(configFile) && File.Exists(defaultFile))
            {
                File.Copy(defaultFile, configFile);
            }
        }

        /// <summary>
        /// Loads <see cref="AzureBlob" /> from the configuration folder when Azure blob storage is
        /// configured there; it stays null otherwise.
        /// </summary>
        public void CheckAndGetAzureStorageSettings()
        {
            string path = this.GetConfigFilePath() + AzureBlobSettingsFile;
            if (File.Exists(path))
            {
                using (var reader = new StreamReader(path))
                {
                    AzureBlob = (AzureBlobSettings)new XmlSerializer(typeof(AzureBlobSettings)).Deserialize(reader);
                }
            }
        }
    }
}
