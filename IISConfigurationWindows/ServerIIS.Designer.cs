namespace IISConfigurationWindows
{
    partial class ServerIIS
    {
        System.ComponentModel.IContainer components;
        System.Windows.Forms.Label lblWebsitePort;
        System.Windows.Forms.Label lblWebsiteName;
        System.Windows.Forms.TextBox txtWebsitePort;
        System.Windows.Forms.TextBox txtWebsiteName;
        System.Windows.Forms.Button btnSubmit;
        System.Windows.Forms.Button btnCancel;
        System.Windows.Forms.Label lblPortValidation;
        System.Windows.Forms.Label lblSiteValidation;
        System.Windows.Forms.Label lblDomainName;
        System.Windows.Forms.TextBox txtDomainName;
        System.Windows.Forms.Label lblDomainNameValidation;
        System.ComponentModel.BackgroundWorker bgworker;
        System.Windows.Forms.PictureBox BusyIndicator;
        System.Windows.Forms.Button btnhelp;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerIIS));
            this.lblWebsitePort = new System.Windows.Forms.Label();
            this.lblWebsiteName = new System.Windows.Forms.Label();
            this.txtWebsitePort = new System.Windows.Forms.TextBox();
            this.txtWebsiteName = new System.Windows.Forms.TextBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPortValidation = new System.Windows.Forms.Label();
            this.lblSiteValidation = new System.Windows.Forms.Label();
            this.lblDomainName = new System.Windows.Forms.Label();
            this.txtDomainName = new System.Windows.Forms.TextBox();
            this.lblDomainNameValidation = new System.Windows.Forms.Label();
            this.bgworker = new System.ComponentModel.BackgroundWorker();
            this.BusyIndicator = new System.Windows.Forms.PictureBox();
            this.btnhelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.BusyIndicator)).BeginInit();
            this.SuspendLayout();
            // 
            // lblWebsitePort
            // 
            this.lblWebsitePort.AutoSize = true;
            this.lblWebsitePort.Location = new System.Drawing.Point(18, 27);
            this.lblWebsitePort.Name = "lblWebsitePort";
            this.lblWebsitePort.Size = new System.Drawing.Size(71, 13);
            this.lblWebsitePort.TabIndex = 0;
            this.lblWebsitePort.Text = " Website Port";
            // 
            // lblWebsiteName
            // 
            this.lblWebsiteName.AutoSize = true;
            this.lblWebsiteName.Location = new System.Drawing.Point(12, 87);
            this.lblWebsiteName.Name = "lblWebsiteName";
            this.lblWebsiteName.Size = new System.Drawing.Size(77, 13);
            this.lblWebsiteName.TabIndex = 3;
            this.lblWebsiteName.Text = "Website Name";
            // 
            // txtWebsitePort
            // 
            this.txtWebsitePort.Location = new System.Drawing.Point(103, 24);
            this.txtWebsitePort.Name = "txtWebsitePort";
            this.txtWebsitePort.Size = new System.Drawing.Size(278, 20);
            this.txtWebsitePort.TabIndex = 1;
            this.txtWebsitePort.TextChanged += new System.EventHandler(this.WebsitePort_TextChanged);
            // 
            // txtWebsiteName
            // 
            this.txtWebsiteName.Location = new System.Drawing.Point(103, 84);
            this.txtWebsiteName.Name = "txtWebsiteName";
            this.txtWebsiteName.Size = new System.Drawing.Size(278, 20);
            this.txtWebsiteName.TabIndex = 4;
            this.txtWebsiteName.TextChanged += new System.EventHandler(this.WebsiteName_TextChanged);
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(205, 189);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(75, 23);
            this.btnSubmit.TabIndex = 9;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.Submit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(306, 189);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPortValidation
            // 
            this.lblPortValidation.AutoSize = true;
            this.lblPortValidation.ForeColor = System.Drawing.Color.Red;
            this.lblPortValidation.Location = new System.Drawing.Point(103, 47);
            this.lblPortValidation.Name = "lblPortValidation";
            this.lblPortValidation.Size = new System.Drawing.Size(0, 13);
            this.lblPortValidation.TabIndex = 2;
            // 
            // lblSiteValidation
            // 
            this.lblSiteValidation.AutoSize = true;
            this.lblSiteValidation.ForeColor = System.Drawing.Color.Red;
            this.lblSiteValidation.Location = new System.Drawing.Point(103, 108);
            this.lblSiteValidation.Name = "lblSiteValidation";
            this.lblSiteValidation.Size = new System.Drawing.Size(0, 13);
            this.lblSiteValidation.TabIndex = 5;
            // 
            // lblDomainName
            // 
            this.lblDomainName.AutoSize = true;
            this.lblDomainName.Location = new System.Drawing.Point(15, 146);
            this.lblDomainName.Name = "lblDomainName";
            this.lblDomainName.Size = new System.Drawing.Size(74, 13);
            this.lblDomainName.TabIndex = 6;
            this.lblDomainName.Text = "Domain Name";
            // 
            // txtDomainName
            // 
            this.txtDomainName.Location = new System.Drawing.Point(103, 143);
            this.txtDomainName.Name = "txtDomainName";
            this.txtDomainName.Size = new System.Drawing.Size(278, 20);
            this.txtDomainName.TabIndex = 7;
            this.txtDomainName.TextChanged += new System.EventHandler(this.DomainName_TextChanged);
            // 
            // lblDomainNameValidation
            // 
            this.lblDomainNameValidation.AutoSize = true;
            this.lblDomainNameValidation.ForeColor = System.Drawing.Color.Red;
            this.lblDomainNameValidation.Location = new System.Drawing.Point(103, 166);
            this.lblDomainNameValidation.Name = "lblDomainNameValidation";
            this.lblDomainNameValidation.Size = new System.Drawing.Size(0, 13);
            this.lblDomainNameValidation.TabIndex = 8;
            // 
            // bgworker
            // 
            this.bgworker.WorkerReportsProgress = true;
            this.bgworker.WorkerSupportsCancellation = true;
            this.bgworker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgworker_DoWork);
            this.bgworker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgworker_RunWorkerCompleted);
            // 
            // BusyIndicator
            // 
            this.BusyIndicator.Image = ((System.Drawing.Image)(resources.GetObject("BusyIndicator.Image")));
            this.BusyIndicator.Location = new System.Drawing.Point(242, 189);
            this.BusyIndicator.Margin = new System.Windows.Forms.Padding(2);
            this.BusyIndicator.Name = "BusyIndicator";
            this.BusyIndicator.Size = new System.Drawing.Size(31, 23);
            this.BusyIndicator.TabIndex = 11;
            this.BusyIndicator.TabStop = false;
            this.BusyIndicator.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // btnhelp
            // 
            this.btnhelp.Location = new System.Drawing.Point(15, 189);
            this.btnhelp.Name = "btnhelp";
            this.btnhelp.Size = new System.Drawing.Size(74, 23);
            this.btnhelp.TabIndex = 12;
            this.btnhelp.Text = "Help";
            this.btnhelp.UseVisualStyleBackColor = true;
            this.btnhelp.Visible = false;
            this.btnhelp.Click += new System.EventHandler(this.btnhelp_Click);
            // 
            // ServerIIS
            // 
            this.AcceptButton = this.btnSubmit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 234);
            this.Controls.Add(this.btnhelp);
            this.Controls.Add(this.BusyIndicator);
            this.Controls.Add(this.lblDomainNameValidation);
            this.Controls.Add(this.txtDomainName);
            this.Controls.Add(this.lblDomainName);
            this.Controls.Add(this.lblSiteValidation);
            this.Controls.Add(this.lblPortValidation);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.txtWebsiteName);
            this.Controls.Add(this.txtWebsitePort);
            this.Controls.Add(this.lblWebsiteName);
            this.Controls.Add(this.lblWebsitePort);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ServerIIS";
            this.Text = " Syncfusion User Management Server IIS Windows";
            ((System.ComponentModel.ISupportInitialize)(this.BusyIndicator)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void pictureBox1_Click(object sender, System.EventArgs e)
        {
        }
    }
}
