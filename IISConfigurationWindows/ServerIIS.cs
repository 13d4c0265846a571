/*
 * Collects a port, an IIS site name and a domain name, validates them, and then runs a console
 * installer with those values. The constructor picks one of three platform keys from the assembly
 * name, and that key sets the installer file, the default site name, the default domain and the
 * help URL. The constructor then calls LoadValues, which fills the boxes from IIS.GetSiteDetails
 * or from defaults and records hostedPort and hostedSite so that unchanged stored values skip some
 * checks on submit. Submit_Click copies the trimmed inputs into static fields, checks them against
 * IIS bindings through ServerManager and against active TCP and UDP listeners, and then starts
 * bgworker. bgworker_DoWork reads those static fields on a worker thread. Failures are written to
 * a log file in the current directory.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace IISConfigurationWindows
{
    public partial class ServerIIS : Form
    {
        /// <summary>
        /// Assembly simple name; read only to choose the platform key.
        /// </summary>
        string executableFileName = string.Empty;
        /// <summary>
        /// Set by Submit_Click just before RunWorkerAsync and read by bgworker_DoWork on the worker
        /// thread. Because it is static, all ServerIIS instances share it.
        /// </summary>
        public static string portNumber = string.Empty;
        public static string siteName = string.Empty;
        public static string domainName = string.Empty;
        public static string portValidationMessage = string.Empty;
        public static string siteValidationMessage = string.Empty;
        /// <summary>
        /// Holds HostNameValidation's result for the latest submit; it is empty when the domain is
        /// accepted.
        /// </summary>
        public static string domainnameValidationMessage = string.Empty;
        /// <summary>
        /// Holds the isPortNoValid result only during Submit_Click, which sets it back to true
        /// afterwards.
        /// </summary>
        private bool isValidPortNumber = true;
        /// <summary>
        /// The stored port loaded from site details. It stays empty when no port was stored and a
        /// random one was generated, so that port is always validated on submit.
        /// </summary>
        private string hostedPort = string.Empty;
        /// <summary>
        /// Site name as read from site details, captured before the default is applied. If none was
        /// stored it stays empty, so the default name is validated on submit.
        /// </summary>
        private string hostedSite = string.Empty;
        private string platformFullName = string.Empty;
        private string platform = string.Empty;
        /// <summary>
        /// Used by LoadValues when no site name is stored.
        /// </summary>
        string defaultSiteName = string.Empty;
        /// <summary>
        /// Replaced by the machine name on the third platform branch in the constructor.
        /// </summary>
        string defaultDomainName = "localhost";
        /// <summary>
        /// Relative file name. File.Exists in Submit_Click resolves it against the current
        /// directory before the worker launches it.
        /// </summary>
        string consoleUtilityName = string.Empty;
        /// <summary>
        /// Read from appSettings under a key that depends on the platform. It is null if that key
        /// is missing.
        /// </summary>
        public static string helpURL = string.Empty;

        #region Dashboard server values

        /// <summary>
        /// Configures the form for the detected platform and exits the process before loading
        /// values if IIS is absent.
        /// </summary>
        public ServerIIS()
        {
            InitializeComponent();
            // Hidden until a submit starts the worker. It sits over the Submit button's area, and
            // Submit is hidden while it shows.
            BusyIndicator.Visible = false;

            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            executableFileName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            // The checks run in order. A name containing "Dashboard" gets the first key even if it
            // also contains "Report". A name with "Report" only gets the second, and a name with
            // neither gets the third.
            platform = executableFileName.Contains("Dashboard") ? "DashboardServer" : executableFileName.Contains("Report") ? "ReportServer" : "UMS";

            if (platform.Equals("DashboardServer"))
            {
                consoleUtilityName = "StartDashboardServerIIS.exe";
                defaultSiteName = "SyncfusionDashboardServer";
                platformFullName = "Dashboard Server";
                helpURL = System.Configuration.ConfigurationManager.AppSettings["dashboardhelpurl"];
                // The designer leaves the help button hidden, so only this platform shows it.
                btnhelp.Visible = true;
            }
            else if (platform.Equals("ReportServer"))
            {
                consoleUtilityName = "StartReportServerIIS.exe";
                defaultSiteName = "SyncfusionReportServer";
                platformFullName = "Report Server";
                helpURL = System.Configuration.ConfigurationManager.AppSettings["reporthelpurl"];
            }
            else
            {
                // On this platform the domain box defaults to the machine name instead of
                // "localhost".
                defaultDomainName = System.Environment.MachineName;
                consoleUtilityName = "StartUserManagementServerIIS.exe";
                defaultSiteName = "SyncfusionUMS";
                platformFullName = "User Management Server";
                helpURL = System.Configuration.ConfigurationManager.AppSettings["umshelpurl"];
            }

            // Replaces the title set by the designer.
            this.Text = "Syncfusion " + platformFullName + " IIS Windows";

            // Environment.Exit ends the process at once, so LoadValues never runs without IIS.
            if (!IIS.isIISInstalled())
            {
                System.Windows.Forms.MessageBox.Show("Please install IIS to run the " + platformFullName + ".", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Environment.Exit(0);
                return;
            }

            // Must run after the platform fields above are set, because its defaults depend on
            // defaultSiteName and defaultDomainName.
            LoadValues();

        }

        /// <summary>
        /// Load values for Port Number and website name.
        /// </summary>
        private void LoadValues()
        {
            // Cleared first so that if a lookup below throws, the empty check after the try block
            // generates a random port.
            txtWebsitePort.Text = string.Empty;

            try
            {
                // This call runs first in the try block. If it throws, none of the three boxes
                // receive stored values, and the defaults below apply to all of them.
                string[] version = IIS.GetStudioVersion(platform).Split('.');

                // Leading zeros are stripped, so "08080" becomes "8080". A stored "0" becomes
                // empty and leads to a random port.
                txtWebsitePort.Text = IIS.GetSiteDetails("IISPortNo").TrimStart('0').Trim();
                txtWebsiteName.Text = IIS.GetSiteDetails("IISSiteName").Trim();
                txtDomainName.Text = IIS.GetSiteDetails("DomainName").Trim();
            }
            catch (Exception ex)
            {
                // Appends when the log exists, otherwise creates it. A new file starts without the
                // leading blank lines.
                if (File.Exists("IISConfigurationWindows.log"))
                {
                    File.AppendAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationWindows.log", "Date Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
            }

            // Random.Next excludes its upper bound, so the generated port lies in 49152..65534.
            if (string.IsNullOrEmpty(txtWebsitePort.Text))
            {
                var port = new Random().Next(49152, 65535);
                txtWebsitePort.Text = port.ToString();
            }
            else
            {
                // Recording the stored port lets Submit_Click skip format checks and the in-use
                // prompt when the user keeps it.
                hostedPort = txtWebsitePort.Text;
            }
            hostedSite = txtWebsiteName.Text;
            // An empty or whitespace name falls back to the platform default. Otherwise the
            // trimmed name is kept.
            txtWebsiteName.Text = string.IsNullOrEmpty(txtWebsiteName.Text.Trim()) ? defaultSiteName : txtWebsiteName.Text.Trim();
            txtDomainName.Text = string.IsNullOrEmpty(txtDomainName.Text.Trim()) ? defaultDomainName : txtDomainName.Text.Trim();
            // Assigning the boxes above fires the TextChanged handlers, which may have disabled
            // Submit while some boxes were still empty. This line sets the final state.
            btnSubmit.Enabled = true;
        }

        /// <summary>
        /// On-click Submit button, perform validation and installing process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Submit_Click(object sender, EventArgs e)
        {
            string portValidation = string.Empty;
            string siteValidation = string.Empty;
            // Disabled to block repeat clicks. After a validation failure it stays disabled until
            // any text box changes, because the TextChanged handlers re-enable it.
            btnSubmit.Enabled = false;

            portNumber = txtWebsitePort.Text.Trim();
            siteName = txtWebsiteName.Text.Trim();
            // Empty domain input falls back by platform. The "ums" key, compared
            // case-insensitively, uses the machine name, and any other key uses "localhost".
            domainName = string.IsNullOrEmpty(txtDomainName.Text.Trim()) ? (platform.ToLower().Equals("ums") ? Environment.MachineName : "localhost") : txtDomainName.Text.Trim();

            // Format checks run only for a new port. A stored 8080 left unchanged skips
            // PortValidation entirely.
            if (!string.IsNullOrEmpty(portNumber) && !hostedPort.Equals(portNumber))
                portValidation = PortValidation(portNumber);

            // The guard tests that the port is non-empty, not the name. The name is validated only
            // when it differs from the loaded hostedSite.
            if (!string.IsNullOrEmpty(portNumber) && !hostedSite.Equals(siteName))
                siteValidation = SiteValidation(siteName);

            // Unlike port and name, the domain is validated on every submit.
            domainnameValidationMessage = HostNameValidation(domainName);

            if (string.IsNullOrEmpty(portValidation) && string.IsNullOrEmpty(siteValidation) && string.IsNullOrEmpty(domainnameValidationMessage))
            {
                // Returns "Valid", "Invalid Port" or "Invalid Site" based on existing IIS
                // bindings.
                string message = CheckRunningSite(siteName, portNumber);

                if (message.Equals("Valid"))
                {

                    bool isContinue = true;
                    // isPortNoValid may show a message in lblPortValidation, but the next two
                    // lines hide and clear it. The outcome is handled by the prompt below instead.
                    isValidPortNumber = this.isPortNoValid(portNumber);
                    lblPortValidation.Visible = false;
                    lblPortValidation.Text = "";
                    // The prompt appears only for a port that is being listened on and differs
                    // from the stored one. The stored port is likely in use by the existing site
                    // itself, so it passes silently.
                    if (!isValidPortNumber && !portNumber.Equals(hostedPort))
                    {
                        lblSiteValidation.Visible = false;
                        lblSiteValidation.Text = "";
                        DialogResult result = MessageBox.Show("The given port number is assigned to another site. If you assign the same port number to this site, you will only be able to start one of the sites. Are you sure you want to continue?", "DashboardServer IIS Windows", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (DialogResult.Yes == result)
                        {
                            isContinue = true;
                        }
                        else
                        {
                            isContinue = false;
                            // Submit is re-enabled on this "No" path. On the paths that launch
                            // the installer it stays disabled unless the installer cannot start.
                            btnSubmit.Enabled = true;
                        }
                    }
                    else
                    {
                        isContinue = true;
                    }
                    isValidPortNumber = true;
                    if (isContinue)
                    {
                        lblSiteValidation.Text = "";
                        lblPortValidation.Text = "";
                        lblDomainNameValidation.Text = "";

                        // The worker reads the static fields set above. Submit is hidden while the
                        // busy indicator shows.
                        if (File.Exists(consoleUtilityName))
                        {
                            btnSubmit.Visible = false;
                            BusyIndicator.Visible = true;
                            bgworker.RunWorkerAsync();
                        }
                        else
                        {

                            // A missing installer is logged and the application closes without a
                            // message.
                            if (File.Exists("IISConfigurationWindows.log"))
                            {
                                File.AppendAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                                DateTime.Now.ToString() + "\r\n\r\nError Details : " + consoleUtilityName + " is Missing.");
                            }
                            else
                            {
                                File.WriteAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                                DateTime.Now.ToString() + "\r\n\r\nError Details :" + consoleUtilityName + " is Missing.");
                            }
                            Application.Exit();
                        }
                    }

                }
                else
                {
                    // Any result other than "Invalid Site" here is "Invalid Port" and is shown
                    // under the port box.
                    if (message.Equals("Invalid Site"))
                    {
                        lblPortValidation.Visible = false;
                        lblSiteValidation.Text = "The given website name is reserved by another port number. \r\nPlease try another name.";
                        lblSiteValidation.Visible = true;

                    }
                    else
                    {
                        lblSiteValidation.Visible = false;
                        lblPortValidation.Text = "The given port number is reserved by another site.\r\nPlease try another port number.";
                        lblPortValidation.Visible = true;
                    }
                }


            }
            else
            {
                // Each label is shown only when its own check produced a message, so several
                // errors can appear at once.
                lblPortValidation.Visible = !string.IsNullOrEmpty(portValidation) ? true : false;
                lblPortValidation.Text = portValidation;
                lblSiteValidation.Visible = !string.IsNullOrEmpty(siteValidation) ? true : false;
                lblSiteValidation.Text = siteValidation;
                lblDomainNameValidation.Visible = !string.IsNullOrEmpty(domainnameValidationMessage) ? true : false;
                lblDomainNameValidation.Text = domainnameValidationMessage;
            }


        }


        /// <summary>
        /// Validate the specified port number.
        /// </summary>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        string PortValidation(string portNumber)
        {
            // Returns the first failing rule's message, or an empty string when the port is
            // acceptable.
            string validation = string.Empty;

            // Made visible even when the result is empty. The caller sets the final visibility.
            lblPortValidation.Visible = true;

            // Rules run in order. "80a" fails the digit pattern, and both "0" and "70000" fail the
            // range. "65535" also fails because the upper test uses >=.
            if (string.IsNullOrEmpty(portNumber) || portNumber.Trim() == "")
            {
                validation = "The website port number is empty.\r\nPlease enter a valid port number.";
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(portNumber, "^[0-9]+$"))
            {
                validation = "The given port number is not valid.\r\nPlease enter a valid port number.";
            }
            else if (double.Parse(portNumber) >= 65535 || double.Parse(portNumber) <= 0)
            {
                validation = "The port number value exceeds the limit.\r\nPlease enter a port number between 0 to 65535.";
            }

            return validation;
        }

        /// <summary>
        /// Validate the specified website name.
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        string SiteValidation(string siteName)
        {
            // Returns an empty string for an accepted name, otherwise one of the messages below.
            string validation = string.Empty;
            string characterValidation = "The website name can only have alphanumeric (a-z, A-Z and 0-9) \ncharacters, and underscore (_) in the middle.";
            string lengthValidation = "Maximum length of the site name should be 60 characters.";


            lblSiteValidation.Visible = true;

            // The pattern allows ASCII letters, digits, underscore and whitespace, so "My Site"
            // passes. "_site" and "site_" get the character message, and "site-1" gets it through
            // the last branch.
            if (string.IsNullOrEmpty(siteName))
            {
                validation = "The website name is empty.\r\nPlease enter a valid website name.";
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(siteName, @"^[a-zA-Z0-9_\s]+$"))
            {
                if (siteName.StartsWith("_") || siteName.EndsWith("_"))
                {
                    validation = characterValidation;
                }
                else if (siteName.Length > 60)
                {
                    validation = lengthValidation;
                }
            }
            else if (!System.Text.RegularExpressions.Regex.IsMatch(siteName, @"^[a-zA-Z0-9_\s]+$"))
            {
                validation = characterValidation;
            }

            return validation;
        }

        /// <summary>
        /// Validate Host name.
        /// </summary>
        /// <param name="hostName"></param>
        /// <returns></returns>
        private static string HostNameValidation(string hostName)
        {
            string validation = string.Empty;
            UriHostNameType hostNameType = Uri.CheckHostName(hostName);
            if (hostNameType == UriHostNameType.Unknown)
            {
                validation = "Please enter a valid domain name. Example: www.syncfusion.com";
            }

            return validation;
        }

        /// <summary>
        /// Check the running Asp.Net applications with the specified port number.
        /// </summary>
        /// <param name="siteName"></param>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        string CheckRunningSite(string siteName, string portNumber)
        {

            // Any exception, including int.Parse failing on text such as "99999999999", is logged
            // and the method falls through to return "Valid".
            try
            {

                int.Parse(portNumber);
                // ServerManager reads the IIS configuration. The using block disposes it after the
                // scan.
                using (Microsoft.Web.Administration.ServerManager serverManager = new Microsoft.Web.Administration.ServerManager())
                {
                    string currentSiteName = string.Empty;
                    string currentSitePort = string.Empty;

                    // Every binding of every site is visited, and the first matching rule returns.
                    foreach (Microsoft.Web.Administration.Site site in serverManager.Sites)
                    {
                        foreach (Microsoft.Web.Administration.Binding binding in site.Bindings)
                        {
                            // Bindings whose EndPoint is null are skipped.
                            if (binding.EndPoint != null)
                            {
                                // The Equals comparisons below are ordinal and case-sensitive, so
                                // "MySite" does not match "mysite".
                                currentSiteName = site.ToString();
                                currentSitePort = binding.EndPoint.Port.ToString();
                                // The checks run in this order for each binding, and the first one
                                // that matches decides. A site already bound with this exact name and
                                // port counts as valid, so this installation can be rerun.
                                if (currentSiteName.Equals(siteName) && currentSitePort.Equals(portNumber))
                                {
                                    return "Valid";
                                }

                                // When the site name is unchanged but the port is new, a binding
                                // that does not use the new port is passed over, and the later
                                // bindings are still checked for a clash.
                                if (!hostedPort.Equals(portNumber) && hostedSite.Equals(siteName) && !currentSitePort.Equals(portNumber))
                                {
                                    continue;
                                }

                                // A port clash counts only when the owning site is not stopped.
                                // For a stopped site on the same port, checking falls through to
                                // the name rule below.
                                if (currentSitePort.Equals(portNumber))
                                {
                                    if (!site.State.ToString().ToLower().Equals("stopped"))
                                    {
                                        return "Invalid Port";
                                    }
                                }

                                // Reached when the name matches but the port differs, or the port
                                // clashes with a stopped site of the same name.
                                if (currentSiteName.Equals(siteName))
                                {
                                    return "Invalid Site";
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (File.Exists("IISConfigurationWindows.log"))
                {
                    File.AppendAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationWindows.log", "Date Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
            }

            // Reached when no binding triggers a rule, or after a logged exception.
            return "Valid";

        }

        /// <summary>
        /// Returns false for a malformed or out-of-range port, or for one that any process is
        /// listening on. It also writes the matching message to lblPortValidation.
        /// </summary>
        public bool isPortNoValid(string customPortNumber)
        {
            lblPortValidation.Visible = false;

            bool isPortValid = true;

            // Short-circuit evaluation ensures double.Parse only sees all-digit text. The range
            // matches PortValidation, so 0 and 65535 are rejected.
            if (string.IsNullOrEmpty(customPortNumber) || !System.Text.RegularExpressions.Regex.IsMatch(customPortNumber, "^[0-9]+$") || (double.Parse(customPortNumber) >= 65535 || double.Parse(customPortNumber) <= 0))
            {
                isPortValid = false;
            }
            else
            {

                try
                {
                    System.Net.NetworkInformation.IPGlobalProperties iPGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                    // Both TCP and UDP listeners count. A UDP listener alone is enough to mark the
                    // port invalid.
                    System.Net.IPEndPoint[] tcpConnListeners = iPGlobalProperties.GetActiveTcpListeners();
                    System.Net.IPEndPoint[] udpConnListener = iPGlobalProperties.GetActiveUdpListeners();
                    var tcpPorts = tcpConnListeners.Select(p => p.Port).ToList();
                    var udpPorts = udpConnListener.Select(p => p.Port).ToList();

                    // int.Parse cannot overflow here because the value was already found to be
                    // below 65535.
                    if (tcpPorts.Contains(int.Parse(customPortNumber)) || udpPorts.Contains(int.Parse(customPortNumber)))
                    {
                        isPortValid = false;
                    }

                }
                catch (Exception ex)
                {
                    // If the listener query throws, the error is logged and the port stays valid.
                    if (File.Exists("IISConfigurationWindows.log"))
                    {
                        File.AppendAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                                DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                                + "\r\n\r\n" + new String('*', 65));
                    }
                    else
                    {
                        File.WriteAllText("IISConfigurationWindows.log", "Date Time : " +
                                DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                                + "\r\n\r\n" + new String('*', 65));
                    }
                }

            }

            // The message is chosen by re-running the checks in the same order. If all format
            // rules pass, the failure came from a listener match.
            if (!isPortValid)
            {
                lblPortValidation.Visible = true;
                if (string.IsNullOrEmpty(customPortNumber) || customPortNumber.Trim() == "")
                {
                    lblPortValidation.Text = "The website port number is empty.\r\nPlease enter a valid port number.";
                }
                else if (!System.Text.RegularExpressions.Regex.IsMatch(customPortNumber, "^[0-9]+$"))
                {
                    lblPortValidation.Text = "The given port number is not valid.\r\nPlease enter a valid port number.";
                }
                else if (double.Parse(customPortNumber) >= 65535 || double.Parse(customPortNumber) <= 0)
                {
                    lblPortValidation.Text = "The port number value exceeds the limit.\r\nPlease enter a port number between 0 to 65535.";
                }
                else
                {
                    lblPortValidation.Text = "The given port number is reserved by another site.\r\nPlease try another port number.";
                }

            }

            return isPortValid;
        }

        /// <summary>
        /// Applies all SiteValidation rules as a single yes-or-no test without producing a message.
        /// </summary>
        public bool isSiteNameValid(string siteName)
        {
            if (string.IsNullOrEmpty(siteName) || !System.Text.RegularExpressions.Regex.IsMatch(siteName, @"^[a-zA-Z0-9_\s]+$") || siteName.StartsWith("_") || siteName.EndsWith("_") || siteName.Length > 60)
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Cancel the IIS Configuration utility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// When change in the Website Name textbox, validate and enable the Submit button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebsiteName_TextChanged(object sender, EventArgs e)
        {
            // Submit is enabled only when all three trimmed boxes are non-empty. The same
            // expression runs in each TextChanged handler, so editing any box re-evaluates it.
            btnSubmit.Enabled = (string.IsNullOrEmpty(txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(txtWebsiteName.Text.Trim()) || string.IsNullOrEmpty(txtDomainName.Text.Trim())) ? false : true;

        }

        /// <summary>
        /// When change in the Website Port textbox, validate and enable the Submit button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebsitePort_TextChanged(object sender, EventArgs e)
        {
            // Same rule as the other two handlers; this also re-enables Submit after a failed
            // validation once the port is edited.
            btnSubmit.Enabled = (string.IsNullOrEmpty(txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(txtWebsiteName.Text.Trim()) || string.IsNullOrEmpty(txtDomainName.Text.Trim())) ? false : true;

        }

        /// <summary>
        /// When change in the Domain Name textbox, validate and enable the submit button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DomainName_TextChanged(object sender, EventArgs e)
        {

            // Same rule as the other two handlers, triggered by edits to the domain box.
            btnSubmit.Enabled = (string.IsNullOrEmpty(txtWebsitePort.Text.Trim()) || string.IsNullOrEmpty(txtWebsiteName.Text.Trim()) || string.IsNullOrEmpty(txtDomainName.Text.Trim())) ? false : true;
        }


        /// <summary>
        /// Execute the application optimized for IIS with the valid command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgworker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on a thread-pool thread and uses only the static fields set before
                // RunWorkerAsync, not the text boxes.
                Process process = new Process();

                process.StartInfo.FileName = consoleUtilityName;
                // For port 8080, site "My Site" and domain localhost, the arguments become:
                // Install 8080 "My Site" localhost. Only the site name is quoted, so it may
                // contain spaces.
                process.StartInfo.Arguments = "Install " + portNumber + " " + "\"" + siteName + "\" " + domainName;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // CreateNoWindow only takes effect when UseShellExecute is false.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                // Blocks the worker until the installer ends. The exit code is not read.
                process.WaitForExit();

                // Closes the application after the installer exits, whatever it returned.
                Application.Exit();
            }
            catch (Exception ex)
            {
                if (File.Exists("IISConfigurationWindows.log"))
                {
                    File.AppendAllText("IISConfigurationWindows.log", "\r\n\r\nDate Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
                else
                {
                    File.WriteAllText("IISConfigurationWindows.log", "Date Time : " +
                            DateTime.Now.ToString() + "\r\n\r\nError Details : " + ex.Message
                            + "\r\n\r\n" + new String('*', 65));
                }
                // The installer could not be started; the UI thread tells the user below.
                e.Result = ex.Message;
            }

        }


        /// <summary>
        /// Runs on the UI thread after DoWork finishes. It restores the Submit button's visibility
        /// in every case.
        /// </summary>
        private void bgworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BusyIndicator.Visible = false;
            btnSubmit.Visible = true;
            // e.Result is non-null only when DoWork's catch stored the exception message. The
            // error path then shows a message and re-enables Submit for another try.
            if (e.Error != null || e.Result != null)
            {
                lblPortValidation.Text = consoleUtilityName + " could not be started.\r\nThe details are in IISConfigurationWindows.log.";
                lblPortValidation.Visible = true;
                btnSubmit.Enabled = true;
            }
        }

        /// <summary>
        /// Launch site installation help link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnhelp_Click(object sender, EventArgs e)
        {
            // Passes the help URL to Process.Start. Any failure, including a null URL from a
            // missing app setting, is caught.
            try
            {
                Process.Start(helpURL);
            }
            catch (Exception ex)
            {
                // AppendAllText creates this log when it is absent, so no existence check is
                // needed here.
                File.AppendAllText("IISExpressConfigurationWindows.log", "\r\n\r\nDate Time : " +
            DateTime.Now.ToString() + "Error while launch help document : " + ex.Message
            + "\r\n\r\n" + new String('*', 65));
            }
        }
    }
}
