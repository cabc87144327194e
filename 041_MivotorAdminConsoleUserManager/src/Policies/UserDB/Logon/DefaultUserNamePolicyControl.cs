/*
 * Offers the LogonUserNameDefault choices in a drop-down list in the fixed order of s_Values and
 * writes the one picked back into the user database policies. A combo box index and an s_Values
 * index stand for the same value, which is how loading and storing translate between the two.
 * Every selection change raises the policy changed event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    /// <summary>
    /// Edits which user name the logon dialog offers first (<see cref="LogonUserNameDefault"/>).
    /// </summary>
    internal class DefaultUserNamePolicyControl : SinglePolicyEditControl
    {
        /// <summary>
        /// The combo box items are added in this order, so reordering or adding values here changes
        /// the list and the index mapping together.
        /// </summary>
        private static readonly LogonUserNameDefault[] s_Values =
            { LogonUserNameDefault.Blank, LogonUserNameDefault.MostRecentUser, LogonUserNameDefault.WindowsUser, LogonUserNameDefault.ForceWindowsUser };

        private readonly Label m_Label;
        private readonly ComboBox m_ComboBoxDefault;

        public DefaultUserNamePolicyControl()
        {
            m_Label = new Label { Name = "m_Label", Text = PoliciesResources.USERDB_POLICY_NAME_LOGON_USER_NAME + ":", AutoSize = true, Location = new Point(8, 13) };
            m_ComboBoxDefault = new ComboBox { Name = "m_ComboBoxDefault", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, 34), Size = new Size(300, 24) };
            foreach (LogonUserNameDefault value in s_Values)
                m_ComboBoxDefault.Items.Add(value.ToLocalizedString());
            m_ComboBoxDefault.SelectedIndexChanged += OnInputChanged;
            Controls.Add(m_Label);
            Controls.Add(m_ComboBoxDefault);
            Name = "DefaultUserNamePolicyControl";
            Size = new Size(320, 66);
        }

        protected override void LoadSettingsToControls()
        {
            // A stored value not in s_Values gives IndexOf -1, which Max turns into 0, so the list
            // then shows Blank.
            m_ComboBoxDefault.SelectedIndex = Math.Max(0, Array.IndexOf(s_Values, new UserDatabasePolicies(CurrentPoliciesSet).LogonUserNameDefault));
            base.LoadSettingsToControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            // Before any load the index is -1, and the policy is then left unchanged.
            if (m_ComboBoxDefault.SelectedIndex >= 0)
                new UserDatabasePolicies(context.CurrentPoliciesSet).LogonUserNameDefault = s_Values[m_ComboBoxDefault.SelectedIndex];
            return base.StoreInputTo(context);
        }

        private void OnInputChanged(object sender, EventArgs e)
        {
            RaisePolicySettingsChangedEvent();
        }
    }
}
