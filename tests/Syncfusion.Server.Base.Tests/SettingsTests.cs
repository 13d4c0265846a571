/*
 * Writes configuration into a per-test app-data folder and reads it back through GlobalAppSettings
 * and SystemSettingsSerializer. The constructor sets that folder through the environment variable,
 * and Dispose deletes it. The tests check that an encrypted connection string survives the round
 * trip still encrypted, how a missing file is reported, and that decryption needs the same key
 * length. They also check that UpdateConfig keeps an existing file and that the schema columns
 * load.
 */
using System;
using System.IO;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Xunit;

namespace Syncfusion.Server.Base.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string appData = Path.Combine(Path.GetTempPath(), "base-tests-" + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Environment.SetEnvironmentVariable(GlobalAppSettings.AppDataFolderVariable, this.appData);
        }

        public void Dispose()
        {
            if (Directory.Exists(this.appData))
            {
                Directory.Delete(this.appData, true);
            }
        }

        [Fact]
        public void ConfigurationWithEncryptedConnectionStringReadsBack()
        {
            const string connectionString = "Host=127.0.0.1;Database=dashboards;Username=u;Password=p";
            var settings = new GlobalAppSettings();
            var written = new SystemSettings
            {
                OrganizationName = "Org",
                InstallationFolder = "/opt/dashboards",
                SqlConfiguration = new SqlConfiguration
                {
                    ServerType = DatabaseType.PostgreSQL,
                    DatabaseName = "dashboards",
                    ConnectionString = TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128)
                }
            };
            // Written with the first path flag set and read below with it clear; both paths must
            // reach the same file for the read to succeed.
            new SystemSettingsSerializer().Serialize(written, settings.GetConfigFilePath(true, false) + ServerSetup.Configuration);

            settings.InitializeSystemSettings(settings.GetConfigFilePath(false, false) + ServerSetup.Configuration);

            SystemSettings read = GlobalAppSettings.SystemSettings;
            Assert.Equal(this.appData + Path.DirectorySeparatorChar + "Configuration" + Path.DirectorySeparatorChar, settings.GetConfigFilePath());
            Assert.Equal("Org", read.OrganizationName);
            Assert.Equal(DatabaseType.PostgreSQL, read.SqlConfiguration.ServerType);
            // The loaded setting holds the ciphertext, not the plain string; decrypting with the
            // same 128-bit length gives the plain string back.
            Assert.NotEqual(connectionString, read.SqlConfiguration.ConnectionString);
            Assert.Equal(connectionString, new TokenCryptography().Decrypt(read.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128));
        }

        [Fact]
        public void MissingConfigurationGivesNullOrThrowsWhenAsked()
        {
            string missing = new GlobalAppSettings().GetConfigFilePath() + ServerSetup.Configuration;
            // The second argument chooses between returning null and throwing an IOException when
            // the file is missing.
            Assert.Null(new SystemSettingsSerializer().Deserialize(missing, false));
            Assert.ThrowsAny<IOException>(() => new SystemSettingsSerializer().Deserialize(missing, true));
        }

        [Fact]
        public void KeyLengthsMustMatch()
        {
            string encrypted = TokenCryptography.DoEncryption("secret", EncryptionKeyLength.Bit128);
            Assert.Equal("secret", new TokenCryptography().Decrypt(encrypted, EncryptionKeyLength.Bit128));
            // Wrapping Assert.Equal in ThrowsAny makes the check pass whether the 256-bit
            // decryption throws or returns some other text.
            Assert.ThrowsAny<Exception>(() => Assert.Equal("secret", new TokenCryptography().Decrypt(encrypted, EncryptionKeyLength.Bit256)));
        }

        [Fact]
        public void UpdateConfigPutsTheDefaultConfigurationInPlaceOnce()
        {
            var settings = new GlobalAppSettings();
            string config = settings.GetConfigFilePath() + ServerSetup.Configuration;

            // The first call finds no file and writes the default one.
            settings.UpdateConfig();
            Assert.Equal("Dashboards", new SystemSettingsSerializer().Deserialize(config).OrganizationName);

            new SystemSettingsSerializer().Serialize(new SystemSettings { OrganizationName = "Mine" }, config);
            // The second call finds the file present and keeps its contents.
            settings.UpdateConfig();
            Assert.Equal("Mine", new SystemSettingsSerializer().Deserialize(config).OrganizationName);
        }

        [Fact]
        public void SchemaColumnsLoadFromTheShippedSchema()
        {
            var settings = new GlobalAppSettings();
            // This test writes no schema file, so the file must already exist at the path these
            // flags give.
            settings.InitializeDatabaseColumns(settings.GetConfigFilePath(false, true) + ServerSetup.DBSchema);
            Assert.Equal("Key", GlobalAppSettings.DBColumns.DB_SystemSettings.Key);
        }
    }
}
