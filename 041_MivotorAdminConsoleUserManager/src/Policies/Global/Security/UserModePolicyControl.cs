using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Plugin;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;
using Mivotor.AdminConsole.UserManager.Properties;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Security {
	/// <summary>
	/// User control for setting down the two user modes: Windows authentication, and custom authentication.
	/// </summary>
	internal class UserModePolicyControl : SinglePolicyEditControl {
		/// <summary>
		/// Set once the user accepts the confirmation dialog and never reset in this control, so
		/// the dialog appears at most once per instance.
		/// </summary>
		private bool m_EnableUserModeConfirmed;
		private System.ComponentModel.IContainer components;
		private Label labelOrgUnitsNotSupported;
		private CheckBox checkBoxOrgUnitModeEnabled;
		private CheckBox checkBoxUserModeEnabled;

		/// <summary>
		/// Constructor.
		/// </summary>
		public UserModePolicyControl()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets a Boolean flag that specifies whether there are multiple OU's.
		/// </summary>
		/// <remarks>
		/// There are multipe for OU's if OU's are enabled at all and if the number of
		/// existing OU's is 2 or greater.
		/// </remarks>
		private bool AreThereMultipleOrgUnits {
			// True only when OU mode is enabled in the editor and at least two OUs exist; zero or
			// one OU gives false.
			get {
				// Make it easy...
				UserManagementEditor editor = Editor;

				// OU's enabled?
				if (!editor.AreOrgUnitsEnabled)
					return false;

				// We know the OU's are enabled, but how many?
				if (editor.OrgUnits.Count() < 2)
					return false;

				return true;
			}
		}
		#region Overridden methods

		/// <summary>
		/// Needs to be overridden to
		/// get and evaluate any controls.
		/// </summary>
		protected override void LoadSettingsToControls()
		{
			// Let the base do its work.
			base.LoadSettingsToControls();

			// Get the global policies object that needs to be viewed.
			GlobalPolicies globalPolicies = new GlobalPolicies(CurrentPoliciesSet);

			// Set all controls accordingly.
			// No need to disable temporarily because this method is normally called only once.
			checkBoxUserModeEnabled.Checked = globalPolicies.UserModeEnabled;
			// Setting Checked raises CheckedChanged; the handlers do nothing while Initializing is
			// true, otherwise loading could show the confirmation dialog or the OU checks.
			checkBoxOrgUnitModeEnabled.Checked = globalPolicies.OrgUnitsEnabled;
			// Must run after both boxes are set because it reads checkBoxUserModeEnabled.Checked.
			EnableDisableControls();
		}

		/// <summary>
		/// Reads all the controls and puts the values into already existing Policy Objects.
		/// </summary>
		/// <param name="context">The context object that contains the objects to edit.</param>
		/// <returns>true if the values of the controls are valid, false otherwise.</returns>
		public override bool StoreInputTo(IEditPoliciesContext context)
		{
			// Necessary parameters?
			if (context == null)
				throw new ArgumentNullException("context");

			// Make it easy...
			PoliciesSet currentPolicies = context.CurrentPoliciesSet;
			// Values are written into the current set; the original set is only read, to keep the
			// OU flag when user mode is off.
			GlobalPolicies newGlobalPolicies = new GlobalPolicies(currentPolicies);
			GlobalPolicies originalGlobalPolicies = new GlobalPolicies(context.OriginalPoliciesSet);

			// Set controls data into the object accordingly.

			// This value is easy.
			newGlobalPolicies.UserModeEnabled = checkBoxUserModeEnabled.Checked;

			// If we can set any value for the remaining flag depends on the User mode flag.
			if (newGlobalPolicies.UserModeEnabled)
				newGlobalPolicies.OrgUnitsEnabled = checkBoxOrgUnitModeEnabled.Checked;
			else {
				// Without user mode the OU mode is not changed.
				newGlobalPolicies.OrgUnitsEnabled = originalGlobalPolicies.OrgUnitsEnabled;
			}

			// Always reports valid input; the checks run in the change handlers, not here.
			return true;
		}

		/// <summary>
		/// Enable/disables the controls according to the current state of the
		/// controls.
		/// </summary>
		private void EnableDisableControls()
		{
			// Make it easy...
			GlobalPolicies globalPolicies = new GlobalPolicies(CurrentPoliciesSet);
			// Reads the box instead of the stored policy, so the OU box follows an unsaved
			// user-mode change at once.
			Boolean userModeEnabled = checkBoxUserModeEnabled.Checked;

			// Are OU's supported at all?
			bool allOrgUnitsSupported = Editor.AreOrgUnitsSupported;

			// User mode only policies are supported only for the common OU
			bool allUserModeOnlyPoliciesSupported = IsCommonOrgUnit;

			// OU mode can´t be turned on if OU's are not supported at all or if user mode is disabled
			// or if this is not the common OU.
			checkBoxOrgUnitModeEnabled.Enabled = !allOrgUnitsSupported || !userModeEnabled || !allUserModeOnlyPoliciesSupported ? false : allUserModeOnlyPoliciesSupported;
			// Only show the not supported label if no OU's are supported at all
			labelOrgUnitsNotSupported.Visible = allOrgUnitsSupported ? false : allUserModeOnlyPoliciesSupported;
			// The OU box can only be enabled for the common OU, so this ends up equal to
			// checkBoxOrgUnitModeEnabled.Enabled.
			labelOrgUnitsNotSupported.Enabled = !checkBoxOrgUnitModeEnabled.Enabled ? false : allUserModeOnlyPoliciesSupported;
		}

		/// <summary>
		/// Shows the confirmation dialog only once if the check box is ticked the first time.
		/// This does not relate to evaluate the finally entered data from a view or
		/// from a file.
		/// </summary>
		/// <returns>true, if the user has confirmed, false otherwise.</returns>
		private bool ConfirmEnableUserMode()
		{
			// There are situations where the settings of the user control is invalid.
			// if this is the case nothing shall be done in terms of validation.
			if (CurrentPoliciesSet == null)
				return true;

			// If the user has confirmed once there is no need to ask again.
			if (m_EnableUserModeConfirmed)
				return true;

			// We always need the ORIGINAL data...
			GlobalPolicies originalPolicies = new GlobalPolicies(OriginalPoliciesSet);

			// There is no need for confirmation if there has not been any change
			if (originalPolicies.UserModeEnabled)
				return true;

			// There is no need for confirmation if the tick box is not ticked now.
			if (!checkBoxUserModeEnabled.Checked)
				return true;

			// Any exception while creating or showing the dialog unticks user mode and is
			// reported, so the box does not stay ticked without a confirmation.
			try {
				using (ConfirmEnableUserModeDialog dialog = new ConfirmEnableUserModeDialog()) {
					// Cancelling unticks the box, which raises CheckedChanged again; that nested
					// call passes the unticked test above and returns without a second dialog.
					if (dialog.ShowDialog() != DialogResult.OK) {
						// The user has cancelled,
						// so use the old state.
						checkBoxUserModeEnabled.Checked = false;
						return false;
					}
				}

				// Don´t ask twice
				m_EnableUserModeConfirmed = true;
				return true;
			}
			catch (Exception ex) {
				// Reset the state and report the error
				checkBoxUserModeEnabled.Checked = false;
				ChromeleonExceptionHandler.ReportError(ex);
				return false;
			}
		}

		/// <summary>
		/// There are situations where OU mode can´t be disabled.
		/// This is the check.
		/// </summary>
		private void CheckCanDisableOrgUnitMode()
		{
			// Multiple OU´s?
			if (AreThereMultipleOrgUnits) {
				// Oh - oh...
				MessageBox.Show(Resources.MSG_CANNOT_DISABLE_ORG_UNITS);
				// Re-ticking raises CheckedChanged again, which then runs
				// CheckCanEnableOrgUnitMode.
				checkBoxOrgUnitModeEnabled.Checked = true;
				return;
			}
		}

		/// <summary>
		/// There are situations where OU mode can´t be enabled.
		/// This is the check.
		/// </summary>
		private void CheckCanEnableOrgUnitMode()
		{
			// OU´s supported?
			if (!Editor.AreOrgUnitsSupported) {
				// Oh - oh...
				checkBoxOrgUnitModeEnabled.Checked = false;
				// Unticking raises CheckedChanged again, which then runs
				// CheckCanDisableOrgUnitMode.
				return;
			}
		}

		#endregion

		/// <summary>
		/// Changed event of the CheckBox for enabling the global policies.
		/// </summary>
		/// <param name="sender">Not used</param>
		/// <param name="e">Not used</param>
		private void checkBoxUserModeEnabled_CheckedChanged(object sender, EventArgs e)
		{
			// No changes if initialization happens.
			if (Initializing)
				return;

			// Open the dialog containing the warning text.
			ConfirmEnableUserMode();

			// Call the parents event handler.
			RaisePolicySettingsChangedEvent();

			// Make sure the controls are updated
			EnableDisableControls();
		}

		/// <summary>
		/// Changed event of the CheckBox for enabling the organizational unit policies.
		/// </summary>
		/// <param name="sender">Not used</param>
		/// <param name="e">Not used</param>
		private void checkBoxOrgUnitModeEnabled_CheckedChanged(object sender, EventArgs e)
		{
			// No changes if initialization happens.
			if (Initializing)
				return;

			// Check whether the requested mode change is possible...
			if (checkBoxOrgUnitModeEnabled.Checked)
				CheckCanEnableOrgUnitMode();
			else
				// Only if mode change is indeed requested
				CheckCanDisableOrgUnitMode();

			// Call the Editors event handler.
			RaisePolicySettingsChangedEvent();

			// Make sure the controls are updated
			EnableDisableControls();
		}

		private void checkBoxEnableGlobalPoliciesForOrgUnits_CheckedChanged(object sender, EventArgs e)
		{
			RaisePolicySettingsChangedEvent();
		}

		private void checkBoxEnableUserDbPoliciesForOrgUnits_CheckedChanged(object sender, EventArgs e)
		{
			RaisePolicySettingsChangedEvent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserModePolicyControl));
			this.labelOrgUnitsNotSupported = new Label();
			this.checkBoxOrgUnitModeEnabled = new CheckBox();
			this.checkBoxUserModeEnabled = new CheckBox();
			this.SuspendLayout();
			// 
			// labelOrgUnitsNotSupported
			// 
			resources.ApplyResources(this.labelOrgUnitsNotSupported, "labelOrgUnitsNotSupported");
			this.labelOrgUnitsNotSupported.Name = "labelOrgUnitsNotSupported";
			// 
			// checkBoxOrgUnitModeEnabled
			// 
			resources.ApplyResources(this.checkBoxOrgUnitModeEnabled, "checkBoxOrgUnitModeEnabled");
			this.checkBoxOrgUnitModeEnabled.Name = "checkBoxOrgUnitModeEnabled";
			this.checkBoxOrgUnitModeEnabled.UseVisualStyleBackColor = true;
			this.checkBoxOrgUnitModeEnabled.CheckedChanged += new EventHandler(this.checkBoxOrgUnitModeEnabled_CheckedChanged);
			// 
			// checkBoxUserModeEnabled
			// 
			resources.ApplyResources(this.checkBoxUserModeEnabled, "checkBoxUserModeEnabled");
			this.checkBoxUserModeEnabled.Name = "checkBoxUserModeEnabled";
			this.checkBoxUserModeEnabled.UseVisualStyleBackColor = true;
			this.checkBoxUserModeEnabled.CheckedChanged += new EventHandler(this.checkBoxUserModeEnabled_CheckedChanged);
			// 
			// UserModePolicyControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.labelOrgUnitsNotSupported);
			this.Controls.Add(this.checkBoxOrgUnitModeEnabled);
			this.Controls.Add(this.checkBoxUserModeEnabled);
			this.Name = "UserModePolicyControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
