/*
 * Property page that shows a caption and the signature states of one signable item inside a tinted
 * background panel.
 */
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal partial class SignatureStatePropertiesControl : UserControl
    {
        public const string Id = "SignatureStateProperties";
        public static readonly string PageCaption = Resources.PropertyPage_SignatureState;

        public SignatureStatePropertiesControl()
        {
            InitializeComponent();
            labelPageCaption.Text = PageCaption;
        }

        /// <summary>
        /// Passes straight through to the inner signature states control, which holds the item;
        /// this class stores no copy of its own.
        /// </summary>
        public ISignableItem SignableDataItem
        {
            get { return signatureStatesControl.SignableDataItem; }
            set { signatureStatesControl.SignableDataItem = value; }
        }
    }
}
