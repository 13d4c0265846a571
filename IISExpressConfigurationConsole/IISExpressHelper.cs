/*
 * Helpers for a console that manages an IIS Express setup. They probe a site over HTTP, launch a
 * scheduler executable, check whether a process with a given name is running, find the newest
 * applicationhost config under the temp iisexpress folder, and read or write IIS settings in an
 * InstallInfo.xml two folders above the assembly's folder. GetSiteDetails and UpdateXmlValues
 * derive that path the same way and work on the same /InstallInfo/IIS nodes, so a value written
 * under IISEXPortNo or DomainName can be read back by passing that element name. Failures are
 * either logged to relative-path files or turned into a false or empty result.
 */
#region Housekeeping
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System;
using System.Xml;

#endregion
namespace IISExpressConfigurationConsole
{
    #region Utility class
    class IISExpressHelper
    {
        #region Public Static Methods
        #region Check Site Alive
        public static bool IsSiteAlive(string DomainName, string portNumber)
        {
            try
            {
                // The URL has no path, only host and port. A response that GetResponse returns
                // counts as alive, while an error status, a timeout or an unreachable host throws
                // and lands in the catch as false.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + DomainName + ":" + portNumber);
                // The timeout is in milliseconds.
                request.Timeout = 2000; // Wait for two seconds
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            #region Declaration
            catch (Exception)
            {
                return false;
            }
            #endregion
        }
        #endregion
        #region Start Scheduler service
        public static void StartSchedulerService(string destinationPath, string schedulerService)
        {
            // A missing executable makes this a silent no-op.
            if (File.Exists(schedulerService))
            {
                try
                {
                    using (Process p = new Process { StartInfo = { FileName = schedulerService, CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden } })
                    {
                        //Changing Current Directory
                        System.Environment.CurrentDirectory = Path.GetDirectoryName(p.StartInfo.FileName);
                        // CurrentDirectory was set to the executable's folder above and is not
                        // restored, so later relative paths such as the log file resolve there;
                        // WaitForExit then blocks until the scheduler exits.
                        p.Start();
                        p.WaitForExit();
                    }

                }
                catch (Exception exception)
                {
                    File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
                }
            }
        }
        #endregion
        #region Checking which service is running in background
        public static bool IsSchedulerServiceRunning(string serviceName)
        {
            bool isServiceRunning = false;
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    // ProcessName carries no file extension and Equals is ordinal and
                    // case-sensitive, so a name passed with ".exe" or in a different case never
                    // matches.
                    if (process.ProcessName.Equals(serviceName))
                    {
                        isServiceRunning = true;
                        break;
                    }
                }
            }
            #region Declaration
            catch (Exception exception)
            {
                File.AppendAllText("IISExpressConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now + "\r\n\r\nError Details : " + exception.Message + "\r\n\r\n" + new string('*', 65));
            }
            #endregion
            // This stays false when enumerating processes failed.
            return isServiceRunning;
        }
        #endregion
        #region Get Config Variable
        public static string GetConfigFile()
        {
            // An absent folder makes Directory.GetFiles throw, and nothing here catches that.
            var filePath = Path.GetTempPath() + "iisexpress\\";
            var lastWriteTime = new DateTime();
            string fileName = string.Empty;

            foreach (string file in Directory.GetFiles(filePath, "*.config"))
            {
                // This is a case-sensitive substring test on the full path, not just the file
                // name.
                if (file.Contains("applicationhost"))
                {
                    // grab the file info
                    FileInfo fileInfo = new FileInfo(file);
                    // get the last write time on the file. You can also use the fileInfo.CreationTime
                    var lastTime = fileInfo.LastWriteTime;
                    // lastWriteTime starts at DateTime.MinValue, so the first match always wins at
                    // first; on equal times the file seen earlier is kept.
                    if (lastTime > lastWriteTime)
                    {
                        fileName = file;
                        lastWriteTime = lastTime;
                    }
                }
            }

            // Only the file name is returned. With no match fileName is empty, Split yields a
            // single empty element, and the result is an empty string.
            var filename = fileName.Split('\\');
            return filename[(filename.Length - 1)];
        }
        #endregion
        #region Get Site Details
        public string GetSiteDetails(string configuration)
        {
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), folderPath;

            // For example, with the assembly in C:\App\bin\Debug the two Removes give C:\App\bin
            // and then C:\App, so the file read is
            // C:\App\Utilities\InstallInfoGenerator\InstallInfo.xml; fewer than two backslashes
            // makes Remove(-1) throw.
            folderPath = location.Remove(location.LastIndexOf('\\'));
            folderPath = folderPath.Remove(folderPath.LastIndexOf('\\'));

            folderPath = Path.Combine(folderPath, "Utilities\\InstallInfoGenerator\\InstallInfo.xml");
            string value = string.Empty;
            if (File.Exists(folderPath))
            {
                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(folderPath);
                    foreach (XmlNode node in xmldoc.SelectNodes("/InstallInfo/IIS"))
                    {
                        // With several IIS nodes the last one wins. A missing child element makes
                        // node[configuration] null, which throws and is logged below.
                        value = node[configuration].InnerText.Replace("\r\n", "").Trim();
                    }
                }
                catch (Exception exception)
                {
                    // The log file is created on first error and appended to afterwards.
                    if (File.Exists("IISConfigurationConsole.log"))
                        File.AppendAllText("IISConfigurationConsole.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: GetStudioVersion() \r\nError Details: " + exception.Message + "\r\n\r\n" + new String('*', 65));
                    else
                        File.WriteAllText("IISConfigurationConsole.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nMethod: GetStudioVersion() \r\nError Details: " + exception.Message + "\r\n\r\n" + new String('*', 65));
                }
            }
            // The result is empty when the file is absent or reading failed.
            return value;
        }
        #endregion
        #region Update value to xml file
        public static void UpdateXmlValues(string portNumber, string DomainName)
        {
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), folderPath;

            folderPath = location.Remove(location.LastIndexOf('\\'));
            folderPath = folderPath.Remove(folderPath.LastIndexOf('\\'));

            folderPath = Path.Combine(folderPath, "Utilities\\InstallInfoGenerator\\InstallInfo.xml");

            // A missing file is a no-op, but unlike GetSiteDetails any load or save error
            // propagates to the caller.
            if (File.Exists(folderPath))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(folderPath);

                foreach (XmlNode node in xmldoc.SelectNodes("/InstallInfo/IIS"))
                {
                    // Every IIS node gets the same values. A missing element throws before Save,
                    // leaving the file unchanged.
                    node["IISEXPortNo"].InnerText = portNumber;
                    node["DomainName"].InnerText = DomainName;
                }
                xmldoc.Save(folderPath);
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
