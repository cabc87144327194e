/*
 * Lets the user enter a user name and password and turns them into a LogonUserToken for
 * authorization. On load the user name box is filled with the logged-on user's name, and it stays
 * read-only unless EnableUserNameChange is called. ValidatePassword cleans up the entered name and
 * builds the token from it and the password. On success it stores the token in UserToken and
 * returns true; on any exception it reports the error and returns false.
 */
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Syncfusion.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction
{
    /// <summary>
    /// Implements the control that lets the user enter user name and password for authorization.
    /// </summary>
    public class AuthorizationControl : UserControl
    {
        private TextBox m_TextBoxPassword;
        private Label m_LabelPassword;
        private TextBox m_TextBoxUserName;
        private Label m_LabelUserName;
        private IContainer components;


        #region UserToken Property

        /// <summary>
        /// Gets user token based on form contents.
        /// </summary>
        [Browsable(false)]
        public LogonUserToken UserToken { get; private set; }

        #endregion


        #region Constructors and initialization

        /// <summary>
        /// Default constructor
        /// </summary>
        public AuthorizationControl()
        {
            this.InitializeComponent();
            // The user name box starts read-only and only EnableUserNameChange unlocks it; this
            // must follow InitializeComponent, which creates the box.
            m_TextBoxUserName.ReadOnly = true;
        }

        #endregion


        #region EnableUserNameChange()

        /// <summary>
        /// Enables changing of the user name.
        /// </summary>
        public void EnableUserNameChange()
        {
            m_TextBoxUserName.ReadOnly = false;
        }

        #endregion


        /// <summary>
        /// Called when the control is loaded.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            if (!this.DesignMode)
            {
                m_TextBoxUserName.Text = LogonData.LoggedOnUser.Name;
                // Focus goes to the user name box only when it is empty and editable, for example
                // when the logged-on name is empty and EnableUserNameChange was called before
                // loading; otherwise it goes to the password box.
                ActiveControl = String.IsNullOrEmpty(m_TextBoxUserName.Text) && !m_TextBoxUserName.ReadOnly ? (Control)m_TextBoxUserName : (Control)m_TextBoxPassword;
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Builds UserToken from the cleaned-up user name and the password, returning true if no
        /// exception is thrown, otherwise false after reporting the error.
        /// </summary>
        public bool ValidatePassword()
        {
            try
            {
                string userName = LogonData.CleanUpUserNameFromInput(m_TextBoxUserName.Text);
                // UserToken is assigned only if both cleanup and token construction succeed, so a
                // failure leaves the previous token, or null, in place.
                UserToken = new LogonUserToken(userName, m_TextBoxPassword.Text);
                return true;
            }
            catch (Exception e)
            {
                Form parent = FindForm();
                if (parent != null)
                {
                    // The parent's TopMost setting is cleared while the error is reported and then
                    // restored to its earlier value.
                    var formTopMost = parent.TopMost;
                    parent.TopMost = false;
                    ChromeleonExceptionHandler.ReportError(e);
                    parent.TopMost = formTopMost;
                }
                else
                {
                    ChromeleonExceptionHandler.ReportError(e);
                }
            }
            return false;
        }

        #region Dispose

        /// <summary>
        /// Overrides <see cref="System.Windows.Forms.Control.Dispose"/> method. Releases the resources held by the control and its child controls.
        /// </summary>
        /// <param name="disposing">True if this method is being invoked by the user, false if it is being called by the runtime from inside the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Initializes the 'AuthorizationControl' control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizationControl));
            this.m_TextBoxPassword = new System.Windows.Forms.TextBox();
            this.m_LabelPassword = new System.Windows.Forms.Label();
            this.m_TextBoxUserName = new System.Windows.Forms.TextBox();
            this.m_LabelUserName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_TextBoxPassword
            // 
            resources.ApplyResources(this.m_TextBoxPassword, "m_TextBoxPassword");
            this.m_TextBoxPassword.Name = "m_TextBoxPassword";
            // 
            // m_LabelPassword
            // 
            resources.ApplyResources(this.m_LabelPassword, "m_LabelPassword");
            this.m_LabelPassword.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_LabelPassword.Name = "m_LabelPassword";
            // 
            // m_TextBoxUserName
            // 
            resources.ApplyResources(this.m_TextBoxUserName, "m_TextBoxUserName");
            this.m_TextBoxUserName.Name = "m_TextBoxUserName";
            // 
            // m_LabelUserName
            // 
            resources.ApplyResources(this.m_LabelUserName, "m_LabelUserName");
            this.m_LabelUserName.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelUserName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_LabelUserName.Name = "m_LabelUserName";
            // 
            // AuthorizationControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_TextBoxPassword);
            this.Controls.Add(this.m_LabelPassword);
            this.Controls.Add(this.m_TextBoxUserName);
            this.Controls.Add(this.m_LabelUserName);
            resources.ApplyResources(this, "$this");
            this.Name = "AuthorizationControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
