namespace Syncfusion.Server.Base.Database.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Reflection;
    using System.Web.Configuration;
    using System.Windows.Forms;

    using Syncfusion.Server.Base.DataClasses;
    using Syncfusion.Server.Base.Encryption;
    using Syncfusion.Server.Base.Logger;

    /// <summary>
    /// Represents Windows form for SQLServer database configuration utility.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class DatabaseConfigurationMSSql : Form
    {
        /// <summary>
        /// The system settings serializer
        /// </summary>
        private readonly SystemSettingsSerializer _systemSettingsSerializer = new SystemSettingsSerializer();

        /// <summary>
        /// The system setting
        /// </summary>
        private readonly SystemSettings systemSetting;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfigurationMSSql"/> class.
        /// </summary>
        public DatabaseConfigurationMSSql()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfigurationMSSql" /> class.
        /// </summary>
        /// <param name="connectionString">Connection string for existing database.</param>
        /// <param name="systemSettings">System settings of the application</param>
        /// <param name="rootPath">Root directory which contains the configuration file.</param>
        /// <exception cref="System.ArgumentNullException">
        /// systemSettings;SystemSettings is null
        /// or
        /// rootPath;RootPath is null or
        /// connectionString;ConnectionString is null or
        /// or
        /// connectionString;InvalidConnectionString,Key value not found or
        /// connectionString;InvalidConnectionString.
        /// </exception>
        public DatabaseConfigurationMSSql(string connectionString, SystemSettings systemSettings, string rootPath)
        {
            if (systemSettings == null)
            {
                throw new ArgumentNullException("systemSettings", "SystemSettings is null");
            }

            if (string.IsNullOrWhiteSpace(rootPath))
            {
                throw new ArgumentNullException("rootPath", "RootPath is null");
            }

            this.systemSetting = systemSettings;
            this.RootPath = rootPath;
            string applicationName = WebConfigurationManager.AppSettings["ApplicationName"];
            this.Text = this.systemSetting.InstallationFolder + " " + applicationName + " - ConnectionStringEditor";
            this.Update();
            // Setting the title and content labels must wait until InitializeComponent has run,
            // because the labels do not exist before it. The form's own Text can be set earlier
            // because it belongs to the Form itself.
            this.InitializeComponent();
            this.title.Text = this.systemSetting.InstallationFolder + " " + applicationName;
            this.content.Text = "This utility allows the user to change the credentials used to connect to the " + applicationName + " database in the " + this.systemSetting.InstallationFolder + " " + applicationName;
            this.backgroundWorker.WorkerReportsProgress = true;
            AuthenticationType storedAuthenticationType = this.systemSetting.SqlConfiguration.AuthenticationType;
            DatabaseType storedServerType = systemSettings.SqlConfiguration.ServerType;
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("connectionString", "ConnectionString is null");
            }

            // This rejects the string only when both "Data Source" and "Initial Catalog" are
            // absent. A string containing just one of them passes and goes on to the builder.
            if (!connectionString.Contains("Data Source") && !connectionString.Contains("Initial Catalog"))
            {
                throw new ArgumentNullException("connectionString", "InvalidConnectionString,Key value not found");
            }

            // SqlConnectionStringBuilder throws ArgumentException when the string has a keyword it
            // does not recognise or is malformed. That exception is not caught here and propagates
            // to the caller.
            SqlConnectionStringBuilder constructConnectionString = new SqlConnectionStringBuilder(connectionString);
            if (constructConnectionString["Data Source"] == (object)string.Empty || constructConnectionString["Initial Catalog"] == (object)string.Empty)
            {
                throw new ArgumentNullException("connectionString", "InvalidConnectionString");
            }

            object server = constructConnectionString["Data Source"];
            object initialCatalog = constructConnectionString["Initial Catalog"];
            object username = constructConnectionString["User ID"];
            // The server and database fields are filled in only for DatabaseType.MSSQLServer. For any
            // other type the form opens with them blank.
            if (storedServerType == DatabaseType.MSSQLServer)
            {
                string type = "MSSQL";
                this.serverLabel.Text = "Connect to " + type + " Database";
                if (storedAuthenticationType == AuthenticationType.Windows)
                {
                    this.servername.Text = server.ToString();
                    // The combo box is Sorted, so "SQL Server Authentication" is index 0 and
                    // "Windows Authentication" is index 1. Every index test in this class depends
                    // on that order, so renaming either item can swap their meaning.
                    this.authenticationType.SelectedIndex = 1;
                    this.username.Enabled = false;
                    this.password.Enabled = false;
                    this.databaseName.Text = initialCatalog.ToString();
                }
                else
                {
                    this.servername.Text = server.ToString();
                    this.authenticationType.SelectedIndex = 0;
                    this.username.Text = username.ToString();
                    // The stored password is never shown. The user must type it again before Save,
                    // or the SQL login test will use an empty password.
                    this.password.Text = string.Empty;
                    this.databaseName.Text = initialCatalog.ToString();
                }
            }
        }

        /// <summary>
        /// Gets or sets the root path.
        /// </summary>
        /// <value>
        /// The root path.
        /// </value>
        public string RootPath { get; set; }

        /// <summary>
        /// Determines whether [is valid connection] [the specified connection string].
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="dbSupport">database type supported for connection string.</param>
        /// <returns>
        /// Returns empty string if connection string is valid else returns invalid message.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// connectionString;ConnectionString is null or
        /// connectionString;InvalidConnectionString or
        /// connectionString;InvalidConnectionString
        /// </exception>
        public static string IsValidConnection(string connectionString, DatabaseType dbSupport)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("connectionString", "ConnectionString is null");
            }

            if (!connectionString.Contains("Data Source") && !connectionString.Contains("Initial Catalog"))
            {
                throw new ArgumentNullException("connectionString", "InvalidConnectionString");
            }

            if (dbSupport == DatabaseType.MSSQLServer)
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        LogExtension.LogInfo("SQL server connected successfully", MethodBase.GetCurrentMethod());
                        return string.Empty;
                    }
                    catch (SqlException sqlException)
                    {
                        LogExtension.LogInfo("Invalid connection properties", MethodBase.GetCurrentMethod());
                        LogExtension.LogError("Error in checking wheteher a valid conection exists", sqlException, MethodBase.GetCurrentMethod());
                        // The inner exception's message is preferred when there is one, because it
                        // usually names the underlying network or login cause.
                        string message = (sqlException.InnerException != null) ? sqlException.InnerException.Message : sqlException.Message;
                        return message;
                    }
                }
            }

            // Any type other than MSSql ends the application here. Application.Exit only asks the
            // message loops to close, so execution continues and the message is returned, which
            // keeps the caller from saving the untested string.
            MessageBox.Show("Invalid Connection,Not supported for MSSQLCE.");
            Application.Exit();
            return "Invalid Connection,Not supported for MSSQLCE.";
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the AuthenticationType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void AuthenticationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing Windows authentication clears the username and password. This keeps earlier
            // SQL credentials from being read back in Save_Click and sent to the worker.
            if (this.authenticationType.SelectedIndex == 1)
            {
                this.usernameLabel.Text = "&Username:";
                this.username.Text = string.Empty;
                this.usernameLabel.Enabled = false;
                this.username.Enabled = false;
                this.password.Text = string.Empty;
                this.passwordLabel.Enabled = false;
                this.password.Enabled = false;
            }
            else
            {
                // The label becomes "&Login:" so that its Alt+L mnemonic matches the shortcut
                // handled in DatabaseConfigurationMSSQL_KeyDown.
                this.usernameLabel.Text = "&Login:";
                this.username.Enabled = true;
                this.password.Enabled = true;
                this.usernameLabel.Enabled = true;
                this.passwordLabel.Enabled = true;
            }
        }

        /// <summary>
        /// Handles the DoWork event of the BackgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            DatabaseConfiguration configuration = e.Argument as DatabaseConfiguration;
            string connectionString = string.Empty;
            SystemSettings setting = this.systemSetting;
            int progressPercentage = 0;
            string result = string.Empty;
            string syncfusionDbResult = string.Empty;
            AuthenticationType auth = configuration.AuthenticationType;

            // A SQL login needs a user name, so the save is stopped before any connection string
            // is built. An empty password is allowed through.
            if (auth == AuthenticationType.SqlServer && string.IsNullOrEmpty(configuration.UserName))
            {
                string servername = configuration.ServerName;
                // ReportProgress(0) is marshalled to the UI thread. There
                // BackgroundWorker_ProgressChanged sets the marquee speed to 0 and hides the bar.
                // Every exit path from this method calls it so the bar does not keep animating.
                worker.ReportProgress(progressPercentage);
                LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod());
                worker.CancelAsync();
                LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod());
                MessageBox.Show("Cannot connect to " + servername + ".\n\nAdditional information:\n\nProperty login was not set.", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DatabaseType serverType = setting.SqlConfiguration.ServerType;
                if (auth == AuthenticationType.Windows)
                {
                    string server = configuration.ServerName;
                    string initialCatalog = configuration.DatabaseName;

                    // IntegratedSecurity uses the current Windows identity, so neither a user ID
                    // nor a password is placed in the connection string.
                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = initialCatalog, IntegratedSecurity = true };
                    connectionString = connectionStringBuilder.ConnectionString;
                    syncfusionDbResult = IsValidConnection(connectionString, serverType);

                    if (syncfusionDbResult.Length == 0)
                    {
                        syncfusionDbResult = "Database credentials has been saved successfully.";
                    }
                    else
                    {
                        worker.ReportProgress(progressPercentage);
                        LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod());
                        worker.CancelAsync();
                        LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod());
                        MessageBox.Show(syncfusionDbResult, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // The authentication type is changed only after the test connection has
                    // opened. A failed test returns before this line and leaves the settings
                    // untouched.
                    setting.SqlConfiguration.AuthenticationType = auth;
                }
                else
                {
                    string username = configuration.UserName;
                    string password = configuration.Password;
                    string server = configuration.ServerName;
                    string initialCatalog = configuration.DatabaseName;

                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = initialCatalog, UserID = username, Password = password };
                    connectionString = connectionStringBuilder.ConnectionString;
                    result = IsValidConnection(connectionString, serverType);
                    if (!string.IsNullOrEmpty(result))
                    {
                        worker.ReportProgress(progressPercentage);
                        LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod());
                        worker.CancelAsync();
                        LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod());
                        MessageBox.Show(result, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    setting.SqlConfiguration.AuthenticationType = auth;
                }

                // Only a connection string that has just opened successfully is encrypted and
                // written. The plain-text string is never stored in the settings.
                this.systemSetting.SqlConfiguration.ConnectionString = TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128);
                this.systemSetting.SqlConfiguration.ServerType = setting.SqlConfiguration.ServerType;
                this.systemSetting.SqlConfiguration.AuthenticationType = setting.SqlConfiguration.AuthenticationType;
                this.systemSetting.SqlConfiguration.DatabaseName = setting.SqlConfiguration.DatabaseName;
                // The path is plain string concatenation, so RootPath and
                // ServerSetup.Configuration must join into a valid file path without an added
                // separator.
                this._systemSettingsSerializer.Serialize(this.systemSetting, this.RootPath + ServerSetup.Configuration);

                if (auth == AuthenticationType.Windows)
                {
                    worker.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod());
                    worker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod());
                    MessageBox.Show(syncfusionDbResult, "SUCCESS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The application exits once the settings file is written, so the form is
                    // never reused after a save.
                    Application.Exit();
                }
                else
                {
                    worker.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod());
                    worker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod());
                    MessageBox.Show("Database credentials has been saved successfully.", "SUCCESS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Handles the ProgressChanged event of the BackgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs" /> instance containing the event data.</param>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A speed of 0 stops the marquee animation before the bar is hidden.
            this.progressBar.MarqueeAnimationSpeed = e.ProgressPercentage;
            this.progressBar.Hide();
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the BackgroundWorker control: shows the error that
        /// ended the work, e.g. from writing the settings file, and hides the bar; the form stays
        /// open for another Save.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.progressBar.Hide();
                MessageBox.Show(e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the Click event of the Cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Handles the KeyDown event of the DatabaseConfigurationMSSQL control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void DatabaseConfigurationMSSQL_KeyDown(object sender, KeyEventArgs e)
        {
            // These shortcuts work because KeyPreview is true, so the form sees the keys before
            // the focused control does. Alt+L targets the username box, whose label reads
            // "&Login:" only under SQL authentication.
            if (e.Alt && e.KeyCode == Keys.L)
            {
                this.username.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.P)
            {
                this.password.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.A)
            {
                this.authenticationType.Focus();
            }
        }

        /// <summary>
        /// Handles the Load event of the DatabaseConfigurationMSSQL control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DatabaseConfigurationMSSQL_Load(object sender, EventArgs e)
        {
            this.progressBar.Hide();
        }

        /// <summary>
        /// Handles the Click event of the Save control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Save_Click(object sender, EventArgs e)
        {
            LogExtension.LogInfo("Save button clicked to save the credentials", MethodBase.GetCurrentMethod());
            AuthenticationType authmode;

            // Index 1 is Windows because the combo box is sorted. Anything else, including no
            // selection (-1), is treated as SQL Server authentication.
            if (this.authenticationType.SelectedIndex == 1)
            {
                authmode = AuthenticationType.Windows;
            }
            else
            {
                authmode = AuthenticationType.SqlServer;
            }

            LogExtension.LogInfo("Background Worker will be called next", MethodBase.GetCurrentMethod());
            // If the worker is already running, the click is ignored. This prevents a second test
            // and save from starting while the first is still in progress.
            if (!this.backgroundWorker.IsBusy)
            {
                // The progress bar hidden in DatabaseConfigurationMSSQL_Load is shown again here.
                // A non-zero speed restarts the marquee that ProgressChanged stopped.
                this.progressBar.Show();
                this.progressBar.MarqueeAnimationSpeed = 5;
                // The field values are copied into a DatabaseConfiguration on the UI thread and
                // passed as the worker argument. DoWork reads them from e.Argument rather than
                // from the text boxes.
                this.backgroundWorker.RunWorkerAsync(new DatabaseConfiguration { ServerName = this.servername.Text, AuthenticationType = authmode, UserName = this.username.Text, Password = this.password.Text, DatabaseName = this.databaseName.Text });
            }
        }
    }
}
