/*
 * Shows seven connection settings in a modal dialog and hands back whatever the user leaves in
 * them. The constructor fills one text box per setting. Each read-only property returns its box's
 * live text rather than a saved copy, so the caller must read them after ShowDialog returns and
 * before the form is disposed. The OK button both carries DialogResult.OK and is the AcceptButton,
 * so Enter or a click closes the dialog with that result.
 */
namespace SSH_Test
{
    /// <summary>
    /// The general settings: the TFTP and SFTP servers and the iDRAC that RAC9 profiles reach.
    /// It opens showing the values it was given; TastList reads them all back after ShowDialog.
    /// </summary>
    public class FormConfiguration : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelTftpIP;
        private System.Windows.Forms.Label labelSftpIP;
        private System.Windows.Forms.Label labelSftpUsername;
        private System.Windows.Forms.Label labelSftpPassword;
        private System.Windows.Forms.Label labelIDracIP;
        private System.Windows.Forms.Label labelIDracUsername;
        private System.Windows.Forms.Label labelIDracPassword;
        private System.Windows.Forms.TextBox textBoxTftpIP;
        private System.Windows.Forms.TextBox textBoxSftpIP;
        private System.Windows.Forms.TextBox textBoxSftpUsername;
        private System.Windows.Forms.TextBox textBoxSftpPassword;
        private System.Windows.Forms.TextBox textBoxIDracIP;
        private System.Windows.Forms.TextBox textBoxIDracUsername;
        private System.Windows.Forms.TextBox textBoxIDracPassword;
        private System.Windows.Forms.Button buttonOK;

        /// <summary>
        /// Each getter reads TextBox.Text at call time, so a box the user cleared comes back as an
        /// empty string, not as the value passed in.
        /// </summary>
        public string Tftp_IP { get { return textBoxTftpIP.Text; } }
        public string Sftp_IP { get { return textBoxSftpIP.Text; } }
        public string Sftp_Username { get { return textBoxSftpUsername.Text; } }
        /// <summary>
        /// PasswordChar on the two password boxes only masks what is drawn; this property still
        /// returns the plain text.
        /// </summary>
        public string Sftp_Password { get { return textBoxSftpPassword.Text; } }
        public string IDRAC_IP { get { return textBoxIDracIP.Text; } }
        public string IDRAC_Username { get { return textBoxIDracUsername.Text; } }
        public string IDRAC_Password { get { return textBoxIDracPassword.Text; } }

