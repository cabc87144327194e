// Stand-in for Syncfusion.Windows.Forms.Tools.WizardControlPage (Syncfusion.Tools.Windows): one page of a
// WizardControl, a panel whose title and description the wizard shows in its banner and whose NextEnabled
// state drives the wizard's Next button.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class WizardControlPage : Panel
    {
        private string m_Title = string.Empty;
        private string m_Description = string.Empty;
        private bool m_NextEnabled = true;

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value ?? string.Empty; (Parent as WizardControl.PageHost)?.Wizard.UpdateState(); }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value ?? string.Empty; (Parent as WizardControl.PageHost)?.Wizard.UpdateState(); }
        }

        public bool NextEnabled
        {
            get { return m_NextEnabled; }
            set { m_NextEnabled = value; (Parent as WizardControl.PageHost)?.Wizard.UpdateState(); }
        }
    }
}
