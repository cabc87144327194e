using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// The signature page of a sequence's properties: its sign-off status and who submitted,
    /// reviewed and approved it.
    /// </summary>
    public partial class SignatureProperties : UserControl
    {
        private ISequence m_Sequence;

        public SignatureProperties()
        {
            InitializeComponent();
        }

        /// <summary>The sequence whose signatures are shown.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISequence Sequence
        {
            get { return m_Sequence; }
            set
            {
                m_Sequence = value;
                m_SignatureStatesControl.SignableDataItem = value;
            }
        }
    }
}
