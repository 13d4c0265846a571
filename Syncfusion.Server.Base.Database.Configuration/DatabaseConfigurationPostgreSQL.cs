/*
 * A Windows Forms dialog that lets a user replace the PostgreSQL credentials held in a settings
 * object and write them back to a configuration file. The constructor parses the current
 * connection string with NpgsqlConnectionStringBuilder to fill in the fields. Save_Click copies
 * the field values into a DatabaseConfiguration and hands it to a BackgroundWorker. On the worker
 * thread, BackgroundWorker1_DoWork builds a new connection string, tests it through
 * IsValidConnection, encrypts it into the shared systemSetting, serializes that to disk and exits
 * the application on success. The progress handler hides the marquee bar, and the completion
 * handler shows any exception that escaped DoWork.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Windows.Forms;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;
using Npgsql;
using Syncfusion.Server.Base.Database.Configuration.Properties;

namespace Syncfusion.Server.Base.Database.Configuration
{
    public class DatabaseConfigurationPostgreSQL : Form
    {
        /// <summary>
        /// Used once, in DoWork, to write systemSetting to RootPath plus ServerSetup.Configuration.
        /// </summary>
        private SystemSettingsSerializer _systemSettingsSerializer = new SystemSettingsSerializer();
        /// <summary>
        /// The caller's settings object, kept by reference; DoWork writes the encrypted connection
        /// string and authentication type straight into its SqlConfiguration before serializing it.
        /// </summary>
        private SystemSettings systemSetting;
        private Label servernameLabel;
        private Label authenticationLabel;
        private Label portLabel;
        private Label usernameLabel;
        private Label passwordLabel;
        private Label databaseLabel;
        private TextBox servername;
        private TextBox port;
        private TextBox username;
        private TextBox password;
        private TextBox databaseName;
        private ComboBox authenticationType;
        private ProgressBar progressBar1;
        private Button save;
        private Button cancel;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label title;
        private Label content;
        private Label serverLabel;
        private BackgroundWorker backgroundWorker1;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The settings and root path checks run before InitializeComponent, but the connection
        /// string checks run after it, so a bad connection string throws only once the controls
        /// exist.
        /// </summary>
        public DatabaseConfigurationPostgreSQL(
            String connectionString,
            SystemSettings systemSettings,
            String rootPath)
        {
            if (systemSettings == null) { throw new ArgumentNullException("SystemSettings is null"); }
            if (String.IsNullOrWhiteSpace(rootPath)) { throw new ArgumentNullException("RootPath is null"); }
            systemSetting = systemSettings;
            RootPath = rootPath;
            // If the ApplicationName key is missing, the lookup gives null, and string
            // concatenation treats null as empty, so the titles still build.
            string APPName = WebConfigurationManager.AppSettings["ApplicationName"];
            Text = systemSetting.InstallationFolder +" "+ APPName +" - ConnectionStringEditor";
            Update();
            // Must come before any line below that touches title, content, serverLabel or the text
            // boxes, because InitializeComponent is what creates those controls.
            InitializeComponent();
            title.Text = systemSetting.InstallationFolder +" "+ APPName;
            content.Text =
                "This utility allows the user to change the credentials used to connect to the " + APPName +
                " database in the " + systemSetting.InstallationFolder + " " + APPName;
            backgroundWorker1.WorkerReportsProgress = true;
            AuthenticationType storedAuthenticationType = systemSetting.SqlConfiguration.AuthenticationType;
            DatabaseType storedServerType = systemSettings.SqlConfiguration.ServerType;
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("ConnectionString is null");
            }
            // This rejects the string only when neither key appears; a string with just one of
            // them goes on to the builder. Contains is ordinal and case-sensitive, so the keys
            // must be written with this capitalisation.
            if (!connectionString.Contains("Server") && !connectionString.Contains("Database"))
            {
                throw new ArgumentNullException("InvalidConnectionString,Key value not found");
            }
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(connectionString);
            if (builder["Server"] == (object)string.Empty || builder["Database"] == (object)string.Empty)
            {
                throw new ArgumentNullException("InvalidConnectionString");
            }
            // The builder indexer returns objects; each one is turned into text with ToString when
            // it is copied into a field below.
            object serverName = builder["Server"];
            object userName = builder["User Id"];
            object portname = builder["Port"];
            object databaseNameValue = builder["Database"];
            // The fields are filled only for a stored PostgreSQL server type; for any other type
            // the text boxes stay empty and the combo box has no selection (index -1).
            if (storedServerType == DatabaseType.PostgreSQL)
            {
                string ServerLabelText = "PostgreSQL";
                serverLabel.Text = "Connect to " + ServerLabelText + " Database";
                // The combo box is Sorted, so "SQL Server Authentication" sorts before "Windows
                // Authentication": index 0 means SQL login and index 1 means Windows.
                if (storedAuthenticationType == AuthenticationType.Windows)
                {
                    servername.Text = serverName.ToString();
                    // Setting SelectedIndex raises SelectedIndexChanged, so
                    // AuthenticationType_SelectedIndexChanged also runs here and clears and
                    // disables the user and password fields and labels.
                    authenticationType.SelectedIndex = 1;
                    username.Enabled = false;
                    password.Enabled = false;
                    port.Text = portname.ToString();
                    databaseName.Text = databaseNameValue.ToString();
                }
                else
                {
                    servername.Text = serverName.ToString();
                    authenticationType.SelectedIndex = 0;
                    username.Text = userName.ToString();
                    // The stored password is not copied into the form, so in this mode it has to
                    // be typed again before Save.
                    password.Text = string.Empty;
                    port.Text = portname.ToString();
                    databaseName.Text = databaseNameValue.ToString();
                }
            }
        }
        public DatabaseConfigurationPostgreSQL()
        {
        }
        /// <summary>
        /// Gets or sets the root path of the configuration file.
        /// </summary>
        public String RootPath { get; set; }
        /// <summary>
        /// Returns an empty string when the connection opens, and also when serverType is not
        /// PostgreSQL, in which case nothing is tested. Otherwise it returns the error text.
        /// Callers treat an empty result as success. The ArgumentNullExceptions are thrown, not
        /// returned; inside DoWork they end up in RunWorkerCompleted as e.Error.
        /// </summary>
        public static string IsValidConnection(DatabaseType serverType, string connectionTest)
        {
            if (string.IsNullOrWhiteSpace(connectionTest))
            {
                throw new ArgumentNullException("ConnectionString is null");
            }
            if (!connectionTest.Contains("Server") || !connectionTest.Contains("Database"))
            {
                throw new ArgumentNullException("InvalidConnectionString");
            }
            if (serverType == DatabaseType.PostgreSQL)
            {
                // Starting from an empty connection gives the finally block an object to Close
                // even when the constructor on the next line throws on a malformed string.
                NpgsqlConnection sqlConnection = new NpgsqlConnection();
                try
                {
                    sqlConnection = new NpgsqlConnection(connectionTest);
                    sqlConnection.Open();
                    LogExtension.LogInfo("PostgreSQL server connected successfully", MethodInfo.GetCurrentMethod(), "");
                    return string.Empty;
                }
                catch (Exception exception)
                {
                    LogExtension.LogInfo("Invalid connection properties", MethodInfo.GetCurrentMethod(), "");
                    // The inner exception's message is preferred when there is one, so the message
                    // box shows the underlying cause rather than the outer wrapper text.
                    var errorMessage = exception.InnerException != null
                        ? exception.InnerException.Message
                        : exception.Message;
                    return errorMessage;
                }
                finally
                {
                    sqlConnection.Close();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Index 1 (Windows) clears and disables both credential fields. Switching back re-enables
        /// them but does not restore the earlier text.
        /// </summary>
        private void AuthenticationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (authenticationType.SelectedIndex == 1)
            {
                username.Text = string.Empty;
                usernameLabel.Enabled = false;
                username.Enabled = false;
                password.Text = string.Empty;
                passwordLabel.Enabled = false;
                password.Enabled = false;
            }
            else
            {
                username.Enabled = true;
                password.Enabled = true;
                usernameLabel.Enabled = true;
                passwordLabel.Enabled = true;
            }
        }
        /// <summary>
        /// Runs on a worker thread, so the form's controls are not touched here. ReportProgress(0)
        /// is the signal that hides the bar on the UI thread. CancelAsync only sets
        /// CancellationPending, which this method never reads; the work actually ends by returning
        /// or by Application.Exit.
        /// </summary>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            DatabaseConfiguration configuration = e.Argument as DatabaseConfiguration;
            String connectionString = string.Empty;
            // Both names refer to the same object, so the writes at the end through systemSetting
            // and the reads through settingsInformation are on the same SqlConfiguration.
            SystemSettings settingsInformation = systemSetting;
            int progressPercentage = 0;
            String testResult = string.Empty;
            String testResultInfo = string.Empty;
            var authenticationMode = configuration.AuthenticationType;
            // A SQL login with a blank user name stops here before any connection attempt or save.
            // Nothing is written, and the form stays open for another try.
            if (authenticationMode == AuthenticationType.SqlServer && string.IsNullOrEmpty(configuration.UserName))
            {
                string serverName = configuration.ServerName;
                bw.ReportProgress(progressPercentage);
                LogExtension.LogInfo("Background Worker - Report Progress called", MethodInfo.GetCurrentMethod(), "");
                bw.CancelAsync();
                LogExtension.LogInfo("Background Worker - Cancel Async called", MethodInfo.GetCurrentMethod(), "");
                MessageBox.Show(
                    "Cannot connect to " + serverName + ".\n\nAdditional information:\n\nProperty login was not set.",
                    "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DatabaseType serverType = settingsInformation.SqlConfiguration.ServerType;
                if (authenticationMode == AuthenticationType.Windows)
                {
                    string serverName = configuration.ServerName;
                    string databaseNameText = configuration.DatabaseName;
                    string portText = configuration.Port;
                    // Example: server "db1", port "5432" and database "app" give
                    // "Server=db1;Port=5432;Database=app; Integrated Security=true;", with no user
                    // id or password.
                    connectionString = "Server=" + serverName +
                                       ";Port=" + portText +
                                       ";Database=" + databaseNameText + "; Integrated Security=true;";
                    // On success the empty result is swapped for the message that the Windows
                    // branch shows further down; on failure the error text goes into the box and
                    // nothing is saved.
                    testResultInfo = IsValidConnection(serverType, connectionString);
                    if (string.IsNullOrEmpty(testResultInfo))
                    {
                        testResultInfo = "Database credentials has been saved successfully.";
                    }
                    else
                    {
                        bw.ReportProgress(progressPercentage);
                        LogExtension.LogInfo("Background Worker - Report Progress called", MethodInfo.GetCurrentMethod(), "");
                        bw.CancelAsync();
                        LogExtension.LogInfo("Background Worker - Cancel Async called", MethodInfo.GetCurrentMethod(), "");
                        MessageBox.Show(testResultInfo, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    settingsInformation.SqlConfiguration.AuthenticationType = authenticationMode;
                    settingsInformation.SqlConfiguration.IsWindowsAuthentication = true;
                }
                else
                {
                    string userName = configuration.UserName;
                    string password = configuration.Password;
                    string serverName = configuration.ServerName;
                    string databaseNameText = configuration.DatabaseName;
                    string portText = configuration.Port;
                    // The password is wrapped in single quotes, each apostrophe in it doubled, so
                    // that characters such as ';' or an apostrophe inside it stay within the
                    // Password value.
                    connectionString = "Server=" + serverName +
                                       ";Port=" + portText +
                                       ";Database=" + databaseNameText + ";user id="
                                       + userName + ";Password='" + password.Replace("'", "''") + "'";
                    // The test runs before anything is written, so a failed connection leaves the
                    // stored settings and the file unchanged.
                    testResult = IsValidConnection(serverType, connectionString);
                    if (!string.IsNullOrEmpty(testResult))
                    {
                        bw.ReportProgress(progressPercentage);
                        LogExtension.LogInfo("Background Worker - Report Progress called", MethodInfo.GetCurrentMethod(), "");
                        bw.CancelAsync();
                        LogExtension.LogInfo("Background Worker - Cancel Async called", MethodInfo.GetCurrentMethod(), "");
                        MessageBox.Show(testResult, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    settingsInformation.SqlConfiguration.AuthenticationType = authenticationMode;
                    settingsInformation.SqlConfiguration.IsWindowsAuthentication = false;
                }
                // What is stored is the DoEncryption output with a 128-bit key length, not the
                // plain connection string.
                systemSetting.SqlConfiguration.ConnectionString = TokenCryptography.DoEncryption(
                    connectionString,
                    EncryptionKeyLength.Bit128);
                systemSetting.SqlConfiguration.ServerType = settingsInformation.SqlConfiguration.ServerType;
                systemSetting.SqlConfiguration.AuthenticationType = settingsInformation.SqlConfiguration.AuthenticationType;
                systemSetting.SqlConfiguration.DatabaseName = settingsInformation.SqlConfiguration.DatabaseName;
                // The path is built by plain concatenation with no separator added, so RootPath
                // and ServerSetup.Configuration have to join correctly as given.
                _systemSettingsSerializer.Serialize(systemSetting, RootPath + ServerSetup.Configuration);
                // The two branches differ only in where the success text comes from: Windows shows
                // testResultInfo, which was set after a successful test above.
                if (authenticationMode == AuthenticationType.Windows)
                {
                    bw.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodInfo.GetCurrentMethod(),
                        "");
                    bw.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodInfo.GetCurrentMethod(), "");
                    MessageBox.Show(testResultInfo, "SUCCESS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Runs after the message box is dismissed and closes the whole application,
                    // not just this form.
                    Application.Exit();
                }
                else
                {
                    bw.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodInfo.GetCurrentMethod(),
                        "");
                    bw.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodInfo.GetCurrentMethod(), "");
                    MessageBox.Show(@"Database credentials has been saved successfully.", "SUCCESS",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                }
            }
        }
        /// <summary>
        /// Every ReportProgress call in DoWork passes 0, so this sets the marquee speed to 0 and
        /// hides the bar before a result message is shown.
        /// </summary>
        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.MarqueeAnimationSpeed = e.ProgressPercentage;
            progressBar1.Visible = false;
        }
        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception in DoWork, e.g. from writing the settings file, ends the work here: the
            // bar is hidden and the error shown, and the form stays open for another Save.
            if (e.Error != null)
            {
                progressBar1.Visible = false;
                MessageBox.Show(e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Exits the whole application rather than closing only this form, so nothing is saved.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        /// <summary>
        /// The bar is hidden until Save_Click shows it for the length of a background run.
        /// </summary>
        private void DatabaseConfigurationPostgreSQL_Load(object sender, EventArgs e)
        {
            progressBar1.Visible = false;
        }
        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form receives these keys before the
        /// focused control. Alt+U, Alt+P and Alt+A move focus to the user name, password and
        /// authentication fields.
        /// </summary>
        private void DatabaseConfiguration_PostgreSQL_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Alt && (e.KeyCode == Keys.U))
            {
                username.Focus();
            }
            else if (e.Alt && (e.KeyCode == Keys.P))
            {
                password.Focus();
            }
            else if (e.Alt && (e.KeyCode == Keys.A))
            {
                authenticationType.Focus();
            }
        }
        /// <summary>
        /// SelectedIndex 1 maps to Windows, and any other value, including -1 when nothing is
        /// selected, maps to a SQL login. The field texts are copied on the UI thread into a
        /// DatabaseConfiguration, which is how DoWork reads them without touching the controls.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            LogExtension.LogInfo("Save button clicked to save the credentials", MethodInfo.GetCurrentMethod(), "");
            AuthenticationType authenticationMode;
            if (authenticationType.SelectedIndex == 1)
            {
                authenticationMode = AuthenticationType.Windows;
            }
            else
            {
                authenticationMode = AuthenticationType.SqlServer;
            }
            LogExtension.LogInfo("Background Worker will be called next", MethodInfo.GetCurrentMethod(), "");
            //if background worker is not running, run as async.
            if (!backgroundWorker1.IsBusy)
            {
                progressBar1.Visible = true;
                // The marquee style is set in InitializeComponent; a non-zero speed starts the
                // animation, which ProgressChanged later stops by setting it to 0.
                progressBar1.MarqueeAnimationSpeed = 5;
                backgroundWorker1.RunWorkerAsync(
                    new DatabaseConfiguration()
                    {
                        ServerName = servername.Text,
                        AuthenticationType = authenticationMode,
                        UserName = username.Text,
                        Password = password.Text,
                        DatabaseName = databaseName.Text,
                        Port = port.Text,
                    });
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose (disposing true); the base class
            // disposes the form's own controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DatabaseConfigurationPostgreSQL));
            this.servernameLabel = new Label();
            this.authenticationLabel = new Label();
            this.portLabel = new Label();
            this.usernameLabel = new Label();
            this.passwordLabel = new Label();
            this.databaseLabel = new Label();
            this.servername = new TextBox();
            this.port = new TextBox();
            this.username = new TextBox();
            this.password = new TextBox();
            this.databaseName = new TextBox();
            this.authenticationType = new ComboBox();
            this.progressBar1 = new ProgressBar();
            this.save = new Button();
            this.cancel = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.title = new Label();
            this.content = new Label();
            this.serverLabel = new Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // Servername_label
            // 
            this.servernameLabel.AutoSize = true;
            this.servernameLabel.Location = new System.Drawing.Point(17, 175);
            this.servernameLabel.Name = "Servername_label";
            this.servernameLabel.Size = new System.Drawing.Size(99, 20);
            this.servernameLabel.TabIndex = 0;
            this.servernameLabel.Text = "&Servername:";
            this.servernameLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Authentication_label
            // 
            this.authenticationLabel.AutoSize = true;
            this.authenticationLabel.Location = new System.Drawing.Point(17, 212);
            this.authenticationLabel.Name = "Authentication_label";
            this.authenticationLabel.Size = new System.Drawing.Size(150, 20);
            this.authenticationLabel.TabIndex = 1;
            this.authenticationLabel.Text = "&AuthenticationType:";
            // 
            // Port_label
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(19, 255);
            this.portLabel.Name = "Port_label";
            this.portLabel.Size = new System.Drawing.Size(42, 20);
            this.portLabel.TabIndex = 2;
            this.portLabel.Text = "&Port:";
            // 
            // Username_label
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Location = new System.Drawing.Point(17, 294);
            this.usernameLabel.Name = "Username_label";
            this.usernameLabel.Size = new System.Drawing.Size(87, 20);
            this.usernameLabel.TabIndex = 3;
            this.usernameLabel.Text = "&Username:";
            // 
            // Password_label
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(19, 334);
            this.passwordLabel.Name = "Password_label";
            this.passwordLabel.Size = new System.Drawing.Size(82, 20);
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "&Password:";
            // 
            // Database_label
            // 
            this.databaseLabel.AutoSize = true;
            this.databaseLabel.Location = new System.Drawing.Point(17, 373);
            this.databaseLabel.Name = "Database_label";
            this.databaseLabel.Size = new System.Drawing.Size(125, 20);
            this.databaseLabel.TabIndex = 5;
            this.databaseLabel.Text = "&DatabaseName:";
            // 
            // Servername
            // 
            this.servername.Enabled = false;
            this.servername.Location = new System.Drawing.Point(257, 169);
            this.servername.Name = "Servername";
            this.servername.ReadOnly = true;
            this.servername.Size = new System.Drawing.Size(441, 26);
            this.servername.TabIndex = 15;
            // 
            // Port
            // 
            this.port.Location = new System.Drawing.Point(257, 249);
            this.port.Name = "Port";
            this.port.ReadOnly = true;
            this.port.Size = new System.Drawing.Size(441, 26);
            this.port.TabIndex = 1;
            // 
            // Username
            // 
            this.username.Location = new System.Drawing.Point(257, 288);
            this.username.Name = "Username";
            this.username.Size = new System.Drawing.Size(441, 26);
            this.username.TabIndex = 2;
            // 
            // Password
            // 
            this.password.Location = new System.Drawing.Point(257, 328);
            this.password.Name = "Password";
            this.password.Size = new System.Drawing.Size(441, 26);
            this.password.TabIndex = 3;
            this.password.UseSystemPasswordChar = true;
            // 
            // DatabaseName
            // 
            this.databaseName.Enabled = false;
            this.databaseName.Font = new Font("Microsoft Sans Serif", 8.0f);
            this.databaseName.Location = new System.Drawing.Point(257, 367);
            this.databaseName.Name = "DatabaseName";
            this.databaseName.ReadOnly = true;
            this.databaseName.Size = new System.Drawing.Size(441, 26);
            this.databaseName.TabIndex = 4;
            // 
            // AuthenticationType
            // 
            this.authenticationType.AllowDrop = true;
            this.authenticationType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.authenticationType.Font = new Font("Microsoft Sans Serif", 8.0f);
            this.authenticationType.FormattingEnabled = true;
            this.authenticationType.Items.AddRange(new object[] { "SQL Server Authentication", "Windows Authentication" });
            this.authenticationType.Location = new System.Drawing.Point(257, 208);
            this.authenticationType.MaxDropDownItems = 2;
            this.authenticationType.Name = "AuthenticationType";
            this.authenticationType.Size = new System.Drawing.Size(441, 28);
            this.authenticationType.Sorted = true;
            this.authenticationType.TabIndex = 0;
            this.authenticationType.SelectedIndexChanged += new System.EventHandler(this.AuthenticationType_SelectedIndexChanged);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(0, 146);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(714, 4);
            this.progressBar1.Style = ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 7;
            // 
            // Save
            // 
            this.save.Location = new System.Drawing.Point(461, 447);
            this.save.Name = "Save";
            this.save.Size = new System.Drawing.Size(111, 33);
            this.save.TabIndex = 5;
            this.save.Text = "Save";
            this.save.UseVisualStyleBackColor = true;
            this.save.Click += new System.EventHandler(this.Save_Click);
            // 
            // Cancel
            // 
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(587, 447);
            this.cancel.Name = "Cancel";
            this.cancel.Size = new System.Drawing.Size(111, 33);
            this.cancel.TabIndex = 6;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 417);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 20);
            this.label1.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 417);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 20);
            this.label2.TabIndex = 17;
            // 
            // label3
            // 
            this.label3.BorderStyle = BorderStyle.Fixed3D;
            this.label3.Location = new System.Drawing.Point(19, 429);
            this.label3.Margin = new System.Windows.Forms.Padding(15, 18, 3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(684, 2);
            this.label3.TabIndex = 18;
            // 
            // title
            // 
            this.title.Anchor = AnchorStyles.Top;
            this.title.Font = new Font("Microsoft Sans Serif", 15.0f);
            this.title.Location = new System.Drawing.Point(0, 9);
            this.title.Name = "Title";
            this.title.Size = new System.Drawing.Size(714, 45);
            this.title.TabIndex = 19;
            this.title.TextAlign = ContentAlignment.TopCenter;
            // 
            // content
            // 
            this.content.Font = new Font("Microsoft Sans Serif", 9.0f);
            this.content.Location = new System.Drawing.Point(0, 57);
            this.content.Name = "Content";
            this.content.Size = new System.Drawing.Size(714, 50);
            this.content.TabIndex = 20;
            this.content.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // serverlabel
            // 
            this.serverLabel.Font = new Font("Segoe UI", 11.0f);
            this.serverLabel.Location = new System.Drawing.Point(0, 110);
            this.serverLabel.Margin = new System.Windows.Forms.Padding(0);
            this.serverLabel.Name = "Server_label";
            this.serverLabel.Size = new System.Drawing.Size(714, 30);
            this.serverLabel.TabIndex = 21;
            this.serverLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            //
            // DatabaseConfigurationPostgreSQL
            //
            this.AcceptButton = save;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Control;
            this.CancelButton = cancel;
            this.ClientSize = new System.Drawing.Size(715, 495);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.content);
            this.Controls.Add(this.title);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.save);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.authenticationType);
            this.Controls.Add(this.databaseName);
            this.Controls.Add(this.password);
            this.Controls.Add(this.username);
            this.Controls.Add(this.port);
            this.Controls.Add(this.servername);
            this.Controls.Add(this.databaseLabel);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.usernameLabel);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.authenticationLabel);
            this.Controls.Add(this.servernameLabel); FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseConfigurationPostgreSQL";
            this.Load += new System.EventHandler(this.DatabaseConfigurationPostgreSQL_Load);
            this.KeyDown += new KeyEventHandler(this.DatabaseConfiguration_PostgreSQL_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
