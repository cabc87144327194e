// Written from the callers in 038 (MethodsWizardInvokeHelper), 034 (MethodConfiguration) and 005
// (WizardInvokeHelper): the pages of the instrument method wizard as one plain control: the method's
// name and title, the instrument it runs on and the vault location it is stored in. Finish creates
// the method there in a transaction of its own.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using DataInstrumentMethod = Mivotor.Chromeleon.Data.InstrumentMethod;
using Method = Mivotor.Chromeleon.InstrumentMethod.Implementation.Method;

namespace Mivotor.Chromeleon.InstrumentMethodEditor
{
    public class InstrumentMethodWizardControl : UserControl
    {
        private readonly TableLayoutPanel m_Table = new TableLayoutPanel { Name = "m_Table", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 2, Dock = DockStyle.Fill };
        private readonly Label m_LabelName = new Label { Name = "m_LabelName", Text = "Name:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox m_TextName = new TextBox { Name = "m_TextName", Width = 320 };
        private readonly Label m_LabelTitle = new Label { Name = "m_LabelTitle", Text = "Title:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox m_TextTitle = new TextBox { Name = "m_TextTitle", Width = 320 };
        private readonly Label m_LabelInstrument = new Label { Name = "m_LabelInstrument", Text = "Instrument:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox m_TextInstrument = new TextBox { Name = "m_TextInstrument", Width = 320 };
        private readonly Label m_LabelLocation = new Label { Name = "m_LabelLocation", Text = "Location:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox m_TextLocation = new TextBox { Name = "m_TextLocation", Width = 320 };
        private readonly CheckBox m_CheckOpen = new CheckBox { Name = "m_CheckOpen", Text = "Open the instrument method", AutoSize = true, Checked = true };

        public InstrumentMethodWizardControl()
        {
            Options = new InstrumentMethodWizardOptions();
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_Table.Controls.Add(m_LabelName, 0, 0);
            m_Table.Controls.Add(m_TextName, 1, 0);
            m_Table.Controls.Add(m_LabelTitle, 0, 1);
            m_Table.Controls.Add(m_TextTitle, 1, 1);
            m_Table.Controls.Add(m_LabelInstrument, 0, 2);
            m_Table.Controls.Add(m_TextInstrument, 1, 2);
            m_Table.Controls.Add(m_LabelLocation, 0, 3);
            m_Table.Controls.Add(m_TextLocation, 1, 3);
            m_Table.Controls.Add(m_CheckOpen, 1, 4);
            Controls.Add(m_Table);
        }

        public InstrumentMethodWizardOptions Options { get; private set; }

        /// <summary>Where the method is stored unless the user names another place; null to leave it to the user.</summary>
        public Uri PreferredLocation { get; set; }

        /// <summary>The instrument method the wizard created; null until it finished.</summary>
        public IInstrumentMethod DataItem { get; private set; }

        /// <summary>Fills the pages: the instrument given (if any) and the preferred location; the finish choices the options leave to the wizard.</summary>
        internal void Start(IInstrument defaultInstrument)
        {
            DataItem = null;
            m_TextInstrument.Text = defaultInstrument != null && defaultInstrument.ApplicationUri != null ? defaultInstrument.ApplicationUri.ToString() : string.Empty;
            m_TextLocation.Text = PreferredLocation != null ? Uri.UnescapeDataString(PreferredLocation.ToString()) : string.Empty;
            m_CheckOpen.Visible = (Options.FinishOptions & InstrumentMethodWizardFinishOptions.HandleOpenOnFinish) != 0;
        }

        /// <summary>Why the pages' entries cannot make a method; null when they can.</summary>
        internal string Validate(out Uri instrumentUri, out IParentItem location)
        {
            instrumentUri = null;
            location = null;
            string name = m_TextName.Text.Trim();
            if (!DataItemArgumentTester.IsValidItemName(name))
                return string.Format(CultureInfo.CurrentCulture, "\"{0}\" is not a valid name for an instrument method.", name);
            if (!Uri.TryCreate(m_TextInstrument.Text.Trim(), UriKind.Absolute, out instrumentUri) || !InstrumentUri.IsValidApplicationUri(instrumentUri))
                return "Choose the instrument the method runs on (cm-instrument://server/instrument).";
            Uri locationUri;
            IDataItem item;
            if (!Uri.TryCreate(m_TextLocation.Text.Trim(), UriKind.Absolute, out locationUri) || !ItemCache.TryGetItem(locationUri, out item)
                || !(item is IParentItem) || !Mivotor.Chromeleon.Data.DataItem.IsParentOfType(item.GetType(), typeof(IInstrumentMethod)))
                return string.Format(CultureInfo.CurrentCulture, "\"{0}\" is no place an instrument method can be stored in.", m_TextLocation.Text.Trim());
            location = (IParentItem)item;
            return null;
        }

        /// <summary>Creates the instrument method at the location in a transaction of its own, then opens it where the user asked for it and the options leave that to the wizard.</summary>
        internal IInstrumentMethod Finish(Uri instrumentUri, IParentItem location)
        {
            using (var scope = new CacheTransactionScope())
            {
                var method = new DataInstrumentMethod(m_TextName.Text.Trim(), m_TextTitle.Text.Trim(), instrumentUri, new Method());
                method.Parent = location;
                scope.Complete();
                DataItem = method;
            }

            if (m_CheckOpen.Visible && m_CheckOpen.Checked)
            {
                var frame = FrameManager.OpenInstrumentMethodFrame(DataItem);
                if (frame != null)
                {
                    frame.ActivateFrame();
                }
            }
            return DataItem;
        }
    }
}
