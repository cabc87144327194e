namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;

    /// <summary>
    /// Window around the status monitor view. Initialize connects the view (its settings must be
    /// set first); closing the window shuts the view down.
    /// </summary>
    public class StatusMonitorDialog : Form
    {
        private StatusMonitorView statusMonitorView;

        public StatusMonitorDialog()
        {
            this.statusMonitorView = new StatusMonitorView();
            this.statusMonitorView.Dock = DockStyle.Fill;
            this.Controls.Add(this.statusMonitorView);
            this.Size = new System.Drawing.Size(640, 480);
            this.FormClosed += delegate { this.statusMonitorView.Shutdown(); };
        }

        public void Initialize()
        {
            this.statusMonitorView.Initialize();
            this.Text = this.statusMonitorView.Text;
        }

        public StatusMonitorView MainControl
        {
            get { return this.statusMonitorView; }
        }
    }
}
