/*
 * Shows, in a small window named after a server, the packages the updater service of that server
 * publishes in discovery. The list is filled once, when the form loads. The first updater service
 * whose name or host matches the server name is taken, and its service data is read as updater
 * information. Each package then becomes one row with its name, its id and the downloaded share in
 * percent. Where no service matches, or the data has no CmData element or no packages, the list
 * stays empty.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.UpdaterControls
{
    /// <summary>
    /// Lists the packages in the repository of the updater of a computer, as its updater service
    /// publishes them in discovery: name, id and how much of each has been downloaded.
    /// </summary>
    public class RepositoryContentDialog : Form
    {
        private readonly ListView m_ListViewPackages = new ListView();
        private readonly Button m_ButtonClose = new Button();
        private readonly string m_ServerName;

        public RepositoryContentDialog(string serverName)
        {
            m_ServerName = serverName;
            Text = serverName;
            ClientSize = new System.Drawing.Size(520, 300);
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;

            m_ListViewPackages.View = View.Details;
            m_ListViewPackages.FullRowSelect = true;
            m_ListViewPackages.Columns.Add("Package", 240);
            m_ListViewPackages.Columns.Add("Id", 180);
            m_ListViewPackages.Columns.Add("%", 60, HorizontalAlignment.Right);
            m_ListViewPackages.SetBounds(8, 8, 504, 250);
            m_ListViewPackages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            m_ButtonClose.Text = "Close";
            // With the Close button also set as CancelButton, Escape closes the dialog as the
            // button does, with DialogResult.Cancel.
            m_ButtonClose.DialogResult = DialogResult.Cancel;
            m_ButtonClose.SetBounds(437, 266, 75, 24);
            m_ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.Add(m_ListViewPackages);
            Controls.Add(m_ButtonClose);
            CancelButton = m_ButtonClose;
        }

        /// <summary>The discovery access the updater services are read from (the ambient one by default).</summary>
        public IDiscoveryAccess DiscoveryAccess { get; set; } = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // In the designer the form is not filled, so no discovery is read there.
            if (!DesignMode)
            {
                Fill();
            }
        }

        private void Fill()
        {
            m_ListViewPackages.Items.Clear();
            // Only the first matching service counts; a later updater with a matching name or host
            // is never shown.
            ServiceInfo updater = DiscoveryAccess.GetServices(ServiceType.Updater)
                .FirstOrDefault(service => UriHelper.IsHostMatch(service.Name, m_ServerName) || UriHelper.IsHostMatch(service.Host, m_ServerName));
            // The data is parsed only when it has a CmData element; otherwise info stays null and
            // nothing is listed.
            UpdaterInfo info = updater == null || updater.ServiceData.Element("CmData") == null ? null : UpdaterInfo.FromXml(updater.ServiceData);
            if (info == null || info.Packages == null)
            {
                return;
            }

            foreach (PackageInfo package in info.Packages)
            {
                // Status is multiplied by 100 and rounded to a whole number in the user's culture:
                // a status of 0.456 shows as 46.
                m_ListViewPackages.Items.Add(new ListViewItem(new[]
                {
                    package.Name,
                    package.Id.ToString(),
                    (package.Status * 100).ToString("0", CultureInfo.CurrentCulture),
                }));
            }
        }
    }
}
