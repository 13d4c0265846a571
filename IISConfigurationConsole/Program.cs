/*
 * Configures IIS hosting for one of three server products; which one depends on the running
 * assembly's name, which also sets the install folder and the scheduler installer path. Main reads
 * the site name, port and host from the first command-line argument or from saved site details,
 * then asks GetSiteState whether the site exists. A stopped site is restarted. A missing site is
 * removed and recreated through IISConfig, and anonymous authentication is then enabled on it.
 * Afterwards the scheduler service installer runs, and the site URL may be opened in a browser.
 * Failures are appended to a log file in the current directory, which DeleteLogFiles clears at
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Samples;
using System.Windows.Forms;

namespace IISConfigurationConsole
{
    class Program
    {
        /// <summary>
        /// Product key ("DashboardServer", "ReportServer" or "UMS") set once at the top of Main and
        /// used for the rest of the run.
        /// </summary>
        public static string platform = string.Empty;
        static void Main(string[] args)
        {
            // Flags derived from args below; configureIIS stays true except in "changeconfigfile"
            // mode, and configureConfigFile is set only by "hostsubapplication" or
            // "changeconfigfile".
            bool hostSubapps = false;
            bool configureIIS = true;
            bool configureConfigFile = false;
            string portNumber = string.Empty;
            string siteName = string.Empty;
            bool invokedFromServerInstaller = false; 
            bool retainBindings = false;      
            string destinationFolder = string.Empty;
            string schedulerServiceInstallerFile = string.Empty;
            string serverName = string.Empty;
            string serviceName = string.Empty;
            string ipAddress = "localhost";
            Random random = new Random();
            IISConfig config = new IISConfig();
            string appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string platformName = (Assembly.GetExecutingAssembly().GetName().Name);
            string systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

            // "Dashboard" is tested before "Report", so an assembly name containing both maps to
            // DashboardServer; a name containing neither falls through to UMS.
            platform = platformName.Contains("Dashboard") ? "DashboardServer" : (platformName.Contains("Report") ? "ReportServer" : "UMS");
            string version = config.GetStudioVersion(platform);
            if (platform.Equals("DashboardServer"))
            {
                serviceName = "Dashboard Server";
                destinationFolder = systemDrive + "Syncfusion\\Dashboard Server";
                schedulerServiceInstallerFile = destinationFolder + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.Dashboards.SchedulerService.Installer.exe";
            }
            else if (platform.Equals("ReportServer"))
            {
                serviceName = "Report Server";
                destinationFolder = systemDrive + "Syncfusion\\Report Server";
                schedulerServiceInstallerFile = destinationFolder + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.Reports.SchedulerService.Installer.exe";
            }
            else
            {
                // Only the UMS product defaults its host to the machine name; the other two keep
                // "localhost" unless saved details or arguments override it.
                ipAddress = Environment.MachineName;
                serviceName = "User Management Server";
                destinationFolder = systemDrive + "Syncfusion\\UMS";
                schedulerServiceInstallerFile = destinationFolder + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.UMS.SchedulerService.Installer.exe";
            }
            try
            {
                DeleteLogFiles();
                // These two modes match only a single argument with exact, case-sensitive text,
                // while the other mode words are compared in lower case.
                invokedFromServerInstaller = (args.Length == 1 && args[0].Equals("CA_ConfigureIIS")) ? true : false;
                retainBindings = (args.Length == 1 && args[0].Equals("RetainBindings")) ? true : false;
                if (args.Length == 0 || args[0].ToLower().Equals("hostsubapplication") || invokedFromServerInstaller || retainBindings)
                {
                    siteName = string.IsNullOrEmpty(config.GetSiteDetails("IISSiteName").Trim()) ? "Syncfusion" + platform : config.GetSiteDetails("IISSiteName").Trim();
                    // TrimStart('0') turns a saved "0080" into "80"; if nothing remains (empty or
                    // all zeros), a random port from 4915 to 65534 is chosen, since Random.Next
                    // excludes its upper bound.
                    portNumber = string.IsNullOrEmpty(config.GetSiteDetails("IISPortNo").TrimStart('0').Trim()) ? random.Next(4915, 65535).ToString() : config.GetSiteDetails("IISPortNo").TrimStart('0').Trim();
                    ipAddress = string.IsNullOrEmpty(config.GetSiteDetails("DomainName").Trim()) ? ipAddress : config.GetSiteDetails("DomainName").Trim();
                }
                if (args.Length != 0 && args[0].ToLower().Equals("hostsubapplication"))
                {
                    hostSubapps = true;
                    configureConfigFile = true;
                }
                if (args.Length != 0 && args[0].ToLower().Equals("changeconfigfile"))
                {
                    configureIIS = false;
                    configureConfigFile = true;
                    siteName = config.GetSiteDetails("IISSiteName").Trim();
                }
                // Any other first argument counts as a positional call: args[1] is the port,
                // args[2] the site name and args[3] the host, so such a call needs at least four
                // arguments. Contains is used here rather than Equals, so arguments merely
                // containing a mode word are also excluded.
                if(args.Length != 0 && !invokedFromServerInstaller && !retainBindings && !(args[0].ToLower().Contains("hostsubapplication") || args[0].ToLower().Contains("changeconfigfile")))
                {
                    portNumber = args[1].TrimStart('0');
                    siteName = args[2];
                    ipAddress = args[3];
                }

                if (isIISInstalled())
                {
                    if (configureIIS)
                    {
                        // GetSiteState returns "Running" only if the site is started and bound to
                        // this port. A started site on another port therefore counts as "Not
                        // Configured" and is removed and recreated below.
                        string state = GetSiteState(siteName, portNumber);
                        if (state.Equals("Stopped"))
                        {
                            using (var serverManager = new ServerManager())
                            {
                                var existingSite = serverManager.Sites[siteName];
                                // The state is rechecked on a fresh ServerManager, so a site that
                                // changed state after GetSiteState is left alone. CommitChanges
                                // persists the start.
                                if (existingSite != null && existingSite.State == ObjectState.Stopped)
                                {
                                    existingSite.Start();
                                    serverManager.CommitChanges();
                                }
                            }
                        }
                        else if (!state.Equals("Running") && !retainBindings)
                        {
                            if (!hostSubapps)
                            {
                                if (IsWindows7())
                                {
                                    config.ASPIIS(); 
                                }
                                else
                                {
                                    config.ASPIISWindows8();
                                }
                                string[] ver = version.Split('.');
                                if (!platform.Equals("UMS") && int.Parse(ver[0]) == 1 && int.Parse(ver[1]) == 1 && int.Parse(ver[3]) <= 199)
                                {
                                    config.RemoveIISConfig("Syncfusion" + platform);
                                }
                                else                                    
                                    config.RemoveIISConfig(siteName); 
                            }
                            
                            // Site creation runs for no arguments, "install", sub-application
                            // hosting or an installer call; a positional call with another mode
                            // word only gets the ASP registration below.
                            if (args.Length == 0 || (args.Length != 0 && args[0].ToLower().Equals("install")) || hostSubapps || invokedFromServerInstaller)
                            {
                                if (!hostSubapps || invokedFromServerInstaller)
                                {
                                    config.CreateWebsiteInIIS(portNumber, destinationFolder, siteName, platform, ipAddress);
                                    // Restores the working directory to the executable's folder so
                                    // relative log paths resolve there again after site creation.
                                    Directory.SetCurrentDirectory(appDirectory);
                                    // IIS 10 to enable anonyomous authentication after creating the website
                                    EnableAnonymousAuthentication(siteName);
                                }
                                // A sub-application run from the command line configures only when
                                // the parent site is already hosted; the installer call and normal
                                // runs always configure.
                                if (!hostSubapps || invokedFromServerInstaller || (hostSubapps && config.IsServerSiteHosted(siteName)))//When user create sub application, the site should be deployed in IIS
                                {
                                    config.ConfigIIS(destinationFolder, hostSubapps, siteName, serviceName);
                                    // To enable directory browse
                                    if (platform.Equals("ReportServer"))
                                    {
                                        config.EnableDirectoryBrowse(siteName);
                                    }
                                }

                                // Writes the final site name, port and host back so the next run
                                // without arguments can read them as saved details.
                                IISConfig.UpdateXmlValues(siteName, portNumber, ipAddress);
                            }
                            if (!hostSubapps)
                                config.ReRegisterASPVersion();

                        }
                        // Runs whether or not the site was just created, and its errors are logged
                        // without stopping the rest of Main.
                        if (File.Exists(schedulerServiceInstallerFile))
                        {
                            try
                            {
                                using (Process ProcessObj = new Process())
                                {
                                    ProcessObj.StartInfo.FileName = schedulerServiceInstallerFile;
                                    ProcessObj.StartInfo.CreateNoWindow = true;
                                    ProcessObj.StartInfo.UseShellExecute = false;
                                    ProcessObj.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                    // Changes the process working directory to the installer's
                                    // folder, so every later relative log write in this run lands
                                    // there rather than beside this executable.
                                    Environment.CurrentDirectory = Path.GetDirectoryName(ProcessObj.StartInfo.FileName);
                                    ProcessObj.Start();
                                    // Blocks until the scheduler installer exits, so the browser
                                    // below opens only after it finishes.
                                    ProcessObj.WaitForExit();
                                }
                            }
                            catch (Exception ex)
                            {
                                // To handle the Install Issue
                                if (File.Exists("IISConfigurationConsole.log"))
                                {
                                    File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: RunSchedulerService \r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                                }
                                else
                                {
                                    File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: RunSchedulerService \r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                                }
                            }
                        }

                        // Retain-bindings mode skipped recreation, so the existing site is started
                        // here instead.
                        if (retainBindings)
                        {
                            StartIISSite(siteName);
                        }
                        if (args.Length == 0 || (args.Length != 0 && args[0].ToLower().Equals("install")) || retainBindings)
                        {
                            System.Diagnostics.Process.Start(new ProcessStartInfo("explorer.exe", "http://" + ipAddress + ":" + portNumber));
                        }

                    }
                    if (configureConfigFile)
                    {
                        // The config directory comes from args[1]; without it this mode does
                        // nothing.
                        if (args.Length > 1)
                        {
                            // Drops the argument's last character, then ensures one trailing
                            // backslash; for example "D:\Conf\" becomes "D:\Conf" and then
                            // "D:\Conf\" again.
                            string configDir = args[1].Remove(args[1].Length - 1);
                            if(!configDir.EndsWith("\\"))
                            {
                                configDir = configDir + "\\";
                            }
                            config.ChangeIISConfigFile(destinationFolder, configDir, serviceName, siteName);
                            // To enable directory browse
                            if (platform.Equals("ReportServer"))
                            {
                                config.EnableDirectoryBrowse(siteName);
                            }
                        }
                    }
                }
                else
                {
                    // The message box appears only for an interactive run with no arguments;
                    // scripted calls without IIS end silently.
                    if(args.Length == 0)
                        MessageBox.Show("Please install IIS to run the " + serviceName + ".", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                    
                }
            }
            catch (Exception ex)
            {
                // Any unhandled failure in Main ends up here; only the message is logged and the
                // process exits normally.
                if (File.Exists("IISConfigurationConsole.log"))
                {
                    File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
        /// <summary>
        /// Writes the anonymous authentication section at the site's location path in
        /// applicationHost.config: enabled, with the user name and password cleared, committed in
        /// one step. Errors are logged with the method name and not rethrown, so Main continues
        /// afterwards.
        /// </summary>
        private static void EnableAnonymousAuthentication(string siteName)
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    ConfigurationSection anonymousAuthenticationSection = serverManager.GetApplicationHostConfiguration().GetSection("system.webServer/security/authentication/anonymousAuthentication", siteName);
                    anonymousAuthenticationSection["enabled"] = true;
                    anonymousAuthenticationSection["userName"] = "";
                    anonymousAuthenticationSection["password"] = "";
                    serverManager.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                if (File.Exists("IISConfigurationConsole.log"))
                {
                    File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: EnableAnonymousAuthentication() \r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: EnableAnonymousAuthentication() \r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
        /// <summary>
        /// Removes both log files from the current directory at startup so each run's log holds
        /// only that run's entries; a failure to delete is itself logged.
        /// </summary>
        private static void DeleteLogFiles()
        {
            try
            {
                foreach (string file in new string[] { "IISConfigurationConsole", "IISConfigurationWindows" })
                {
                    if (File.Exists(file + ".log"))
                    {
                        File.Delete(file + ".log");
                    }
                }
            }
            catch (Exception ex)
            {
                if (File.Exists("IISConfigurationConsole.log"))
                {
                    File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
        #region Methods for IIS - Server Configuration
        /// <summary>
        ///  Detect whether IIS installed or not 
        /// </summary>
        /// <returns>True/False</returns>
        public static bool isIISInstalled()
        {
            string installationPath = string.Empty;
            // IIS counts as installed only when this key exists, its InstallPath value is
            // non-empty, and Microsoft.Web.Management.dll is in that folder; any missing piece
            // returns false.
            RegistryKey setupKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\INetStp");
            if (setupKey != null)
            {
                string currentVersion = (string)setupKey.GetValue("InstallPath");
                if (!string.IsNullOrEmpty(currentVersion))
                {
                    if (File.Exists(Path.Combine(currentVersion, "Microsoft.Web.Management.dll")))
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Detect whether installed OS is Windows7 or Windows 8
        /// </summary>
        /// <returns>True or False</returns>
        public static bool IsWindows7()
        {
            // Major 6 with minor 1 gives 6*100+1 = 601, the only value accepted; 6.2 gives 602 and
            // returns false.
            var majorVersion = Environment.OSVersion.Version.Major; // "Major" includes the OS family, i.e. 5, 6
            var minorVersion = Environment.OSVersion.Version.Minor; // "Minor" includes the OS version within the family, i.e. 1, 2

            // if this condition is TRUE - Windows 7 is installed on the machine. Else, OS is different.
            if (((majorVersion * 100) + minorVersion) == 601)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Method to get IIS Application states
        /// <summary>
        ///  Get the status of Application pool and web application
        /// </summary>
        /// <param name="siteName">Get Site Name from IISConfiguration.xml</param>
        /// <param name="portNumber">Get Port Number from IISConfiguration.xml</param>
        /// <remarks>
        /// If the IIS Site status is Running, we will not create new one, else will create it.
        /// </remarks>
        /// <returns>Site Status(Running or Stopped or Not Configured)</returns>
        public static string GetSiteState(string siteName, string portNumber)
        {
            // Throws FormatException for an empty or non-numeric port; when called from Main this
            // lands in Main's catch and ends the run.
            int buildPortNumber = int.Parse(portNumber);
            using (var manager = new ServerManager())
            {
                var site = manager.Sites.FirstOrDefault(s => s.Name == siteName);
                if (site != null)
                {
                    // Only Started and Stopped are handled; other states such as Starting or
                    // Stopping fall through to "Not Configured".
                    if (site.State.ToString() == "Started")
                    {
                        // Any one binding on the port is enough; the binding's IP address and host
                        // name are not compared.
                        foreach (var binding in site.Bindings)
                        {
                            if (binding.EndPoint.Port == buildPortNumber)
                                return "Running";
                        }
                    }
                    else if (site.State.ToString() == "Stopped")
                    {
                        return "Stopped";
                    }
                }
            }
            return "Not Configured";
        }

        /// <summary>
        /// To Start IIS Site
        /// </summary>
        /// <param name="siteName">Site Name</param>
        public static void StartIISSite(string siteName)
        {
            try
            {
                // This returns without committing; a site that is missing or already started is
                // left unchanged.
                using (ServerManager serverManager = new ServerManager())
                {
                    // Name matching here uses Equals, which is case-sensitive, as is the ==
                    // comparison in GetSiteState.
                    Site _site = serverManager.Sites.FirstOrDefault(s => s.Name.Equals(siteName));
                    if (_site != null && _site.State != ObjectState.Started)
                        _site.Start();
                }
            }
            catch (Exception ex)
            {
                // Errors while starting are logged with the method name and swallowed, so Main
                // carries on and still opens the browser.
                if (File.Exists("IISConfigurationConsole.log"))
                {
                    File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: StartIISSite() \r\nError Details: " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: StartIISSite() \r\nError Details: " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
        #endregion
    }
}
