// Written from the caller in 034 (ProcedureWizard: shown before an eWorkflow with linked items is launched).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Lists the items an eWorkflow links to (its methods, layouts, libraries and files kept as shortcuts) before it is
    /// launched, marking those that cannot be reached. The launch goes on (OK) only when every linked item is there.
    /// </summary>
    internal class LinkedItemsDialog : Form
    {
        private readonly ListView m_Items = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
        private readonly Button m_ButtonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
        private readonly Button m_ButtonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };

        public LinkedItemsDialog(IProcedure procedure, ILog log)
        {
            if (procedure == null)
                throw new ArgumentNullException("procedure");

            var buttons = new Panel { Dock = DockStyle.Bottom, Height = m_ButtonOK.Height + 16 };
            buttons.Controls.Add(m_ButtonOK);
            buttons.Controls.Add(m_ButtonCancel);
            Text = procedure.Name;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(460, 240);
            m_ButtonCancel.Location = new Point(buttons.Width - m_ButtonCancel.Width - 8, 8);
            m_ButtonOK.Location = new Point(m_ButtonCancel.Left - m_ButtonOK.Width - 8, 8);
            m_Items.Columns.Add(string.Empty, 200);
            m_Items.Columns.Add(string.Empty, 240);
            Controls.Add(m_Items);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = m_ButtonCancel;

            List<IAssociatedShortcutItem> linkedItems = GetLinkedItems(procedure).ToList();
            foreach (IAssociatedShortcutItem item in linkedItems)
            {
                var row = new ListViewItem(new[] { item.Name, item.Type.ToDisplayString() });
                if (!item.Exists)
                {
                    row.ForeColor = Color.Red;
                    row.ToolTipText = item.Type == ShortcutType.File ? Resources.ShortcutFileNotAvailable : Resources.ShortcutMethodNotAvailable;
                    if (log != null)
                        log.WarnFormat("Linked item {0} ({1}) of eWorkflow {2} is not available", item.Name, item.Type, procedure.Name);
                }
                m_Items.Items.Add(row);
            }
            m_Items.ShowItemToolTips = true;
            MissingItems = linkedItems.Count(item => !item.Exists);
            m_ButtonOK.Enabled = MissingItems == 0;
        }

        /// <summary>How many of the linked items cannot be reached.</summary>
        public int MissingItems { get; private set; }

        /// <summary>The items of the eWorkflow's definition that are kept as shortcuts (links), files last.</summary>
        internal static IEnumerable<IAssociatedShortcutItem> GetLinkedItems(IProcedure procedure)
        {
            ISequenceDefinition definition = procedure.SequenceDefinition;
            return definition.AssociatedDataPresentationLayouts.Cast<IAssociatedShortcutItem>()
                .Concat(definition.AssociatedInstrumentMethods)
                .Concat(definition.AssociatedProcessingMethods)
                .Concat(definition.AssociatedReportDefinitions)
                .Concat(definition.AssociatedSpectralLibraries)
                .Concat(definition.AssociatedFiles.Cast<IAssociatedShortcutItem>())
                .Where(item => item.Shortcut);
        }
    }
}
