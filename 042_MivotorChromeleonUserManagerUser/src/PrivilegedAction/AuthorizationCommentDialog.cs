using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Syncfusion.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using System.Collections.Concurrent;

namespace Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction
{
    /// <summary>
    /// Implements the dialog that is shown to allow the user to authorize and comment privileged actions.
    /// </summary>
    public class AuthorizationCommentDialog : Office2007Form
    {
        #region PrivilegedActions Property

        /// <summary>
        /// Gets/sets the <see cref="IPrivilegedAction"/>s corresponding this dialog.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<IPrivilegedAction> PrivilegedActions
        {
            // OnLoad reads these actions to choose the layout and caption, so they must be
            // assigned before the dialog is shown.
            get
            {
                return m_CommentControl.PrivilegedActions;
            }
            set
            {
                m_CommentControl.PrivilegedActions = value;
            }
        }

        #endregion


        #region PrivilegedActionResult Property

        /// <summary>
        /// Gets the <see cref="PrivilegedActionResult"/> representing the user's input. Note that this property will
        /// only be set when the dialog is already closed and the user clicked the 'OK' button.
        /// </summary>
        [Browsable(false)]
        public PrivilegedActionResult PrivilegedActionResult { get; private set; }

        #endregion


        #region ShowAuthorizationOnly Property

        /// <summary>
        /// Gets or sets if only authorization should be shown. If false (default value) authorization and comment are shown.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowAuthorizationOnly { get; set; }

        #endregion


        #region EnableUserNameChange()

        /// <summary>
        /// Enables changing of the user name.
        /// </summary>
        public void EnableUserNameChange()
        {
            m_AuthorizationControl.EnableUserNameChange();
        }

        #endregion


        #region AuthorizationRequired Property

        /// <summary>
        /// Gets if authorization is required.
        /// </summary>
        private bool AuthorizationRequired
        {
            get
            {
                // A null collection, null entries and an empty collection all count as no
                // authorization required. In those cases the authorization control is hidden
                // unless ShowAuthorizationOnly is set.
                return PrivilegedActions != null && PrivilegedActions.Any(item => item != null && item.AuthorizationRequired);
            }
        }

        #endregion


        #region CommentRequired Property

        /// <summary>
        /// Gets if comment is required.
        /// </summary>
        private bool CommentRequired
        {
            get
            {
                // In authorization-only mode a comment is never required, whatever the actions
                // request.
                return !ShowAuthorizationOnly && PrivilegedActions != null && PrivilegedActions.Any(item => item != null && item.CommentRequired);
            }
        }

        #endregion


        #region private members

        #region Dialog controls

        private readonly HelpManager m_HelpManager = new HelpManager();

        #endregion

        #endregion


        #region Constructors and initialization

        /// <summary>
        /// Default constructor
        /// </summary>
        public AuthorizationCommentDialog()
        {
            this.InitializeComponent();
            // Until OK succeeds, callers reading the result after Cancel get this unauthorized
            // result with an empty comment and a null token instead of null.
            this.PrivilegedActionResult = new PrivilegedActionResult(false, String.Empty, null);
        }

        /// <summary>
        /// Called when the dialog is loaded.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.DesignMode)
            {
                this.Icon = Icon.FromHandle((Resources.Save_16x16).GetHicon());

                int height;
                // In authorization-only mode the comment control is hidden even when no action
                // requires authorization. The width shrinks to fit the authorization control, for
                // example minimum width 300 plus 6 for each of three horizontal margin or padding
                // terms plus 0 form padding gives 318.
                if (ShowAuthorizationOnly)
                {
                    m_CommentControl.Hide();
                    Height -= m_CommentControl.Height;
                    Width = m_AuthorizationControl.MinimumSize.Width + m_AuthorizationControl.Margin.Horizontal + m_TableLayout.Padding.Horizontal + m_TableLayout.Margin.Horizontal + Padding.Horizontal;
                }
                else if (!AuthorizationRequired)
                {
                    // Height is read before Hide so the subtracted amount is the control's
                    // laid-out height.
                    height = m_AuthorizationControl.Height;
                    m_AuthorizationControl.Hide();
                    Height -= height;
                }
                // When neither authorization nor comment is required, the designer caption stays.
                if (AuthorizationRequired && CommentRequired)
                {
                    this.Text = Resources.DIALOG_CAPTION_AUTHORIZATION_COMMENT;
                }
                else if (AuthorizationRequired)
                {
                    this.Text = Resources.DIALOG_CAPTION_AUTHORIZATION;
                }
                else if (CommentRequired)
                {
                    this.Text = Resources.DIALOG_CAPTION_COMMENT;
                }

                // This sets the initial OK state, which afterwards changes only on comment edits.
                UpdateSaveButton();
            }
        }

