/*
 * Runs the installer's Main against a per-test app-data folder named through the environment
 * variable, then checks what Main loaded: the system settings, the database columns and the
 * log4net context properties. The constructor points the variable at a fresh GUID folder and
 * Dispose deletes that folder, so each test starts with no configuration.
 */
using System;
using System.IO;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Dashboards.SchedulerService.Installer;
using Xunit;

namespace SchedulerServiceInstaller.Tests
{
    public class ProgramTests : IDisposable
    {
        private readonly string appData = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));

        public ProgramTests()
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
        public void ServiceCommandLoadsTheConfigurationAndTheColumnsFirst()
        {
            var settings = new GlobalAppSettings();
            new SystemSettingsSerializer().Serialize(
                new SystemSettings { OrganizationName = "Org", InstallationFolder = "/opt/dashboards", SqlConfiguration = new SqlConfiguration { ServerType = DatabaseType.PostgreSQL } },
                settings.GetConfigFilePath(true) + ServerSetup.Configuration);
            // Cleared so that the column assertion proves Main loaded the columns itself.
            GlobalAppSettings.DBColumns = null;

            Program.Main(new[] { "stop" });

            Assert.Equal("Org", GlobalAppSettings.SystemSettings.OrganizationName);
            Assert.Equal("Key", GlobalAppSettings.DBColumns.DB_SystemSettings.Key);
            Assert.Equal("/opt/dashboards", log4net.GlobalContext.Properties["InstallationFolder"]);
            Assert.Equal(settings.GetAppDataFolderPath(), log4net.GlobalContext.Properties["AppDataPath"]);
            // The stop command is expected to leave the service reported as not installed.
            Assert.False(Program.IsServiceInstalled());
        }

        [Fact]
        public void InstallWithoutConfigurationPutsTheDefaultOneInPlace()
        {
            // With no arguments and no configuration, Main must write the default file, whose
            // organization is Dashboards.
            Program.Main(new string[0]);

            Assert.True(File.Exists(new GlobalAppSettings().GetConfigFilePath() + ServerSetup.Configuration));
            Assert.Equal("Dashboards", GlobalAppSettings.SystemSettings.OrganizationName);
        }
    }
}
