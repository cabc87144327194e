using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// The object picker as a control (the picker of <see cref="ObjectPickerDialog"/> placed in another view):
    /// the data vaults and their containers as a tree, the items of the chosen container that the filters let
    /// through as a list. <see cref="SelectedUrls"/> holds the selected items, <see cref="SelectedParentUrl"/>
    /// the container shown; <see cref="Picked"/> is raised when an item is activated.
    /// </summary>
    public class ObjectPickerControl : UserControl
    {
        private readonly List<ItemTypeId> m_Filters = new List<ItemTypeId>();
        private readonly List<Uri> m_SelectedUrls = new List<Uri>();
        private readonly TreeView m_Tree;
        private readonly ListView m_List;
        private ObjectPickerView m_DefaultView = ObjectPickerView.List;
        private bool m_ShowDetails = true;
        private bool m_Filled;
        private bool m_Highlighting;

        public ObjectPickerControl()
        {
            m_Tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false, ImageList = ContainedObjectType.ImageList };
            m_List = new ListView { Dock = DockStyle.Fill, View = View.List, HideSelection = false, MultiSelect = false, SmallImageList = ContainedObjectType.ImageList, LargeImageList = ContainedObjectType.ImageList };
            m_List.Columns.Add(string.Empty, 200);
            Controls.Add(m_List);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(m_Tree);
            m_Tree.BeforeExpand += (sender, e) => FillNode(e.Node);
            m_Tree.AfterSelect += (sender, e) =>
            {
                FillList(e.Node?.Tag as IParentItem);
                SelectedParentItemChanged?.Invoke(this, EventArgs.Empty);
            };
            m_List.SelectedIndexChanged += (sender, e) =>
            {
                if (m_Highlighting)
                    return;
                ReadSelection();
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            };
            m_List.ItemActivate += (sender, e) =>
            {
                ReadSelection();
                Picked?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>Raised when an item is activated (double-clicked or Enter).</summary>
        public event EventHandler Picked;

        /// <summary>Raised when the selection in the list changes.</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Raised when another container is chosen in the tree.</summary>
        public event EventHandler SelectedParentItemChanged;

        /// <summary>How the list shows the items.</summary>
        public ObjectPickerView DefaultView
        {
            get { return m_DefaultView; }
            set
            {
                m_DefaultView = value;
                ApplyView();
            }
        }

        /// <summary>Whether the list shows its items with details.</summary>
        public bool ShowDetails
        {
            get { return m_ShowDetails; }
            set
            {
                m_ShowDetails = value;
                ApplyView();
            }
        }

        /// <summary>Whether the names of the items may be edited in the list.</summary>
        public bool ObjectNameEditable
        {
            get { return m_List.LabelEdit; }
            set { m_List.LabelEdit = value; }
        }

        public bool MultiSelect
        {
            get { return m_List.MultiSelect; }
            set { m_List.MultiSelect = value; }
        }

        /// <summary>The item or container shown first (see <see cref="NavigateToInitialUrl"/>).</summary>
        public Uri InitialUrl { get; set; }

        /// <summary>The selected items; callers may set it and show it with <see cref="HighlightItemOfSelectedUrl"/>.</summary>
        public IList<Uri> SelectedUrls => m_SelectedUrls;

        /// <summary>The container chosen in the tree.</summary>
        public Uri SelectedParentUrl => (m_Tree.SelectedNode?.Tag as IDataItem)?.Url;

        /// <summary>Offers items of this type (with others added before).</summary>
        public void AddFilter(ItemTypeId typeId)
        {
            m_Filters.Add(typeId);
        }

        /// <summary>Opens the tree down to <see cref="InitialUrl"/> and selects it in the list.</summary>
        public void NavigateToInitialUrl()
        {
            FillTree();
            IDataItem item;
            if (InitialUrl == null || !ItemCache.TryGetItem(InitialUrl, out item) || item == null)
                return;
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
            if (!(item is IParentItem) || IsOffered(item))
            {
                m_SelectedUrls.Clear();
                m_SelectedUrls.Add(item.Url);
                HighlightItemOfSelectedUrl();
            }
        }

        /// <summary>Selects the list's items whose URLs <see cref="SelectedUrls"/> holds.</summary>
        public void HighlightItemOfSelectedUrl()
        {
            m_Highlighting = true;
            try
            {
                foreach (ListViewItem listItem in m_List.Items)
                {
                    listItem.Selected = m_SelectedUrls.Contains(((IDataItem)listItem.Tag).Url);
                    if (listItem.Selected)
                        listItem.EnsureVisible();
                }
            }
            finally
            {
                m_Highlighting = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FillTree();
        }

        private void ApplyView()
        {
            m_List.View = m_DefaultView == ObjectPickerView.Details && m_ShowDetails ? View.Details : View.List;
            if (m_DefaultView == ObjectPickerView.AllFolders && m_Filled)
                m_Tree.ExpandAll();
        }

        private void FillTree()
        {
            if (m_Filled)
                return;
            m_Filled = true;
            m_Tree.BeginUpdate();
            try
            {
                foreach (IDataSource dataSource in new DataVaultBindingList())
                {
                    if (DataVaultBindingList.CanShowDataVault(dataSource))
                        m_Tree.Nodes.Add(ObjectPickerDialog.CreateNode(dataSource));
                }
            }
            finally
            {
                m_Tree.EndUpdate();
            }
            ApplyView();
        }

        private bool IsOffered(IDataItem item)
        {
            return m_Filters.Count == 0 || m_Filters.Contains(ObjectPickerDialog.GetTypeId(item));
        }

        private void FillNode(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null)
                return;
            node.Nodes.Clear();
            foreach (IParentItem child in ObjectPickerDialog.GetChildren(node.Tag as IParentItem).OfType<IParentItem>())
            {
                if (child is IFolder || !IsOffered(child))
                    node.Nodes.Add(ObjectPickerDialog.CreateNode(child));
            }
        }

        private void FillList(IParentItem parent)
        {
            m_List.BeginUpdate();
            try
            {
                m_List.Items.Clear();
                foreach (IDataItem child in ObjectPickerDialog.GetChildren(parent).Where(IsOffered))
                    m_List.Items.Add(new ListViewItem(child.Name, ContainedObjectType.GetNormalImageKey(child)) { Tag = child });
            }
            finally
            {
                m_List.EndUpdate();
            }
        }

        private void ReadSelection()
        {
            m_SelectedUrls.Clear();
            m_SelectedUrls.AddRange(m_List.SelectedItems.Cast<ListViewItem>().Select(listItem => ((IDataItem)listItem.Tag).Url));
        }
    }
}
