/*
 * A single label that fills the control shows the status as three lines of text.
 */
namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;
    using Brimerel.TriPlusII.Services;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>Shows the instrument's name, state, status message and versions.</summary>
    public class StatusControl : UserControl
    {
        private Label labelStatus;

        public StatusControl()
        {
            this.labelStatus = new Label();
            this.labelStatus.Dock = DockStyle.Fill;
            this.Controls.Add(this.labelStatus);
        }

        public void UpdateStatus(TriPlusIIStatusData status)
        {
            // Line one holds the device name and the state text, line two the status message, and
            // line three the firmware and then the hardware version. Each call replaces the whole
            // text.
            this.labelStatus.Text = status.DeviceName + " - " + EnumToStringUtility.EnumToString(status.VirInstStatus)
                + "\r\n" + status.StatusMessage
                + "\r\n" + status.FirmwareVersion + " " + status.HardwareVersion;
        }
    }
}
