/*
 * Tests for the database backup utility. Each test gets its own temporary folder, which the
 * constructor creates and names as the app data folder through an environment variable, and which
 * Dispose deletes. Most tests first write a serialized configuration with an encrypted connection
 * string through WriteConfiguration. They then run the entry point, build the backup window, or
 * call CreateZipFile directly inside MessageBoxes.Run. Each test reads the result of
 * MessageBoxes.Run as the texts shown, in order. The zip is expected in a Backup folder beside the
 * app data folder, and the log in its Logs folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Database;
using Syncfusion.Server.Base.Database.Backup;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Xunit;

namespace DatabaseBackup.Tests
{
    public class DatabaseBackupTests : IDisposable
    {
        private const string AppName = "Dashboard Server";

        /// <summary>
        /// A new GUID for each instance keeps every test's files apart, since xUnit builds a new
        /// instance of the class for each test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "backup-tests-" + Guid.NewGuid().ToString("N"));

        private readonly string appData;

        public DatabaseBackupTests()
        {
            this.appData = Path.Combine(this.root, "appdata");
            Directory.CreateDirectory(this.appData);
            // The variable is process-wide, so every GlobalAppSettings that the code under test
            // creates resolves to this test's folder.
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, this.appData);
        }

        public void Dispose()
        {
            // Closing the log first, or its closing would make the folder again.
            log4net.LogManager.ResetConfiguration();
            // The recursive delete removes the app data folder and the Backup folder that sits
            // beside it under root.
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void MainOpensTheWindowForTheConfiguredDatabase()
        {
            this.WriteConfiguration(DatabaseType.PostgreSQL, "Host=127.0.0.1");

            // Only a configuration file exists here, so exactly one text is expected: that of the
            // PostgreSQL backup window, including its note.
            var shown = MessageBoxes.Run(ServerBackup.Main);

            string window = Assert.Single(shown);
            Assert.StartsWith("Org - Backup Resources: Backup Resources - Utility | This utility allows you to get a backup of the Dashboard Server resources. | Backup Resources | Note:", window);
            Assert.Contains("To backup PostgreSQL database", window);
        }

        [Fact]
        public void MainWithoutConfigurationShowsDatabaseNotFound()
        {
            // No configuration was written into this test's folder, so the entry point shows only
            // this error.
            var shown = MessageBoxes.Run(ServerBackup.Main);

            Assert.Equal(new[] { "ERROR: Database not found" }, shown);
        }

        [Fact]
        public void WindowForMsSqlBacksUpTheDatabaseToo()
        {
            var form = new Syncfusion.Server.Base.Database.Backup.DatabaseBackup(this.WriteConfiguration(DatabaseType.MSSQLServer, "Server=127.0.0.1"), AppName);

            Assert.Equal("Org - Backup Resources and Database", form.Text);
            Assert.Equal("Backup Resources and Database", form.Button1.Text);
            // For SQL Server the window backs up the database itself, so the note label is left
            // out of the form's controls.
            Assert.DoesNotContain(form.NoteLabel, form.Controls.Cast<object>());
        }

        [Fact]
        public void BackupButtonZipsTheAppDataFolder()
        {
            var form = new Syncfusion.Server.Base.Database.Backup.DatabaseBackup(this.WriteConfiguration(DatabaseType.MySQL, "DSN=dashboards"), AppName);
            File.WriteAllText(Path.Combine(this.appData, "item.txt"), "item");

            // The click handler is called directly, with no message loop, so any message boxes it
            // shows are captured by the wrapper.
            var shown = MessageBoxes.Run(() => form.Button1Click(form.Button1, EventArgs.Empty));

            Assert.StartsWith("Backup Created: Backup of resources successful. To backup database, follow the procedure given in https://dev.mysql.com", shown[0]);
            string zip = Assert.Single(Directory.GetFiles(Path.Combine(this.root, "Backup"), AppName + " Backup_*.zip"));
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                var entries = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                Assert.Contains("item.txt", entries);
                // The zip holds the app data folder's content, including the configuration written
                // under Configuration. Entry names are compared with forward slashes because they
                // may contain backslashes.
                Assert.Contains("Configuration/" + ServerSetup.Configuration, entries);
            }

            string log = Assert.Single(Directory.GetFiles(Path.Combine(this.appData, "Logs")));
            Assert.Contains("Creating backup of MySQL database", File.ReadAllText(log));
        }

        [Fact]
        public void MsSqlBackupShowsTheServerErrorAfterTheZip()
        {
            // This points at port 1 on the local host with a two-second connect timeout, so the
            // SQL Server step fails quickly.
            const string connectionString = "Data Source=127.0.0.1,1;Initial Catalog=dashboards;User ID=sa;Password=p;Connect Timeout=2";
            SystemSettings settings = this.WriteConfiguration(DatabaseType.MSSQLServer, connectionString);

            bool result = true;

            var shown = MessageBoxes.Run(() => result = Syncfusion.Server.Base.Database.Backup.DatabaseBackup.CreateZipFile(new GlobalAppSettings().GetAppDataFolderPath(), settings, AppName));

            Assert.False(result);
            // CreateZipFile is expected to decrypt the stored connection string into
            // Connection.ConnectionString before it connects.
            Assert.Equal(connectionString, Connection.ConnectionString);
            Assert.StartsWith("ERROR: ", Assert.Single(shown));
            // The zip is made even though the database step then fails, and the log records no
            // success.
            Assert.Single(Directory.GetFiles(Path.Combine(this.root, "Backup"), "*.zip"));
            Assert.DoesNotContain("successful", File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(this.appData, "Logs")))));
        }

        [Fact]
        public void EmptyApplicationNameGivesFalse()
        {
            SystemSettings settings = this.WriteConfiguration(DatabaseType.MySQL, "DSN=dashboards");

            // An empty application name gives false before any Backup folder is made; this call is
            // not wrapped, so it is expected to show nothing.
            Assert.False(Syncfusion.Server.Base.Database.Backup.DatabaseBackup.CreateZipFile(this.appData, settings, string.Empty));
            Assert.False(Directory.Exists(Path.Combine(this.root, "Backup")));
        }

        [Fact]
        public void MissingFolderIsReported()
        {
            SystemSettings settings = this.WriteConfiguration(DatabaseType.MySQL, "DSN=dashboards");
            bool result = true;

            // A folder that does not exist is expected to give false and exactly one error box.
            var shown = MessageBoxes.Run(() => result = Syncfusion.Server.Base.Database.Backup.DatabaseBackup.CreateZipFile(Path.Combine(this.root, "missing") + "/", settings, AppName));

            Assert.False(result);
            Assert.StartsWith("ERROR: Could not find", Assert.Single(shown));
        }

        private SystemSettings WriteConfiguration(DatabaseType type, string connectionString)
        {
            // The connection string is stored encrypted with 128-bit token encryption, as the code
            // under test expects to read it. The returned settings keep this encrypted form.
            var settings = new SystemSettings
            {
                OrganizationName = "Org",
                SqlConfiguration = new SqlConfiguration { ServerType = type, ConnectionString = TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128) }
            };
            // The settings are written where the code under test looks for its configuration,
            // inside the app data folder that the constructor set.
            new SystemSettingsSerializer().Serialize(settings, new GlobalAppSettings().GetConfigFilePath(true) + ServerSetup.Configuration);
            return settings;
        }
    }
}
