/*
 * Lets the user pick one of three password recovery modes with radio buttons. It keeps the chosen
 * mode in m_SelectedMode and raises SelectedPasswordRecoveryModeChanged only when that mode
 * actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
	internal partial class ChoosePasswordRecoveryModeControl : UserControl
	{
		#region members

		private UserDatabasePolicies.PasswordRecoveryType m_SelectedMode = 0;

		#endregion


		public ChoosePasswordRecoveryModeControl()
		{
			InitializeComponent();

			// Reads the mode from the buttons after InitializeComponent has applied their checked
			// state, so the first real change can be detected.
			m_SelectedMode = GetModeFromRadioButtons();
		}


		#region Properties

		/// <summary>
		/// Hidden from the designer so the mode is not serialized into a form's designer code.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public UserDatabasePolicies.PasswordRecoveryType SelectedPasswordRecoveryMode
		{
			get
			{
				// Returns the cached mode, which every CheckedChanged handler keeps in step with
				// the buttons.
				return m_SelectedMode;
			}
			set
			{
				// Each assignment can raise CheckedChanged. A value that matches none of the three
				// modes unchecks all the buttons, and the getter then reports the default mode.
				radioButtonEnableRecoveryMode.Checked	= (value == UserDatabasePolicies.PasswordRecoveryType.Enabled);
				radioButtonDisableRecoveryMode.Checked	= (value == UserDatabasePolicies.PasswordRecoveryType.Disabled);
				radioButtonRemoveRecoveryMode.Checked	= (value == UserDatabasePolicies.PasswordRecoveryType.Removed);
			}
		}

		private UserDatabasePolicies.PasswordRecoveryType GetModeFromRadioButtons()
		{
			if (radioButtonEnableRecoveryMode.Checked)
				return UserDatabasePolicies.PasswordRecoveryType.Enabled;
			else if (radioButtonDisableRecoveryMode.Checked)
				return UserDatabasePolicies.PasswordRecoveryType.Disabled;
			else if (radioButtonRemoveRecoveryMode.Checked)
				return UserDatabasePolicies.PasswordRecoveryType.Removed;
			else
				return default(UserDatabasePolicies.PasswordRecoveryType);
		}

		#endregion


		#region Events

		public event EventHandler SelectedPasswordRecoveryModeChanged;

		protected virtual void OnSelectedPasswordRecoveryModeChanged(EventArgs e)
		{
			if (SelectedPasswordRecoveryModeChanged != null)
			{
				SelectedPasswordRecoveryModeChanged(this, e);
			}
		}

		#endregion


		private void CheckedRadioButtonChanged()
		{
			UserDatabasePolicies.PasswordRecoveryType newValue = GetModeFromRadioButtons();
			// Several CheckedChanged events can fire for a single switch. This comparison drops
			// the ones that leave the mode unchanged.
			if (m_SelectedMode != newValue)
			{
				m_SelectedMode = newValue;
				OnSelectedPasswordRecoveryModeChanged(EventArgs.Empty);
			}
		}


		private void radioButtonEnableRecoveryMode_CheckedChanged(object sender, EventArgs e)
		{
			CheckedRadioButtonChanged();
		}

		private void radioButtonDisableRecoveryMode_CheckedChanged(object sender, EventArgs e)
		{
			CheckedRadioButtonChanged();
		}

		private void radioButtonRemoveRecoveryMode_CheckedChanged(object sender, EventArgs e)
		{
			CheckedRadioButtonChanged();
		}
	}
}
