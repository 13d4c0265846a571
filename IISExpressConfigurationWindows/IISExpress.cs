/*
 * Starts the Windows Forms app that shows the ServerIISExpress form, and reads that form's install
 * settings from an InstallInfo.xml file located relative to the executable. Both readers build the
 * same file path, load the XML and return the last matching value, or an empty string when the
 * file is absent or nothing matches. Read errors are caught and written to a log file in the
 * working directory instead of being raised, so callers see only an empty or partial result.
 */
using System;
using System.IO;
/// <summary>
/// Specifies the IIS Express Windows Utility Namespace.
/// </summary>
namespace IISExpressConfigurationWindows
{
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Specifies the IIS Express Class.
    /// </summary>
    internal static class IISExpress
    {
        /// <summary>
        /// The main method of the IISExpress Winform Application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before the first window is created, so it has to precede
            // Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ServerIISExpress());
        }

        /// <summary>
        /// Get the site details configured in IIS Express.
        /// </summary>
        /// <param name="configuration">The required configuration node name.</param>
        /// <returns>Return the node value.</returns>
        public static string GetSiteDetails(string configuration)
        {
            var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Drops the last two folders from the executable's directory. For example, C:\A\B\C
            // becomes C:\A and the file is C:\A\Utilities\InstallInfoGenerator\InstallInfo.xml. If
            // the directory has fewer than two backslashes, LastIndexOf returns -1 and Remove
            // throws here, outside the try block.
            var utilitypath = assemblyLocation.Remove(assemblyLocation.LastIndexOf('\\'));
            utilitypath = utilitypath.Remove(utilitypath.LastIndexOf('\\'));
            utilitypath = Path.Combine(utilitypath, @"Utilities\InstallInfoGenerator\InstallInfo.xml");
            string returnValue = string.Empty;
            if (File.Exists(utilitypath))
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(utilitypath);
                    // Each match overwrites returnValue, so the last IIS node wins.
                    foreach (XmlNode cNode in xDoc.SelectNodes("/InstallInfo/IIS"))
                    {
                        // A missing child node makes the indexer return null, and the resulting
                        // exception goes to the log.
                        returnValue = cNode[configuration].InnerText.Replace("\r\n", "").Trim();
                    }
                }
                catch (Exception ex)
                {
                    // The log is resolved against the current working directory. Appended entries
                    // start with blank lines, and every entry ends with a row of 65 asterisks as a
                    // separator.
                    if (File.Exists(@"IISExpressConfigurationWindows.log"))
                    {
                        File.AppendAllText("IISExpressConfigurationWindows.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                    }
                    else
                    {
                        File.WriteAllText("IISExpressConfigurationWindows.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Get the studio version installed in the current machine.
        /// </summary>
        /// <param name="platform">The given platform name to get the studio version.</param>
        /// <returns>Return the version number.</returns>
        public static string GetStudioVersion(string platform)
        {
            var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var utilitypath = assemblyLocation.Remove(assemblyLocation.LastIndexOf('\\'));
            utilitypath = utilitypath.Remove(utilitypath.LastIndexOf('\\'));
            utilitypath = Path.Combine(utilitypath, @"Utilities\InstallInfoGenerator\InstallInfo.xml");
            string returnValue = string.Empty;
            if (File.Exists(utilitypath))
            {
                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(utilitypath);
                    // The platform name is concatenated into the XPath as-is and matches that
                    // element at any depth. A name that isn't a valid XPath step throws, and the
                    // catch below logs it.
                    foreach (XmlNode cNode in xDoc.SelectNodes("//" + platform + "[@Version]"))
                    {
                        // The [@Version] predicate guarantees the attribute exists, so this lookup
                        // is not null.
                        returnValue = cNode.Attributes["Version"].Value;
                    }
                }
                catch (Exception ex)
                {
                    if (File.Exists(@"IISExpressConfigurationWindows.log"))
                    {
                        File.AppendAllText("IISExpressConfigurationWindows.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                    }
                    else
                    {
                        File.WriteAllText("IISExpressConfigurationWindows.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                    }
                }
            }

            // The result stays empty when the file is absent or no element matches.
            return returnValue;
        }
    }
}
