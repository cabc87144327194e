/*
 * Edits the global e-mail settings through GlobalPolicies over a policies set:
 * LoadSettingsToControls reads the values into seven inputs, and StoreInputTo writes them into the
 * context's current set before the base stores its part. Every input reports changes through
 * OnInputChanged, which updates the user and password boxes and raises the settings-changed event
 * the editing page listens to. The user and password boxes can be used only while the control is
 * editable and the default-credentials box is clear.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.EmailConfiguration
{
    /// <summary>
    /// Edits the e-mail configuration the notifications are sent with: sender, mail server and
    /// port, TLS/SSL, and how the server is logged on to (the logged on user's credentials, or a
    /// user and password).
    /// </summary>
    internal class EmailConfigurationPolicyControl : SinglePolicyEditControl
    {
        private readonly TextBox m_TextBoxSender;
        private readonly TextBox m_TextBoxServer;
        private readonly NumericUpDown m_NumericUpDownPort;
        private readonly CheckBox m_CheckBoxUseSsl;
        private readonly CheckBox m_CheckBoxDefaultCredentials;
        private readonly TextBox m_TextBoxUser;
        private readonly TextBox m_TextBoxPassword;

        public EmailConfigurationPolicyControl()
        {
            m_TextBoxSender = AddField("Sender", PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SENDER, new TextBox(), 0);
            m_TextBoxServer = AddField("Server", PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER, new TextBox(), 1);
            // Port starts at 25 within the range 0 to 65535.
            m_NumericUpDownPort = AddField("Port", PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_PORT, new NumericUpDown { Maximum = 65535, Value = 25 }, 2);
            m_NumericUpDownPort.Width = 80;
            m_CheckBoxUseSsl = new CheckBox { Name = "m_CheckBoxUseSsl", Text = PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_ENABLESSL, Location = new Point(8, 88), Size = new Size(430, 22) };
            m_CheckBoxDefaultCredentials = new CheckBox { Name = "m_CheckBoxDefaultCredentials", Text = PoliciesResources.HTML_EMAIL_CONFIGURATION_MAIL_SERVER_DEFAULT_CREDENTIALS, Location = new Point(8, 114), Size = new Size(430, 22) };
            m_TextBoxUser = AddField("User", PoliciesResources.HTML_EMAIL_CONFIGURATION_AUTH_USER, new TextBox(), 5);
            m_TextBoxPassword = AddField("Password", PoliciesResources.HTML_EMAIL_CONFIGURATION_AUTH_USER_PASSWORD, new TextBox { UseSystemPasswordChar = true }, 6);
            m_CheckBoxUseSsl.CheckedChanged += OnInputChanged;
            m_CheckBoxDefaultCredentials.CheckedChanged += OnInputChanged;
            Controls.Add(m_CheckBoxUseSsl);
            Controls.Add(m_CheckBoxDefaultCredentials);
            Name = "EmailConfigurationPolicyControl";
            Size = new Size(446, 214);
        }

        /// <summary>A field in row <paramref name="row"/>, with its label left of it.</summary>
        private T AddField<T>(string name, string text, T field, int row) where T : Control
        {
            // Rows are 26 pixels apart starting at 10, so row 2 sits at 62 with its label at 65.
            // Rows 3 and 4 (88 and 114) hold the two check boxes, which is why user and password
            // use rows 5 and 6 (140 and 166).
            int top = 10 + row * 26;
            var label = new Label { Name = "m_Label" + name, Text = text, Location = new Point(8, top + 3), Size = new Size(200, 20) };
            field.Name = "m_" + name;
            field.Location = new Point(214, top);
            field.Size = new Size(224, 22);
            // Every field reports text edits; a NumericUpDown also reports value changes.
            field.TextChanged += OnInputChanged;
            var numeric = field as NumericUpDown;
            if (numeric != null)
                numeric.ValueChanged += OnInputChanged;
            Controls.Add(label);
            Controls.Add(field);
            return field;
        }

        protected override void LoadSettingsToControls()
        {
            var policies = new GlobalPolicies(CurrentPoliciesSet);
            // Null values show as empty text.
            m_TextBoxSender.Text = policies.EmailConfigSenderEmailAddress ?? string.Empty;
            m_TextBoxServer.Text = policies.EmailConfigMailServer ?? string.Empty;
            // Clamped because NumericUpDown.Value throws outside its range: a stored 70000 shows
            // as 65535 and -1 as 0.
            m_NumericUpDownPort.Value = Math.Max(m_NumericUpDownPort.Minimum, Math.Min(m_NumericUpDownPort.Maximum, policies.EmailConfigMailServerPortNumber));
            m_CheckBoxUseSsl.Checked = policies.EmailConfigMailServerUseSSL;
            m_CheckBoxDefaultCredentials.Checked = policies.EmailConfigMailServerUseDefaultCredentials;
            m_TextBoxUser.Text = policies.EmailConfigAuthenticateUser ?? string.Empty;
            m_TextBoxPassword.Text = policies.EmailConfigAuthenticateUserPassword ?? string.Empty;
            base.LoadSettingsToControls();
            // Recomputed last, once the default-credentials box holds its loaded value.
            EnableDisableControls();
        }

        public override bool StoreInputTo(IEditPoliciesContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            var policies = new GlobalPolicies(context.CurrentPoliciesSet);
            // Empty boxes are stored as empty strings, so a null read while loading comes back as
            // empty text.
            policies.EmailConfigSenderEmailAddress = m_TextBoxSender.Text;
            policies.EmailConfigMailServer = m_TextBoxServer.Text;
            policies.EmailConfigMailServerPortNumber = (int)m_NumericUpDownPort.Value;
            policies.EmailConfigMailServerUseSSL = m_CheckBoxUseSsl.Checked;
            policies.EmailConfigMailServerUseDefaultCredentials = m_CheckBoxDefaultCredentials.Checked;
            policies.EmailConfigAuthenticateUser = m_TextBoxUser.Text;
            policies.EmailConfigAuthenticateUserPassword = m_TextBoxPassword.Text;
            return base.StoreInputTo(context);
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            // ReadOnly also disables user and password, so their state is recomputed whenever it
            // changes.
            EnableDisableControls();
        }

        private void EnableDisableControls()
        {
            // Enabled only when both hold: editable and default credentials cleared; for example,
            // ticking default credentials disables user and password even in an editable control.
            bool ownCredentials = !ReadOnly && !m_CheckBoxDefaultCredentials.Checked;
            m_TextBoxUser.Enabled = ownCredentials;
            m_TextBoxPassword.Enabled = ownCredentials;
        }

        private void OnInputChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
            RaisePolicySettingsChangedEvent();
        }
    }
}
