// Written from the callers in 038 (MethodsWizardInvokeHelper), 034 (MethodConfiguration) and 005
// (WizardInvokeHelper): the wizard that names a new processing method. A plain form: the name, the
// place it is created in and the instrument it is meant for; OK checks the name.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard
{
    public class ProcessingMethodCreationWizardForm : Form
    {
        private readonly TableLayoutPanel m_Table = new TableLayoutPanel { Name = "m_Table", AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly Label m_LabelName = new Label { Name = "m_LabelName", Text = "Name:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly TextBox m_TextName = new TextBox { Name = "m_TextName", Width = 280, Anchor = AnchorStyles.Left | AnchorStyles.Right };
        private readonly Label m_LabelLocation = new Label { Name = "m_LabelLocation", Text = "Location:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly Label m_TextLocation = new Label { Name = "m_TextLocation", AutoSize = true, MaximumSize = new Size(280, 0), Anchor = AnchorStyles.Left };
        private readonly Label m_LabelInstrument = new Label { Name = "m_LabelInstrument", Text = "Instrument:", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly Label m_TextInstrument = new Label { Name = "m_TextInstrument", AutoSize = true, MaximumSize = new Size(280, 0), Anchor = AnchorStyles.Left };
        private readonly FlowLayoutPanel m_PanelButtons = new FlowLayoutPanel { Name = "m_PanelButtons", AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
        private readonly Button m_ButtonCancel = new Button { Name = "m_ButtonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
        private readonly Button m_ButtonOk = new Button { Name = "m_ButtonOk", Text = "OK", AutoSize = true };

        /// <summary>A wizard for a method kept outside a vault (parentItem null) or created in the item given.</summary>
        public ProcessingMethodCreationWizardForm(IParentItem parentItem)
            : this(parentItem, null, false)
        {
        }

        /// <summary>
        /// A wizard for a method created in the parent item; the instrument (when given) is the one the
        /// method is meant for; allowReplace lets the name of a method the parent holds be taken again,
        /// replacing that method once the user confirms it.
        /// </summary>
        public ProcessingMethodCreationWizardForm(IParentItem parentItem, Uri instrumentUri, bool allowReplace)
        {
            Context = new ProcessingMethodCreationWizardContext(parentItem, instrumentUri, allowReplace);

            Text = "New Processing Method";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AcceptButton = m_ButtonOk;
            CancelButton = m_ButtonCancel;

            m_TextLocation.Text = parentItem != null ? Uri.UnescapeDataString(parentItem.Url.ToString()) : "(not stored in a data vault)";
            m_TextInstrument.Text = instrumentUri != null ? Uri.UnescapeDataString(instrumentUri.ToString()) : "(none)";
            m_TextName.TextChanged += (sender, e) => m_ButtonOk.Enabled = m_TextName.Text.Trim().Length > 0;
            m_ButtonOk.Enabled = false;
            m_ButtonOk.Click += OnOkClick;

            m_PanelButtons.Controls.Add(m_ButtonCancel);
            m_PanelButtons.Controls.Add(m_ButtonOk);
            m_Table.Controls.Add(m_LabelName, 0, 0);
            m_Table.Controls.Add(m_TextName, 1, 0);
            m_Table.Controls.Add(m_LabelLocation, 0, 1);
            m_Table.Controls.Add(m_TextLocation, 1, 1);
            m_Table.Controls.Add(m_LabelInstrument, 0, 2);
            m_Table.Controls.Add(m_TextInstrument, 1, 2);
            m_Table.Controls.Add(m_PanelButtons, 0, 3);
            m_Table.SetColumnSpan(m_PanelButtons, 2);
            Controls.Add(m_Table);
        }

        /// <summary>What the wizard collected; its methods create the processing method.</summary>
        public ProcessingMethodCreationWizardContext Context { get; private set; }

        private void OnOkClick(object sender, EventArgs e)
        {
            Context.SelectedName = m_TextName.Text;
            string error = Context.ValidateName();
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            IProcessingMethod existing = Context.ExistingProcessingMethod;
            if (existing != null &&
                MessageBox.Show(this, string.Format(System.Globalization.CultureInfo.CurrentCulture, "Replace the processing method \"{0}\"?", existing.Name),
                                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