        #endregion


        #region Event handlers

        /// <summary>
        /// Called when the comment text changes.
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="args">Event arguments.</param>
        private void OnCommentChanged(object sender, EventArgs args)
        {
            UpdateSaveButton();
        }

        /// <summary>
        /// Called when the help is requested.
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="hlpevent">Help Event arguments.</param>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            this.ShowHelp();
        }

        /// <summary>
        /// Called when the help button is clicked.
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="e">Cancel event arguments.</param>
        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true; // Prevent closing of dialog even if focus is on the help button
            this.ShowHelp();
        }

        /// <summary>
        /// Called when the help button is clicked.
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnHelp(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        /// <summary>
        /// Called when the user clicks on 'OK'
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnOK(object sender, EventArgs e)
        {
            // The password is validated only when some action requires authorization, and
            // otherwise counts as valid. ValidatePassword reports its own errors.
            bool authorizationValid = (!AuthorizationRequired || m_AuthorizationControl.ValidatePassword());
            // DialogResult.None keeps the modal dialog open so the user can correct the input.
            // This uses the comment control's own IsCommentRequired, not this dialog's
            // CommentRequired.
            DialogResult result = (authorizationValid && (ShowAuthorizationOnly || (m_CommentControl.IsCommentRequired && m_CommentControl.IsCommentValid) || (!m_CommentControl.IsCommentRequired))) ? DialogResult.OK : DialogResult.None;
            if (result == DialogResult.OK)
            {
                // Recent comments and the result are stored only on success, so a rejected OK
                // keeps the previous result.
                m_CommentControl.SaveRecentComments();
                // UserToken stays null unless ValidatePassword has succeeded at least once.
                this.PrivilegedActionResult = new PrivilegedActionResult(authorizationValid, m_CommentControl.Comment, m_AuthorizationControl.UserToken);
            }
            this.DialogResult = result;
        }

        #endregion


        /// <summary>
        /// Displays the Chromeleon online help for the dialog.
        /// </summary>
        private void ShowHelp()
        {
            m_HelpManager.DisplayTopicId(this, HelpTopicId.UserMgr_AuthorizationAndComment);
        }

        /// <summary>
        /// Updates the enabled state of the save button
        /// </summary>
        private void UpdateSaveButton()
        {
            // Authorization is not checked here but only on OK. In authorization-only mode the
            // button is always enabled.
            m_ButtonOK.Enabled = (ShowAuthorizationOnly || !m_CommentControl.IsCommentRequired || m_CommentControl.IsCommentValid);
        }

        /// <summary>
        /// Ensures the dialog does not stay on top when deactivated
        /// </summary>
        /// <param name="sender">The component sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnAuthorizationCommentDialogDeactivate(object sender, EventArgs e)
        {
            // The designer sets TopMost so the dialog first appears above other windows. It is
            // cleared on the first deactivation and never restored.
            TopMost = false;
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
        /// Initializes the 'AuthorizationCommentDialog' control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel panel1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizationCommentDialog));
            this.m_LabelSignatureProcess = new System.Windows.Forms.Label();
            this.m_LabelChromeleon = new System.Windows.Forms.Label();
            this.m_PictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_ButtonHelp = new System.Windows.Forms.Button();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_ButtonOK = new System.Windows.Forms.Button();
            this.m_ButtonCancel = new System.Windows.Forms.Button();
            this.m_TableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_CommentControl = new Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.CommentControl();
            this.m_AuthorizationControl = new Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.AuthorizationControl();
            this.m_PanelAction = new System.Windows.Forms.Panel();
            panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.m_TableLayout.SuspendLayout();
            this.m_PanelAction.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel1.Controls.Add(this.m_LabelSignatureProcess);
            panel1.Controls.Add(this.m_LabelChromeleon);
            panel1.Controls.Add(this.m_PictureBox1);
            resources.ApplyResources(panel1, "m_PanelHeader");
            panel1.Name = "m_PanelHeader";
            // 
            // m_LabelSignatureProcess
            // 
            resources.ApplyResources(this.m_LabelSignatureProcess, "m_LabelSignatureProcess");
            this.m_LabelSignatureProcess.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelSignatureProcess.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_LabelSignatureProcess.Name = "m_LabelSignatureProcess";
            // 
            // m_LabelChromeleon
            // 
            resources.ApplyResources(this.m_LabelChromeleon, "m_LabelChromeleon");
            this.m_LabelChromeleon.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelChromeleon.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_LabelChromeleon.Name = "m_LabelChromeleon";
            // 
            // m_PictureBox1
            // 
            resources.ApplyResources(this.m_PictureBox1, "m_PictureBox1");
            this.m_PictureBox1.Name = "m_PictureBox1";
            this.m_PictureBox1.TabStop = false;
            // 
            // m_ButtonHelp
            // 
            resources.ApplyResources(this.m_ButtonHelp, "m_ButtonHelp");
            this.m_ButtonHelp.Name = "m_ButtonHelp";
            this.m_ButtonHelp.UseVisualStyleBackColor = true;
            this.m_ButtonHelp.Click += new System.EventHandler(this.OnHelp);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
            this.m_ButtonOK.Name = "m_ButtonOK";
            this.m_ButtonOK.UseVisualStyleBackColor = true;
            this.m_ButtonOK.Click += new System.EventHandler(this.OnOK);
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_TableLayout
            // 
            resources.ApplyResources(this.m_TableLayout, "m_TableLayout");
            this.m_TableLayout.Controls.Add(this.m_CommentControl, 0, 1);
            this.m_TableLayout.Controls.Add(this.m_AuthorizationControl, 0, 0);
            this.m_TableLayout.Controls.Add(this.m_PanelAction, 0, 2);
            this.m_TableLayout.Name = "m_TableLayout";
            // 
            // m_CommentControl
            // 
            resources.ApplyResources(this.m_CommentControl, "m_CommentControl");
            this.m_CommentControl.Name = "m_CommentControl";
            this.m_CommentControl.CommentChanged += new System.EventHandler(this.OnCommentChanged);
            // 
            // m_AuthorizationControl
            // 
            resources.ApplyResources(this.m_AuthorizationControl, "m_AuthorizationControl");
            this.m_AuthorizationControl.Name = "m_AuthorizationControl";
            // 
            // m_PanelAction
            // 
            this.m_PanelAction.Controls.Add(this.m_ButtonHelp);
            this.m_PanelAction.Controls.Add(this.m_ButtonCancel);
            this.m_PanelAction.Controls.Add(this.m_ButtonOK);
            resources.ApplyResources(this.m_PanelAction, "m_PanelAction");
            this.m_PanelAction.Name = "m_PanelAction";
            // 
            // AuthorizationCommentDialog
            // 
            this.AcceptButton = this.m_ButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_TableLayout);
            this.Controls.Add(panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthorizationCommentDialog";
            this.TopMost = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.Deactivate += new System.EventHandler(this.OnAuthorizationCommentDialogDeactivate);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.m_TableLayout.ResumeLayout(false);
            this.m_PanelAction.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Label m_LabelSignatureProcess;
        private Label m_LabelChromeleon;
        private PictureBox m_PictureBox1;
        private Button m_ButtonHelp;
        private ErrorProvider m_ErrorProvider;
        private Button m_ButtonOK;
        private Button m_ButtonCancel;
        private TableLayoutPanel m_TableLayout;
        private CommentControl m_CommentControl;
        private AuthorizationControl m_AuthorizationControl;
        private Panel m_PanelAction;
        private IContainer components;
        #endregion
    }
}
