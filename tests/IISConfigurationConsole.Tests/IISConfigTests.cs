/*
 * Exercises the IIS console's IISConfig and Program against an applicationHost.xml file in a fresh
 * temporary folder, whose path is set in IIS_CONFIG_FILE. That folder is also the working
 * directory. The constructor sets up the folder, the current directory, the variable and
 * Program.platform. Dispose restores the directory and deletes the folder. Tests either build the
 * site through CreateSite or write a one-site file with WriteSite. They then check the results
 * through ServerManager, Program.GetSiteState, the IISConfig queries and the log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Web.Administration;
using Samples;
using Xunit;

namespace IISConfigurationConsole.Tests
{
    public class IISConfigTests : IDisposable
    {
        // Holds the IIS stand-in's file, the install folder and the working directory (the log).
        readonly string folder = Path.Combine(Path.GetTempPath(), "iis-console-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so that Dispose can leave the folder before deleting it.
        /// </summary>
        readonly string previousDirectory = Directory.GetCurrentDirectory();
        readonly IISConfig config = new IISConfig();

        public IISConfigTests()
        {
            Directory.CreateDirectory(folder);
            // The console writes IISConfigurationConsole.log relative to this directory, and the
            // tests read it by bare name.
            Directory.SetCurrentDirectory(folder);
            Environment.SetEnvironmentVariable("IIS_CONFIG_FILE", Path.Combine(folder, "applicationHost.xml"));
            // A static field, so each constructor sets it again rather than relying on an earlier
            // test.
            Program.platform = "DashboardServer";
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(folder, true);
        }

        void CreateSite()
        {
            config.CreateWebsiteInIIS("8080", folder, "Dashboards", "DashboardServer", "localhost");
            config.ConfigIIS(folder, false, "Dashboards", "Dashboard Server");
        }

        void WriteSite(string state)
        {
            // One site with a single http binding on 8080 and the given state, which is all that
            // GetSiteState and StartIISSite read here.
            File.WriteAllText(Path.Combine(folder, "applicationHost.xml"), "<configuration><system.applicationHost><sites><site name=\"Dashboards\" state=\"" + state +
                "\"><bindings><binding protocol=\"http\" bindingInformation=\"*:8080:\" /></bindings></site></sites></system.applicationHost></configuration>");
        }

        [Fact]
        public void CreatingTheSiteGivesItsBindingAndSubApplications()
        {
            CreateSite();
            // Hosting the sub-applications again replaces them.
            config.ConfigIIS(folder, true, "Dashboards", "Dashboard Server");
            // EnableAnonymousAuthentication is private and static, so it is called through
            // reflection; the last assert checks its effect.
            typeof(Program).GetMethod("EnableAnonymousAuthentication", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "Dashboards" });

            Assert.True(config.IsServerSiteHosted("Dashboards"));
            Assert.Equal("Running", Program.GetSiteState("Dashboards", "8080"));
            using (var serverManager = new ServerManager())
            {
                Site site = serverManager.Sites["Dashboards"];
                Assert.Equal("*:8080:localhost", site.Bindings.Single().BindingInformation);
                Assert.Equal("Dashboards", site.Applications["/"].ApplicationPoolName);
                // Four applications: the root, /API and the two paths checked on the next line.
                Assert.Equal(4, site.Applications.Count());
                Assert.All(new[] { "/DashboardService", "/WindowsAuthentication" }, path => Assert.NotNull(site.Applications[path]));
                Assert.Equal("Dashboard Server", site.Applications["/API"].ApplicationPoolName);
                Assert.Equal("v4.0", serverManager.ApplicationPools["Dashboard Server"].ManagedRuntimeVersion);
                Assert.Equal("true", serverManager.GetApplicationHostConfiguration().GetSection("system.webServer/security/authentication/anonymousAuthentication", "Dashboards")["enabled"]);
            }
        }

        [Fact]
        public void RemovingTheSiteRemovesItsApplicationsAndPool()
        {
            CreateSite();
            config.RemoveIISConfig("Dashboards");

            Assert.False(config.IsServerSiteHosted("Dashboards"));
            // A removed site reads as not configured, the same as an unknown one.
            Assert.Equal("Not Configured", Program.GetSiteState("Dashboards", "8080"));
            using (var serverManager = new ServerManager())
                Assert.Null(serverManager.ApplicationPools["Dashboards"]);
        }

        [Fact]
        public void SiteStateIsRunningStoppedOrNotConfigured()
        {
            WriteSite("Started");
            Assert.Equal("Running", Program.GetSiteState("Dashboards", "8080"));
            // A started site on another port is rebuilt.
            Assert.Equal("Not Configured", Program.GetSiteState("Dashboards", "9090"));
            Assert.Equal("Not Configured", Program.GetSiteState("Other", "8080"));
            WriteSite("Stopped");
            Assert.Equal("Stopped", Program.GetSiteState("Dashboards", "8080"));
        }

        [Fact]
        public void AStoppedSiteIsStarted()
        {
            WriteSite("Stopped");
            // After starting, GetSiteState reads Running from the same file.
            Program.StartIISSite("Dashboards");
            Assert.Equal("Running", Program.GetSiteState("Dashboards", "8080"));
        }

        [Fact]
        public void TheConfigFileLandsInTheSitesWebFolder()
        {
            // Only the site's web folder and a source web.config exist; after the call, the copy
            // in the web folder must match the source.
            Directory.CreateDirectory(Path.Combine(folder, "DashboardServer.Web"));
            string configDir = Path.Combine(folder, "config") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(configDir);
            File.WriteAllText(configDir + "web.config", "<configuration />");

            config.ChangeIISConfigFile(folder, configDir, "Dashboard Server", "Dashboards");

            Assert.Equal("<configuration />", File.ReadAllText(Path.Combine(folder, "DashboardServer.Web", "web.config")));
        }

        [Fact]
        public void StepsThatCannotRunAreLogged()
        {
            // The source folder does not exist, so the copy fails; the failure is logged instead
            // of thrown.
            config.ChangeIISConfigFile(folder, Path.Combine(folder, "missing"), "Dashboard Server", "Dashboards");
            // The Windows tool that registers ASP.NET is not here.
            config.ReRegisterASPVersion();

            // Read by relative name, which resolves in the test folder set as the current
            // directory.
            string log = File.ReadAllText("IISConfigurationConsole.log");
            Assert.Contains("Method: ChangeIISConfigFile()", log);
            Assert.Contains("Method: ReRegisterASPVersion()", log);
        }

        [Fact]
        public void UpdateXmlValuesWritesInstallInfo()
        {
            // InstallInfo.xml lies two folders above the program's folder.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(IISConfig).Assembly.Location)));
            string utilities = Path.Combine(root, "Utilities");
            // The generator folder is created beside the program's folders, so it lies outside the
            // test folder.
            Directory.CreateDirectory(Path.Combine(utilities, "InstallInfoGenerator"));
            File.WriteAllText(Path.Combine(utilities, "InstallInfoGenerator", "InstallInfo.xml"),
                "<InstallInfo><DashboardServer Version=\"1.2.0.5\" /><IIS><IISSiteName /><IISPortNo /><DomainName /></IIS></InstallInfo>");
            try
            {
                // Writes into the IIS elements of this file; the Get methods below read the values
                // back from the same file.
                IISConfig.UpdateXmlValues("Dashboards", "8080", "example.com");

                Assert.Equal("Dashboards", config.GetSiteDetails("IISSiteName"));
                Assert.Equal("8080", config.GetSiteDetails("IISPortNo"));
                Assert.Equal("example.com", config.GetSiteDetails("DomainName"));
                Assert.Equal("1.2.0.5", config.GetStudioVersion("DashboardServer"));
            }
            finally
            {
                // Removed in finally, since Dispose deletes only the test folder and this lies
                // outside it.
                Directory.Delete(utilities, true);
            }
        }
    }
}
