using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Specifies the IIS Express Windows Utility Namespace.
/// </summary>
namespace IISExpressConfigurationWindows
{
    /// <summary>
    /// Specifies the  Server IIS Express (Form) Class.
    /// </summary>
    public partial class ServerIISExpress : Form
    {
        /// <summary>
        /// Specifies whether the respectivee port No is valid or not.
        /// </summary>
        private bool isValidPortNumber = true;

        /// <summary>
        /// Specifies the currently hosted website port. 
        /// </summary>
        private string hostedPort = string.Empty;

        /// <summary>
        /// The platform full name.
        /// </summary>
        private string platformFullName = string.Empty;

        /// <summary>
        /// The platfrom name either in DashboardServer or ReportServer or UMS.
        /// </summary>
        private string platform = string.Empty;

        /// <summary>
        /// The name of the executing assembly.
        /// </summary>
        private string executableFileName = string.Empty;

        /// <summary>
        /// The respective console utility name.
        /// </summary>
        private string consoleUtilityName = string.Empty;

        /// <summary>
        /// The help URL for given platform.
        /// </summary>
        public static string helpURL = string.Empty;

        /// <summary>
        /// The default domain name.
        /// </summary>
        private string defaultDomainName = "localhost";

        /// <summary>
        /// The given domain name
        /// </summary>
        private string DomainName = string.Empty;

        /// <summary>
        /// The given port number
        /// </summary>
        private string PortNo = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating the notification message for the respective domain name.
        /// </summary>
        public static string domainnameValidationMessage = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating the notification message for the respective port number.
        /// </summary>
        public static string portnumberValidationMessage = string.Empty;

        /// <summary>
        /// Initializes a new instance of the ServerIISExpress class.
        /// </summary>
        public ServerIISExpress()
        {
            this.InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            executableFileName = Assembly.GetExecutingAssembly().GetName().Name;
            // The platform comes from the assembly name: a name containing "Dashboard" is checked
            // first, so a name holding both words resolves to DashboardServer, and any name with
            // neither word falls through to UMS.
            this.platform = executableFileName.Contains("Dashboard") ? "DashboardServer" : executableFileName.Contains("Report") ? "ReportServer" : "UMS";
            if (this.platform.Equals("DashboardServer"))
            {
                consoleUtilityName = "StartDashboardServerIISExpress.exe";
                platformFullName = "Dashboard Server";
                helpURL = ConfigurationManager.AppSettings["dashboardhelpurl"];
                // The help button is hidden in the designer and is shown here for the dashboard
                // platform alone.
                btnhelp.Visible = true;
            }
            else if (this.platform.Equals("ReportServer"))
            {
                consoleUtilityName = "StartReportServerIISExpress.exe";
                platformFullName = "Report Server";
                helpURL = ConfigurationManager.AppSettings["reporthelpurl"];
            }
            else
            {
                // Only the user management platform defaults the domain to the machine name; the
                // other two keep "localhost".
                defaultDomainName = Environment.MachineName;
                consoleUtilityName = "StartUserManagementServerIISExpress.exe";
                platformFullName = "User Management Server";
                helpURL = ConfigurationManager.AppSettings["umshelpurl"];
            }

            this.Text = "Syncfusion " + platformFullName + " IIS Express Windows";
            // LoadValues must run after platform and defaultDomainName are set, because it reads
            // both.
            this.LoadValues();
        }

