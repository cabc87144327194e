namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;
    using Brimerel.TriPlusII.Controls;
    using Brimerel.TriPlusII.DataObjects;

    /// <summary>
    /// Lets the user pick a method template. Initialize hands the template list the method whose
    /// working mode and instruments filter it; GetData returns that method, MainControl.GetData the
    /// chosen template file. A double click on a template confirms like OK.
    /// </summary>
    public class LoadTemplateDialog : Form
    {
        private TemplateCtrl templateCtrl;
        private Button buttonCancel;
        private TriPlusIIMethodData m_data;

        public LoadTemplateDialog()
        {
            this.templateCtrl = new TemplateCtrl();
            this.templateCtrl.Dock = DockStyle.Fill;
            this.templateCtrl.DoubleClickItem += delegate { this.DialogResult = DialogResult.OK; this.Hide(); };
            FlowLayoutPanel buttons = DialogButtons.Create(this);
            this.buttonCancel = (Button)buttons.Controls["buttonCancel"];
            this.Controls.Add(this.templateCtrl);
            this.Controls.Add(buttons);
            this.Text = Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("eMenuCommandID_LoadMethodTemplate");
            this.Size = new System.Drawing.Size(480, 420);
        }

        public bool ButtonCancelEnable
        {
            set { this.buttonCancel.Enabled = value; }
        }

        public void Initialize(TriPlusIIMethodData data)
        {
            this.m_data = data;
            this.templateCtrl.SetData(data);
        }

        public TriPlusIIMethodData GetData()
        {
            return this.m_data;
        }

        public TemplateCtrl MainControl
        {
            get { return this.templateCtrl; }
        }
    }
}
