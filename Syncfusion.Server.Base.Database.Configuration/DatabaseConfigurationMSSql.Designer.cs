namespace Syncfusion.Server.Base.Database.Configuration
{
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Represents Windows form for SQLServer database configuration utility.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class DatabaseConfigurationMSSql : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The authentication type
        /// </summary>
        private ComboBox authenticationType;

        /// <summary>
        /// The authentication type label
        /// </summary>
        private Label authenticationTypeLabel;

        /// <summary>
        /// The background worker
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// The cancel
        /// </summary>
        private Button cancel;

        /// <summary>
        /// The content
        /// </summary>
        private Label content;

        /// <summary>
        /// The database name
        /// </summary>
        private TextBox databaseName;

        /// <summary>
        /// The database name label
        /// </summary>
        private Label databaseNameLabel;

        /// <summary>
        /// The label12
        /// </summary>
        private Label label12;

        /// <summary>
        /// The password
        /// </summary>
        private TextBox password;

        /// <summary>
        /// The password label
        /// </summary>
        private Label passwordLabel;

        /// <summary>
        /// The progress bar
        /// </summary>
        private ProgressBar progressBar;

        /// <summary>
        /// The save
        /// </summary>
        private Button save;

        /// <summary>
        /// The servername
        /// </summary>
        private TextBox servername;

        /// <summary>
        /// The servername label
        /// </summary>
        private Label servernameLabel;

        /// <summary>
        /// The server label
        /// </summary>
        private Label serverLabel;

        /// <summary>
        /// The title
        /// </summary>
        private Label title;

        /// <summary>
        /// The username
        /// </summary>
        private TextBox username;

        /// <summary>
        /// The username label
        /// </summary>
        private Label usernameLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseConfigurationMSSql));
            this.title = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.serverLabel = new System.Windows.Forms.Label();
            this.save = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.cancel = new System.Windows.Forms.Button();
            this.password = new System.Windows.Forms.TextBox();
            this.authenticationType = new System.Windows.Forms.ComboBox();
            this.servername = new System.Windows.Forms.TextBox();
            this.username = new System.Windows.Forms.TextBox();
            this.databaseName = new System.Windows.Forms.TextBox();
            this.databaseNameLabel = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.usernameLabel = new System.Windows.Forms.Label();
            this.authenticationTypeLabel = new System.Windows.Forms.Label();
            this.servernameLabel = new System.Windows.Forms.Label();
            this.content = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Title
            // 
            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.title.BackColor = System.Drawing.SystemColors.Control;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(0, 9);
            this.title.Name = "Title";
            this.title.Size = new System.Drawing.Size(714, 48);
            this.title.TabIndex = 18;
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
            this.progressBar.TabIndex = 17;
            // 
            // serverLabel
            // 
            this.serverLabel.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serverLabel.Location = new System.Drawing.Point(0, 141);
            this.serverLabel.Margin = new System.Windows.Forms.Padding(0);
            this.serverLabel.Name = "Server_label";
            this.serverLabel.Size = new System.Drawing.Size(714, 30);
            this.serverLabel.TabIndex = 14;
            this.serverLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Save
            // 
            this.save.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.save.Location = new System.Drawing.Point(461, 447);
            this.save.Name = "Save";
            this.save.Size = new System.Drawing.Size(111, 33);
            this.save.TabIndex = 4;
            this.save.Text = "Save";
            this.save.UseVisualStyleBackColor = true;
            this.save.Click += new System.EventHandler(this.Save_Click);
            // 
            // label12
            // 
            this.label12.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 2F);
            this.label12.Location = new System.Drawing.Point(19, 429);
            this.label12.Margin = new System.Windows.Forms.Padding(15, 18, 3, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(684, 2);
            this.label12.TabIndex = 12;
            // 
            // Cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cancel.Location = new System.Drawing.Point(587, 447);
            this.cancel.Name = "Cancel";
            this.cancel.Size = new System.Drawing.Size(111, 33);
            this.cancel.TabIndex = 5;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // password
            // 
            this.password.AcceptsTab = true;
            this.password.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.password.Location = new System.Drawing.Point(282, 326);
            this.password.Name = "Password";
            this.password.Size = new System.Drawing.Size(416, 26);
            this.password.TabIndex = 2;
            this.password.UseSystemPasswordChar = true;
            // 
            // authenticationType
            // 
            this.authenticationType.AllowDrop = true;
            this.authenticationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.authenticationType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.authenticationType.FormattingEnabled = true;
            this.authenticationType.Items.AddRange(new object[] {
            "SQL Server Authentication",
            "Windows Authentication"});
            this.authenticationType.Location = new System.Drawing.Point(257, 246);
            this.authenticationType.MaxDropDownItems = 2;
            this.authenticationType.Name = "AuthenticationType";
            this.authenticationType.Size = new System.Drawing.Size(441, 28);
            this.authenticationType.Sorted = true;
            this.authenticationType.TabIndex = 0;
            this.authenticationType.SelectedIndexChanged += new System.EventHandler(this.AuthenticationType_SelectedIndexChanged);
            // 
            // servername
            // 
            this.servername.AccessibleName = "";
            this.servername.Enabled = false;
            this.servername.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.servername.Location = new System.Drawing.Point(257, 206);
            this.servername.Name = "Servername";
            this.servername.ReadOnly = true;
            this.servername.Size = new System.Drawing.Size(441, 26);
            this.servername.TabIndex = 15;
            this.servername.Tag = "";
            // 
            // username
            // 
            this.username.AcceptsTab = true;
            this.username.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.username.Location = new System.Drawing.Point(282, 286);
            this.username.Name = "Username";
            this.username.Size = new System.Drawing.Size(416, 26);
            this.username.TabIndex = 1;
            // 
            // DatabaseName
            // 
            this.databaseName.Enabled = false;
            this.databaseName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.databaseName.Location = new System.Drawing.Point(257, 366);
            this.databaseName.Name = "DatabaseName";
            this.databaseName.ReadOnly = true;
            this.databaseName.Size = new System.Drawing.Size(441, 26);
            this.databaseName.TabIndex = 3;
            // 
            // DatabaseName_label
            // 
            this.databaseNameLabel.AutoSize = true;
            this.databaseNameLabel.Enabled = false;
            this.databaseNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.databaseNameLabel.Location = new System.Drawing.Point(17, 369);
            this.databaseNameLabel.Name = "DatabaseName_label";
            this.databaseNameLabel.Size = new System.Drawing.Size(125, 20);
            this.databaseNameLabel.TabIndex = 10;
            this.databaseNameLabel.Text = "&DatabaseName:";
            // 
            // Password_label
            // 
            this.passwordLabel.AccessibleName = "";
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.passwordLabel.Location = new System.Drawing.Point(40, 329);
            this.passwordLabel.Name = "Password_label";
            this.passwordLabel.Size = new System.Drawing.Size(82, 20);
            this.passwordLabel.TabIndex = 9;
            this.passwordLabel.Text = "&Password:";
            // 
            // Username_label
            // 
            this.usernameLabel.AutoSize = true;
            this.usernameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.usernameLabel.Location = new System.Drawing.Point(40, 289);
            this.usernameLabel.Name = "Username_label";
            this.usernameLabel.Size = new System.Drawing.Size(87, 20);
            this.usernameLabel.TabIndex = 8;
            this.usernameLabel.Text = "&Username:";
            // 
            // AuthenticationType_label
            // 
            this.authenticationTypeLabel.AutoSize = true;
            this.authenticationTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.authenticationTypeLabel.Location = new System.Drawing.Point(17, 249);
            this.authenticationTypeLabel.Name = "AuthenticationType_label";
            this.authenticationTypeLabel.Size = new System.Drawing.Size(150, 20);
            this.authenticationTypeLabel.TabIndex = 7;
            this.authenticationTypeLabel.Text = "&AuthenticationType:";
            // 
            // Servername_label
            // 
            this.servernameLabel.AutoSize = true;
            this.servernameLabel.Enabled = false;
            this.servernameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.servernameLabel.Location = new System.Drawing.Point(17, 209);
            this.servernameLabel.Name = "Servername_label";
            this.servernameLabel.Size = new System.Drawing.Size(99, 20);
            this.servernameLabel.TabIndex = 6;
            this.servernameLabel.Text = "&Servername:";
            this.servernameLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Content
            // 
            this.content.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.content.Location = new System.Drawing.Point(0, 70);
            this.content.Name = "Content";
            this.content.Size = new System.Drawing.Size(714, 50);
            this.content.TabIndex = 19;
            this.content.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DatabaseConfigurationMSSQL
            // 
            this.AcceptButton = this.save;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(715, 495);
            this.Controls.Add(this.content);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.servernameLabel);
            this.Controls.Add(this.authenticationTypeLabel);
            this.Controls.Add(this.usernameLabel);
            this.Controls.Add(this.save);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.databaseNameLabel);
            this.Controls.Add(this.databaseName);
            this.Controls.Add(this.title);
            this.Controls.Add(this.username);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.servername);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.authenticationType);
            this.Controls.Add(this.password);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseConfigurationMSSQL";
            this.Load += new System.EventHandler(this.DatabaseConfigurationMSSQL_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DatabaseConfigurationMSSQL_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