        /// <summary>
        /// Load values
        /// </summary>
        private void LoadValues()
        {
            this.txtWebsitePort.Text = string.Empty;
            try
            {
                // The version string is split on dots, and the test below reads the first, second
                // and fourth parts. A version with fewer than four parts, or an empty version when
                // InstallInfo.xml is missing, throws here and lands in the catch, which leaves the
                // port box empty.
                string studioVersion = IISExpress.GetStudioVersion(this.platform);
                string[] studioVersionSplit = studioVersion.Split('.');
                if (!this.platform.Equals("UMS") && int.Parse(studioVersionSplit[0]) == 1 && int.Parse(studioVersionSplit[1]) == 1 && int.Parse(studioVersionSplit[3]) <= 199)
                {
                    this.txtWebsitePort.Text = IISExpress.GetSiteDetails("PortNo");
                }
                else
                {
                    this.txtWebsitePort.Text = IISExpress.GetSiteDetails("IISEXPortNo");
                }

                // A blank or missing DomainName node falls back to the platform default set in the
                // constructor.
                txtDomainname.Text = string.IsNullOrEmpty(IISExpress.GetSiteDetails("DomainName").Trim()) ? this.defaultDomainName : IISExpress.GetSiteDetails("DomainName").Trim();
            }
            catch (Exception ex)
            {
                // Failures are written to a log file in the current working directory, not in the
                // application folder. The file is created on the first error and appended to after
                // that.
                if (File.Exists(@"IISExpressConfigurationWindows.log"))
                {
                    File.AppendAllText("IISExpressConfigurationWindows.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
                else
                {
                    File.WriteAllText("IISExpressConfigurationWindows.log", "Date Time : " + DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message + "\r\n\r\n" + new string('*', 65));
                }
            }

            // With no saved port, a random port is proposed, and hostedPort stays empty, so Submit
            // always runs the port check on it. Random.Next excludes its upper bound, so the range
            // here is 49152 to 65534.
            if (string.IsNullOrEmpty(this.txtWebsitePort.Text))
            {
                var random = new Random();
                int port = random.Next(49152, 65535);
                this.txtWebsitePort.Text = port.ToString();
            }
            else
            {
                // hostedPort holds the port already in use by the site, so resubmitting that same
                // port skips the "in use" check, which would otherwise find the port taken.
                this.hostedPort = this.txtWebsitePort.Text;
            }
        }

        /// <summary>
        /// The Submit button click event. 
        /// </summary>
        /// <param name="sender">The Object Reference.</param>
        /// <param name="e">The Events.</param>
        private void Submit_Click(object sender, EventArgs e)
        {
            string websitePort = this.txtWebsitePort.Text;
            // An empty domain box gets the same default as at load time: the machine name for UMS,
            // "localhost" otherwise.
            this.DomainName = string.IsNullOrEmpty(txtDomainname.Text.Trim()) ? (this.platform.ToLower().Equals("ums") ? Environment.MachineName : "localhost") : txtDomainname.Text.Trim();
            domainnameValidationMessage = HostNameValidation(this.DomainName);
            // The port check runs only when the port changed from the saved one and is not 80, or
            // when the box is empty. The saved port and 80 are accepted, and a verdict or message
            // left from an earlier attempt is cleared.
            if ((!this.hostedPort.Equals(websitePort) && !websitePort.Equals("80")) || string.IsNullOrEmpty(websitePort))
            {
                this.isValidPortNumber = this.isPortNoValid(websitePort);
            }
            else
            {
                this.isValidPortNumber = true;
                portnumberValidationMessage = string.Empty;
            }

            if (this.isValidPortNumber && string.IsNullOrEmpty(domainnameValidationMessage))
            {
                try
                {
                    // Submit is disabled before the installer starts so a second click cannot
                    // launch another installer while this one runs.
                    this.btnSubmit.Enabled = false;
                    Process webSiteProcess = new Process
                    {
                        StartInfo =
                        {
                            FileName = this.consoleUtilityName,
                            Arguments = "Install " + websitePort + " " + this.DomainName,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        }
                    };
                    webSiteProcess.Start();
                    // The dialog blocks until the installer finishes, and then the whole
                    // application exits.
                    webSiteProcess.WaitForExit();
                    Application.Exit();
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

                    // The installer could not be started: the user is told so and may submit again.
                    this.lblPortValidation.Text = this.consoleUtilityName + " could not be started.\r\nThe details are in IISExpressConfigurationWindows.log.";
                    this.lblPortValidation.Visible = true;
                    this.btnSubmit.Enabled = true;
                }
            }
            else
            {
                // Both labels are refreshed together, so a message left from an earlier failed
                // attempt is cleared once that field passes.
                this.lblPortValidation.Text = portnumberValidationMessage;
                this.lblPortValidation.Visible = !string.IsNullOrEmpty(portnumberValidationMessage);
                this.lblDomainNameValidation.Text = domainnameValidationMessage;
                this.lblDomainNameValidation.Visible = !string.IsNullOrEmpty(domainnameValidationMessage);
            }
        }

        /// <summary>
        /// Validate the host name.
        /// </summary>
        /// <param name="hostName">The host name to be validated.</param>
        /// <returns>Return the validation message.</returns>
        private static string HostNameValidation(string hostName)
        {
            string validation = string.Empty;
            // Uri.CheckHostName returns Unknown for anything that is not a DNS name, IPv4 or IPv6
            // address, so IP addresses are accepted as domains.
            if (Uri.CheckHostName(hostName) == UriHostNameType.Unknown)
            {
                validation = "Please enter a valid domain name. Example: www.yourdomain.example";
            }

            return validation;
        }

        /// <summary>
        /// Check whether port number is valid or not.
        /// </summary>
        /// <param name="customPortNumber">The port number to be checked.</param>
        /// <returns>Return whether the given port number is valid or not.</returns>
        public bool isPortNoValid(string customPortNumber)
        {
            // Sets the static portnumberValidationMessage when the port is rejected and clears it
            // when the port passes.
            lblPortValidation.Visible = false;
            portnumberValidationMessage = string.Empty;

            //// Check whether the port number is a valid number.
            bool isPortValid = true;
            // Only digits are accepted, and the value must be from 1 to 65534; 0 and 65535 are
            // both rejected. The regex runs first, so double.Parse never sees a non-numeric
            // string.
            if (string.IsNullOrEmpty(customPortNumber) || (!(Regex.IsMatch(customPortNumber, "^[0-9]+$") && (double.Parse(customPortNumber) < 65535 && double.Parse(customPortNumber) > 0))))
            {
                isPortValid = false;
            }
            else
            {
                //// Check the given port number is used by other sites.
                try
                {
                    //// IPGlobalProperties gives you access to all ongoing TCP connections and listeners.
                    IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

                    //// Get all the IP end point information for all the TCP listeners on the machine.
                    IPEndPoint[] ipEndPointTcp = ipGlobalProperties.GetActiveTcpListeners();

                    ////  // GetActiveTcpListeners - only provide listening endpoints,
                    ////  // while the remote end of connected TCP endpoints appear in GetActiveTcpConnections().

                    //// Get all the IP end point information for all the UDP listeners on the machine.
                    IPEndPoint[] ipEndPointUdp = ipGlobalProperties.GetActiveUdpListeners();

                    //// Linq is used to convert the list of active port numbers into a list.
                    List<int> tcpPorts = ipEndPointTcp.Select(p => p.Port).ToList();
                    List<int> udpPorts = ipEndPointUdp.Select(p => p.Port).ToList();

                    //// Assign false to isPortValid so that port is avilable only if it is not in use by others.
                    if (tcpPorts.Contains(int.Parse(customPortNumber)) || udpPorts.Contains(int.Parse(customPortNumber)))
                    {
                        isPortValid = false;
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

            if (!isPortValid)
            {
                this.lblPortValidation.Visible = true;
                // The checks below repeat the tests in the same order as the first check, to pick
                // which reason to report.
                if (string.IsNullOrEmpty(customPortNumber) || customPortNumber.Trim() == string.Empty)
                {
                    portnumberValidationMessage = "The website port number is empty.\r\nPlease enter a valid port number.";
                }
                else if (!(Regex.IsMatch(customPortNumber, "^[0-9]+$")))
                {
                    portnumberValidationMessage = "The given port number is not valid.\r\nPlease enter a valid port number.";
                }
                else if (double.Parse(customPortNumber) >= 65535 || double.Parse(customPortNumber) <= 0)
                {
                    // The message says 0 to 65535, but the accepted range is 1 to 65534.
                    portnumberValidationMessage = "The port number value exceeds the limit.\r\nPlease enter a port number between 0 to 65535.";
                }
                else
                {
                    portnumberValidationMessage = "The given port number is assigned to another site.\r\nPlease enter a valid port number.";
                }
            }

            return isPortValid;
        }

        /// <summary>
        /// Form close event.
        /// </summary>
        /// <param name="sender">The Object reference.</param>
        /// <param name="e">The event.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Textbox text change event.
        /// </summary>
        /// <param name="sender">The Object reference.</param>
        /// <param name="e">The event.</param>
        private void WebsitePort_TextChanged(object sender, EventArgs e)
        {
            this.btnSubmit.Enabled = !(string.IsNullOrEmpty(this.txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(this.txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(txtDomainname.Text.Trim()));
        }

        /// <summary>
        /// Textbox text change event.
        /// </summary>
        /// <param name="sender">The Object reference.</param>
        /// <param name="e">The event.</param>
        private void DomainName_TextChanged(object sender, EventArgs e)
        {
            this.btnSubmit.Enabled = !(string.IsNullOrEmpty(this.txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(this.txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(txtDomainname.Text.Trim()));
        }

        private void ServerIISExpress_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
        }

        private void txtWebsitePort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.btnSubmit.PerformClick();
            }
        }

        private void btnhelp_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(helpURL));
            }
            catch (Exception ex)
            {
                // This always appends, and AppendAllText creates the file if it is missing.
                File.AppendAllText("IISExpressConfigurationWindows.log", "\r\n\r\nDate Time : " + DateTime.Now.ToString() + " Error while launch help document : " + ex.Message + "\r\n\r\n" + new string('*', 65));
            }
        }
    }
}
