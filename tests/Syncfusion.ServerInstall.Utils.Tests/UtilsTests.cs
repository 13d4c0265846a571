/*
 * Checks two install probes. IIS.IISExPortNo and IIS.DomainName read an InstallInfo.xml under
 * Utilities/InstallInfoGenerator, three folders above the test assembly.
 * IISExpress.IsIISExInstalled reads an install path from the registry.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Syncfusion.ServerInstall.Utils.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ReadsTheSavedPortAndDomainOfTheLastIISNode()
        {
            string root = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(IIS).Assembly.Location)));
            string folder = Path.Combine(root, "Utilities", "InstallInfoGenerator");
            Directory.CreateDirectory(folder);
            try
            {
                // Before the file exists, the port reads as empty.
                Assert.Equal(string.Empty, IIS.IISExPortNo);
                File.WriteAllText(Path.Combine(folder, "InstallInfo.xml"), "<InstallInfo><IIS><IISEXPortNo>1</IISEXPortNo><DomainName>a</DomainName></IIS>" +
                    "<IIS><IISEXPortNo>\r\n 50125 </IISEXPortNo><DomainName>example.test</DomainName></IIS></InstallInfo>");
                // With two IIS nodes the last one wins, and the line break and spaces around the
                // value are trimmed.
                Assert.Equal("50125", IIS.IISExPortNo);
                Assert.Equal("example.test", IIS.DomainName);
            }
            finally
            {
                Directory.Delete(Path.Combine(root, "Utilities"), true);
            }
        }

        [Fact]
        public void IISExpressIsInstalledOnlyWhereItsInstallPathHoldsIISExpress()
        {
            // Mono keeps HKLM in the folder MONO_REGISTRY_PATH names.
            string store = Path.Combine(Path.GetTempPath(), "iisx-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
            try
            {
                // The check reports installed only once the registry InstallPath exists and the
                // folder it names holds iisexpress.exe.
                Assert.False(IISExpress.IsIISExInstalled);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\IISExpress\10.0"))
                {
                    key.SetValue("InstallPath", store);
                }

                Assert.False(IISExpress.IsIISExInstalled);
                File.WriteAllText(Path.Combine(store, "iisexpress.exe"), string.Empty);
                Assert.True(IISExpress.IsIISExInstalled);
            }
            finally
            {
                Directory.Delete(store, true);
            }
        }
    }
}
