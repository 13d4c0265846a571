/*
 * Sets up and starts an IIS Express site for one of three server products, chosen from the
 * executable's assembly name. Main fills in product-specific site, service and folder names, then
 * takes the port and host from stored settings or from the arguments. It makes sure the scheduler
 * service runs, and if the site does not answer it edits the per-user applicationhost.config,
 * rebuilds the site and its sub-applications through appcmd.exe, saves the port and host, and
 * starts iisexpress.exe. Errors are appended to a relative log file rather than thrown, and
 * DeleteLogFiles clears old logs before any work starts.
 */
#region Housekeeping
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Syncfusion.ServerInstall.Utils;
using IISExpress = Syncfusion.ServerInstall.Utils.IISExpress;
#endregion
namespace IISExpressConfigurationConsole
{
    /// <summary>
    /// Console entry point; it sets up an IIS Express site for the product that the assembly name
    /// selects, then starts it.
    /// </summary>
    class Program
    {
        #region Private Instance Variable
        /// <summary>
        /// Set when the single argument "CA_ConfigureIISExpress" is passed; it suppresses message
        /// boxes and browser launch.
        /// </summary>
        private static bool isCustomActionCall;
        #endregion

        #region Main
        /// <summary>
        /// Reads three argument shapes: none uses stored settings; the single
        /// "CA_ConfigureIISExpress" runs silently with stored settings; otherwise args[1] is the
        /// port and an args[0] of "install" also opens the browser. Every failure is logged, so
        /// Main returns normally either way.
        /// </summary>
        static void Main(string[] args)
        {
            // The match is exact and case-sensitive, and only a lone argument counts, so
            // "ca_configureiisexpress", or the marker followed by a port, is treated as an
            // ordinary run.
            if (args.Length.Equals(1) && args[0].Equals("CA_ConfigureIISExpress"))
            {
                isCustomActionCall = true;
            }

            bool acceptAllCertificates = false;

            #region DeclareReferences


            // Nothing in Main changes this flag, so the launch block below runs on every path that
            // reaches it.
            bool launchSite = true;
            string schedulerServicepath = string.Empty;
            string productName = string.Empty;
            // Stays "localhost" for the dashboard and report products unless a stored domain
            // replaces it; for UMS the machine name replaces it first.
            string localhost = "localhost";
            // The port is kept as text throughout: it is pasted into appcmd bindings and the
            // browser URL and is never parsed as a number here.
            string iisExpPortNo = string.Empty;
            string drive = string.Empty;
            string webAppName = string.Empty;
            string backGroundServiceName = string.Empty;
            // Left empty for UMS, which has no service sub-application; only the non-UMS paths
            // below use it.
            string serviceName = string.Empty;
            string siteName = string.Empty;
            string productType = string.Empty;

            bool isSchedulerServiceRunning = false;

            // This is the per-user IIS Express config under Documents; its absence below means IIS
            // Express has never run for this user.
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "IISExpress\\config\\applicationhost.config");
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);


            // iisexpress.exe and appcmd.exe are looked up under this variable, so the bitness of
            // the running process decides which Program Files folder is checked.
            string programFilesPath = Environment.GetEnvironmentVariable("PROGRAMFILES");
            string iisExpPath = Path.Combine(programFilesPath, "IIS Express", "iisexpress.exe");
            string appcmdPath = Path.Combine(programFilesPath, "IIS Express", "appcmd.exe");
            // GetPathRoot of the system folder yields a root with its trailing backslash, such as
            // C:\, so the product folder text is appended without adding a separator.
            string systemDrive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

            string currentExecutingAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;

            // The product is chosen from the executable's own assembly name, so renaming the
            // assembly changes which site gets configured.
            productType = currentExecutingAssemblyName.Contains("Dashboard") ? "DashboardServer" : 
                          currentExecutingAssemblyName.Contains("Report") ? "ReportServer" : "UMS";

            #endregion

            // Used only when no port is stored; a fresh port is drawn on each such run until
            // UpdateXmlValues saves one.
            var random = new Random();

            var IISExpObject = new IISExpressHelper();

            #region If else

