/*
 * Lets the user pick a MySQL ODBC DSN, enter a user name and password, test them, and save them in
 * the system settings as an encrypted connection string. The constructor taking arguments parses
 * the current connection string, fills the DSN list from the system's DSNs and preselects the
 * stored one; the parameterless constructor skips all of this and leaves the settings unset.
 * Save_Click passes a snapshot of the fields to a BackgroundWorker. BackgroundWorker_DoWork builds
 * a test string and checks it with IsValidConnection, then encrypts and serializes the settings
 * under RootPath and exits the application. The progress and completion handlers hide the progress
 * bar and show any error.
 */
#region References
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Odbc;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;
using System.Web.Configuration;
using System.Drawing;
#endregion
namespace Syncfusion.Server.Base.Database.Configuration
{
    /// <summary>
    /// This class is used to save the database connection credentials for MySQL database
    /// </summary>
    public class DatabaseConfigurationMySQL : Form
    {
        #region Variables        
        /// <summary>
        /// System setting model
        /// </summary>
        private SystemSettings systemSetting;
        #endregion

        #region Controllers
        /// <summary>
        /// Serializer used to save the system settings
        /// </summary>
        private SystemSettingsSerializer _systemSettingsSerializer = new SystemSettingsSerializer();
        #endregion

        #region Public SetValue
        /// <summary>
        /// Sets the root path of the application
        /// </summary>
        public string RootPath { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfigurationMySQL" /> class.
        /// </summary>
        /// <param name="connectionString">Current connection string</param>
        /// <param name="systemSettings"></param>
        /// <param name="rootPath">Root directory path of Service</param>
        public DatabaseConfigurationMySQL(string connectionString, SystemSettings systemSettings, string rootPath)
        {
            // The settings and root path are checked first, but the connection string is only
            // checked after the form is built and the DSN list is read.
            if (systemSettings == null)
            {
                throw new ArgumentNullException("SystemSettings is null");
            }
            if (string.IsNullOrWhiteSpace(rootPath))
            {
                throw new ArgumentNullException("RootPath is null");
            }

            this.systemSetting = systemSettings;
            this.RootPath = rootPath;
            // The product name comes from the web configuration's "ApplicationName" setting and
            // appears in the window caption, the heading and the description; if it is missing,
            // the null concatenates as an empty string.
            string product = WebConfigurationManager.AppSettings["ApplicationName"];

            this.Text = this.systemSetting.InstallationFolder + " " + product + " - ConnectionStringEditor";
            this.Update();
            this.InitializeComponent();

            this.title.Text = this.systemSetting.InstallationFolder + " " + product;
            this.content.Text = "This utility allows the user to change the credentials used to connect to the "+ product+" database in the " + this.systemSetting.InstallationFolder+" "+ product; 
            this.backgroundWorker.WorkerReportsProgress = true;

            DatabaseType storedType = systemSettings.SqlConfiguration.ServerType;
            string databaseName = systemSettings.SqlConfiguration.DatabaseName;

            // System DSN names, in the order OdbcHelper returns them, become the combo box entries
            // that follow its placeholder.
            List<string> list = OdbcHelper.GetDsnOfSystem();


            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException("ConnectionString is null");
            }
            // The check is case-sensitive, so a string written as "dsn=..." is rejected here even
            // though the builder below would accept it.
            if (!connectionString.Contains("DSN"))
            {
                throw new ArgumentNullException("InvalidConnectionString,Key value not found");
            }

            // The builder splits the string into key/value pairs and looks up keys without regard
            // to case, so "Uid" also finds "UID".
            OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);

            object userName = string.Empty;
            object password = string.Empty;
            object value = builder["DSN"];

            // Only one of the two keys is read: with a Uid present, the password stays empty; the
            // password is read only when there is no Uid.
            if (builder.ContainsKey("Uid"))
            {
                userName = builder["Uid"];
            }
            else if (builder.ContainsKey("password"))
            {
                password = builder["password"];
            }

