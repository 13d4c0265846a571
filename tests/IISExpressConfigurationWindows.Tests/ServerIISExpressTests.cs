/*
 * Drives the port-and-domain window through reflection: it sets the private text boxes, calls the
 * private Submit_Click handler directly, then reads the validation labels, the Submit button state
 * and the static validation message. Most tests need no message loop. The Cancel test runs the
 * window with Application.Run and a timer that closes it if Cancel fails. Launch tests switch the
 * process working folder to a temporary one holding an executable shell script that writes its
 * arguments to args.txt, so the arguments the window passed can be read back. A loopback
 * TcpListener on a port the OS picks makes a port that is already in use.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using IISExpressConfigurationWindows;
using Xunit;

namespace IISExpressConfigurationWindows.Tests
{
    public class ServerIISExpressTests
    {
        private static T Field<T>(ServerIISExpress form, string name)
        {
            // Reads a private instance field by its exact name. GetField returns null for a wrong
            // name, so a renamed control shows up here as a NullReferenceException rather than as
            // an assertion failure.
            return (T)typeof(ServerIISExpress).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Submit(ServerIISExpress form, string port, string domain)
        {
            Field<TextBox>(form, "txtWebsitePort").Text = port;
            Field<TextBox>(form, "txtDomainname").Text = domain;
            // Calls the click handler directly with the window as sender, so validation and launch
            // run synchronously without showing the window or pumping messages.
            typeof(ServerIISExpress).GetMethod("Submit_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        [Fact]
        public void OpensWithTitleAndProposedPort()
        {
            using (var form = new ServerIISExpress())
            {
                Assert.Equal("Syncfusion Dashboard Server IIS Express Windows", form.Text);
                // int.Parse throws if the proposed text is not a number, which fails the test as
                // surely as the range check does.
                int port = int.Parse(Field<TextBox>(form, "txtWebsitePort").Text);
                // The proposal is expected in the dynamic port range, from 49152 up, and below
                // 65535, which the Submit theory shows is rejected as over the limit.
                Assert.InRange(port, 49152, 65534);
                Assert.NotNull(form.Icon);
            }
        }

        [Fact]
        public void SubmitIsEnabledOnlyWithPortAndDomain()
        {
            using (var form = new ServerIISExpress())
            {
                // Clearing the domain alone must disable Submit, even though the port box still
                // holds the proposed port.
                Field<TextBox>(form, "txtDomainname").Text = string.Empty;
                Assert.False(Field<Button>(form, "btnSubmit").Enabled);
                Field<TextBox>(form, "txtDomainname").Text = "localhost";
                Assert.True(Field<Button>(form, "btnSubmit").Enabled);
            }
        }

        [Fact]
        public void CancelClosesTheWindow()
        {
            var form = new ServerIISExpress();
            bool stillOpen = false;
            // Fires after five seconds only if Cancel left the window open; it records that and
            // closes the window so Application.Run returns instead of hanging the test.
            var fallback = new Timer { Interval = 5000 };
            fallback.Tick += (sender, e) => { stillOpen = true; form.Close(); };
            // The click waits for Shown so the window is on screen and its message loop is
            // running; the timer starts first so it also covers a click that does nothing.
            form.Shown += (sender, e) => { fallback.Start(); Field<Button>(form, "btnCancel").PerformClick(); };
            Application.Run(form);
            fallback.Dispose();
            Assert.False(stillOpen);
        }

        /// <summary>
        /// Runs the steps on a new window whose working folder is a temporary one, holding (with
        /// a console) a stand-in console that records its arguments; returns them, or null when
        /// nothing was launched.
        /// </summary>
        private static string InFolder(bool withConsole, Action<ServerIISExpress> steps)
        {
            // A GUID-named folder keeps repeated or parallel runs from sharing one args.txt.
            string folder = Path.Combine(Path.GetTempPath(), "iisx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                if (withConsole)
                {
                    string console = Path.Combine(folder, "StartDashboardServerIISExpress.exe");
                    // A shell script under the console's file name that writes all its arguments,
                    // separated by spaces, to args.txt in this folder.
                    File.WriteAllText(console, "#!/bin/sh\necho \"$@\" > \"" + folder + "/args.txt\"\n");
                    // Marks the script executable and waits for chmod to finish before the window
                    // can try to start it.
                    System.Diagnostics.Process.Start("chmod", "+x " + console).WaitForExit();
                }
                // Changed only after the script exists and before the window is built; the launch
                // tests depend on the console being found in this folder.
                Environment.CurrentDirectory = folder;
                using (var form = new ServerIISExpress())
                {
                    steps(form);
                }

                // Read after the window is disposed. A missing file means nothing was launched,
                // which the method reports as null, and Trim drops the trailing newline echo adds.
                string args = Path.Combine(folder, "args.txt");
                return File.Exists(args) ? File.ReadAllText(args).Trim() : null;
            }
            finally
            {
                // Restored before the delete, because the working folder is process-wide and the
                // temporary folder is removed with everything in it.
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SubmitLaunchesTheConsoleWithPortAndDomain()
        {
            // The console gets the word Install, then the port, then the domain.
            Assert.Equal("Install 50123 example.test", InFolder(true, form => Submit(form, "50123", "example.test")));
        }

        [Theory]
        [InlineData("", "The website port number is empty.")]
        [InlineData("80a", "The given port number is not valid.")]
        [InlineData("65535", "The port number value exceeds the limit.")]
        public void SubmitShowsThePortMessage(string port, string message)
        {
            using (var form = new ServerIISExpress())
            {
                Submit(form, port, "localhost");
                // StartsWith lets the label carry more text after the message; the domain label
                // must stay empty because localhost is accepted.
                Assert.StartsWith(message, Field<Label>(form, "lblPortValidation").Text);
                Assert.Equal(string.Empty, Field<Label>(form, "lblDomainNameValidation").Text);
            }
        }

        [Fact]
        public void SubmitShowsTheDomainMessage()
        {
            using (var form = new ServerIISExpress())
            {
                // The first submit leaves a port message, so the next one shows that message is
                // cleared when only the domain fails.
                Submit(form, string.Empty, "localhost");
                Submit(form, "50124", "not a domain");
                Assert.StartsWith("Please enter a valid domain name.", Field<Label>(form, "lblDomainNameValidation").Text);
                Assert.Equal(string.Empty, Field<Label>(form, "lblPortValidation").Text);
            }
        }

        [Fact]
        public void Port80IsLaunchedAfterARejectedPort()
        {
            // Port 0 asks the OS for a free port; while the listener runs, that port counts as in
            // use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Assert.Equal("Install 80 localhost", InFolder(true, form =>
                {
                    // The held port is rejected first, then port 80 is expected to launch from the
                    // same window.
                    Submit(form, ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), "localhost");
                    Submit(form, "80", "localhost");
                }));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void Port80ClearsAnEarlierPortMessage()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var form = new ServerIISExpress())
                {
                    Submit(form, ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), "localhost");
                    // Port 80 must clear the earlier in-use message even when the domain then
                    // fails.
                    Submit(form, "80", "not a domain");
                    Assert.Equal(string.Empty, Field<Label>(form, "lblPortValidation").Text);
                    Assert.StartsWith("Please enter a valid domain name.", Field<Label>(form, "lblDomainNameValidation").Text);
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void SubmitTellsWhenTheConsoleCannotStart()
        {
            // With no script in the folder the launch fails; the return value goes unchecked
            // because nothing writes args.txt.
            InFolder(false, form =>
            {
                Submit(form, "50125", "localhost");
                Assert.StartsWith("StartDashboardServerIISExpress.exe could not be started.", Field<Label>(form, "lblPortValidation").Text);
                // Submit stays enabled after a failed launch, so the user can try again.
                Assert.True(Field<Button>(form, "btnSubmit").Enabled);
            });
        }

        [Fact]
        public void PortHeldByAListenerIsRejected()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                using (var form = new ServerIISExpress())
                {
                    Assert.False(form.isPortNoValid(port));
                    // The message is a static field, so it is read from the type rather than from
                    // the window instance.
                    Assert.StartsWith("The given port number is assigned to another site.", ServerIISExpress.portnumberValidationMessage);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