            // Each branch fills the same set of names; "drive" ends up as the product's full
            // install folder, and the scheduler installer path is built from it.
            if (productType.Equals("DashboardServer"))
            {
                siteName = "SyncfusionDashboardServer";
                backGroundServiceName = "Syncfusion.Server.Base.Dashboards.SchedulerService";
                serviceName = "DashboardService";
                webAppName = "DashboardServer.Web";
                productName = "Dashboard Server";
                drive = systemDrive + "Syncfusion\\Dashboard Server";
                schedulerServicepath = drive + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.Dashboards.SchedulerService.Installer.exe";
            }
            else if (productType.Equals("ReportServer"))
            {
                siteName = "SyncfusionReportServer";
                backGroundServiceName = "Syncfusion.Server.Base.Reports.SchedulerService";
                serviceName = "ReportService";
                webAppName = "ReportServer.Web";
                productName = "Report Server";
                drive = systemDrive + "Syncfusion\\Report Server";
                schedulerServicepath = drive + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.Reports.SchedulerService.Installer.exe";
            }
            else
            {
                // The UMS branch sets no serviceName, which later makes the site get one binding
                // and one sub-application fewer.
                siteName = "SyncfusionUMS";
                backGroundServiceName = "Syncfusion.Server.Base.UMS.SchedulerService";
                webAppName = "UMS.Web";
                productName = "User Management Server";
                drive = systemDrive + "Syncfusion\\UMS";
                schedulerServicepath = drive + "\\SchedulerServiceInstaller\\Syncfusion.Server.Base.UMS.SchedulerService.Installer.exe";
                // acceptAllCertificates is always false, so for UMS the host becomes the machine
                // name unless InstallInfo supplies a domain.
                if (!acceptAllCertificates)
                    localhost = Environment.MachineName;

            }
            #endregion

