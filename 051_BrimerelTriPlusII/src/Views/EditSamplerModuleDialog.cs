namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;
    using Brimerel.TriPlusII.Controls;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>
    /// Modal host for the sampler module editor. The method editor reads DialogResult and
    /// MainControl after the dialog returns.
    /// </summary>
    public class EditSamplerModuleDialog : Form
    {
        private EditSamplerModuleCtrl editSamplerModuleCtrl;

        public EditSamplerModuleDialog()
        {
            this.editSamplerModuleCtrl = new EditSamplerModuleCtrl();
            this.editSamplerModuleCtrl.Dock = DockStyle.Fill;
            this.Controls.Add(this.editSamplerModuleCtrl);
            this.Controls.Add(DialogButtons.Create(this));
            this.Text = ResourceUtility.GetString("ConfigurationMatchCtrl_Title");
            this.Size = new System.Drawing.Size(520, 480);
        }

        public EditSamplerModuleCtrl MainControl
        {
            get { return this.editSamplerModuleCtrl; }
        }
    }
}
