/*
 * Lists the edited user's profile records, one row per record with its name and the time it last
 * changed, shown in local time and formatted for the current culture. The list is filled whenever
 * the page is activated. On a user change it is refilled only while the page is visible; otherwise
 * it is just emptied until the next activation.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Users
{
    /// <summary>
    /// Page that shows the settings the edited user's profile holds (read when the page is
    /// shown); it changes nothing.
    /// </summary>
    internal class UserProfileControl : EditUserControlBase
    {
        private readonly ListView m_ListViewSettings;

        public UserProfileControl()
        {
            m_ListViewSettings = new ListView { Name = "m_ListViewSettings", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            m_ListViewSettings.Columns.Add(Resources.COLUMN_HDR_NAME, 300);
            m_ListViewSettings.Columns.Add(Resources.AUDIT_TRAIL_TIME, 160);
            Controls.Add(m_ListViewSettings);
            Name = "UserProfileControl";
        }

        public override Chromeleon.Help.HelpTopicId HelpTopic
        {
            get { return Chromeleon.Help.HelpTopicId.UsersUserProperties; }
        }

        protected override void OnUserChanged()
        {
            base.OnUserChanged();
            m_ListViewSettings.Items.Clear();
            if (Visible && User != null)
                LoadProfile();
        }

        public override void OnActivate()
        {
            base.OnActivate();
            LoadProfile();
        }

        private void LoadProfile()
        {
            // Clearing here keeps repeated activations from adding the same rows twice; no user or
            // no profile leaves the list empty.
            m_ListViewSettings.Items.Clear();
            if (User == null)
                return;
            try
            {
                UserProfile profile = CmUserAccess.GetUserProfile(User.Id);
                if (profile == null)
                    return;
                foreach (UserProfileRecord record in profile.Records.Records)
                {
                    m_ListViewSettings.Items.Add(new ListViewItem(new[]
                        { record.Name, record.LastChanged.ToLocalTime().ToString(CultureInfo.CurrentCulture) }));
                }
            }
            catch (Exception exception)
            {
                // Any failure while reading is shown in a message box over the parent form, and
                // rows added before the failure stay in the list.
                ChromeleonExceptionHandler.ReportError(exception, ParentForm, ErrorReportMode.MessageBox);
            }
        }
    }
}
