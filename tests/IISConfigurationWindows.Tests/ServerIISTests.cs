/*
 * Tests the IIS setup window ServerIIS by setting its text boxes and calling its private
 * Submit_Click. It then reads the validation labels, the log, or the arguments a launched program
 * wrote. A static constructor prepares one folder per run. That folder holds a Mono file registry
 * with IIS's install path, the applicationHost.xml named in IIS_CONFIG_FILE, and the working
 * directory. Each instance constructor deletes the files a test may leave behind, so every test
 * starts with no sites file, log, launcher or arguments.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using Xunit;

namespace IISConfigurationWindows.Tests
{
    public class ServerIISTests
    {
        // One folder per run: it holds the registry (read once per process), the IIS stand-in's
        // file and the working directory where the window looks for its installer and writes its log.
        static readonly string folder = Path.Combine(Path.GetTempPath(), "iis-window-" + Guid.NewGuid().ToString("N"));

        static ServerIISTests()
        {
            // IIS counts as installed when its setup key names a folder holding its management assembly.
            Directory.CreateDirectory(Path.Combine(folder, "inetsrv"));
            File.WriteAllText(Path.Combine(folder, "inetsrv", "Microsoft.Web.Management.dll"), string.Empty);
            // Set before the first registry write so the INetStp key is stored in this folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\INetStp", "InstallPath", Path.Combine(folder, "inetsrv"));
            Environment.SetEnvironmentVariable("IIS_CONFIG_FILE", Path.Combine(folder, "applicationHost.xml"));
            Directory.SetCurrentDirectory(folder);
        }

        public ServerIISTests()
        {
            // File.Delete does not throw for a missing file, so the first test needs no existence
            // check.
            foreach (string file in new[] { "applicationHost.xml", "IISConfigurationWindows.log", "StartDashboardServerIIS.exe", "arguments.txt" })
                File.Delete(Path.Combine(folder, file));
        }

        static void WriteSite(string name, string state, int port)
        {
            // One site with a single http binding; the name, state and port vary per test.
            File.WriteAllText(Path.Combine(folder, "applicationHost.xml"), "<configuration><system.applicationHost><sites><site name=\"" + name +
                "\" state=\"" + state + "\"><bindings><binding protocol=\"http\" bindingInformation=\"*:" + port + ":\" /></bindings></site></sites></system.applicationHost></configuration>");
        }

        // A port that no listener holds, so Submit asks no question about it.
        static int FreePort()
        {
            // Port 0 asks the system for an unused port, which is read back and then released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Submit(ServerIIS window, string port, string site, string domain)
        {
            // The string indexer searches only the window's direct children, so these boxes sit on
            // the form itself.
            window.Controls["txtWebsitePort"].Text = port;
            window.Controls["txtWebsiteName"].Text = site;
            window.Controls["txtDomainName"].Text = domain;
            // The sender is null; only the labels and the side effects are checked.
            typeof(ServerIIS).GetMethod("Submit_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { null, EventArgs.Empty });
            // Only the port label is returned; tests read the other labels directly.
            return window.Controls["lblPortValidation"].Text;
        }

        [Fact]
        public void OpensWithTitleAndDefaultsWhenNothingIsStored()
        {
            using (var window = new ServerIIS())
            {
                Assert.EndsWith("Dashboard Server IIS Windows", window.Text);
                // With nothing stored, the port defaults to a value from 49152 to 65534, below the
                // 65535 that Submit rejects.
                Assert.InRange(int.Parse(window.Controls["txtWebsitePort"].Text), 49152, 65534);
                Assert.EndsWith("DashboardServer", window.Controls["txtWebsiteName"].Text);
                Assert.Equal("localhost", window.Controls["txtDomainName"].Text);
            }
        }

        [Fact]
        public void SubmitShowsEachMessageUnderItsField()
        {
            using (var window = new ServerIIS())
            {
                // One submit with three bad values fills all three labels at once.
                Assert.StartsWith("The given port number is not valid.", Submit(window, "80a", "_site", "not a domain"));
                Assert.StartsWith("The website name can only have alphanumeric", window.Controls["lblSiteValidation"].Text);
                Assert.StartsWith("Please enter a valid domain name.", window.Controls["lblDomainNameValidation"].Text);
                Assert.StartsWith("The port number value exceeds the limit.", Submit(window, "65535", "Site", "localhost"));
                // 61 characters is one over the limit.
                Submit(window, "8080", new string('a', 61), "localhost");
                Assert.Equal("Maximum length of the site name should be 60 characters.", window.Controls["lblSiteValidation"].Text);
            }
        }

        [Fact]
        public void SubmitRejectsAPortOrNameThatAnotherSiteHolds()
        {
            int port = FreePort();
            using (var window = new ServerIIS())
            {
                // Keeps the window's default site name, so only the port decides the first check.
                string site = window.Controls["txtWebsiteName"].Text;
                // Another started site holds the chosen port.
                WriteSite("Other", "Started", port);
                Assert.StartsWith("The given port number is reserved by another site.", Submit(window, port.ToString(), site, "localhost"));
                // The same name on port + 1 means that name is held by a different port.
                WriteSite(site, "Started", port + 1);
                Submit(window, port.ToString(), site, "localhost");
                Assert.StartsWith("The given website name is reserved by another port number.", window.Controls["lblSiteValidation"].Text);
            }
        }

        [Fact]
        public void SubmitLaunchesTheConsoleWithTheInstallArguments()
        {
            int port = FreePort();
            // A stopped site does not hold its port.
            WriteSite("Other", "Stopped", port);
            // Stands in for StartDashboardServerIIS.exe and records the arguments it is given.
            File.WriteAllText(Path.Combine(folder, "StartDashboardServerIIS.exe"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > arguments.txt\n");
            // Made executable so the window can start it; printf writes each argument on its own
            // line.
            Process.Start("chmod", "+x StartDashboardServerIIS.exe").WaitForExit();
            using (var window = new ServerIIS())
            {
                Submit(window, port.ToString(), "My Site", "localhost");
                string arguments = Path.Combine(folder, "arguments.txt");
                // Waits up to about 10 seconds for the file to appear, then 200 ms more so the
                // script finishes writing.
                for (int wait = 0; wait < 100 && !File.Exists(arguments); wait++)
                    Thread.Sleep(100);
                Thread.Sleep(200);
                // Four lines: the Install verb, the port, the name with its space kept as one
                // argument, and the domain.
                Assert.Equal(new[] { "Install", port.ToString(), "My Site", "localhost" }, File.ReadAllLines(arguments));
            }
        }

        [Fact]
        public void SubmitLogsAMissingConsole()
        {
            using (var window = new ServerIIS())
            {
                // The constructor removed any launcher, so Submit logs that it is missing.
                Submit(window, FreePort().ToString(), "Site", "localhost");
                Assert.Contains("StartDashboardServerIIS.exe is Missing.", File.ReadAllText(Path.Combine(folder, "IISConfigurationWindows.log")));
            }
        }
    }
}
