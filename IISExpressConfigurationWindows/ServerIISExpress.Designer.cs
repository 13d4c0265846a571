namespace IISExpressConfigurationWindows
{
    /// <summary>
    /// Specifies the Server IIS Express Designer Class.
    /// </summary>
    partial class ServerIISExpress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
       
        /// <summary>
        /// The Label to show the website port number.
        /// </summary>
        private System.Windows.Forms.Label lblWebsitePort;

        /// <summary>
        /// The Textbox to get the user defined website port number.
        /// </summary>
        private System.Windows.Forms.TextBox txtWebsitePort;

        /// <summary>
        /// The button control to submit and configure the site.
        /// </summary>
        private System.Windows.Forms.Button btnSubmit;

        /// <summary>
        /// The button control to close the winform application.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        
        /// <summary>
        /// The lable control to show the message of validation message for the given port number.
        /// </summary>
        private System.Windows.Forms.Label lblPortValidation;
        
        /// <summary>
        /// The lable control which is used to show the label of domain name.
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// The Textbox to get the user defined domain name.
        /// </summary>
        private System.Windows.Forms.TextBox txtDomainname;

        /// <summary>
        /// The lable control to show the message of validation message for the given domain name.
        /// </summary>
        private System.Windows.Forms.Label lblDomainNameValidation;

        /// <summary>
        /// The button control to open the help url.
        /// </summary>
        private System.Windows.Forms.Button btnhelp;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerIISExpress));
            this.lblWebsitePort = new System.Windows.Forms.Label();
            this.txtWebsitePort = new System.Windows.Forms.TextBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPortValidation = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDomainname = new System.Windows.Forms.TextBox();
            this.lblDomainNameValidation = new System.Windows.Forms.Label();
            this.btnhelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblWebsitePort
            // 
            this.lblWebsitePort.AutoSize = true;
            this.lblWebsitePort.Location = new System.Drawing.Point(32, 24);
            this.lblWebsitePort.Name = "lblWebsitePort";
            this.lblWebsitePort.Size = new System.Drawing.Size(71, 13);
            this.lblWebsitePort.TabIndex = 0;
            this.lblWebsitePort.Text = " Website Port";
            // 
            // txtWebsitePort
            // 
            this.txtWebsitePort.Location = new System.Drawing.Point(112, 21);
            this.txtWebsitePort.Name = "txtWebsitePort";
            this.txtWebsitePort.Size = new System.Drawing.Size(283, 20);
            this.txtWebsitePort.TabIndex = 2;
            this.txtWebsitePort.TextChanged += new System.EventHandler(this.WebsitePort_TextChanged);
            this.txtWebsitePort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtWebsitePort_KeyDown);
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(195, 114);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(88, 23);
            this.btnSubmit.TabIndex = 4;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.Submit_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(307, 114);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPortValidation
            // 
            this.lblPortValidation.AutoSize = true;
            this.lblPortValidation.ForeColor = System.Drawing.Color.Red;
            this.lblPortValidation.Location = new System.Drawing.Point(109, 51);
            this.lblPortValidation.Name = "lblPortValidation";
            this.lblPortValidation.Size = new System.Drawing.Size(0, 13);
            this.lblPortValidation.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 79);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Domain Name";
            // 
            // txtDomainname
            // 
            this.txtDomainname.Location = new System.Drawing.Point(112, 76);
            this.txtDomainname.Name = "txtDomainname";
            this.txtDomainname.Size = new System.Drawing.Size(283, 20);
            this.txtDomainname.TabIndex = 8;
            this.txtDomainname.TextChanged += new System.EventHandler(this.DomainName_TextChanged);
            // 
            // lblDomainNameValidation
            // 
            this.lblDomainNameValidation.AutoSize = true;
            this.lblDomainNameValidation.Location = new System.Drawing.Point(109, 99);
            this.lblDomainNameValidation.Name = "lblDomainNameValidation";
            this.lblDomainNameValidation.Size = new System.Drawing.Size(0, 13);
            this.lblDomainNameValidation.TabIndex = 9;
            this.lblDomainNameValidation.Visible = false;
            // 
            // btnhelp
            // 
            this.btnhelp.Location = new System.Drawing.Point(35, 114);
            this.btnhelp.Name = "btnhelp";
            this.btnhelp.Size = new System.Drawing.Size(68, 23);
            this.btnhelp.TabIndex = 10;
            this.btnhelp.Text = "Help";
            this.btnhelp.UseVisualStyleBackColor = true;
            this.btnhelp.Visible = false;
            this.btnhelp.Click += new System.EventHandler(this.btnhelp_Click);
            // 
            // ServerIISExpress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 166);
            this.Controls.Add(this.btnhelp);
            this.Controls.Add(this.lblDomainNameValidation);
            this.Controls.Add(this.txtDomainname);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblPortValidation);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.txtWebsitePort);
            this.Controls.Add(this.lblWebsitePort);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ServerIISExpress";
            this.Text = "Syncfusion User Management Server IIS Express Windows";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ServerIISExpress_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
