// Written from its caller in 005 (LicensesNotGrantedForm's details): the licences this client asked for, those it was
// granted and those the licence server holds.
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Shell.Properties;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.AboutForm
{
    /// <summary>
    /// One row a licence: requested, granted, total on the server. Where the licence service does not answer, its error
    /// is shown instead of the figures it could not give.
    /// </summary>
    internal class LicenseInfoDialog : Form
    {
        private readonly ListView m_List = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Label m_Error = new Label { Dock = DockStyle.Bottom, Height = 40, ForeColor = Color.DarkRed };
        private readonly Button m_Close = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

        public LicenseInfoDialog()
        {
            Text = Resources.LicenseState;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(460, 300);
            m_List.Columns.Add("License", 220);
            m_List.Columns.Add("Requested", 75);
            m_List.Columns.Add("Granted", 75);
            m_List.Columns.Add("Total", 75);
            // The list is added before the label and the button. WinForms docks the last-added
            // control first, so the button takes the bottom edge, the error label sits above it,
            // and the list fills what is left.
            Controls.Add(m_List);
            Controls.Add(m_Error);
            Controls.Add(m_Close);
            AcceptButton = CancelButton = m_Close;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With no requested licences on record, the server is not asked and the list stays
            // empty.
            IFeatureSet requested = LogonData.RequestedLicenses == null ? null : new FeatureSet(LogonData.RequestedLicenses);
            IFeatureSet granted = null;
            IFeatureSet total = null;
            try
            {
                var client = ServiceLocator.GetService<ILicenseClient>();
                if (client != null && requested != null)
                {
                    // Granted is fetched before the total, so if the second call fails the granted
                    // column is still filled and the total column stays blank.
                    granted = client.GetLicense(LogonData.LicenseUserIdentification, requested).GrantedLicense;
                    total = client.GetInformation(new LicenseManagementInformationRequest { RequestLicenseTotal = true }).LicenseTotal;
                }
            }
            catch (Exception ex) when (ex is LicenseException || ex is System.ServiceModel.CommunicationException || ex is InvalidOperationException)
            {
                m_Error.Text = ex.Message;
            }

            // The rows are the union of the ids in every set that was fetched, each id once and
            // sorted, so an id that only the server holds still gets a row.
            var ids = new[] { requested, granted, total }.Where(set => set != null).SelectMany(set => set.LicenseIds).Distinct().OrderBy(id => id);
            foreach (string id in ids)
            {
                m_List.Items.Add(new ListViewItem(new[] { id, Figure(requested, id), Figure(granted, id), Figure(total, id) }));
            }
        }

        /// <summary>
        /// An empty cell stands for a set that was not fetched, which keeps it apart from any
        /// number the set returns.
        /// </summary>
        private static string Figure(IFeatureSet set, string id)
        {
            return set == null ? string.Empty : set[id].ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
