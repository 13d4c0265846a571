/*
 * Stops a product's IIS Express site and its scheduler service during server setup. Main picks a
 * product from the running assembly's name and derives a site name and a scheduler installer path
 * from it. It clears the old log and then, only when IIS Express is reported installed, calls
 * StopServer to delete the site, end its IIS Express processes and then stop the scheduler. Every
 * failure is appended to StopIISExpress.log in the current directory rather than thrown.
 */
using Syncfusion.ServerInstall.Utils;
using System;
using System.IO;
using System.Management;
using System.Reflection;

namespace StopIISExpress
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string productType = string.Empty;
                string schedulerServiceInstallerFile = string.Empty;
                string productName = string.Empty;
                string serviceName = Assembly.GetExecutingAssembly().GetName().Name;
                // GetPathRoot keeps the trailing separator, for example "C:\", so the paths below
                // join straight onto it as "C:\Syncfusion\...".
                string driveLetter = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                // "Dashboard" is tested before "Report", so a name holding both picks
                // DashboardServer, and a name holding neither, such as "StopIISExpress", falls
                // through to UMS.
                productType = serviceName.Contains("Dashboard") ? "DashboardServer" : serviceName.Contains("Report") ? "ReportServer" : "UMS";
                if (productType.Equals("DashboardServer"))
                {
                    productName = "SyncfusionDashboardServer";
                    schedulerServiceInstallerFile = driveLetter + @"Syncfusion\Dashboard Server" + @"\SchedulerServiceInstaller\Syncfusion.Server.Base.Dashboards.SchedulerService.Installer.exe";
                }
                else if (productType.Equals("ReportServer"))
                {
                    productName = "SyncfusionReportServer";
                    schedulerServiceInstallerFile = driveLetter + @"Syncfusion\Report Server" + @"\SchedulerServiceInstaller\Syncfusion.Server.Base.Reports.SchedulerService.Installer.exe";
                }
                else
                {
                    productName = "SyncfusionUMS";
                    schedulerServiceInstallerFile = driveLetter + @"Syncfusion\UMS" + @"\SchedulerServiceInstaller\Syncfusion.Server.Base.UMS.SchedulerService.Installer.exe";
                }
                // Deleting the previous log means only this run's errors remain; if the delete
                // fails, the run carries on and new entries are appended to the old file.
                try
                {
                    if (File.Exists("StopIISExpress.log"))
                        File.Delete("StopIISExpress.log");
                }
                catch { }
                if (IISExpress.IsIISExInstalled)
                {
                    StopServer stopServer = new StopServer();
                    stopServer.StopIISExpress(productName);
                    stopServer.StopSchedulerService(schedulerServiceInstallerFile);
                }
            }
            catch (Exception ex)
            {
                // Each entry holds a timestamp, the exception message and a line of 65 asterisks
                // that separates it from the next entry.
                File.AppendAllText("StopIISExpress.log", "\r\n\r\n" + "Date Time : " + DateTime.Now.ToString() + "\r\n\r\n" + "Error Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
            }
        }

    }

    /// <summary>
    /// Its two methods are called in order by Main: the site is removed before the scheduler is
    /// stopped.
    /// </summary>
    internal class StopServer
    {
        public void StopIISExpress(string siteName)
        {
            try
            {
                // appcmd.exe is looked for under the PROGRAMFILES folder, so the site must have
                // been registered with that IIS Express copy.
                string command = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMFILES"), "IIS Express", "appcmd.exe");
                using (System.Diagnostics.Process process = new System.Diagnostics.Process()
                {
                    StartInfo =
                    {
                        FileName = @command,
                        Arguments = @"delete site " + siteName,
                        CreateNoWindow = true,
                    }
                })
                {
                    Directory.SetCurrentDirectory(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMFILES"), "IIS Express"));
                    // CreateNoWindow only takes effect when the shell is not used to start the
                    // process.
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    process.WaitForExit();
                }
                // Deleting the site leaves its running worker processes alive, so WMI is used to
                // find them and end them.
                ManagementClass mgmt = new ManagementClass("Win32_Process");
                foreach (ManagementObject instance in mgmt.GetInstances())
                {
                    try
                    {
                        // The match ignores case and needs both an "iisexpress" process name and
                        // the site name in its command line; a process whose CommandLine is null
                        // throws here, and that process is skipped by the empty catch.
                        if (instance["Name"].ToString().ToLower().Contains("iisexpress") && instance["CommandLine"].ToString().ToLower().Contains(siteName.ToLower()))
                        {
                            instance.Delete();
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText("StopIISExpress.log", "\r\n\r\n" + "Date Time : " + DateTime.Now.ToString() + "\r\n\r\n" + "Error Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
            }
        }

        public void StopSchedulerService(string schedulerService)
        {
            // A missing installer is silently ignored, so nothing is logged when the product's
            // scheduler is not installed.
            if (File.Exists(schedulerService))
            {
                try
                {
                    using (System.Diagnostics.Process stopPro = new System.Diagnostics.Process()
                    {
                        StartInfo =
                        {
                            FileName = schedulerService,
                            Arguments = @"stop",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle=System.Diagnostics.ProcessWindowStyle.Hidden
                        }
                    })
                    {
                        // WorkingDirectory is left empty, so the child inherits this process-wide
                        // current directory; it must be set before Start for the installer to run
                        // from its own folder.
                        Environment.CurrentDirectory = Path.GetDirectoryName(stopPro.StartInfo.FileName);
                        stopPro.Start();
                        stopPro.WaitForExit();
                    }
                }
                catch (Exception ex)
                {
                    File.AppendAllText("StopIISExpress.log", "\r\n\r\n" + "Date Time : " + DateTime.Now.ToString() + "\r\n\r\n" + "Error Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
    }
}
