// The dialogs of the panel management, written from their callers in 044: manage the stored panels or panel
// sets (delete), pick panels to add, name a panel set to save.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement
{
    /// <summary>How a management dialog is shown.</summary>
    public enum DialogMode
    {
        Modal,
        Modeless,
    }

    /// <summary>A list of stored documents with a delete button and OK/Close.</summary>
    public abstract class StorageListDialog : Form
    {
        /// <summary>
        /// IntegralHeight is off so the docked list fills its space exactly instead of shrinking to
        /// a whole number of rows.
        /// </summary>
        private readonly ListBox m_List = new ListBox { Name = "m_List", Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly Button m_ButtonDelete = new Button { Name = "m_ButtonDelete", Text = "Delete", AutoSize = true };
        /// <summary>
        /// A button with a DialogResult closes a dialog shown with ShowDialog and returns that
        /// result, with no click handler needed.
        /// </summary>
        private readonly Button m_ButtonOK = new Button { Name = "m_ButtonOK", Text = "OK", AutoSize = true, DialogResult = DialogResult.OK };
        private readonly Button m_ButtonCancel = new Button { Name = "m_ButtonCancel", Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
        protected StorageListDialog(string title)
        {
            Text = title;
            ClientSize = new Size(360, 320);
            StartPosition = FormStartPosition.CenterParent;
            // With RightToLeft flow the first control added sits rightmost, so the row reads
            // Delete, OK, Close from left to right.
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_ButtonCancel);
            buttons.Controls.Add(m_ButtonOK);
            buttons.Controls.Add(m_ButtonDelete);
            // Docking is laid out from the last added control back, so the bottom row takes its
            // place first and the filled list gets the rest; adding them the other way round puts
            // the list under the row.
            Controls.Add(m_List);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = m_ButtonCancel;
            m_ButtonDelete.Click += OnDeleteClick;
            // The list is filled on Load rather than in this constructor because QueryItems is
            // overridden by subclasses whose fields (m_Provider, PanelSetManager) are only set
            // after this base constructor has run.
            Load += (sender, e) => FillList();
        }

        public DialogMode DialogMode { get; set; }

        public bool MultiSelect
        {
            get { return m_List.SelectionMode == SelectionMode.MultiExtended; }
            // MultiExtended allows Shift and Ctrl selection; false allows a single item.
            set { m_List.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        protected IEnumerable<KeyValuePair<IStorageManager, string>> SelectedItems
        {
            // Every list item is an Entry, because FillList adds only Entry objects, so the cast
            // holds.
            get { return m_List.SelectedItems.Cast<Entry>().Select(entry => entry.Item); }
        }

        /// <summary>The stored documents listed: their storage manager and name.</summary>
        protected abstract IEnumerable<KeyValuePair<IStorageManager, string>> QueryItems();

        private void FillList()
        {
            // Clearing first lets FillList run again after a delete without listing documents
            // twice.
            m_List.Items.Clear();
            foreach (var item in QueryItems())
                m_List.Items.Add(new Entry(item));
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            // The selection is copied into a list before any document is deleted, so the deletes
            // never run over the list box's live selection.
            foreach (var item in SelectedItems.ToList())
                item.Key.DeleteObject(item.Value);
            // Refilling shows what storage now holds; it also clears the selection.
            FillList();
        }

        private class Entry
        {
            public Entry(KeyValuePair<IStorageManager, string> item)
            {
                Item = item;
            }

            public KeyValuePair<IStorageManager, string> Item { get; private set; }

            public override string ToString()
            {
                // The manager's Id is added to the name so that equal names from different storage
                // managers can be told apart.
                return Item.Value + " (" + Item.Key.Id + ")";
            }
        }
    }

    /// <summary>The stored panels: the user deletes panels or picks panels to add.</summary>
    public class PanelItemManagerDialog : StorageListDialog
    {
        private readonly PanelStorageManagerProvider m_Provider;

        public PanelItemManagerDialog(IDiscoveryAccess discoveryAccess)
            : base("Panels")
        {
            m_Provider = new PanelStorageManagerProvider(discoveryAccess);
        }

        protected override IEnumerable<KeyValuePair<IStorageManager, string>> QueryItems()
        {
            // Each manager is paired with each of its names; two managers holding two names and
            // one name give three entries.
            return m_Provider.Managers.SelectMany(manager => manager.Names.Select(name => new KeyValuePair<IStorageManager, string>(manager, name)));
        }

        /// <summary>The panels picked.</summary>
        public IEnumerable<IPanelItem> SelectedPanelItems
        {
            // Each read loads the picked panels again; panels that LoadPanelItem returns as null
            // are dropped, and ToList makes the loading happen once per read instead of once per
            // enumeration.
            get { return SelectedItems.Select(item => PanelStorage.LoadPanelItem(item.Key, item.Value)).Where(item => item != null).ToList(); }
        }
    }

    /// <summary>The stored panel sets of a storage manager: the user deletes sets.</summary>
    public class PanelSetManagerDialog : StorageListDialog
    {
        public PanelSetManagerDialog()
            : base("Panel Sets")
        {
        }

        public IStorageManager PanelSetManager { get; set; }

        protected override IEnumerable<KeyValuePair<IStorageManager, string>> QueryItems()
        {
            // With no manager set the list stays empty rather than failing on Load.
            return PanelSetManager == null
                ? Enumerable.Empty<KeyValuePair<IStorageManager, string>>()
                : PanelSetManager.Names.Select(name => new KeyValuePair<IStorageManager, string>(PanelSetManager, name));
        }
    }

    /// <summary>Asks for the name a panel set is saved under; a name CheckDuplicateName reports taken is refused.</summary>
    public class PanelSetSaveAsDialog : Form
    {
        private readonly Label m_LabelName = new Label { Name = "m_LabelName", Text = "Name:", AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        private readonly TextBox m_TextBoxName = new TextBox { Name = "m_TextBoxName", Width = 240 };
        /// <summary>
        /// Sits in the second row under the text box and stays hidden until OnOKClick finds an
        /// error.
        /// </summary>
        private readonly Label m_LabelError = new Label { Name = "m_LabelError", AutoSize = true, ForeColor = Color.DarkRed, Visible = false };
        /// <summary>
        /// OK has no DialogResult, so it does not close the dialog by itself; OnOKClick decides
        /// whether the dialog closes.
        /// </summary>
        private readonly Button m_ButtonOK = new Button { Name = "m_ButtonOK", Text = "OK", AutoSize = true };
        private readonly Button m_ButtonCancel = new Button { Name = "m_ButtonCancel", Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };

        public PanelSetSaveAsDialog()
        {
            Text = "Save Panel Set As";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            StartPosition = FormStartPosition.CenterParent;
            var table = new TableLayoutPanel { Name = "m_Table", AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            table.Controls.Add(m_LabelName, 0, 0);
            table.Controls.Add(m_TextBoxName, 1, 0);
            table.Controls.Add(m_LabelError, 1, 1);
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom };
            buttons.Controls.Add(m_ButtonCancel);
            buttons.Controls.Add(m_ButtonOK);
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = m_ButtonOK;
            CancelButton = m_ButtonCancel;
            m_ButtonOK.Click += OnOKClick;
        }

        /// <summary>Whether a panel set of the name is stored already.</summary>
        public Func<string, bool> CheckDuplicateName { get; set; }

        public string PanelSetName
        {
            // The name is trimmed, so "  Set A " is read as "Set A" and a name of spaces only
            // counts as empty.
            get { return m_TextBoxName.Text.Trim(); }
            set { m_TextBoxName.Text = value; }
        }

        private void OnOKClick(object sender, EventArgs e)
        {
            // The empty-name check comes first, and the duplicate check runs only when a
            // CheckDuplicateName delegate is set; it receives the trimmed name.
            string error = string.IsNullOrEmpty(PanelSetName) ? "Enter a name."
                : CheckDuplicateName != null && CheckDuplicateName(PanelSetName) ? "A panel set of this name exists already." : null;
            // A valid name clears any error left from an earlier click.
            m_LabelError.Text = error ?? string.Empty;
            m_LabelError.Visible = error != null;
            if (error == null)
            {
                // Setting DialogResult ends a modal dialog, and Close also ends one shown
                // modeless.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
