using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Web.Administration;
using IISConfigurationConsole;

namespace Samples
{
    /// <summary>
    /// The IIS setup steps of the console: reads and writes InstallInfo.xml as the IIS Express
    /// console's IISExpressHelper does, and creates, configures and removes the product's site
    /// through Microsoft.Web.Administration. Errors of its own steps are written to
    /// IISConfigurationConsole.log in the current directory.
    /// </summary>
    class IISConfig
    {
        /// <summary>
        /// InstallInfo.xml lies under the folder two levels above the executable's folder.
        /// </summary>
        static string InstallInfoFile
        {
            get
            {
                string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(location)), "Utilities", "InstallInfoGenerator", "InstallInfo.xml");
            }
        }

        /// <summary>
        /// The site's web application folder; its sub-applications are folders inside it.
        /// </summary>
        static string WebFolder(string destinationFolder, string platform)
        {
            return Path.Combine(destinationFolder, platform + ".Web");
        }

        static void Log(string method, Exception error)
        {
            File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: " + method + "() \r\nError Details: " + error.Message + "\r\n\r\n" + new string('*', 65));
        }

        /// <summary>
        /// Runs a Windows tool hidden and waits for it; a tool that cannot start is logged.
        /// </summary>
        static void RunTool(string method, string fileName, string arguments)
        {
            try
            {
                Process process = new Process { StartInfo = { FileName = fileName, Arguments = arguments, CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden } };
                process.Start();
                process.WaitForExit();
            }
            catch (Exception error)
            {
                Log(method, error);
            }
        }

        /// <summary>
        /// The value of the child element named by configuration in the last /InstallInfo/IIS node;
        /// empty when the file or the element is missing.
        /// </summary>
        public string GetSiteDetails(string configuration)
        {
            string value = string.Empty;
            if (File.Exists(InstallInfoFile))
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(InstallInfoFile);
                    foreach (XmlNode node in document.SelectNodes("/InstallInfo/IIS"))
                        value = node[configuration].InnerText.Replace("\r\n", "").Trim();
                }
                catch (Exception error)
                {
                    Log("GetSiteDetails", error);
                }
            }
            return value;
        }

        /// <summary>
        /// The Version attribute of the last element named by platform in InstallInfo.xml.
        /// </summary>
        public string GetStudioVersion(string platform)
        {
            string version = string.Empty;
            if (File.Exists(InstallInfoFile))
            {
                try
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(InstallInfoFile);
                    foreach (XmlNode node in document.SelectNodes("//" + platform + "[@Version]"))
                        version = node.Attributes["Version"].Value;
                }
                catch (Exception error)
                {
                    Log("GetStudioVersion", error);
                }
            }
            return version;
        }

        /// <summary>
        /// Stores the site name, port and domain in every /InstallInfo/IIS node, so that later runs
        /// and the other tools reuse them; a missing element throws to the caller.
        /// </summary>
        public static void UpdateXmlValues(string siteName, string portNumber, string ipAddress)
        {
            if (File.Exists(InstallInfoFile))
            {
                XmlDocument document = new XmlDocument();
                document.Load(InstallInfoFile);
                foreach (XmlNode node in document.SelectNodes("/InstallInfo/IIS"))
                {
                    node["IISSiteName"].InnerText = siteName;
                    node["IISPortNo"].InnerText = portNumber;
                    node["DomainName"].InnerText = ipAddress;
                }
                document.Save(InstallInfoFile);
            }
        }

        /// <summary>
        /// Enables IIS with ASP.NET and Windows authentication on Windows 7.
        /// </summary>
        public void ASPIIS()
        {
            RunTool("ASPIIS", "dism.exe", "/online /enable-feature /featurename:IIS-WebServerRole /featurename:IIS-WebServer /featurename:IIS-ApplicationDevelopment /featurename:IIS-NetFxExtensibility /featurename:IIS-ISAPIExtensions /featurename:IIS-ISAPIFilter /featurename:IIS-ASPNET /featurename:IIS-WindowsAuthentication /featurename:IIS-ManagementConsole /norestart");
        }

        /// <summary>
        /// Enables IIS with ASP.NET 4.5 and Windows authentication on Windows 8 and later.
        /// </summary>
        public void ASPIISWindows8()
        {
            RunTool("ASPIISWindows8", "dism.exe", "/online /enable-feature /all /featurename:IIS-ASPNET45 /featurename:IIS-WindowsAuthentication /featurename:IIS-ManagementConsole /norestart");
        }

        /// <summary>
        /// Registers this framework's ASP.NET with IIS.
        /// </summary>
        public void ReRegisterASPVersion()
        {
            RunTool("ReRegisterASPVersion", Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "aspnet_regiis.exe"), "-i");
        }

        /// <summary>
        /// Removes the site, with its applications and bindings, and its application pool.
        /// </summary>
        public void RemoveIISConfig(string siteName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[siteName];
                if (site != null)
                    serverManager.Sites.Remove(site);
                ApplicationPool pool = serverManager.ApplicationPools[siteName];
                if (pool != null)
                    serverManager.ApplicationPools.Remove(pool);
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Creates the site with an http binding on the port for the host name, its root
        /// application serving the product's web folder in an ASP.NET 4 pool named after the site.
        /// </summary>
        public void CreateWebsiteInIIS(string portNumber, string destinationFolder, string siteName, string platform, string ipAddress)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                if (serverManager.ApplicationPools[siteName] == null)
                    serverManager.ApplicationPools.Add(siteName).ManagedRuntimeVersion = "v4.0";
                Site site = serverManager.Sites.Add(siteName, "http", "*:" + portNumber + ":" + ipAddress, WebFolder(destinationFolder, platform));
                site.Applications["/"].ApplicationPoolName = siteName;
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Whether the product's site exists in IIS.
        /// </summary>
        public bool IsServerSiteHosted(string siteName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                return serverManager.Sites[siteName] != null;
            }
        }

        /// <summary>
        /// Hosts the site's sub-applications (the service, API and Windows authentication ones; the
        /// user management server has no service) in an ASP.NET 4 pool named after the service. When
        /// hostSubapps is set the site already exists, and sub-applications it holds are replaced.
        /// </summary>
        public void ConfigIIS(string destinationFolder, bool hostSubapps, string siteName, string serviceName)
        {
            string[] subApplications = Program.platform.Equals("UMS") ? new[] { "WindowsAuthentication", "API" } : new[] { Program.platform.Replace("Server", "Service"), "WindowsAuthentication", "API" };
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[siteName];
                if (serverManager.ApplicationPools[serviceName] == null)
                    serverManager.ApplicationPools.Add(serviceName).ManagedRuntimeVersion = "v4.0";
                foreach (string subApplication in subApplications)
                {
                    SiteApplication application = site.Applications["/" + subApplication];
                    if (application != null)
                        site.Applications.Remove(application);
                    site.Applications.Add("/" + subApplication, Path.Combine(WebFolder(destinationFolder, Program.platform), subApplication)).ApplicationPoolName = serviceName;
                }
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Lets the site list its folders.
        /// </summary>
        public void EnableDirectoryBrowse(string siteName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                serverManager.GetApplicationHostConfiguration().GetSection("system.webServer/directoryBrowse", siteName)["enabled"] = true;
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Puts the web.config found in configDir into the site's web folder, replacing the one there.
        /// </summary>
        public void ChangeIISConfigFile(string destinationFolder, string configDir, string serviceName, string siteName)
        {
            try
            {
                File.Copy(Path.Combine(configDir, "web.config"), Path.Combine(WebFolder(destinationFolder, Program.platform), "web.config"), true);
            }
            catch (Exception error)
            {
                Log("ChangeIISConfigFile", error);
            }
        }
    }
}
