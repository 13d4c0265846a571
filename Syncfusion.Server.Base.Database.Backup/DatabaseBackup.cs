/*
 * Provides a small Windows Forms window that zips the application's data folder into a timestamped
 * archive in a sibling Backup folder and, for SQL Server, also runs a BACKUP DATABASE command. The
 * constructor reads the database type from the supplied settings to set the captions and, through
 * ResizeForm, the layout. For types whose database this window cannot back up, it shows a note and
 * a documentation link. Clicking the button passes the app data folder, the settings and the
 * application name to the static CreateZipFile, which reports outcomes by message box and log and
 * returns whether it finished. The link and help handlers only open external pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Database;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;
using System.Data.SqlClient;
using System.Drawing;

namespace Syncfusion.Server.Base.Database.Backup
{
    /// <summary>
    /// Form implementation for Database backup.
    /// </summary>
    public class DatabaseBackup : Form
    {
        /// <summary>
        /// Gets or sets the Button1.
        /// </summary>
        public Button Button1 { get; set; }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        public Label Title { get; set; }

        /// <summary>
        /// Gets or sets the Content.
        /// </summary>
        public Label Content { get; set; }

        /// <summary>
        /// Note label shown for databases whose backup is not supported by this utility.
        /// </summary>
        public Label NoteLabel { get; set; }

        /// <summary>
        /// Link label shown for databases whose backup is not supported by this utility.
        /// </summary>
        public LinkLabel Link_label { get; set; }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Value determining whether to dispose or not.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose call, when disposing is
            // true, and not from a finalizer; base.Dispose then disposes the form and the controls
            // it holds.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Supplies the app data folder that Button1Click passes to CreateZipFile as the folder to
        /// back up.
        /// </summary>
        private readonly GlobalAppSettings _globalSettings = new GlobalAppSettings();
        /// <summary>
        /// Set once at construction; its SqlConfiguration.ServerType drives the captions, the
        /// layout, the link target and the backup steps, so the link handler needs it non-null with
        /// a SqlConfiguration.
        /// </summary>
        private SystemSettings systemSetting;
        /// <summary>
        /// Used in the captions, in both backup file names and to pick the help page; a null or
        /// empty name makes CreateZipFile return false without doing anything.
        /// </summary>
        private string applicationName;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseBackup" /> class.
        /// </summary>
        /// <param name="systemSettings">The system settings.</param>
        /// <param name="appName">The application name.</param>
        public DatabaseBackup(SystemSettings systemSettings, string appName)
        {
            this.systemSetting = systemSettings;
            this.applicationName = appName;
            // Any exception while filling the captions, such as a null SqlConfiguration after
            // InitializeComponent has run, is shown in a message box, and the form is still
            // created with whatever text was set so far.
            try
            {
                // With null settings InitializeComponent is skipped, so the form has no controls
                // and the control properties stay null.
                if (this.systemSetting != null)
                {
                    this.InitializeComponent();
                    // The two SQL Server types get the full backup captions and the compact layout
                    // without note or link; the other three known types get resources-only
                    // captions, a note with a link to their own backup procedure, and the taller
                    // layout.
                    switch (this.systemSetting.SqlConfiguration.ServerType)
                    {
                        case DatabaseType.MSSQLServer:
                            this.Text = this.systemSetting.OrganizationName + " - Backup Resources and Database";
                            this.Content.Text = "This utility allows you to get a backup of the " + applicationName + " resources and the underlying database.";
                            this.Button1.Text = "Backup Resources and Database";
                            this.Title.Text = this.Button1.Text + " - Utility";
                            this.ResizeForm(false);
                            break;
                        case DatabaseType.MSSQLCE:
                            this.Text = this.systemSetting.OrganizationName + " - Backup Resources and Database";
                            this.Content.Text = "This utility allows you to get a backup of the " + applicationName + " resources and the underlying database.";
                            this.Button1.Text = "Backup Resources and Database";
                            this.Title.Text = this.Button1.Text + " - Utility";
                            this.ResizeForm(false);
                            break;
                        case DatabaseType.Oracle:
                            this.Text = this.systemSetting.OrganizationName + " - Backup Resources";
                            this.Content.Text = "This utility allows you to get a backup of the " + applicationName + " resources.";
                            this.Button1.Text = "Backup Resources";
                            this.Title.Text = this.Button1.Text + " - Utility";
                            this.Link_label.Text = "https://docs.oracle.com/cd/B25329_01/doc/admin.102/b25107/backrest.htm";
                            this.NoteLabel.Text = "Note: This utility only supports database backup for SQL CE and MS SQL. To backup Oracle database, follow the procedure given in " + this.Link_label.Text;
                            this.ResizeForm(true);
                            break;
                        case DatabaseType.MySQL:
                            this.Text = this.systemSetting.OrganizationName + " - Backup Resources";
                            this.Content.Text = "This utility allows you to get a backup of the " + applicationName + " resources.";
                            this.Button1.Text = "Backup Resources";
                            this.Title.Text = this.Button1.Text + " - Utility";
                            this.Link_label.Text = "https://dev.mysql.com/doc/refman/5.7/en/using-mysqldump.html";
                            this.NoteLabel.Text = "Note: This utility only supports database backup for SQL CE and MS SQL. To backup MySQL database, follow the procedure given in " + this.Link_label.Text;
                            this.ResizeForm(true);
                            break;
                        case DatabaseType.PostgreSQL:
                            this.Text = this.systemSetting.OrganizationName + " - Backup Resources";
                            this.Content.Text = "This utility allows you to get a backup of the " + applicationName + " resources.";
                            this.Button1.Text = "Backup Resources";
                            this.Title.Text = this.Button1.Text + " - Utility";
                            this.Link_label.Text = "https://www.postgresql.org/docs/8.1/static/backup.html";
                            this.NoteLabel.Text = "Note: This utility only supports database backup for SQL CE and MS SQL. To backup PostgreSQL database, follow the procedure given in " + this.Link_label.Text;
                            this.ResizeForm(true);
                            break;
                        // An unknown type blanks every caption and skips ResizeForm, which leaves
                        // the controls at their default sizes and positions.
                        default:
                            {
                                this.Text = string.Empty;
                                this.Content.Text = string.Empty;
                                this.Button1.Text = string.Empty;
                                this.Title.Text = string.Empty;
                                this.Link_label.Text = string.Empty;
                                this.NoteLabel.Text = string.Empty;
                            }

                            break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Creates zip file for backup.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="systemSetting">The system settings.</param>
        /// <param name="applicationName">The application name.</param>
        /// <returns>True if successfull else false.</returns>
        [System.Security.SecurityCritical]
        public static bool CreateZipFile(string path, SystemSettings systemSetting, string applicationName)
        {
            // Stays false unless the flow reaches the end of the type switch; it is also what is
            // returned for a null or empty applicationName.
            bool returnValue = false;
            if (!string.IsNullOrEmpty(applicationName))
            {
                // A 17-digit local timestamp (4 year, 2 month, 2 day, 2 hour, 2 minute, 2 second
                // and 3 millisecond digits) gives each run its own file names, which matters
                // because CreateFromDirectory throws if the zip already exists.
                string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
                // A bare file name with no folder; as the SQL Server backup target it is resolved
                // by the database server against its own default backup location, not next to the
                // zip.
                string backupFilepath = applicationName + " Backup_" + fileName + ".bak";
                try
                {
                    DirectoryInfo dataFolder = new DirectoryInfo(path);
                    // The result is discarded; the call throws when the folder is missing or not
                    // accessible, so such paths end in the outer catch before anything is created.
                    dataFolder.GetDirectories();

                    // Combining with a parent segment and normalising gives the data folder's
                    // parent with a trailing separator, so Backup becomes a sibling: X\Data, with
                    // or without a trailing separator, yields X\Backup. This keeps the archive out
                    // of the folder being zipped.
                    string backupFolderFinalPath = Path.GetFullPath(Path.Combine(path, @"..\")) + "Backup";

                    // For an application name App the archive is X\Backup\App Backup_<stamp>.zip;
                    // ChangeExtension appends .zip because the built name has no extension.
                    string pathForZip = Path.ChangeExtension(backupFolderFinalPath + "\\" + applicationName + " Backup_" + fileName, ".zip");
                    try
                    {
                        LogExtension.LogInfo("Creating zip file and taking back up of database and resources", MethodBase.GetCurrentMethod(), "");
                        // Without a SqlConfiguration all work is skipped, the zip included, and
                        // only an error is shown, leaving the result false.
                        if (systemSetting != null && systemSetting.SqlConfiguration != null)
                        {
                            // CreateFromDirectory needs the destination folder to exist, so it is
                            // created first; an existing folder is reused.
                            if (!Directory.Exists(backupFolderFinalPath))
                            {
                                Directory.CreateDirectory(backupFolderFinalPath);
                            }

                            // Every database type gets this resources zip before the switch,
                            // holding the folder's contents without the folder itself as root
                            // entry; the switch then only adds the SQL Server database step and
                            // the per-type messages.
                            ZipFile.CreateFromDirectory(path, pathForZip, CompressionLevel.Fastest, false);
                            switch (systemSetting.SqlConfiguration.ServerType)
                            {
                                case DatabaseType.MSSQLCE:
                                    LogExtension.LogInfo("Creating backup of MSSQLCE database", MethodBase.GetCurrentMethod(), "");
                                    MessageBox.Show("Backup of resources and database successful.", "Backup Created", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    // For the MSSQLCE type only the zip is taken; no separate
                                    // database command runs.
                                    LogExtension.LogInfo("Backup of resources and database is taken successfully in " + pathForZip + " folder.", MethodBase.GetCurrentMethod(), "");
                                    break;
                                case DatabaseType.MSSQLServer:
                                    LogExtension.LogInfo("Creating backup of MSSQL database", MethodBase.GetCurrentMethod(), "");
                                    string constring = string.Empty;
                                    TokenCryptography encryptorDecryptor = new TokenCryptography();
                                    // The configuration file is looked up in a Configuration
                                    // subfolder, joined onto path by plain concatenation.
                                    string configPath = Path.GetFullPath(path + "Configuration\\");
                                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SystemSettings));
                                    SystemSettings systemSettings = null;
                                    // If the file is missing or deserializes to null, constring
                                    // stays empty, so the builder yields an empty catalog and Open
                                    // throws, which the inner catch reports as a failed backup.
                                    if (File.Exists(configPath + ServerSetup.Configuration))
                                    {
                                        using (StreamReader reader = new StreamReader(configPath + ServerSetup.Configuration))
                                        {
                                            systemSettings = (SystemSettings)xmlSerializer.Deserialize(reader);
                                            reader.Close();
                                        }
                                    }

                                    if (systemSettings != null)
                                    {
                                        // The stored connection string of the passed-in settings
                                        // is decrypted with the 128-bit key length and also
                                        // assigned to Connection.ConnectionString before this
                                        // method uses it.
                                        string connstring = encryptorDecryptor.Decrypt(systemSetting.SqlConfiguration.ConnectionString, EncryptionKeyLength.Bit128);
                                        Connection.ConnectionString = connstring;
                                        constring = connstring;
                                    }

                                    SqlConnectionStringBuilder cnBuilder = new SqlConnectionStringBuilder(constring);
                                    // The database to back up is the Initial Catalog named in the
                                    // decrypted connection string.
                                    string database = cnBuilder.InitialCatalog;
                                    try
                                    {
                                        // The database name and the target file are passed as
                                        // parameters, which BACKUP DATABASE accepts for both,
                                        // rather than being spliced into the SQL text.
                                        string strSQLQuery = "Backup database @database to disk=@disk";
                                        using (SqlConnection sqlConnection = new SqlConnection(constring))
                                        using (SqlCommand sqlCommand = new SqlCommand(strSQLQuery, sqlConnection))
                                        {
                                            // The command runs synchronously on the UI thread, so
                                            // the window does not respond until the server
                                            // finishes or the command times out.
                                            sqlConnection.Open();
                                            sqlCommand.Parameters.AddWithValue("@database", database);
                                            sqlCommand.Parameters.AddWithValue("@disk", backupFilepath);
                                            sqlCommand.ExecuteNonQuery();
                                            sqlConnection.Close();
                                        }
                                    }
                                    catch (UnauthorizedAccessException ex)
                                    {
                                        // Database errors are shown and logged here, and the
                                        // backup returns false without the success message below.
                                        MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                        LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                                        return returnValue;
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                        LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                                        return returnValue;
                                    }

                                    // Reached only when the database backup above succeeded.
                                    MessageBox.Show("Backup of resources and database successful.", "Backup Created", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    LogExtension.LogInfo("Backup of resources is successful in " + pathForZip + " folder and database backup is taken successfully - " + backupFilepath + ".", MethodBase.GetCurrentMethod(), "");
                                    break;
                                // The remaining known types only zip resources; their messages
                                // point the user to an external procedure for the database itself.
                                case DatabaseType.Oracle:
                                    LogExtension.LogInfo("Creating backup of Oracle database", MethodBase.GetCurrentMethod(), "");
                                    MessageBox.Show("Backup of resources successful. To backup database, follow the procedure given in https://docs.oracle.com/cd/B25329_01/doc/admin.102/b25107/backrest.htm", "Backup Created", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    LogExtension.LogInfo("Backup of resources is taken successfully in " + pathForZip + " folder.", MethodBase.GetCurrentMethod(), "");
                                    break;
                                case DatabaseType.MySQL:
                                    LogExtension.LogInfo("Creating backup of MySQL database", MethodBase.GetCurrentMethod(), "");
                                    MessageBox.Show("Backup of resources successful. To backup database, follow the procedure given in https://dev.mysql.com/doc/refman/5.7/en/using-mysqldump.html", "Backup Created", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    LogExtension.LogInfo("Backup of resources is taken successfully in " + pathForZip + " folder.", MethodBase.GetCurrentMethod(), "");
                                    break;
                                case DatabaseType.PostgreSQL:
                                    LogExtension.LogInfo("Creating backup of PostgreSQL database", MethodBase.GetCurrentMethod(), "");
                                    MessageBox.Show("Backup of resources successful. To backup database, follow the procedure given in https://www.postgresql.org/docs/8.1/static/backup.html", "Backup Created", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                    LogExtension.LogInfo("Backup of resources is taken successfully in " + pathForZip + " folder.", MethodBase.GetCurrentMethod(), "");
                                    break;
                                // An unknown type keeps the zip and, after the switch, still
                                // counts as success.
                                default:
                                    LogExtension.LogInfo("Database type not found.", MethodBase.GetCurrentMethod(), "");
                                    break;
                            }

                            // Opens the Backup folder through the shell so the user can see the
                            // new archive.
                            System.Diagnostics.Process.Start(backupFolderFinalPath);
                            returnValue = true;
                        }
                        else
                        {
                            MessageBox.Show("Database not found", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        // Failures in folder creation, zipping, configuration reading or opening
                        // the folder land here or in the next handler; both show and log the error
                        // and leave the result false.
                        MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Reached for errors before the inner try, such as a missing data folder
                    // reported by GetDirectories or an invalid path.
                    MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    LogExtension.LogError("Exception is thrown while taking backup", ex, MethodBase.GetCurrentMethod(), "");
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Event handler for backup button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        [System.Security.SecurityCritical]
        public void Button1Click(object sender, EventArgs e)
        {
            // The button stays disabled for the whole synchronous backup, including its modal
            // message boxes, so a second click cannot start another run; it is re-enabled once
            // CreateZipFile returns.
            this.Button1.Enabled = false;
            // The folder is turned into a full path first, so the parent-folder logic in
            // CreateZipFile works on an absolute path.
            CreateZipFile(System.IO.Path.GetFullPath(_globalSettings.GetAppDataFolderPath()), this.systemSetting, this.applicationName);
            this.Button1.Enabled = true;
        }

        /// <summary>
        /// Method to handle the link label click.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event args</param>
        private void LinkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only the three types that show the link have a target; for the SQL Server types the
            // link has been removed from the form, and unknown types do nothing.
            switch (this.systemSetting.SqlConfiguration.ServerType)
            {
                case DatabaseType.Oracle:
                    System.Diagnostics.Process.Start("https://docs.oracle.com/cd/B25329_01/doc/admin.102/b25107/backrest.htm");
                    break;
                case DatabaseType.MySQL:
                    System.Diagnostics.Process.Start("https://dev.mysql.com/doc/refman/5.7/en/using-mysqldump.html");
                    break;
                case DatabaseType.PostgreSQL:
                    System.Diagnostics.Process.Start("https://www.postgresql.org/docs/8.1/static/backup.html");
                    break;
            }
        }

        #region HelpButtonClicked
        /// <summary>
        /// Represents the method that handles the HelpButtonClicked event
        /// </summary>
        /// <param name="sender"> source of the event</param>
        /// <param name="e">cancel event args</param>
        private void DatabaseBackup_HelpButtonClicked(object sender, EventArgs e)
        {
            // The lowercased application name is compared with one fixed name to choose between
            // two help pages; any other name gets the second page.
            System.Diagnostics.Process.Start(((this.applicationName.ToLower() == "dashboard server") ? "https://help.docs.example/dashboard-platform/dashboard-server/utilities/backup" : "https://help.docs.example/report-platform/report-server/utilities/backup"));
        }
        #endregion

        /// <summary>
        /// Re-sizing form elements based on whether the note and link are shown.
        /// </summary>
        /// <param name="isNoteLinkAvailable">Setting form size based on label text size.</param>
        private void ResizeForm(bool isNoteLinkAvailable)
        {
            // Note and link sit below the button, at tops 145 and 190 in a 240-high client area,
            // so this layout is taller and narrower than the 500 by 160 one used when they are
            // hidden.
            if (isNoteLinkAvailable)
            {
                this.ClientSize = new Size(450, 240);

                this.NoteLabel.Size = new Size(450, 40);
                // Centring uses the outer window width, which includes the borders, not the client
                // width: if the outer width were 466, a 450-wide label would get Left (466 - 450)
                // / 2 = 8.
                this.NoteLabel.Left = (this.Size.Width - this.NoteLabel.Width) / 2;
                this.NoteLabel.Top = 145;

                this.Link_label.Size = new Size(450, 20);
                this.Link_label.Left = (this.Size.Width - this.Link_label.Width) / 2;
                this.Link_label.Top = 190;
            }
            else
            {
                // The SQL Server layout hides the note and link, then removes them from the form
                // so they take no space and cannot be clicked or reached by tabbing.
                this.ClientSize = new Size(500, 160);
                this.Link_label.Size = new Size(0, 0);
                this.Link_label.Visible = false;
                this.NoteLabel.Size = new Size(0, 0);
                this.NoteLabel.Visible = false;

                this.Controls.Remove(this.Link_label);
                this.Controls.Remove(this.NoteLabel);
            }

            // The shared part places title, text and button at tops 10, 40 and 100; the 35-high
            // button ends at 135, inside both client heights.
            this.Title.Size = new Size(450, 48);
            this.Title.Left = (this.Size.Width - this.Title.Width) / 2;
            this.Title.Top = 10;

            this.Content.Size = new Size(450, 50);
            this.Content.Left = (this.Size.Width - this.Content.Width) / 2;
            this.Content.Top = 40;

            this.Button1.Size = new Size(180, 35);
            // With an outer width of, say, 516 around the 500-wide client area, the 180-wide
            // button gets Left (516 - 180) / 2 = 168.
            this.Button1.Left = (this.Size.Width - this.Button1.Width) / 2;
            this.Button1.Top = 100;
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.Button1 = new System.Windows.Forms.Button();
            this.Content = new System.Windows.Forms.Label();
            this.NoteLabel = new System.Windows.Forms.Label();
            this.Link_label = new System.Windows.Forms.LinkLabel();
            this.Title = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // 
            // button1
            // 
            this.Button1.BackColor = System.Drawing.SystemColors.Control;
            this.Button1.Name = "button1";
            this.Button1.TabIndex = 1;
            this.Button1.UseVisualStyleBackColor = true;
            this.Button1.Click += new System.EventHandler(this.Button1Click);

            this.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Content.Name = "Content";
            this.Content.TabIndex = 4;
            this.Content.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.NoteLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.NoteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NoteLabel.Name = "Note_label";
            this.NoteLabel.TabIndex = 3;

            this.Link_label.Name = "Link_label";
            this.Link_label.TabIndex = 2; 
            this.Link_label.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.Link_label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel1_LinkClicked);

            // 
            // Title
            // 
            this.Title.BackColor = System.Drawing.SystemColors.Control;
            this.Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 16, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Title.Name = "Title";
            this.Title.TabIndex = 5;
            this.Title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.Controls.Add(this.Link_label);
            this.Controls.Add(this.NoteLabel);
            this.Controls.Add(this.Content);
            this.Controls.Add(this.Button1);
            this.Controls.Add(this.Title);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(new System.ComponentModel.ComponentResourceManager(typeof(DatabaseBackup)).GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseBackup";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.DatabaseBackup_HelpButtonClicked);
            this.ResumeLayout(false);

        }
    }
}
