using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// Lets the user pick data items: the data vaults and their containers as a tree on the left,
    /// the items of the chosen container that the filters let through as a list on the right.
    /// Without filters every item is offered; a container that matches a filter can be picked
    /// from the tree. On OK <see cref="SelectedUrls"/> holds the picked items and
    /// <see cref="SelectedParentUrl"/> the container they were picked in.
    /// </summary>
    public class ObjectPickerDialog : Form, IObjectPickerDialog
    {
        private readonly List<ItemTypeId> m_Filters = new List<ItemTypeId>();
        private readonly List<ItemTypeId> m_ExcludeFilters = new List<ItemTypeId>();
        private readonly List<Uri> m_SelectedUrls = new List<Uri>();
        private readonly TreeView m_Tree;
        private readonly ListView m_List;
        private readonly Button m_PickButton;
        private readonly Button m_CancelButton;
        private readonly TextBox m_Name;
        private readonly Panel m_NamePanel;
        private readonly CheckBox m_PickCheckOption;

        public ObjectPickerDialog()
        {
            m_Tree = new TreeView { Dock = DockStyle.Left, Width = 240, HideSelection = false, ImageList = ContainedObjectType.ImageList };
            m_List = new ListView { Dock = DockStyle.Fill, View = View.List, HideSelection = false, MultiSelect = false, SmallImageList = ContainedObjectType.ImageList, LargeImageList = ContainedObjectType.ImageList };
            m_PickButton = new Button { Text = "OK", Size = new Size(90, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            m_CancelButton = new Button { Text = "Cancel", Size = new Size(90, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
            m_Name = new TextBox { Dock = DockStyle.Fill };
            m_NamePanel = new Panel { Dock = DockStyle.Bottom, Height = 28, Padding = new Padding(8, 4, 8, 0), Visible = false };
            m_NamePanel.Controls.Add(m_Name);
            m_PickCheckOption = new CheckBox { Dock = DockStyle.Bottom, Height = 24, Padding = new Padding(8, 0, 8, 0), Visible = false };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            m_PickButton.Location = new Point(buttons.Width - 200, 8);
            m_CancelButton.Location = new Point(buttons.Width - 100, 8);
            buttons.Controls.Add(m_PickButton);
            buttons.Controls.Add(m_CancelButton);
            Controls.Add(m_List);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(m_Tree);
            Controls.Add(m_NamePanel);
            Controls.Add(m_PickCheckOption);
            Controls.Add(buttons);
            ClientSize = new Size(640, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = m_PickButton;
            CancelButton = m_CancelButton;
            m_Tree.BeforeExpand += (sender, e) => FillNode(e.Node);
            m_Tree.AfterSelect += (sender, e) => FillList(e.Node?.Tag as IParentItem);
            m_List.ItemActivate += (sender, e) => Pick();
            m_List.SelectedIndexChanged += (sender, e) =>
            {
                if (PickMode == PickMode.PickLocation && ObjectNameEditable && m_List.SelectedItems.Count == 1)
                    m_Name.Text = ((IDataItem)m_List.SelectedItems[0].Tag).Name;
            };
            m_PickButton.Click += (sender, e) => Pick();
            DefaultView = ObjectPickerView.List;
            PickMode = PickMode.Pick;
        }

        /// <summary>The window's title.</summary>
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>The text of the button that picks.</summary>
        public string PickButtonText
        {
            get { return m_PickButton.Text; }
            set { m_PickButton.Text = value; }
        }

        /// <summary>The item or container shown first; null starts at the data vaults.</summary>
        public Uri InitialUrl { get; set; }

        /// <summary>Whether data vaults the user cannot write to are left out.</summary>
        public bool HideReadOnlyDataVaults { get; set; }

        /// <summary>Whether the data vaults of the legacy (Chromeleon 6) file system are left out.</summary>
        public bool HideLegacyDataVaults { get; set; }

        public ObjectPickerView DefaultView { get; set; }

        /// <summary>Whether several items can be picked at once (only where the pick mode allows it).</summary>
        public bool MultiSelect { get; set; }

        /// <summary>Whether a picked item must still exist in its vault.</summary>
        public bool CheckObjectExists { get; set; }

        public PickMode PickMode { get; set; }

        /// <summary>The name offered in <see cref="PickMode.PickLocation"/> mode.</summary>
        public string InitialName { get; set; }

        /// <summary>Whether the name can be changed in <see cref="PickMode.PickLocation"/> mode.</summary>
        public bool ObjectNameEditable { get; set; } = true;

        /// <summary>Whether picking the name of an existing item asks before it is overwritten.</summary>
        public bool OverwritePrompt { get; set; }

        /// <summary>Whether locked items are left out of the list.</summary>
        public bool HideLockedObjects { get; set; }

        /// <summary>The instrument the picked item is for (null when none).</summary>
        public Uri InstrumentUri { get; set; }

        /// <summary>Whether eWorkflows are offered among the items (they are unless this is turned off).</summary>
        public bool ShowEWorkflows { get; set; } = true;

        /// <summary>The words of a check box offered with the pick (none: no check box).</summary>
        public string PickCheckOptionText
        {
            get { return m_PickCheckOption.Text; }
            set { m_PickCheckOption.Text = value; }
        }

        /// <summary>Whether the check box offered with the pick is checked.</summary>
        public bool PickCheckOption
        {
            get { return m_PickCheckOption.Checked; }
            set { m_PickCheckOption.Checked = value; }
        }

        /// <summary>Whether the check box offered with the pick keeps the state it was given.</summary>
        public bool PickCheckOptionReadOnly
        {
            get { return !m_PickCheckOption.Enabled; }
            set { m_PickCheckOption.Enabled = !value; }
        }

        /// <summary>The picked items.</summary>
        public IList<Uri> SelectedUrls => m_SelectedUrls;

        /// <summary>The container the items were picked in.</summary>
        public Uri SelectedParentUrl { get; private set; }

        /// <summary>Offers items of this type (with others added before).</summary>
        public void AddFilter(ItemTypeId typeId)
        {
            m_Filters.Add(typeId);
        }

        /// <summary>Offers items of these types (with others added before).</summary>
        public void AddFilter(params ItemTypeId[] typeIds)
        {
            m_Filters.AddRange(typeIds);
        }

        /// <summary>Leaves out items of these types, even where a filter offers them.</summary>
        public void AddExcludeFilter(params ItemTypeId[] typeIds)
        {
            m_ExcludeFilters.AddRange(typeIds);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_List.MultiSelect = MultiSelect && PickMode == PickMode.Pick;
            switch (DefaultView)
            {
                case ObjectPickerView.Tiles:
                    m_List.View = View.Tile;
                    break;
                case ObjectPickerView.BigIcon:
                    m_List.View = View.LargeIcon;
                    break;
                case ObjectPickerView.Details:
                    m_List.View = View.Details;
                    break;
                default:
                    m_List.View = View.List;
                    break;
            }
            m_NamePanel.Visible = PickMode == PickMode.PickLocation;
            m_PickCheckOption.Visible = !string.IsNullOrEmpty(PickCheckOptionText);
            m_Name.Text = InitialName ?? string.Empty;
            m_Name.ReadOnly = !ObjectNameEditable;
            m_Tree.BeginUpdate();
            try
            {
                foreach (IDataSource dataSource in new DataVaultBindingList())
                {
                    if (DataVaultBindingList.CanShowDataVault(dataSource) && !(HideReadOnlyDataVaults && ContainedObjectsHelper.IsReadOnly(dataSource))
                        && !(HideLegacyDataVaults && dataSource.Type == Mivotor.Chromeleon.Data.Configuration.DataSourceType.Chromeleon6Legacy))
                        m_Tree.Nodes.Add(CreateNode(dataSource));
                }
                if (DefaultView == ObjectPickerView.AllFolders)
                    m_Tree.ExpandAll();
            }
            finally
            {
                m_Tree.EndUpdate();
            }
            SelectInitialUrl();
        }

        /// <summary>Whether the item is one the filters offer.</summary>
        private bool IsOffered(IDataItem item)
        {
            ItemTypeId typeId = GetTypeId(item);
            return (m_Filters.Count == 0 || m_Filters.Contains(typeId)) && !m_ExcludeFilters.Contains(typeId)
                && !(HideLockedObjects && item.Locked) && (ShowEWorkflows || typeId != ItemTypeId.EWorkflow);
        }

        internal static ItemTypeId GetTypeId(IDataItem item)
        {
            try
            {
                return ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;
            }
            catch (KeyNotFoundException)
            {
                return ItemTypeId.None;
            }
        }

        internal static TreeNode CreateNode(IParentItem item)
        {
            string imageKey = ContainedObjectType.GetNormalImageKey(item);
            var node = new TreeNode(item.Name) { Tag = item, ImageKey = imageKey, SelectedImageKey = imageKey };
            // A placeholder child lets the node be opened; its children are read when it is.
            node.Nodes.Add(new TreeNode());
            return node;
        }

        private void FillNode(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;
            node.Nodes.Clear();
            foreach (IParentItem child in GetChildren(node.Tag as IParentItem).OfType<IParentItem>())
            {
                // Containers are opened in the tree; items the filters offer are picked from the list.
                if (child is IFolder || !IsOffered(child))
                    node.Nodes.Add(CreateNode(child));
            }
        }

        internal static IEnumerable<IDataItem> GetChildren(IParentItem parent)
        {
            if (parent == null)
                return Enumerable.Empty<IDataItem>();
            try
            {
                return parent.Children.Cast<IDataItem>().Where(child => !child.Deleted).ToList();
            }
            catch (Exception)
            {
                // A container that cannot be read (its vault is down, access is refused) shows nothing.
                return Enumerable.Empty<IDataItem>();
            }
        }

        private void FillList(IParentItem parent)
        {
            m_List.BeginUpdate();
            try
            {
                m_List.Items.Clear();
                foreach (IDataItem child in GetChildren(parent).Where(IsOffered))
                {
                    m_List.Items.Add(new ListViewItem(child.Name, ContainedObjectType.GetNormalImageKey(child)) { Tag = child });
                }
            }
            finally
            {
                m_List.EndUpdate();
            }
        }

        private void SelectInitialUrl()
        {
            if (InitialUrl == null)
                return;
            IDataItem item;
            if (!ItemCache.TryGetItem(InitialUrl, out item) || item == null)
                return;
            // The path from the vault down to the item (or to its container, if it is no container).
            var path = new List<IDataItem>();
            for (IDataItem current = item; current != null && !(current is IDataSourceHost); current = current.Parent)
                path.Insert(0, current);
            TreeNodeCollection nodes = m_Tree.Nodes;
            TreeNode found = null;
            foreach (IDataItem step in path)
            {
                TreeNode node = nodes.Cast<TreeNode>().FirstOrDefault(n => ((IDataItem)n.Tag).Url == step.Url);
                if (node == null)
                    break;
                found = node;
                FillNode(node);
                nodes = node.Nodes;
            }
            if (found == null)
                return;
            m_Tree.SelectedNode = found;
            found.EnsureVisible();
            foreach (ListViewItem listItem in m_List.Items)
            {
                if (((IDataItem)listItem.Tag).Url == item.Url)
                {
                    listItem.Selected = true;
                    listItem.EnsureVisible();
                }
            }
        }

        private void Pick()
        {
            if (PickMode == PickMode.PickLocation)
            {
                PickLocation();
                return;
            }
            var container = m_Tree.SelectedNode?.Tag as IDataItem;
            if (PickMode == PickMode.FolderOnly)
            {
                IDataItem folder = m_List.SelectedItems.Cast<ListViewItem>().Select(listItem => (IDataItem)listItem.Tag).FirstOrDefault(item => item is IParentItem) ?? container;
                if (folder == null)
                    return;
                m_SelectedUrls.Clear();
                m_SelectedUrls.Add(folder.Url);
                SelectedParentUrl = folder.Parent?.Url;
                DialogResult = DialogResult.OK;
                return;
            }
            List<IDataItem> picked = m_List.SelectedItems.Cast<ListViewItem>().Select(listItem => (IDataItem)listItem.Tag).ToList();
            // A container the filters offer is picked from the tree when nothing in the list is selected.
            if (picked.Count == 0 && container != null && m_Filters.Count > 0 && IsOffered(container))
            {
                picked.Add(container);
                container = container.Parent;
            }
            if (picked.Count == 0)
                return;
            if (CheckObjectExists && picked.Any(item => !ItemCache.Exists(item.Url)))
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, picked.Where(item => !ItemCache.Exists(item.Url)).Select(item => item.Url.ToString())), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_SelectedUrls.Clear();
            m_SelectedUrls.AddRange(picked.Select(item => item.Url));
            SelectedParentUrl = container?.Url;
            DialogResult = DialogResult.OK;
        }

        /// <summary>Picks the name in the selected container: the URL of the item of that name there.</summary>
        private void PickLocation()
        {
            var container = m_Tree.SelectedNode?.Tag as IDataItem;
            string name = m_Name.Text.Trim();
            if (container == null || name.Length == 0)
                return;
            bool exists = GetChildren(container as IParentItem).Any(child => string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase));
            if (exists && OverwritePrompt
                && MessageBox.Show(this, name, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            m_SelectedUrls.Clear();
            m_SelectedUrls.Add(new Uri(container.Url.ToString().TrimEnd('/') + "/" + Uri.EscapeDataString(name)));
            SelectedParentUrl = container.Url;
            DialogResult = DialogResult.OK;
        }
    }
}