            // The list, user name and database name are filled only when the stored server type is
            // MySQL; for any other type the form opens with these controls empty.
            if (storedType == DatabaseType.MySQL)
            {
                string type = "MySQL";
                this.serverLabel.Text = "Connect to " + type + " Database";
                // The placeholder sits at index 0, so list entry i is combo index i + 1. For
                // example, with stored DSN "Reports" and list ["Main", "reports"], the second
                // entry matches and index 2 is selected.
                this.dSNName.Items.Add("Select MySQL ODBC DSN");
                // matchState stays 1 until the stored DSN is found. After that no later entry
                // changes the selection, so the first case-insensitive match wins.
                int matchState = 1;

                for (int i = 0; i < list.Count; i++)
                {
                    this.dSNName.Items.Add(list[i]);

                    if (matchState == 1)
                    {

                        string listedDsn = list[i].ToLower();
                        string storedDsn = value.ToString().ToLower();

                        if (storedDsn.Equals(listedDsn))
                        {
                            this.dSNName.SelectedIndex = i + 1;
                            matchState++;
                        }
                        else
                        {
                            // Each non-matching entry before the match resets the selection to the
                            // placeholder, so the placeholder stays selected when the stored DSN
                            // is not listed; with an empty list nothing is selected.
                            this.dSNName.SelectedIndex = 0;
                        }

                    }

                }

                // The database name text box is disabled in the designer, so it only shows the
                // stored name; saving reads the name from the settings, not from this box.
                this.username.Text = userName.ToString();
                this.databaseName.Text = databaseName;

            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseConfigurationMySQL" /> class.
        /// </summary>
        public DatabaseConfigurationMySQL()
        {

        }

        #endregion

        #region Is valid connection
        /// <summary>
        /// Validate the connection of user provided server information,  
        /// based upon the exception information
        /// </summary>
        /// <param name="serverType">Type of the database server</param>
        /// <param name="connectionTest">user provided connection string</param>
        /// <returns>Returns validity of connection</returns>
        public static string IsValidConnection(DatabaseType serverType, string connectionTest)
        {
            // An empty return means the connection is valid; any other return is a message for the
            // user. Blank input or input without "DSN" throws instead.
            if (string.IsNullOrWhiteSpace(connectionTest))
            {
                throw new ArgumentNullException("ConnectionString is null");
            }
            if (!connectionTest.Contains("DSN"))
            {
                throw new ArgumentNullException("InvalidConnectionString");
            }

            // Only MySQL is tested; any other server type skips the switch and returns empty,
            // which callers treat as valid.
            switch (serverType)
            {

                case DatabaseType.MySQL:

                    using (OdbcConnection connection = new OdbcConnection(connectionTest))
                    {
                        try
                        {
                            connection.Open();
                            LogExtension.LogInfo("MySQL server connected successfully", MethodBase.GetCurrentMethod(), string.Empty);
                            // The open connection is asked for the DBMS name its driver reports,
                            // so the check relies on the driver behind the DSN, not on the DSN's
                            // name.
                            string dbmsName = OdbcHelper.GetDsnProperties(connection, OdbcHelper.SQL_INFO.SQL_DBMS_NAME);
                            // A DSN that opens but whose driver reports a DBMS other than MySQL (or
                            // MariaDB, its drop-in server) is rejected. The name is lowercased.
                            if (dbmsName.ToLower() == "mysql" || dbmsName.ToLower() == "mariadb")
                            {
                                return string.Empty;
                            }
                            else
                            {
                                return "This is not a valid MySQL DataBase DSN. Please select a valid DSN.";

                            }
                        }
                        catch (Exception e)
                        {
                            LogExtension.LogInfo("Invalid connection properties", MethodBase.GetCurrentMethod(), string.Empty);
                            // The inner exception's message is preferred, because it is usually
                            // the driver's own error text.
                            string exceptionMessage = e.InnerException != null ? e.InnerException.Message : e.Message;

                            return exceptionMessage;
                        }
                    }

            }

            return string.Empty;
        }

        /// <summary>
        /// Quotes a value for an ODBC connection string: a value holding ';' or starting with '{'
        /// goes in braces with each '}' doubled, so that it stays one value; any other is kept as typed.
        /// </summary>
        /// <param name="value">user name or password</param>
        /// <returns>The value to put after the key's '='</returns>
        private static string OdbcValue(string value)
        {
            // Examples: "p;w" becomes "{p;w}", and "{x}" becomes "{{x}}}"; "pa}ss" is kept as is,
            // because it neither holds ';' nor starts with '{'.
            return value.Contains(";") || value.StartsWith("{") ? "{" + value.Replace("}", "}}") + "}" : value;
        }
        #endregion

        #region Background Worker events
        /// <summary>
        /// Check the connection string and save the edited credentials
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread. Its argument is the DatabaseConfiguration that
            // Save_Click built from the controls' text.
            BackgroundWorker worker = sender as BackgroundWorker;
            DatabaseConfiguration argument = e.Argument as DatabaseConfiguration;
            string connectionString = string.Empty;
            string connectionstringtotest = string.Empty;
            SystemSettings storedSettings = this.systemSetting;

            int progressPercentage = 0;
            string validTestConnection = string.Empty;

            string dsn = argument.DSN;
            string userName = argument.UserName;
            string password = argument.Password;

            DatabaseType storedType = storedSettings.SqlConfiguration.ServerType;
            string databaseName = storedSettings.SqlConfiguration.DatabaseName;

            // A user name without a password stops here, before any connection attempt. A blank
            // user name goes on to a test that uses only the DSN.
            if (!string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password))
            {
                worker.ReportProgress(progressPercentage);
                LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), string.Empty);
                worker.CancelAsync();
                LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), string.Empty);
                MessageBox.Show("Please fill in the password field.", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            else
            {
                LogExtension.LogInfo("Testing connection info of provided SQL server", MethodBase.GetCurrentMethod(), string.Empty);

                switch (storedType)
                {
                    case DatabaseType.MySQL:
                        // Two strings are built: the first is stored, the second is tested and
                        // also names the database. For example, DSN "MyDsn", user "app", password
                        // "p;w" and database "Docs" store "DSN=MyDsn;Uid = app;password = {p;w};"
                        // and test "DSN=MyDsn;Uid=app;password={p;w};database=docs;".
                        connectionString = "DSN=" + dsn + ";";
                        connectionstringtotest = "DSN=" + dsn + ";";
                        if (!string.IsNullOrWhiteSpace(userName))
                        {
                            // Backticks are stripped and the name lowercased before it is used as
                            // the database key of the test string only. For example, "`Docs`"
                            // becomes "docs". The user name and password are quoted by ODBC rules.
                            string schemaName = databaseName.Replace("`", string.Empty).ToLower();
                            connectionString += "Uid = " + OdbcValue(userName) + ";password = " + OdbcValue(password) + ";";
                            connectionstringtotest += "Uid=" + OdbcValue(userName) + ";password=" + OdbcValue(password) + ";database=" + schemaName + ";";
                        }
                        break;

                    default: break;
                }



                // The server type comes from the stored settings, not from the form, so it decides
                // which branch IsValidConnection tests.
                validTestConnection = IsValidConnection(storedType, connectionstringtotest);

                if (!string.IsNullOrEmpty(validTestConnection))
                {
                    worker.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), string.Empty);
                    worker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), string.Empty);
                    MessageBox.Show(validTestConnection, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // Only the string without the database key is encrypted and stored, using the
                    // 128-bit key-length option.
                    this.systemSetting.SqlConfiguration.ConnectionString = TokenCryptography.DoEncryption(connectionString, EncryptionKeyLength.Bit128);
                    this.systemSetting.SqlConfiguration.ServerType = storedSettings.SqlConfiguration.ServerType;
                    this.systemSetting.SqlConfiguration.AuthenticationType = storedSettings.SqlConfiguration.AuthenticationType;
                    this.systemSetting.SqlConfiguration.DatabaseName = storedSettings.SqlConfiguration.DatabaseName;

                    // The file path is RootPath joined directly to ServerSetup.Configuration, with
                    // no separator added between them.
                    this._systemSettingsSerializer.Serialize(this.systemSetting, this.RootPath + ServerSetup.Configuration);
                    worker.ReportProgress(progressPercentage);
                    LogExtension.LogInfo("Background Worker - Report Progress called", MethodBase.GetCurrentMethod(), string.Empty);
                    worker.CancelAsync();
                    LogExtension.LogInfo("Background Worker - Cancel Async called", MethodBase.GetCurrentMethod(), string.Empty);
                    MessageBox.Show("Database credentials has been saved successfully.", "SUCCESS", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // After the success message the whole application exits, not just this form.
                    Application.Exit();
                }

            }

        }

        /// <summary>
        /// Updates the progressbar's status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // Every report in DoWork passes 0, so each one stops the marquee and hides the bar,
            // whatever the outcome.
            this.progressBar.MarqueeAnimationSpeed = e.ProgressPercentage;
            this.progressBar.Hide();
        }

        /// <summary>
        /// Shows the error that ended the background work, e.g. from writing the settings file, and
        /// hides the progressbar; the form stays open for another Save.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Exceptions thrown inside DoWork, such as those from encryption or from writing the
            // settings file, reach this handler through e.Error.
            if (e.Error != null)
            {
                this.progressBar.Hide();
                MessageBox.Show(e.Error.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
        /// <summary>
        /// Cancel click event to exit the application
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {

            // Because the designer makes this button the form's CancelButton, pressing Escape also
            // ends the application here.
            Application.Exit();
        }

        private void DatabaseConfigurationMySQL_Load(object sender, EventArgs e)
        {
            // The bar stays hidden until Save_Click shows it for a run.
            this.progressBar.Hide();
        }

        private void DatabaseConfiguration_MySQL_KeyDown(object sender, KeyEventArgs e)
        {
            // The designer sets KeyPreview, so the form sees these Alt shortcuts before the
            // focused control does; they move focus to the user name, password and DSN fields.
            if (e.Alt && e.KeyCode == Keys.U)
            {
                this.username.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.P)
            {
                this.password.Focus();
            }
            else if (e.Alt && e.KeyCode == Keys.M)
            {
                this.dSNName.Focus();
            }
        }

        /// <summary>
        /// Validates the connection details and saves the new credentials
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {

            LogExtension.LogInfo("Save button clicked to save the credentials", MethodBase.GetCurrentMethod(), string.Empty);
            LogExtension.LogInfo("Background Worker will be called next", MethodBase.GetCurrentMethod(), string.Empty);

            // While a run is in progress, further clicks or Enter presses (Save is the
            // AcceptButton) do nothing, so only one test and save can run at a time.
            if (!this.backgroundWorker.IsBusy)
            {
                this.progressBar.Show();
                this.progressBar.MarqueeAnimationSpeed = 5;
                // The control values are copied into the argument before the worker starts, so
                // DoWork does not read the controls. DoWork takes the database name from the
                // stored settings rather than from this object.
                this.backgroundWorker.RunWorkerAsync(new DatabaseConfiguration
                {
                    UserName = this.username.Text,
                    Password = this.password.Text,
                    DatabaseName = this.databaseName.Text,
                    DSN = this.dSNName.Text
                });

            }
        }
        #region Designer code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer's component container is disposed only on an explicit Dispose and only
            // if it was created.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseConfigurationMySQL));
            this.label7 = new System.Windows.Forms.Label();
            this.save = new System.Windows.Forms.Button();
            this.title = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.serverLabel = new System.Windows.Forms.Label();
            this.dSNName = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.username = new System.Windows.Forms.TextBox();
            this.databaseName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cancel = new System.Windows.Forms.Button();
            this.password = new System.Windows.Forms.MaskedTextBox();
            this.content = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 2F);
            this.label7.Location = new System.Drawing.Point(19, 386);
            this.label7.Margin = new System.Windows.Forms.Padding(15, 18, 3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(684, 2);
            this.label7.TabIndex = 12;
            // 
            // save
            // 
            this.save.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.save.Location = new System.Drawing.Point(461, 404);
            this.save.Name = "Save";
            this.save.Size = new System.Drawing.Size(111, 33);
            this.save.TabIndex = 5;
            this.save.Text = "Save";
            this.save.UseVisualStyleBackColor = true;
            this.save.Click += new System.EventHandler(this.Save_Click);
            // 
            // title
            // 
            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top;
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
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker_DoWork);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorker_ProgressChanged);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.OrangeRed;
            this.progressBar.Location = new System.Drawing.Point(0, 184);
            this.progressBar.MarqueeAnimationSpeed = 0;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(714, 4);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 26;
            // 
            // serverLabel
            // 
            this.serverLabel.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serverLabel.Location = new System.Drawing.Point(0, 141);
            this.serverLabel.Margin = new System.Windows.Forms.Padding(0);
            this.serverLabel.Name = "Server_label";
            this.serverLabel.Size = new System.Drawing.Size(714, 30);
            this.serverLabel.TabIndex = 25;
            this.serverLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // dSNName
            // 
            this.dSNName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dSNName.FormattingEnabled = true;
            this.dSNName.Location = new System.Drawing.Point(257, 206);
            this.dSNName.Name = "DSNName";
            this.dSNName.Size = new System.Drawing.Size(441, 28);
            this.dSNName.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 209);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(153, 20);
            this.label1.TabIndex = 23;
            this.label1.Text = "&MySQL ODBC DSN:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 249);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 20);
            this.label2.TabIndex = 24;
            this.label2.Text = "&Username:";
            // 
            // username
            // 
            this.username.Location = new System.Drawing.Point(257, 246);
            this.username.Name = "Username";
            this.username.Size = new System.Drawing.Size(441, 26);
            this.username.TabIndex = 2;
            // 
            // databaseName
            // 
            this.databaseName.Enabled = false;
            this.databaseName.Location = new System.Drawing.Point(257, 326);
            this.databaseName.Name = "DatabaseName";
            this.databaseName.Size = new System.Drawing.Size(441, 26);
            this.databaseName.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 289);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 20);
            this.label4.TabIndex = 28;
            this.label4.Text = "&Password:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Enabled = false;
            this.label5.Location = new System.Drawing.Point(17, 329);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(125, 20);
            this.label5.TabIndex = 29;
            this.label5.Text = "&DatabaseName:";
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cancel.Location = new System.Drawing.Point(587, 404);
            this.cancel.Name = "Cancel";
            this.cancel.Size = new System.Drawing.Size(111, 33);
            this.cancel.TabIndex = 6;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(257, 286);
            this.password.Name = "Password";
            this.password.Size = new System.Drawing.Size(441, 26);
            this.password.TabIndex = 3;
            this.password.UseSystemPasswordChar = true;
            // 
            // content
            // 
            this.content.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.content.Location = new System.Drawing.Point(0, 70);
            this.content.Name = "Content";
            this.content.Size = new System.Drawing.Size(714, 50);
            this.content.TabIndex = 30;
            this.content.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DatabaseConfigurationMySQL
            // 
            this.AcceptButton = this.save;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(715, 452);
            this.Controls.Add(this.content);
            this.Controls.Add(this.password);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.save);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.title);
            this.Controls.Add(this.databaseName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.username);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dSNName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseConfigurationMySQL";
            this.Load += new System.EventHandler(this.DatabaseConfigurationMySQL_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DatabaseConfiguration_MySQL_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region UI
        /// <summary>
        /// A thin 3D-bordered line above the Save and Cancel buttons.
        /// </summary>
        private Label label7;
        private Button save;
        private Label title;
        /// <summary>
        /// Runs the test and save off the UI thread; the designer sets it to report progress and to
        /// support cancellation.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// A marquee bar, shown only while a save runs.
        /// </summary>
        private ProgressBar progressBar;
        private Label serverLabel;
        /// <summary>
        /// A drop-down list only: index 0 is the placeholder and each later entry is a system DSN.
        /// </summary>
        private ComboBox dSNName;
        private Label label1;
        private Label label2;
        private TextBox username;
        private TextBox databaseName;
        private Label label4;
        private Label label5;
        private Button cancel;
        /// <summary>
        /// A masked box that shows the system password character instead of the typed text.
        /// </summary>
        private MaskedTextBox password;
        private Label content;
        #endregion
    }
}
