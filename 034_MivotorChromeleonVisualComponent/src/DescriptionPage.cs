using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// This wizard page displays the description of
    /// the procedure beeing selected
    /// </summary>
    public partial class DescriptionPage : WizardControlBase, IProcedureWizardControl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DescriptionPage()
        {
            InitializeComponent();

            // m_Context is always null during construction, so this branch never runs; the text is
            // set in Initialize.
            if (m_Context != null)
            {
                m_LabelDescription.Text = m_Context.Procedure.Description;
            }
        }

        #region Wizard

        /// <summary>
        /// Gets the wizard page title visible in the bold header of the page.
        /// </summary>
        public override string Title
        {
            get
            {
                return Resources.DescriptionPageTitle;
            }
        }

        /// <summary>
        /// Gets the wizard page description visible under the bold header of the page.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionPageDescription;
            }
        }

        #endregion // Wizard

        #region IProcedureWizardControl

        private IProcedureRunContext m_Context;

        void IProcedureWizardControl.Initialize(IProcedureRunContext context)
        {
            m_Context = context;

            // The description is shown only after Initialize supplies the context; until then the
            // label keeps its designer text.
            m_LabelDescription.Text = m_Context.Procedure.Description;
        }

        HelpTopicId IProcedureWizardControl.HelpId => HelpTopicId.Idpid_ProceduresDescription;

        #endregion //IProcedureWizardControl
    }
}
