/*
 * Starts the Windows Forms application and offers static helpers that read an XML install-info
 * file found two folders above the executable's folder, check the registry for an IIS install, and
 * ask IIS for a site's port. GetSiteDetails and GetStudioVersion build the same file path and
 * return an empty string when the file is missing or reading fails. Only GetStudioVersion records
 * the failure, in a log file in the current working directory. The helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.Administration;

namespace IISConfigurationWindows
{
    static class IIS
    {

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ServerIIS());
        }
	    /// <summary>
	    /// Method to get the site details.
	    /// </summary>
	    /// <param name="configuration"></param>
	    /// <returns></returns>
        public static string GetSiteDetails(string configuration)
        {
            string executingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Drops the last two folders from the executable's folder, so C:\App\bin\Release
            // becomes C:\App; if either path has no backslash, LastIndexOf gives -1 and Remove
            // throws.
            string rootDir = executingDirectory.Remove(executingDirectory.LastIndexOf('\\'));
            rootDir = rootDir.Remove(rootDir.LastIndexOf('\\'));
            string xmlFilePath = Path.Combine(rootDir, @"Utilities\InstallInfoGenerator\InstallInfo.xml");
            string returnValue = string.Empty;

            if (File.Exists(xmlFilePath))
            {
                try
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(xmlFilePath);
                    // Each IIS node overwrites returnValue, so the last one wins; if a node lacks
                    // the requested child element the indexer yields null, and the exception is
                    // swallowed, leaving any earlier node's value or the empty string.
                    foreach (XmlNode siteNode in xmlDoc.SelectNodes(@"/InstallInfo/IIS"))
                    {
                        returnValue = siteNode[configuration].InnerText.Replace("\r\n", "").Trim();

                    }
                }
                catch (Exception)
                { }
            }
            return returnValue;
        }

        public static bool isIISInstalled()
        {
            // IIS counts as installed only when this key exists, has a non-empty InstallPath, and
            // that folder holds Microsoft.Web.Management.dll.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\INetStp"))
            {
                if (key != null)
                {
                    string value = (string)key.GetValue("InstallPath");
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (File.Exists(Path.Combine(value, "Microsoft.Web.Management.dll")))
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Method to get running site port
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public static int GetRunningSitePort(string siteName)
        {
            int port = 0;
            using (ServerManager serverManager = new ServerManager())
            {
                // The name match is exact and case-sensitive; an unknown site leaves the port at
                // 0.
                Site site = serverManager.Sites.FirstOrDefault(s => s.Name == siteName);
                if (site != null)
                {
                    // Compares the state's enum name, so a stopped or stopping site also returns
                    // 0.
                    if (site.State.ToString() == "Started")
                    {

                        // Each binding overwrites the port, so with several bindings the last
                        // one's port is returned.
                        foreach (Microsoft.Web.Administration.Binding binding in site.Bindings)
                        {
                            port = binding.EndPoint.Port;
                        }
                    }
                }
            }
            return port;
        }
	    /// <summary>
	    /// Method to get the studio version
	    /// </summary>
	    /// <param name="platform"></param>
	    /// <returns></returns>
	    public static string GetStudioVersion(string platform)
	    {
        string executingDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        string rootDir = executingDirectory.Remove(executingDirectory.LastIndexOf('\\'));
        rootDir = rootDir.Remove(rootDir.LastIndexOf('\\'));
        string xmlFilePath = Path.Combine(rootDir, @"Utilities\InstallInfoGenerator\InstallInfo.xml");

        string returnValue = string.Empty;
        if (File.Exists(xmlFilePath))
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(xmlFilePath);
                // The platform text becomes an element name in the XPath, matching such elements
                // at any depth that carry a Version attribute; the last match wins.
                foreach (XmlNode platformNode in xmlDoc.SelectNodes("//" + platform + "[@Version]"))
                {
                    returnValue = platformNode.Attributes["Version"].Value;
                }
            }
            catch (Exception error)
            {
                // The relative name resolves against the current working directory; the first
                // error creates the file, later ones append after blank lines, and each entry ends
                // with a row of 65 asterisks.
                if(File.Exists("IISConfigurationWindows.log.log"))
                {
                    File.AppendAllText("IISConfigurationWindows.log.log", "\r\n\r\nDate Time : " + System.DateTime.Now.ToString() + "\r\n\r\nError Details : " + error.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationWindows.log.log", "Date Time : " + System.DateTime.Now.ToString() + "\r\n\r\nError Details : " + error.Message + "\r\n\r\n" + new string('*', 65));
                }
                
            }
        }
        return returnValue;
    }
    }
}
