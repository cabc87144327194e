namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;
    using Brimerel.TriPlusII.Controls;

    /// <summary>
    /// Modal host for the large volume injection speed settings. The method editor reads
    /// DialogResult and MainControl after the dialog returns.
    /// </summary>
    public class LVInjectionSpeedDialog : Form
    {
        private LVInjectionSpeedCtrl lvInjectionSpeedCtrl;

        public LVInjectionSpeedDialog()
        {
            this.lvInjectionSpeedCtrl = new LVInjectionSpeedCtrl();
            this.lvInjectionSpeedCtrl.Dock = DockStyle.Fill;
            this.Controls.Add(this.lvInjectionSpeedCtrl);
            this.Controls.Add(DialogButtons.Create(this));
            this.Size = new System.Drawing.Size(640, 520);
        }

        public LVInjectionSpeedCtrl MainControl
        {
            get { return this.lvInjectionSpeedCtrl; }
        }
    }
}
