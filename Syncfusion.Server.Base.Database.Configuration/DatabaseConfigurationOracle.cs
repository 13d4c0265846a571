/*
 * A Windows Forms dialog that replaces the Oracle credentials stored in the encrypted settings
 * file. The constructor parses the stored master and client ODBC strings, lists the system's DSNs
 * with the stored one preselected, and prefills both user names. Save passes the entered values to
 * a BackgroundWorker. Its DoWork builds new master and client strings and tests both through
 * IsValidConnection. On success it encrypts the combined string, serializes the settings under
 * RootPath and exits the application. ProgressChanged and RunWorkerCompleted hide the progress bar
 * and report errors.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Windows.Forms;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;
using System.Collections.Generic;
using System.Web.Configuration;

namespace Syncfusion.Server.Base.Database.Configuration
{
    using System.ComponentModel;
    using System.Reflection;

    public class DatabaseConfigurationOracle : Form
    {
        private SystemSettings systemSetting = null;

        #region Controls

        private Label label7;
        private Button save;
        private Label title;
        private BackgroundWorker backgroundWorker;
        private ProgressBar progressBar;
        private Label serverLabel;
        private TextBox username;
        private TextBox password;
        private Label label1;
        private TextBox clientUserName;
        private ComboBox dSNName;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button cancel;
        private TextBox clientPassword;
        private Label databasePasswordLabel;
        private Label content;

        #endregion
       
        #region private variables

        /// <summary>
        /// Writes the edited settings to RootPath + ServerSetup.Configuration in DoWork.
        /// </summary>
        private SystemSettingsSerializer _systemSettingsSerializer = new SystemSettingsSerializer();

        private IContainer components = null;

        #endregion

        #region Public Property

        /// <summary>
        /// Folder that the settings file is written back to; the constructor rejects a blank value.
        /// </summary>
        public string RootPath { get; set; }

        #endregion

        #region Constructor
       
        /// <summary>
        /// ConnectionString editor form for ORACLE database
        /// </summary>
        /// <param name="connectionString">connectionstring from the config file</param>
        /// <param name="connectionStringMaster"></param>
        /// <param name="connectionStringClient"></param>
        /// <param name="systemSettings">database values in the config file</param>
        /// <param name="rootPath">path of the config file</param>
        /// <exception cref="ArgumentNullException"></exception>
        public DatabaseConfigurationOracle(string connectionString, string connectionStringMaster, string connectionStringClient, SystemSettings systemSettings, string rootPath)
        {
            // Both checks run before any control is created, so a bad argument throws without
            // building the form.
            if (systemSettings == null)
            {
                throw new ArgumentNullException("SystemSettings is null");
            }
            if (string.IsNullOrWhiteSpace(rootPath))
            {
                throw new ArgumentNullException("RootPath is null");
            }
            systemSetting = systemSettings;
            
            RootPath = rootPath;
            // The application name comes from the web configuration's app settings and is used in
            // the window caption, the heading and the description text.
            string appname = WebConfigurationManager.AppSettings["ApplicationName"];
            Text = systemSetting.InstallationFolder + " " + appname + " - ConnectionStringEditor";
            Update();
            InitializeComponent();
            // The title and content labels exist only after InitializeComponent, so their text is
            // set after that call.
            title.Text = systemSetting.InstallationFolder + " " + appname;
            content.Text = "This utility allows the user to change the credentials used to connect to the " + appname + " database in the " + systemSetting.InstallationFolder + " " + appname;
            
            backgroundWorker.WorkerReportsProgress = true;
            DatabaseType serverType = systemSettings.SqlConfiguration.ServerType;
            // DSN names found on the system, added to the drop-down in this order after a
            // placeholder entry.
            List<string> DSNList = OdbcHelper.GetDsnOfSystem();
            #region ORACLE connection check
            
                // Only checks that the combined string is non-blank and contains the text DSN; the
                // strings parsed below come from the separate master and client arguments.
                if (string.IsNullOrWhiteSpace(connectionString))
                {
                    throw new ArgumentNullException("ConnectionString is null");
                }
                if (connectionString.Contains("DSN") == false)
                {
                    throw new ArgumentNullException("InvalidConnectionString,Key value not found");
                }

                // The ODBC builder splits each string into key/value pairs whose keys match
                // without regard to case, so uid or Pwd are found as well.
                OdbcConnectionStringBuilder connect = new OdbcConnectionStringBuilder(connectionStringMaster);
                OdbcConnectionStringBuilder connectClient = new OdbcConnectionStringBuilder(connectionStringClient);
                // Empty-string defaults mean a missing UID or PWD key leaves the matching field
                // empty instead of failing.
                object adminPassword = string.Empty;
                object adminUserName = string.Empty;
                object storedClientUserName = string.Empty;
                object storedClientPassword = string.Empty;
                object DSN = connect["DSN"];
                if (connect.ContainsKey("UID"))
                    adminUserName = connect["UID"];
                if (connect.ContainsKey("PWD"))
                    adminPassword = connect["PWD"];
                if (connectClient.ContainsKey("UID"))
                    storedClientUserName = connectClient["UID"];
                if (connectClient.ContainsKey("PWD"))
                    storedClientPassword = connectClient["PWD"];
                // Only an Oracle server type fills the drop-down and user names; any other type
                // leaves the form with just its static text.
                if (serverType == DatabaseType.Oracle)
                {
                    string type = "Oracle";
                    serverLabel.Text = "Connect to " + type + " Database";
                    dSNName.Items.Add("Select Oracle ODBC DSN");
                    int matchState = 1;
                    for (int i = 0; i < DSNList.Count; i++)
                    {
                        dSNName.Items.Add(DSNList[i]);
                        // matchState turns into a "found" flag after the first match (case-insensitive), so
                        // later entries cannot reset the selection to the placeholder.
                        if (matchState == 1)
                        {
                            string listedDsn = DSNList[i].ToLower();
                            string storedDsn = DSN.ToString().ToLower();
                            if (storedDsn.Equals(listedDsn))
                            {
                                // The index is i + 1 because item 0 is the placeholder; e.g. a
                                // stored DSN of orcl matching a listed ORCL at i = 2 selects item
                                // 3.
                                dSNName.SelectedIndex = i + 1;
                                matchState++;
                            }
                            else
                            {
                                // With no match the placeholder stays selected; with an empty DSN
                                // list no index is ever set and the drop-down has no selection.
                                dSNName.SelectedIndex = 0;
                            }
                        }
                    }
                    // Only user names are prefilled; both password boxes start empty, and DoWork
                    // refuses to save unless the admin and client passwords are typed again.
                    username.Text = adminUserName.ToString();
                    clientUserName.Text = storedClientUserName.ToString();

                }
            
            #endregion 
        }

        /// <summary>
        /// Does not call InitializeComponent, so no controls, settings or RootPath are set up.
        /// </summary>
        public DatabaseConfigurationOracle()
        {
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns an empty string when both connections open, both queries run and the DSN reports
        /// an Oracle DBMS, else a message for the user. MSSQLServer, MySQL and other types return
        /// empty without connecting. Blank strings, or either string lacking the text DSN, throw
        /// instead.
        /// </summary>
        public static string IsValidConnection(string connectionStringMaster, DatabaseType serverType, string connectionStringClient)
        {
            if (string.IsNullOrWhiteSpace(connectionStringMaster) || string.IsNullOrWhiteSpace(connectionStringClient))
            {
                throw new ArgumentNullException("ConnectionString is null");
            }
            if (connectionStringMaster.Contains("DSN") == false || connectionStringClient.Contains("DSN") == false)
                throw new ArgumentNullException("InvalidConnectionString");

            // Running these queries tests that the master login can read dba_tables and the client
            // login can read user_tables, not just that each login succeeds.
            string masterQuery = "SELECT * FROM dba_tables";
            string clientQuery = "SELECT * FROM user_tables";
            switch (serverType)
            {
                case DatabaseType.MSSQLServer:
                case DatabaseType.MySQL:
                    break;
                case DatabaseType.Oracle:
                    {
                        using (OdbcConnection masterConnection = new OdbcConnection(connectionStringMaster))
                        {
                            // masterConnection is disposed by the using block, clientConnection and the adapters in the
                            // finally below; closing the connections closes both readers.
                            OdbcConnection clientConnection = new OdbcConnection(connectionStringClient);
                            OdbcDataAdapter masterAdapter = new OdbcDataAdapter(masterQuery, masterConnection);
                            OdbcDataAdapter clientAdapter = new OdbcDataAdapter(clientQuery, clientConnection);

                            try
                            {
                                // Both connections are opened before any query, so a failed login
                                // for either account ends in the catch with that error's message.
                                masterConnection.Open();
                                clientConnection.Open();
                                OdbcCommand masterCommand = masterConnection.CreateCommand();
                                masterCommand.CommandText = masterQuery;
                                masterCommand.Connection = masterConnection;
                                OdbcDataReader masterReader = masterCommand.ExecuteReader();
                                OdbcCommand clientCommand = clientConnection.CreateCommand();
                                clientCommand.CommandText = clientQuery;
                                clientCommand.Connection = clientConnection;
                                OdbcDataReader clientReader = clientCommand.ExecuteReader();
                                LogExtension.LogInfo("ORACLE server connected successfully", MethodBase.GetCurrentMethod(), "");
                                // The DBMS name is read from the master connection's driver
                                // information and compared in lower case, so a DSN for another
                                // DBMS that still answered both queries gets the message below.
                                string dbmsName = OdbcHelper.GetDsnProperties(masterConnection, OdbcHelper.SQL_INFO.SQL_DBMS_NAME);
                                if (dbmsName.ToLower() == "oracle")
                                {
                                    return string.Empty;
                                }
                                else
                                {
                                    return "This is not a valid Oracle DataBase DSN. Please select a valid DSN.";
                                }
                            }
                            catch (Exception connectionfail)
                            {
                                LogExtension.LogInfo("Invalid connection properties", MethodBase.GetCurrentMethod(), "");
                                LogExtension.LogError("Error in checking wheteher a valid conection exists", connectionfail, MethodBase.GetCurrentMethod(), "");
                                // The inner exception's message is preferred because it usually
                                // carries the driver's own error text.
                                string errorMessage = connectionfail.InnerException != null
                                    ? connectionfail.InnerException.Message
                                    : connectionfail.Message;
                                return errorMessage;
                            }
                            finally
                            {
                                clientConnection.Dispose();
                                masterAdapter.Dispose();
                                clientAdapter.Dispose();
                            }
                        }
                    }
                default:
                    break;
            }
            
                // Reached only for types other than Oracle, since every path in the Oracle case
                // returns.
                return string.Empty;
            
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Updates the configuration file with the newly entered values
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event params</param>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and takes every entered value from the argument built in
            // Save_Click instead of reading the controls.
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;
            OracleDatabaseConfiguration arguments = e.Argument as OracleDatabaseConfiguration;
            string connectionStringMaster = string.Empty;
            string connectionStringClient = string.Empty;
            string connectionString = string.Empty;
            // Refers to the same object as the field, so the assignments below change the settings
            // passed to the constructor; ServerType and AuthenticationType keep the values loaded
            // from the file.
            SystemSettings systemSetting = this.systemSetting;
            int progressRate = 0;
            string DatabaseValidate = string.Empty;
            string DSN = arguments.DSN;
            string adminUserName = arguments.AdminUserName;
            string adminPassword = arguments.AdminPassword;
            string clientUsername = arguments.ClientUserName;
            string clientPassword = arguments.ClientPassword;
            DatabaseType serverType = systemSetting.SqlConfiguration.ServerType;
            LogExtension.LogInfo("Testing connection info of provided SQL server", MethodBase.GetCurrentMethod(), "");
            // The admin user name, admin password and client password must all be non-empty; the
            // DSN and client user name are not checked here.
            if (!string.IsNullOrEmpty(adminUserName) && !string.IsNullOrEmpty(adminPassword) && !string.IsNullOrEmpty(clientPassword))
            {
               
                    if (serverType == DatabaseType.Oracle)
                    {

                        // Both passwords are wrapped in quotes, and those in ODBC braces with each
                        // '}' doubled, so that characters such as ';' inside a password do not
                        // split the ODBC string. Example: DSN=X;UID=a;PWD={"p;1"};
                        connectionStringMaster = "DSN=" + DSN + ";UID=" + adminUserName + ";PWD={\"" + adminPassword.Replace("}", "}}") + "\"};";
                        // The saved value has the form master:<master string>current:<client
                        // string>, the two markers that Main later splits on to recover each
                        // string.
                        connectionString = "master:" + connectionStringMaster;
                        connectionStringClient = "DSN=" + DSN + ";UID=" + clientUsername + ";PWD={\"" + clientPassword.Replace("}", "}}") + "\"};";
                        connectionString = connectionString + "current:" + connectionStringClient;


                    }
              

                // If the server type is not Oracle both strings stay empty, IsValidConnection
                // throws, and the exception reaches RunWorkerCompleted as e.Error.
                DatabaseValidate = DatabaseConfigurationOracle.IsValidConnection(connectionStringMaster, serverType, connectionStringClient);
                if (!string.IsNullOrEmpty(DatabaseValidate))
                {
                    // Reporting progress runs ProgressChanged on the UI thread, which hides the
                    // bar. CancelAsync only sets the pending flag, and the handler returns right
                    // after in any case.
                    backgroundWorker.ReportProgress(progressRate);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), "");
                    backgroundWorker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), "");
                    MessageBox.Show(DatabaseValidate, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Encrypted with the 128-bit key length that Main uses to decrypt the same
                    // value.
                    systemSetting.SqlConfiguration.ConnectionString = TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128);
                    systemSetting.SqlConfiguration.ServerType = this.systemSetting.SqlConfiguration.ServerType;
                    systemSetting.SqlConfiguration.AuthenticationType = this.systemSetting.SqlConfiguration.AuthenticationType;
                    // If serialization throws, the success message and exit are skipped and
                    // RunWorkerCompleted shows the error instead.
                    _systemSettingsSerializer.Serialize(systemSetting, RootPath + ServerSetup.Configuration);
                    backgroundWorker.ReportProgress(progressRate);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), "");
                    backgroundWorker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), "");
                    MessageBox.Show("Database credentials has been saved successfully.", "SUCCESS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Exit ends the message loop, closing the form once the new credentials are
                    // saved.
                    Application.Exit();
                }
            }
            else
            {
                // Reached when a required field is empty; nothing is tested or saved and the form
                // stays open.
                backgroundWorker.ReportProgress(progressRate);
                LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), "");
                backgroundWorker.CancelAsync();
                LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), "");
                MessageBox.Show("Please fill in all the fields.", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // DoWork always reports 0, which stops the marquee before the bar is hidden.
            progressBar.MarqueeAnimationSpeed = e.ProgressPercentage;
            progressBar.Hide();
        }

        /// <summary>
        /// Shows the error that ended the background work, e.g. from writing the settings file, and
        /// hides the progress bar; the form stays open for another Save.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a failure is handled here; successful and validation-failure runs have already
            // shown their messages from DoWork.
            if (e.Error != null)
            {
                progressBar.Hide();
                MessageBox.Show(e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closes the form without making any changes to the database
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event params</param>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // Exit ends the application's message loop without saving, whether triggered by the
            // button or, as CancelButton, by Esc.
            Application.Exit();
        }
        /// <summary>
        /// Hides Progress bar on the form
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event params</param>
        private void DatabaseConfigurationOracle_Load(object sender, EventArgs e)
        {
            // The bar stays hidden until Save starts a run.
            progressBar.Hide();
        }

        #region keyboard focus implementation
        /// <summary>
        /// Sets the keyboard focus
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event params</param>
        private void DatabaseConfiguration_Oracle_KeyDown(object sender, KeyEventArgs e)
        {
            //Alt + U ... ... focus changes to username text box
            if (e.Alt && e.KeyCode == Keys.U)
            {
                // KeyPreview is on, so the form receives these keys before the focused control
                // does.
                username.Focus();
            }
            //Alt + P ... ... focus changes to password text box
            else if (e.Alt && e.KeyCode == Keys.P)
            {
                password.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.O)
            {

                // Alt+O and Alt+W match the underlined letters in the DSN and database password
                // label captions.
                dSNName.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.W)
            {

                clientPassword.Focus();
            }
        }
        #endregion
        /// <summary>
        /// Saves the newly provided credentials in the config file
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event params</param>
        private void Save_Click(object sender, EventArgs e)
        {
            LogExtension.LogInfo("Save button clicked to save the credentials", MethodBase.GetCurrentMethod(), "");
            LogExtension.LogInfo("Background Worker will be called next", MethodBase.GetCurrentMethod(), "");
            // A click, or Enter through AcceptButton, is ignored while a save is running, so only
            // one run exists at a time.
            if (!backgroundWorker.IsBusy)
            {
                //show progress bar
                progressBar.Show();
                // A nonzero speed starts the marquee animation; ProgressChanged later sets it back
                // to 0.
                progressBar.MarqueeAnimationSpeed = 5;

                // Control texts are copied into the argument here on the UI thread, because DoWork
                // runs on a worker thread where controls should not be read.
                backgroundWorker.RunWorkerAsync(
                    new OracleDatabaseConfiguration
                    {
                        AdminUserName = username.Text,
                        AdminPassword = password.Text,
                        DSN = dSNName.Text,
                        ClientUserName = clientUserName.Text,
                        ClientPassword = clientPassword.Text
                    });
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and masks both password boxes. It disables the client
        /// user name box and wires the Save, Cancel, worker, Load and KeyDown handlers. It also
        /// makes Save the AcceptButton and Cancel the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DatabaseConfigurationOracle));
            this.label7 = new Label();
            this.save = new Button();
            this.title = new Label();
            this.backgroundWorker = new BackgroundWorker();
            this.progressBar = new ProgressBar();
            this.serverLabel = new Label();
            this.username = new TextBox();
            this.password = new TextBox();
            this.label1 = new Label();
            this.clientUserName = new TextBox();
            this.dSNName = new ComboBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.cancel = new Button();
            this.clientPassword = new TextBox();
            this.databasePasswordLabel = new Label();
            this.content = new Label();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.BorderStyle = BorderStyle.Fixed3D;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 2F);
            this.label7.Location = new System.Drawing.Point(19, 429);
            this.label7.Margin = new Padding(15, 18, 3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(684, 2);
            this.label7.TabIndex = 12;
            // 
            // save
            // 
            this.save.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.save.Location = new System.Drawing.Point(461, 447);
            this.save.Name = "Save";
            this.save.Size = new System.Drawing.Size(111, 33);
            this.save.TabIndex = 5;
            this.save.Text = "Save";
            this.save.UseVisualStyleBackColor = true;
            this.save.Click += new EventHandler(this.Save_Click);
            // 
            // title
            // 
            this.title.Anchor = AnchorStyles.Top;
            this.title.BackColor = System.Drawing.SystemColors.Control;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(0, 5);
            this.title.Name = "Title";
            this.title.Size = new System.Drawing.Size(714, 48);
            this.title.TabIndex = 27;
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.BackgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.OrangeRed;
            this.progressBar.Location = new System.Drawing.Point(0, 184);
            this.progressBar.MarqueeAnimationSpeed = 0;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(714, 4);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 26;
            // 
            // serverLabel
            // 
            this.serverLabel.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serverLabel.Location = new System.Drawing.Point(0, 141);
            this.serverLabel.Margin = new Padding(0);
            this.serverLabel.Name = "Server_label";
            this.serverLabel.Size = new System.Drawing.Size(714, 30);
            this.serverLabel.TabIndex = 25;
            this.serverLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // username
            // 
            this.username.Location = new System.Drawing.Point(257, 246);
            this.username.Name = "Username";
            this.username.Size = new System.Drawing.Size(441, 26);
            this.username.TabIndex = 2;
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(257, 286);
            this.password.Name = "Password";
            this.password.Size = new System.Drawing.Size(441, 26);
            this.password.TabIndex = 3;
            this.password.UseSystemPasswordChar = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 209);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(147, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Oracle ODBC DSN:";
            // 
            // clientUserName
            // 
            this.clientUserName.Enabled = false;
            this.clientUserName.Location = new System.Drawing.Point(257, 326);
            this.clientUserName.Name = "ClientUserName";
            this.clientUserName.Size = new System.Drawing.Size(441, 26);
            this.clientUserName.TabIndex = 4;
            // 
            // dSNName
            // 
            this.dSNName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.dSNName.FormattingEnabled = true;
            this.dSNName.Location = new System.Drawing.Point(257, 206);
            this.dSNName.Name = "DSNName";
            this.dSNName.Size = new System.Drawing.Size(441, 28);
            this.dSNName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 249);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 20);
            this.label2.TabIndex = 9;
            this.label2.Text = "Admin &Username:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 289);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(131, 20);
            this.label3.TabIndex = 10;
            this.label3.Text = "Admin &Password:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(17, 329);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(125, 20);
            this.label4.TabIndex = 11;
            this.label4.Text = "&DatabaseName:";
            // 
            // cancel
            // 
            this.cancel.DialogResult = DialogResult.Cancel;
            this.cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cancel.Location = new System.Drawing.Point(587, 447);
            this.cancel.Name = "Cancel";
            this.cancel.Size = new System.Drawing.Size(111, 33);
            this.cancel.TabIndex = 6;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new EventHandler(this.Cancel_Click);
            // 
            // clientPassword
            // 
            this.clientPassword.Location = new System.Drawing.Point(257, 366);
            this.clientPassword.Name = "ClientPassword";
            this.clientPassword.Size = new System.Drawing.Size(441, 26);
            this.clientPassword.TabIndex = 5;
            this.clientPassword.UseSystemPasswordChar = true;
            // 
            // databasePasswordLabel
            // 
            this.databasePasswordLabel.AutoSize = true;
            this.databasePasswordLabel.Location = new System.Drawing.Point(17, 369);
            this.databasePasswordLabel.Name = "DatabasePassword_label";
            this.databasePasswordLabel.Size = new System.Drawing.Size(152, 20);
            this.databasePasswordLabel.TabIndex = 28;
            this.databasePasswordLabel.Text = "DatabasePass&word:";
            // 
            // content
            // 
            this.content.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.content.Location = new System.Drawing.Point(0, 70);
            this.content.Name = "Content";
            this.content.Size = new System.Drawing.Size(714, 50);
            this.content.TabIndex = 29;
            this.content.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DatabaseConfigurationOracle
            // 
            this.AcceptButton = this.save;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(715, 495);
            this.Controls.Add(this.content);
            this.Controls.Add(this.databasePasswordLabel);
            this.Controls.Add(this.clientPassword);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.save);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.title);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.dSNName);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.clientUserName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.password);
            this.Controls.Add(this.username);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseConfigurationOracle";
            this.Load += new EventHandler(this.DatabaseConfigurationOracle_Load);
            this.KeyDown += new KeyEventHandler(this.DatabaseConfiguration_Oracle_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
