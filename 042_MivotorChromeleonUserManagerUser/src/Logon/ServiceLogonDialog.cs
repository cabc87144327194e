using System;
using System.Net;
using System.Windows.Forms;
using System.DirectoryServices.AccountManagement;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System.Globalization;
using System.Security.Principal;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Discovery.Client;


namespace Mivotor.Chromeleon.UserManager.UserInterface.Logon
{
    /// <summary>
    /// The ServiceLogonDialog class shows a password text box and authenticates the current Windows user
    /// </summary>
    class ServiceLogonDialog : Form
    {
        private string m_MessageFormat;
        private readonly HelpManager m_HelpManager = new HelpManager();
        private WindowsIdentity m_WindowsIdentity;
        private string m_UserName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelApplicationName;
        private System.Windows.Forms.Label labelChromeleon;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Label labelLogonMessage;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label labelPassword;

        /// <summary>
        /// Empty constructor
        /// </summary>
        public ServiceLogonDialog()
        {
            InitializeComponent();
            // The designer text of labelLogonMessage serves as the composite format string, with
            // {0} taking the user name. It must be read before it is overwritten. Stray braces in
            // the resource text would make String.Format throw here.
            this.m_MessageFormat = labelLogonMessage.Text;
            this.m_WindowsIdentity = WindowsIdentity.GetCurrent();
            this.m_UserName= m_WindowsIdentity.Name;
            labelLogonMessage.Text = String.Format(CultureInfo.CurrentCulture, this.m_MessageFormat, this.m_UserName);
            this.ActiveControl = textBoxPassword;
        }
        /// <summary>
        /// Returns true if computerName refers to the local machine. IsLocalHost is normally not in
        /// question because the web service will be running on the same machine as the application.
        /// </summary>
        /// <param name="computerName">The computer name to check.</param>
        /// <returns>True if computerName refers to the local machine</returns>
        static bool IsLocalHost(String computerName)
        {
            return Mivotor.Common.Utilities.UriHelper.IsHostLocal(computerName);
        }
        /// <summary>
        /// Returns true if the two specified computer names refer to the same computer.
        /// Accepts also null values because ManagementPath.Server is null for local
        /// computers.
        /// </summary>
        static bool IsSameComputerName(string computerName1, string computerName2)
        {
            // Handle null cases first.
            if (computerName1 == null && computerName2 == null)
            {
                return true;
            }
            if (computerName1 == null || computerName2 == null)
            {
                return false;
            }
            // Computer names compare case-insensitively and culture-independently, so "LABPC" and
            // "labpc" match.
            return String.Compare(computerName1, computerName2, true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Service logon needs all four conditions: the AllowServiceLogon flag, a password recovery
        /// mode of Enabled, a local user management location, and membership of the
        /// current process in the local Administrators role. The cheap flag test runs first, so
        /// discovery is not queried when the flag is missing.
        /// </summary>
        internal static bool CheckServiceLogonIsAllowed(LogonOptions logonOptions)
        {
            if ((logonOptions & LogonOptions.AllowServiceLogon) == 0x0)
                return false;

            UserDatabasePolicies.PasswordRecoveryType passwordRecoveryType = LogonData.PoliciesOfCommonOrgUnit.PasswordRecoveryMode;
            // Only where password recovery is enabled can service logon be performed
            if (passwordRecoveryType != UserDatabasePolicies.PasswordRecoveryType.Enabled)
                return false;

            // Only possible on local host, otherwise the web service will not work
            if (!IsLocalHost(UserManagementLocationFromDiscovery))
                return false;

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Under UAC this role check succeeds only for an elevated process, even when the user
            // belongs to Administrators.
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the UserManagementLocation defined by Azure Discovery
        /// </summary>
        private static string UserManagementLocationFromDiscovery
        {
            get
            {
                // Every factory type other than Azure keeps "localhost", so the local-host check
                // passes for them.
                string discoveryPath = "localhost";
                IDiscoveryAccess discoveryAccess = DiscoveryAccess.Instance;
                DiscoveryLocation source = discoveryAccess.Source;
                if (source.FactoryType == FactoryType.Azure)
                {
                    discoveryPath = source.Path;
                }
                IDisposable disposable = discoveryAccess as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                return discoveryPath;
            }
        }

        /// <summary>
        /// Opens the help - for Form OnHelpRequested.
        /// </summary>
        private void ShowHelp()
        {
            this.m_HelpManager.DisplayTopicId(this, HelpTopicId.SERVICE_MODE_WINDOW);
        }

        /// <summary>
        /// Opens the help - for Form OnHelpRequested.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the event handled keeps it from bubbling further, so only this dialog's help
            // topic opens.
            hevent.Handled = true;
            ShowHelp();
        }


        /// <summary>
        /// Executes on HelpClick event.
        /// Opens the dialog help.
        /// </summary>
        /// <param name="sender">Reference to the sending object.</param>
        /// <param name="e">The EventArgs instance containing the event data.</param>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

		/// <summary>
        /// Occurs when the user clicks on the OK button.
        /// Checks if the entered password is valid for the current user.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
		private void buttonOk_Click(object sender, EventArgs e)
		{
            try
            {
                string password = this.textBoxPassword.Text;
                string computerName = Dns.GetHostName();

                string userName;
                string domainName;
                // Example: "LAB\analyst" gives domain "LAB" and user "analyst". A name with no
                // backslash, or with more than one, is used whole as the user name against the
                // local machine.
                string[] userNameParts = this.m_UserName.Split('\\');
                if (userNameParts.Length == 2)
                {
                    userName = userNameParts[1];
                    domainName = userNameParts[0];
                }
                else
                {
                    userName = this.m_UserName;
                    domainName = Dns.GetHostName();
                }
                // Validate the credentials
                PrincipalContext ctx;
                // Local machine accounts are checked against the machine's account store. Any
                // other domain name is checked against that domain.
                if (IsLocalHost(domainName))
                {
                    ctx = new PrincipalContext(ContextType.Machine, domainName);
                }
                else
                {
                    ctx = new PrincipalContext(ContextType.Domain, domainName);
                }
                // The context is disposed even when ValidateCredentials throws.
                using (ctx)
                {
                    bool result = (ctx.ValidateCredentials(userName, password));
                    if (result)
                    {
                        // Service mode is entered only after the credentials validate. Setting
                        // DialogResult closes the modal dialog.
                        LogonData.DoServiceModeLogon();
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // A wrong password reports an authentication error and leaves the dialog
                        // open for another try.
                        UserManagementAuthenticationException exception = new UserManagementAuthenticationException();
                        ChromeleonExceptionHandler.ReportError(exception, this, ErrorReportMode.Default);
                    }
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, this);
            }
            // The password is cleared after every attempt, whether it succeeded, failed or threw,
            // and focus returns to the box for a retry.
            this.textBoxPassword.Text = String.Empty;
            this.ActiveControl = this.textBoxPassword;
		}

        /// <summary>
        /// Occurs when the control is disposed.
        /// </summary>
        /// <param name="disposing">True if the control should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the ServiceLogonDialog form controls.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Panel panel1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceLogonDialog));
            this.labelApplicationName = new System.Windows.Forms.Label();
            this.labelChromeleon = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.labelLogonMessage = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel1.Controls.Add(this.labelApplicationName);
            panel1.Controls.Add(this.labelChromeleon);
            panel1.Controls.Add(this.pictureBox1);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // labelApplicationName
            // 
            resources.ApplyResources(this.labelApplicationName, "labelApplicationName");
            this.labelApplicationName.BackColor = System.Drawing.Color.Transparent;
            this.labelApplicationName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelApplicationName.Name = "labelApplicationName";
            // 
            // labelChromeleon
            // 
            resources.ApplyResources(this.labelChromeleon, "labelChromeleon");
            this.labelChromeleon.BackColor = System.Drawing.Color.Transparent;
            this.labelChromeleon.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelChromeleon.Name = "labelChromeleon";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Chromeleon_7_Simply_Intelligent_Logo_92x92;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // labelLogonMessage
            // 
            resources.ApplyResources(this.labelLogonMessage, "labelLogonMessage");
            this.labelLogonMessage.Name = "labelLogonMessage";
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.BackColor = System.Drawing.Color.Transparent;
            this.labelPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelPassword.Name = "labelPassword";
            // 
            // ServiceLogonDialog
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelLogonMessage);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(panel1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ServiceLogonDialog";
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        
    }
}
