using System.IO;
using Microsoft.Win32;

namespace Syncfusion.ServerInstall.Utils
{
    /// <summary>
    /// What is known of the machine's IIS Express.
    /// </summary>
    public static class IISExpress
    {
        /// <summary>
        /// Gets a value indicating whether IIS Express is installed: a version under
        /// HKLM\SOFTWARE\Microsoft\IISExpress whose InstallPath holds iisexpress.exe.
        /// </summary>
        public static bool IsIISExInstalled
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\IISExpress"))
                {
                    if (key != null)
                    {
                        foreach (string version in key.GetSubKeyNames())
                        {
                            using (RegistryKey versionKey = key.OpenSubKey(version))
                            {
                                string installPath = versionKey == null ? null : versionKey.GetValue("InstallPath") as string;
                                if (!string.IsNullOrEmpty(installPath) && File.Exists(Path.Combine(installPath, "iisexpress.exe")))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
        }
    }
}
