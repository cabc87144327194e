// Written from the callers in 034 (SequenceLayoutCtrl: a sample of the eWorkflow's layout is added or renamed
// through it; a custom variable's column is renamed through it).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Asks for the name of a sample of a layout: the name may hold the wildcards offered (a button beside the
    /// name lists them); a name that is no valid item name is refused with the reason.
    /// </summary>
    internal class ProcedureSampleDlg : Form
    {
        private readonly WildcardTextBox m_Name;
        private readonly Button m_ButtonOk;
        private readonly Button m_ButtonCancel;
        private readonly ErrorProvider m_ErrorProvider;

        public ProcedureSampleDlg()
        {
            var label = new Label { Text = Properties.Resources.NameHeaderText, AutoSize = true, Location = new Point(12, 15) };
            m_Name = new WildcardTextBox { Location = new Point(label.Right + 40, 12), Width = 260, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            m_ButtonOk = new Button { DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            m_ButtonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            m_ErrorProvider = new ErrorProvider { ContainerControl = this };

            ClientSize = new Size(m_Name.Right + 30, m_Name.Bottom + m_ButtonOk.Height + 28);
            m_ButtonCancel.Location = new Point(ClientSize.Width - m_ButtonCancel.Width - 12, ClientSize.Height - m_ButtonCancel.Height - 10);
            m_ButtonOk.Location = new Point(m_ButtonCancel.Left - m_ButtonOk.Width - 8, m_ButtonCancel.Top);
            Controls.AddRange(new Control[] { label, m_Name, m_ButtonOk, m_ButtonCancel });

            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = m_ButtonOk;
            CancelButton = m_ButtonCancel;
            m_ButtonOk.Click += OnOkClick;
        }

        /// <summary>The dialog's caption.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>The text of the button that takes the name.</summary>
        public string OkButtonTitle
        {
            get { return m_ButtonOk.Text; }
            set { m_ButtonOk.Text = value; }
        }

        /// <summary>The wildcards the name may hold.</summary>
        public IList<IWildcard> WildcardList
        {
            get { return m_Name.WildcardList; }
            set
            {
                m_Name.WildcardList.Clear();
                if (value != null)
                {
                    foreach (IWildcard wildcard in value)
                    {
                        m_Name.WildcardList.Add(wildcard);
                    }
                }
            }
        }

        /// <summary>The name of the sample.</summary>
        public string ProcedureSampleName
        {
            get { return m_Name.Text; }
            set { m_Name.Text = value; }
        }

        /// <summary>A name that is no valid name of a sample keeps the dialog open, with the reason beside the name.</summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            ValidationResult validation = DataItemArgumentTester.ValidateItemName(m_Name.Text, ItemTypeId.ProcedureSample);
            if (!validation.Successful)
            {
                m_ErrorProvider.SetError(m_Name, validation.Message);
                DialogResult = DialogResult.None;
                return;
            }
            m_ErrorProvider.SetError(m_Name, string.Empty);
        }
    }
}