        public FormConfiguration(string tftpIP, string sftpIP, string sftpUsername, string sftpPassword, string idracIP, string idracUsername, string idracPassword)
        {
            // The text boxes are created inside InitializeComponent, so it has to run before any
            // Text assignment below or those fields would still be null.
            InitializeComponent();

            textBoxTftpIP.Text = tftpIP;
            textBoxSftpIP.Text = sftpIP;
            textBoxSftpUsername.Text = sftpUsername;
            textBoxSftpPassword.Text = sftpPassword;
            textBoxIDracIP.Text = idracIP;
            textBoxIDracUsername.Text = idracUsername;
            textBoxIDracPassword.Text = idracPassword;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates a container, so components stays null and
            // base.Dispose alone releases the controls added to the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelTftpIP = new System.Windows.Forms.Label();
            this.labelSftpIP = new System.Windows.Forms.Label();
            this.labelSftpUsername = new System.Windows.Forms.Label();
            this.labelSftpPassword = new System.Windows.Forms.Label();
            this.labelIDracIP = new System.Windows.Forms.Label();
            this.labelIDracUsername = new System.Windows.Forms.Label();
            this.labelIDracPassword = new System.Windows.Forms.Label();
            this.textBoxTftpIP = new System.Windows.Forms.TextBox();
            this.textBoxSftpIP = new System.Windows.Forms.TextBox();
            this.textBoxSftpUsername = new System.Windows.Forms.TextBox();
            this.textBoxSftpPassword = new System.Windows.Forms.TextBox();
            this.textBoxIDracIP = new System.Windows.Forms.TextBox();
            this.textBoxIDracUsername = new System.Windows.Forms.TextBox();
            this.textBoxIDracPassword = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTftpIP
            // 
            this.labelTftpIP.Location = new System.Drawing.Point(12, 15);
            this.labelTftpIP.Name = "labelTftpIP";
            this.labelTftpIP.Size = new System.Drawing.Size(100, 20);
            this.labelTftpIP.Text = "TFTP IP";
            // 
            // labelSftpIP
            // 
            this.labelSftpIP.Location = new System.Drawing.Point(12, 45);
            this.labelSftpIP.Name = "labelSftpIP";
            this.labelSftpIP.Size = new System.Drawing.Size(100, 20);
            this.labelSftpIP.Text = "SFTP IP";
            // 
            // labelSftpUsername
            // 
            this.labelSftpUsername.Location = new System.Drawing.Point(12, 75);
            this.labelSftpUsername.Name = "labelSftpUsername";
            this.labelSftpUsername.Size = new System.Drawing.Size(100, 20);
            this.labelSftpUsername.Text = "SFTP user";
            // 
            // labelSftpPassword
            // 
            this.labelSftpPassword.Location = new System.Drawing.Point(12, 105);
            this.labelSftpPassword.Name = "labelSftpPassword";
            this.labelSftpPassword.Size = new System.Drawing.Size(100, 20);
            this.labelSftpPassword.Text = "SFTP password";
            // 
            // labelIDracIP
            // 
            this.labelIDracIP.Location = new System.Drawing.Point(12, 135);
            this.labelIDracIP.Name = "labelIDracIP";
            this.labelIDracIP.Size = new System.Drawing.Size(100, 20);
            this.labelIDracIP.Text = "iDRAC IP";
            // 
            // labelIDracUsername
            // 
            this.labelIDracUsername.Location = new System.Drawing.Point(12, 165);
            this.labelIDracUsername.Name = "labelIDracUsername";
            this.labelIDracUsername.Size = new System.Drawing.Size(100, 20);
            this.labelIDracUsername.Text = "iDRAC user";
            // 
            // labelIDracPassword
            // 
            this.labelIDracPassword.Location = new System.Drawing.Point(12, 195);
            this.labelIDracPassword.Name = "labelIDracPassword";
            this.labelIDracPassword.Size = new System.Drawing.Size(100, 20);
            this.labelIDracPassword.Text = "iDRAC password";
            // 
            // textBoxTftpIP
            // 
            this.textBoxTftpIP.Location = new System.Drawing.Point(120, 12);
            this.textBoxTftpIP.Name = "textBoxTftpIP";
            this.textBoxTftpIP.Size = new System.Drawing.Size(180, 20);
            this.textBoxTftpIP.TabIndex = 0;
            // 
            // textBoxSftpIP
            // 
            this.textBoxSftpIP.Location = new System.Drawing.Point(120, 42);
            this.textBoxSftpIP.Name = "textBoxSftpIP";
            this.textBoxSftpIP.Size = new System.Drawing.Size(180, 20);
            this.textBoxSftpIP.TabIndex = 1;
            // 
            // textBoxSftpUsername
            // 
            this.textBoxSftpUsername.Location = new System.Drawing.Point(120, 72);
            this.textBoxSftpUsername.Name = "textBoxSftpUsername";
            this.textBoxSftpUsername.Size = new System.Drawing.Size(180, 20);
            this.textBoxSftpUsername.TabIndex = 2;
            // 
            // textBoxSftpPassword
            // 
            this.textBoxSftpPassword.Location = new System.Drawing.Point(120, 102);
            this.textBoxSftpPassword.Name = "textBoxSftpPassword";
            this.textBoxSftpPassword.PasswordChar = '*';
            this.textBoxSftpPassword.Size = new System.Drawing.Size(180, 20);
            this.textBoxSftpPassword.TabIndex = 3;
            // 
            // textBoxIDracIP
            // 
            this.textBoxIDracIP.Location = new System.Drawing.Point(120, 132);
            this.textBoxIDracIP.Name = "textBoxIDracIP";
            this.textBoxIDracIP.Size = new System.Drawing.Size(180, 20);
            this.textBoxIDracIP.TabIndex = 4;
            // 
            // textBoxIDracUsername
            // 
            this.textBoxIDracUsername.Location = new System.Drawing.Point(120, 162);
            this.textBoxIDracUsername.Name = "textBoxIDracUsername";
            this.textBoxIDracUsername.Size = new System.Drawing.Size(180, 20);
            this.textBoxIDracUsername.TabIndex = 5;
            // 
            // textBoxIDracPassword
            // 
            this.textBoxIDracPassword.Location = new System.Drawing.Point(120, 192);
            this.textBoxIDracPassword.Name = "textBoxIDracPassword";
            this.textBoxIDracPassword.PasswordChar = '*';
            this.textBoxIDracPassword.Size = new System.Drawing.Size(180, 20);
            this.textBoxIDracPassword.TabIndex = 6;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(225, 225);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 25);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // FormConfiguration
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(314, 262);
            this.Controls.Add(this.labelTftpIP);
            this.Controls.Add(this.labelSftpIP);
            this.Controls.Add(this.labelSftpUsername);
            this.Controls.Add(this.labelSftpPassword);
            this.Controls.Add(this.labelIDracIP);
            this.Controls.Add(this.labelIDracUsername);
            this.Controls.Add(this.labelIDracPassword);
            this.Controls.Add(this.textBoxTftpIP);
            this.Controls.Add(this.textBoxSftpIP);
            this.Controls.Add(this.textBoxSftpUsername);
            this.Controls.Add(this.textBoxSftpPassword);
            this.Controls.Add(this.textBoxIDracIP);
            this.Controls.Add(this.textBoxIDracUsername);
            this.Controls.Add(this.textBoxIDracPassword);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormConfiguration";
            this.Text = "General Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
