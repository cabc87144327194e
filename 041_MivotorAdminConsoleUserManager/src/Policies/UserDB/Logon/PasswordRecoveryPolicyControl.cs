/*
 * Provides the editor control for the password recovery policy, hosting a mode chooser inside a
 * designer-created panel. LoadSettingsToControls reads the mode from the current policy set, and
 * StoreInputTo writes the chosen mode back. When the loaded mode is Removed, the chooser stays
 * disabled and Removed is stored regardless of its selection. Chooser selection changes are
 * forwarded as policy-settings-changed events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.AdminConsole.UserManager.Policies.Common;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    internal class PasswordRecoveryPolicyControl : SinglePolicyEditControl
    {
        private ChoosePasswordRecoveryModeControl m_ChooseControl;
        /// <summary>
        /// Set only by LoadSettingsToControls when the loaded mode is Removed; it locks the chooser
        /// and forces Removed on store.
        /// </summary>
        private bool m_PermanentlyDisabled;

        public PasswordRecoveryPolicyControl()
        {
            InitializeComponent();

            m_ChooseControl = new ChoosePasswordRecoveryModeControl();
            m_ChooseControl.Dock = DockStyle.Fill;
            panelForRadioButtons.Controls.Add(m_ChooseControl);
            // Disabled is the selection shown until LoadSettingsToControls applies the stored
            // mode.
            m_ChooseControl.SelectedPasswordRecoveryMode = UserDatabasePolicies.PasswordRecoveryType.Disabled;
            m_ChooseControl.SelectedPasswordRecoveryModeChanged += new EventHandler(ChooseControl_SelectedPasswordRecoveryModeChanged);
        }

        private void EnableDisableControls()
        {
            // The chooser is enabled only when the control is editable and the mode was not loaded
            // as Removed.
            bool wantEnabled = !ReadOnly && !m_PermanentlyDisabled;
            m_ChooseControl.Enabled = wantEnabled;
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            EnableDisableControls();
        }

        protected override void LoadSettingsToControls()
        {
            UserDatabasePolicies policies = new UserDatabasePolicies(CurrentPoliciesSet);

            UserDatabasePolicies.PasswordRecoveryType type = policies.PasswordRecoveryMode;
            m_PermanentlyDisabled = (type == UserDatabasePolicies.PasswordRecoveryType.Removed);
            m_ChooseControl.SelectedPasswordRecoveryMode = type;
            // EnableDisableControls runs after the base load so that the newly computed
            // m_PermanentlyDisabled flag is applied to the chooser.
            base.LoadSettingsToControls();
            EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            PoliciesSet currentPolicies = context.CurrentPoliciesSet;
            UserDatabasePolicies policies = new UserDatabasePolicies(currentPolicies);

            // A Removed mode is written back unchanged, so a set loaded as Removed cannot be
            // switched to another mode from this control.
            if (m_PermanentlyDisabled)
                policies.PasswordRecoveryMode = UserDatabasePolicies.PasswordRecoveryType.Removed;
            else
                policies.PasswordRecoveryMode = m_ChooseControl.SelectedPasswordRecoveryMode;

            return base.StoreInputTo(context);
        }

        private void ChooseControl_SelectedPasswordRecoveryModeChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        private IContainer components = null;

        private Panel panelForRadioButtons;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordRecoveryPolicyControl));
            this.panelForRadioButtons = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelForRadioButtons
            // 
            resources.ApplyResources(this.panelForRadioButtons, "panelForRadioButtons");
            this.panelForRadioButtons.Name = "panelForRadioButtons";
            // 
            // PasswordRecoveryPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelForRadioButtons);
            this.Name = "PasswordRecoveryPolicyControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
