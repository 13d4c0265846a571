/*
 * Installs, starts, stops or uninstalls the scheduler Windows service from the command line. It
 * first reads the system settings file to give log4net its InstallationFolder and AppDataPath
 * context properties, then prepares database columns and the configuration. The first argument
 * then picks the action, with no argument meaning install. Every action calls IsServiceInstalled
 * first, which refreshes the shared Service controller that the later status checks and Start or
 * Stop calls use.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using log4net;
using System.Configuration;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base;

namespace Syncfusion.Server.Base.Dashboards.SchedulerService.Installer
{
    public class Program
    {
        /// <summary>
        /// Passed to the installer as a bare file name, both for install and for the /u uninstall.
        /// </summary>
        private const string ServiceExeFile = "Syncfusion.Server.Base.Dashboards.SchedulerService.exe";

        /// <summary>
        /// Replaced on every IsServiceInstalled call, so its Status reflects the service as of the
        /// latest check.
        /// </summary>
        public static System.ServiceProcess.ServiceController Service { get; set; }

        public static void Main(string[] args)
        {
            GlobalAppSettings settings = new GlobalAppSettings();
            SystemSettingsSerializer systemSerializer = new SystemSettingsSerializer();
            string configPath = settings.GetConfigFilePath(true, false) + ServerSetup.Configuration;
            SystemSettings systemSettings = systemSerializer.Deserialize(configPath, false);
            SystemSettings defaultSystemSettings;
            // A missing settings object or a blank InstallationFolder falls back to the settings
            // file at the other config location.
            if (systemSettings != null && !string.IsNullOrWhiteSpace(systemSettings.InstallationFolder))
            {
                GlobalContext.Properties["InstallationFolder"] = systemSettings.InstallationFolder;
            }
            else
            {
                defaultSystemSettings = systemSerializer.Deserialize(settings.GetConfigFilePath(false, true) + ServerSetup.Configuration, false);
                GlobalContext.Properties["InstallationFolder"] = defaultSystemSettings.InstallationFolder;
            }
            GlobalContext.Properties["AppDataPath"] = new GlobalAppSettings().GetAppDataFolderPath();
            // The schema path is built from the executable's folder plus the
            // SystemConfigurationPath app setting, so that setting must end where DBSchema can be
            // appended.
            settings.InitializeDatabaseColumns(AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["SystemConfigurationPath"] + ServerSetup.DBSchema);
            settings.UpdateConfig();

            settings.InitializeSystemSettings(settings.GetConfigFilePath(false, false) + ServerSetup.Configuration);
            // Arguments are compared in lower case, so "Stop" acts as "stop"; no argument, or
            // "install", takes the install branch below.
            if (args.Length != 0 && args[0].ToLower() != "install")
            {
                // When the service is not installed, any non-install argument does nothing and
                // prints nothing.
                if (IsServiceInstalled())
                {
                    switch (args[0].ToLower())
                    {

                        case "stop":
                            {
                                if (IsServiceInstalled())
                                {
                                    // A service in any other state, such as a pending one, is left
                                    // alone with no message.
                                    if (Service.Status == ServiceControllerStatus.Running)
                                    {
                                        Service.Stop();
                                        // WaitForStatus has no timeout here, so this blocks until
                                        // the service reports Stopped.
                                        Service.WaitForStatus(ServiceControllerStatus.Stopped);
                                        Console.WriteLine("Service has been stopped successfully");
                                    }
                                    else if (Service.Status == ServiceControllerStatus.Stopped)
                                    {
                                        Console.WriteLine("Service has been stopped already");
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("No service has been found on the specified name");
                                }
                                break;
                            }
                        // Only a stopped service is started, and nothing is printed on success.
                        case "start":
                            {
                                if (IsServiceInstalled())
                                {
                                    if (Service.Status == ServiceControllerStatus.Stopped)
                                    {
                                        Service.Start();
                                        Service.WaitForStatus(ServiceControllerStatus.Running);
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("No service has been found on the specified name");
                                }
                                break;
                            }
                        // Any other argument, for example "uninstall" or "remove", uninstalls the
                        // service.
                        default:
                            {
                                if (IsServiceInstalled())
                                {
                                    ManagedInstallerClass.InstallHelper(new[] { @"/u", ServiceExeFile });
                                    Console.WriteLine("Service has been uninstalled successfully");
                                }
                                else
                                {
                                    Console.WriteLine("No service has been found on the specified name");
                                }
                                break;
                            }
                    }
                }
            }
            else
            {
                try
                {
                    // IsServiceInstalled always runs first in this condition, so Service is set
                    // before either branch uses it.
                    if (IsServiceInstalled() && Service.Status == ServiceControllerStatus.Stopped)
                    {
                        Service.Start();
                        Service.WaitForStatus(ServiceControllerStatus.Running);
                    }
                    else
                    {
                        // Reached when the service is missing or installed but not stopped; after
                        // installing, Start uses the controller created before the install.
                        ManagedInstallerClass.InstallHelper(new[] { ServiceExeFile });
                        Service.Start();
                    }
                }
                catch (Exception ex)
                {
                    // Install and start failures are only printed and are not rethrown.
                    Console.WriteLine(ex.Message);
                }
            }
        }

        public static bool IsServiceInstalled()
        {
            try
            {
                Service = new ServiceController(SchedulerService.GetSchedulerServiceName());
                // Reading ServiceName makes the controller look the service up, which throws when
                // no service has that name; the catch turns that into false.
                return string.IsNullOrEmpty(Service.ServiceName) == false;
            }
            catch
            {
                return false;
            }
        }
    }
}