            try
            {
                // Runs first, while the working directory is still the start-up one, so the
                // console log holds only this run's entries.
                DeleteLogFiles();
                // When IIS Express is reported missing, or its executable is absent, the only
                // response is a message box, and even that is skipped during the custom action.
                if (IISExpress.IsIISExInstalled)
                {
                    if (File.Exists(iisExpPath))
                    {
                        // With no arguments, or during the custom action, the port and host come
                        // from stored settings; a random port in 4915..65534 is used when none is
                        // stored.
                        if (args.Length == 0 || isCustomActionCall)
                        {
                            iisExpPortNo = string.IsNullOrEmpty(IIS.IISExPortNo) ? random.Next(4915, 65535).ToString() : IIS.IISExPortNo;
                            // A stored domain name overrides both the default host and the UMS
                            // machine name.
                            localhost = string.IsNullOrEmpty(IIS.DomainName) ? localhost : IIS.DomainName;
                        }

                        // Outside the custom action, args[1] supplies the port with leading zeros
                        // stripped; a single non-custom-action argument makes args[1] throw, and
                        // the outer catch logs it.
                        if (string.IsNullOrEmpty(iisExpPortNo) && !isCustomActionCall)
                        {
                            // Only leading zeros are trimmed: "08080" becomes "8080", while "0000"
                            // becomes an empty port.
                            iisExpPortNo = args[1].TrimStart(new char[] { '0' });
                        }

                        if (launchSite)
                        {
                            isSchedulerServiceRunning = IISExpressHelper.IsSchedulerServiceRunning(backGroundServiceName);
                            // Host and port are passed as the strings built above, so an empty
                            // port string reaches this check unchanged.
                            var isAlive = IISExpressHelper.IsSiteAlive(localhost, iisExpPortNo);
                            // The scheduler is started before the site so that it is running even
                            // when the site is already alive.
                            if (!isSchedulerServiceRunning)
                            {
                                // The installer path and install folder are handed over so the
                                // helper can start the service when it is not running.
                                IISExpressHelper.StartSchedulerService(drive, schedulerServicepath);
                            }

                            // An alive site is left untouched and only opened in the browser
                            // below.
                            if (!isAlive)
                            {
                                if (!File.Exists(filePath))
                                {
                                    // A first run of iisexpress.exe creates the per-user
                                    // applicationhost.config; the 10-second wait gives it time to
                                    // write the file before appcmd edits it, and that run is then
                                    // ended rather than left serving the default site.
                                    using (var firstRun = new Process { StartInfo = { FileName = iisExpPath, CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden } })
                                    {
                                        firstRun.Start();

                                        Thread.Sleep(new TimeSpan(0, 0, 10));
                                        // HasExited is checked first because calling Kill on a
                                        // process that has already exited throws.
                                        if (!firstRun.HasExited)
                                            firstRun.Kill();
                                    }
                                    // The first run also creates a default WebSite1, which is
                                    // deleted here, presumably so its binding does not clash.
                                    var appcmd = new Process { StartInfo = { FileName = appcmdPath, Arguments = "delete site WebSite1", CreateNoWindow = true } };
                                    // From here on the working directory is the IIS Express
                                    // folder, so every later relative log write lands there, not
                                    // where DeleteLogFiles looked.
                                    Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                    appcmd.StartInfo.UseShellExecute = false;
                                    // Redirecting stderr requires UseShellExecute to be false,
                                    // which is why it is set just before.
                                    appcmd.StartInfo.RedirectStandardError = true;
                                    appcmd.Start();
                                    appcmd.WaitForExit();

                                    // Reading stderr only after WaitForExit can stall if appcmd
                                    // writes more than the pipe buffer holds.
                                    var error = appcmd.StandardError.ReadToEnd();
                                    // Only standard error is examined; the exit code is not read,
                                    // so success is judged by stderr being empty.
                                    if (!string.IsNullOrEmpty(error))
                                    {
                                        File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Deleting default website.\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                    }

                                }

                                // Any failure while editing the config or running appcmd is logged
                                // here, and Main then returns without opening the browser.
                                try
                                {
                                    // Checked again because the first run may not have produced
                                    // the file within the wait.
                                    if (File.Exists(filePath))
                                    {
                                        // The config is edited as plain text with regular
                                        // expressions, not parsed as XML.
                                        string text = File.ReadAllText(filePath);
                                        // Points applicationDefaults at IISExpressAppPool and
                                        // unlocks anonymous and Windows authentication, so the
                                        // site's own web.config can set them.
                                        text = Regex.Replace(text, "<applicationDefaults applicationPool=*.*? />", "<applicationDefaults applicationPool=\"IISExpressAppPool\" />", RegexOptions.IgnoreCase);
                                        // These patterns match only the exact attribute text and
                                        // spacing; a section written any other way is left
                                        // unchanged without notice.
                                        text = Regex.Replace(text, "<section name=\"anonymousAuthentication\" overrideModeDefault=\"Deny\" />", "<section name=\"anonymousAuthentication\" overrideModeDefault=\"Allow\" />", RegexOptions.IgnoreCase);
                                        text = Regex.Replace(text, "<section name=\"windowsAuthentication\" overrideModeDefault=\"Deny\" />", "<section name=\"windowsAuthentication\" overrideModeDefault=\"Allow\" />", RegexOptions.IgnoreCase);

                                        // The pool is inserted only once, just before
                                        // applicationPoolDefaults, so repeated runs do not add
                                        // duplicate pool entries.
                                        if (!text.Contains("add name=\"IISExpressAppPool\""))
                                        {
                                            // The pattern has no special characters, so it works
                                            // as a literal text match, and the pool entry goes in
                                            // front of every occurrence found.
                                            text = Regex.Replace(text, "<applicationPoolDefaults managedRuntimeLoader", "<add name=\"IISExpressAppPool\" managedRuntimeVersion=\"v4.0\" managedPipelineMode=\"Integrated\" CLRConfigFile=\"%IIS_BIN%\\config\\templates\\PersonalWebServer\\aspnet.config\" autoStart=\"true\" />\r\n<applicationPoolDefaults managedRuntimeLoader", RegexOptions.IgnoreCase);
                                        }

                                        // The config is saved before any appcmd call, so the
                                        // changes above are in place when the site is re-added.
                                        File.WriteAllText(filePath, text);

                                        // If appcmd.exe is missing, no site is created, yet the
                                        // port is still saved and iisexpress.exe is still started
                                        // below.
                                        if (File.Exists(appcmdPath))
                                        {
                                            var appcmd = new Process();
                                            appcmd.StartInfo.FileName = appcmdPath;
                                            // Removing any existing site of the same name first
                                            // lets the add below take the current port and host;
                                            // an error when no site exists is just logged.
                                            appcmd.StartInfo.Arguments = "delete site " + siteName;
                                            appcmd.StartInfo.CreateNoWindow = true;
                                            Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                            appcmd.StartInfo.UseShellExecute = false;
                                            appcmd.StartInfo.RedirectStandardError = true;
                                            appcmd.Start();
                                            appcmd.WaitForExit();

                                            var error = appcmd.StandardError.ReadToEnd();
                                            if (!string.IsNullOrEmpty(error))
                                            {
                                                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Deleting existing site.\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                            }

                                            // The site root is the web application folder under
                                            // the install folder, with the service, API and
                                            // WindowsAuthentication applications as its
                                            // subfolders.
                                            var folderPath = Path.Combine(drive, webAppName);
                                            // For UMS serviceName is empty, so this path equals
                                            // the root folder, but only the non-UMS branch uses
                                            // it.
                                            var subFolderPath = Path.Combine(folderPath, serviceName);
                                            var apiSubFolderPath = Path.Combine(folderPath, "API");
                                            var apiNegotiateSubFolderPath = Path.Combine(folderPath, "WindowsAuthentication");

                                            //while adding default application we add the root application as main.
                                            var siteConfig = productType.Equals("UMS") ? "add site /name:" + siteName + " /bindings:http/:" + iisExpPortNo + ":" + localhost + ",http/:" + iisExpPortNo + ":" + localhost + "/WindowsAuthentication,http/:" + iisExpPortNo + ":" + localhost + "/API" : 
                                                                                         "add site /name:" + siteName + " /bindings:http/:" + iisExpPortNo + ":" + localhost + ",http/:" + iisExpPortNo + ":" + localhost + "/" + serviceName + ",http/:" + iisExpPortNo + ":" + localhost + "/WindowsAuthentication,http/:" + iisExpPortNo + ":" + localhost + "/API";

                                            // With port 8080 and host localhost, the report
                                            // product gets "add site /name:SyncfusionReportServer
                                            // /bindings:http/:8080:localhost,http/:8080:localhost/ReportService,http/:8080:localhost/WindowsAuthentication,http/:8080:localhost/API"
                                            // plus the physical path.
                                            appcmd = new Process();
                                            appcmd.StartInfo.FileName = appcmdPath;
                                            // The physical path is quoted because the install
                                            // folders contain spaces, such as "Report Server".
                                            appcmd.StartInfo.Arguments = siteConfig + " /physicalPath:\"" + folderPath + "\"";
                                            appcmd.StartInfo.CreateNoWindow = true;
                                            Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                            appcmd.StartInfo.RedirectStandardError = true;
                                            appcmd.StartInfo.UseShellExecute = false;
                                            appcmd.Start();
                                            appcmd.WaitForExit();

                                            error = appcmd.StandardError.ReadToEnd();
                                            if (!string.IsNullOrEmpty(error))
                                            {
                                                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Adding main application " + siteName + ".\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                            }

                                            // Only the dashboard and report products get the
                                            // service sub-application; UMS skips it.
                                            if (!productType.Equals("UMS"))
                                            {
                                                appcmd = new Process();
                                                appcmd.StartInfo.FileName = appcmdPath;
                                                // Sub-applications use Clr4IntegratedAppPool, while
                                                // the root uses the defaults rewritten above.
                                                appcmd.StartInfo.Arguments = "add app /site.name:" + siteName + " /path:/" + serviceName + " /physicalPath:\""+ subFolderPath + "\" /applicationPool:\"Clr4IntegratedAppPool\"";
                                                appcmd.StartInfo.CreateNoWindow = true;
                                                Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                                appcmd.StartInfo.UseShellExecute = false;
                                                appcmd.StartInfo.RedirectStandardError = true;
                                                appcmd.Start();
                                                appcmd.WaitForExit();

                                                error = appcmd.StandardError.ReadToEnd();
                                                if (!string.IsNullOrEmpty(error))
                                                {
                                                    File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Adding sub application " + serviceName + ".\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                                }
                                            }

                                            // The API sub-application is added for all three
                                            // products.
                                            appcmd = new Process();
                                            appcmd.StartInfo.FileName = appcmdPath;
                                            appcmd.StartInfo.Arguments = "add app /site.name:" + siteName + " /path:/API /physicalPath:\"" + apiSubFolderPath + "\" /applicationPool:\"Clr4IntegratedAppPool\"";
                                            appcmd.StartInfo.CreateNoWindow = true;
                                            Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                            appcmd.StartInfo.UseShellExecute = false;
                                            appcmd.StartInfo.RedirectStandardError = true;
                                            appcmd.Start();
                                            appcmd.WaitForExit();

                                            error = appcmd.StandardError.ReadToEnd();
                                            if (!string.IsNullOrEmpty(error))
                                            {
                                                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Adding sub application API.\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                            }

                                            // This application's folder relies on the
                                            // windowsAuthentication section having been set to
                                            // Allow earlier in the config.
                                            appcmd = new Process();
                                            appcmd.StartInfo.FileName = appcmdPath;
                                            appcmd.StartInfo.Arguments = "add app /site.name:" + siteName + " /path:/WindowsAuthentication /physicalPath:\"" + apiNegotiateSubFolderPath + "\" /applicationPool:\"Clr4IntegratedAppPool\"";
                                            appcmd.StartInfo.CreateNoWindow = true;
                                            Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                            appcmd.StartInfo.UseShellExecute = false;
                                            appcmd.StartInfo.RedirectStandardError = true;
                                            appcmd.Start();
                                            appcmd.WaitForExit();

                                            error = appcmd.StandardError.ReadToEnd();
                                            if (!string.IsNullOrEmpty(error))
                                            {
                                                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: Adding sub application WindowsAuthentication.\r\nError: " + error + "\r\n\r\n" + new string('*', 65));
                                            }
                                        }

                                        // The chosen port and host are saved before the site
                                        // starts, so a later run without arguments reuses them.
                                        IISExpressHelper.UpdateXmlValues(iisExpPortNo, localhost);

                                        // A failure to start IIS Express is logged here without
                                        // leaving the outer block, so the browser may still be
                                        // opened.
                                        try
                                        {
                                            // IIS Express is started without being waited on, so
                                            // it stays running after this console exits.
                                            var siteRun = new Process { StartInfo = { FileName = iisExpPath, Arguments = "/site:" + siteName } };
                                            Directory.SetCurrentDirectory(programFilesPath + "\\IIS Express");
                                            siteRun.StartInfo.CreateNoWindow = true;
                                            siteRun.StartInfo.UseShellExecute = false;
                                            siteRun.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                            siteRun.Start();
                                        }
                                        catch (Exception exception)
                                        {
                                            File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
                                        }

                                        // The browser is opened only for interactive runs, meaning
                                        // no arguments or a first argument of "install"; it may
                                        // open before IIS Express has finished starting.
                                        if ((args.Length == 0 || (args.Length != 0 && (args[0].ToLower().Equals("install")))) && !isCustomActionCall)
                                            Process.Start(new ProcessStartInfo("explorer.exe", "http://" + localhost + ":" + iisExpPortNo));
                                    }
                                    else
                                    {
                                        // A still-missing config means nothing was changed on this
                                        // run; the entry names the expected path.
                                        File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details: File does not exist : " + filePath + "\r\n\r\n" + new string('*', 65));
                                    }
                                    // This returns after configuring, so the browser launch below
                                    // is reached only when the site was already alive.
                                    return;
                                }
                                catch (Exception exception)
                                {
                                    // Ends the run after logging, so neither the site start nor
                                    // the browser launch happens.
                                    File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
                                    return;
                                }
                            }
                            if ((args.Length == 0 || (args.Length != 0 && (args[0].ToLower().Equals("install")))) && !isCustomActionCall)
                                Process.Start(new ProcessStartInfo("explorer.exe", "http://" + localhost + ":" + iisExpPortNo));
                        }
                    }
                    else if (!File.Exists(iisExpPath) && !isCustomActionCall)
                        MessageBox.Show("Please install IIS Express to run the " + productName + ".", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
                else if (!isCustomActionCall)
                    MessageBox.Show("Please install IIS Express to run the " + productName + ".", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);


            }
            catch (Exception exception)
            {
                // Catches errors raised outside the inner configuration block, such as from the
                // scheduler and site checks, and the process still exits normally.
                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
            }
        }

        #endregion

        #region Delete Log files
        /// <summary>
        /// Function to Delete Log file
        /// </summary>
        private static void DeleteLogFiles()
        {
            // Clears both the console log and the Windows configuration log, so each run starts
            // with neither file present.
            try
            {
                // The log files are relative to the current directory, which is the working
                // directory at startup, before any directory change.
                string[] fileNames = { "IISExpressConfigurationConsole", "IISExpressConfigurationWindows" };

                // Each base name gets ".log" appended, giving IISExpressConfigurationConsole.log
                // and IISExpressConfigurationWindows.log.
                foreach (var fileName in fileNames)
                {
                    if (File.Exists(fileName + ".log"))
                    {
                        File.Delete(fileName + ".log");
                    }
                }
            }
            catch (Exception exception)
            {
                // If a log file cannot be deleted, for example because it is locked, the error is
                // appended to the console log, which may be that same undeleted file.
                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
            }
        }
        #endregion

    }
}
