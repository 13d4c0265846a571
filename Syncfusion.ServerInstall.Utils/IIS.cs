using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Syncfusion.ServerInstall.Utils
{
    /// <summary>
    /// The site details saved in the install's InstallInfo.xml.
    /// </summary>
    public static class IIS
    {
        /// <summary>
        /// Gets the saved IIS Express port number, or an empty string when none is saved.
        /// </summary>
        public static string IISExPortNo
        {
            get { return GetSiteDetails("IISEXPortNo"); }
        }

        /// <summary>
        /// Gets the saved domain name, or an empty string when none is saved.
        /// </summary>
        public static string DomainName
        {
            get { return GetSiteDetails("DomainName"); }
        }

        /// <summary>
        /// Reads the named child of the /InstallInfo/IIS nodes in Utilities\InstallInfoGenerator\InstallInfo.xml,
        /// two folders above the program's folder; the last node wins, and a missing file or element gives an empty string.
        /// </summary>
        private static string GetSiteDetails(string configuration)
        {
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string folderPath = Path.GetDirectoryName(Path.GetDirectoryName(location));
            folderPath = Path.Combine(folderPath, "Utilities", "InstallInfoGenerator", "InstallInfo.xml");
            string value = string.Empty;
            if (File.Exists(folderPath))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(folderPath);
                    foreach (XmlNode node in xmlDoc.SelectNodes("/InstallInfo/IIS"))
                    {
                        value = node[configuration].InnerText.Replace("\r\n", "").Trim();
                    }
                }
                catch (Exception)
                {
                }
            }

            return value;
        }
    }
}
