// Stand-in for the Syncfusion tree view (Syncfusion.Tools.Windows: TreeViewAdv, TreeNodeAdv and their
// collections): a Windows Forms TreeView whose nodes live in ArrayList-based collections, with a
// selection of several nodes, a root node above the top-level nodes, node images by index and an
// event before a node's text is drawn. The look settings of the original are kept but draw nothing.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Collections;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum TreeSelectionMode
    {
        Single,
        MultiSelectSameLevel,
        MultiSelectAll,
    }

    public enum TreeStyle
    {
        Default,
        Office2007,
        Office2010,
        Metro,
    }

    public class TreeNodeAdvEventArgs : EventArgs
    {
        public TreeNodeAdvEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    public delegate void TreeNodeAdvEventHandler(object sender, TreeNodeAdvEventArgs e);

    public class TreeNodeAdvPaintEventArgs : EventArgs
    {
        public TreeNodeAdvPaintEventArgs(TreeNodeAdv node, Graphics graphics)
        {
            Node = node;
            Graphics = graphics;
        }

        public TreeNodeAdv Node { get; private set; }

        public Graphics Graphics { get; private set; }
    }

    public delegate void TreeNodeAdvPaintEventHandler(object sender, TreeNodeAdvPaintEventArgs e);

    /// <summary>The child nodes of a node (or the top-level nodes of a tree), shown by the Windows Forms tree.</summary>
    public class TreeNodeAdvCollection : ArrayListExt
    {
        private readonly TreeNodeCollection m_Shown;

        internal TreeNodeAdvCollection(TreeNode owner, TreeNodeCollection shown)
        {
            Owner = owner as TreeNodeAdv;
            m_Shown = shown;
        }

        internal TreeNodeAdv Owner { get; private set; }

        public new TreeNodeAdv this[int index]
        {
            get { return (TreeNodeAdv)base[index]; }
        }

        public override int Add(object value)
        {
            Attach(value);
            m_Shown.Add((TreeNode)value);
            return base.Add(value);
        }

        public override void Insert(int index, object value)
        {
            Attach(value);
            m_Shown.Insert(index, (TreeNode)value);
            base.Insert(index, value);
        }

        public override void InsertRange(int index, ICollection c)
        {
            foreach (object value in c)
            {
                Attach(value);
                m_Shown.Insert(index++, (TreeNode)value);
            }
            base.InsertRange(index - c.Count, c);
        }

        public override void RemoveAt(int index)
        {
            var node = (TreeNodeAdv)base[index];
            node.Collection = null;
            ((TreeNode)node).Remove();
            base.RemoveAt(index);
        }

        public override void Clear()
        {
            foreach (TreeNodeAdv node in this)
            {
                node.Collection = null;
            }
            m_Shown.Clear();
            base.Clear();
        }

        /// <summary>Orders the nodes by their text.</summary>
        public void Sort(SortOrder order)
        {
            TreeNodeAdv[] nodes = this.Cast<TreeNodeAdv>().OrderBy(n => n.Text, StringComparer.CurrentCultureIgnoreCase).ToArray();
            if (order == SortOrder.Descending)
            {
                Array.Reverse(nodes);
            }
            Clear();
            AddRange(nodes);
        }

        private void Attach(object value)
        {
            var node = (TreeNodeAdv)value;
            if (node.Collection != null)
            {
                throw new ArgumentException("The node " + node.Text + " already belongs to another node.");
            }
            node.Collection = this;
        }
    }

    public class TreeNodeAdv : TreeNode
    {
        private readonly TreeNodeAdvCollection m_Nodes;
        private readonly TreeViewAdv m_RootOf;
        private int m_ClosedImgIndex = -1;
        private int m_OpenImgIndex = -1;

        public TreeNodeAdv()
        {
            m_Nodes = new TreeNodeAdvCollection(this, base.Nodes);
        }

        public TreeNodeAdv(string text)
            : this()
        {
            Text = text;
        }

        /// <summary>The root of a tree: its nodes are the tree's top-level nodes.</summary>
        internal TreeNodeAdv(TreeViewAdv tree, TreeNodeCollection topLevel)
        {
            m_RootOf = tree;
            m_Nodes = new TreeNodeAdvCollection(this, topLevel);
        }

        internal TreeNodeAdvCollection Collection { get; set; }

        public new TreeNodeAdvCollection Nodes
        {
            get { return m_Nodes; }
        }

        /// <summary>The node above; for top-level nodes the tree's root.</summary>
        public new TreeNodeAdv Parent
        {
            get { return Collection == null ? null : Collection.Owner; }
        }

        public new TreeViewAdv TreeView
        {
            get { return m_RootOf ?? base.TreeView as TreeViewAdv; }
        }

        public new int Index
        {
            get { return Collection == null ? -1 : Collection.IndexOf(this); }
        }

        public new void Remove()
        {
            if (Collection != null)
            {
                Collection.Remove(this);
            }
        }

        /// <summary>The text shown when the mouse rests on the node.</summary>
        public string HelpText
        {
            get { return ToolTipText; }
            set { ToolTipText = value; }
        }

        public Rectangle TextBounds
        {
            get { return Bounds; }
        }

        public int ClosedImgIndex
        {
            get { return m_ClosedImgIndex; }
            set { m_ClosedImgIndex = value; ImageIndex = value; }
        }

        public int OpenImgIndex
        {
            get { return m_OpenImgIndex; }
            set { m_OpenImgIndex = value; SelectedImageIndex = value; }
        }

        public int NoChildrenImgIndex { get; set; } = -1;

        public int CollapseImageIndex { get; set; } = -1;

        public int ExpandImageIndex { get; set; } = -1;

        /// <summary>The images shown left of the node; the first is the node's image.</summary>
        public int[] LeftImageIndices
        {
            get { return ImageIndex >= 0 ? new[] { ImageIndex } : new int[0]; }
            set { ImageIndex = value != null && value.Length > 0 ? value[0] : -1; SelectedImageIndex = ImageIndex; }
        }

        public CheckState CheckState
        {
            get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
            set { Checked = value != CheckState.Unchecked; }
        }

        private bool m_Enabled = true;

        /// <summary>A disabled node is drawn in the gray text color.</summary>
        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; ForeColor = value ? Color.Empty : SystemColors.GrayText; }
        }

        public bool Expanded
        {
            get { return IsExpanded; }
            set { if (value) Expand(); else Collapse(); }
        }

        public Syncfusion.Drawing.BrushInfo Background { get; set; }

        public int Height { get; set; }

        public bool ShowCheckBox { get; set; }

        public bool ShowOptionButton { get; set; }

        public bool ShowPlusMinus { get; set; } = true;

        public bool ThemesEnabled { get; set; }

        public bool EnsureDefaultOptionedChild { get; set; }

        /// <summary>The settings the node's children take.</summary>
        public TreeNodeAdvStyleInfo ChildStyle { get; } = new TreeNodeAdvStyleInfo();
    }

    /// <summary>Settings of tree nodes (kept; they draw nothing of their own).</summary>
    public class TreeNodeAdvStyleInfo
    {
        public bool EnsureDefaultOptionedChild { get; set; }

        public bool ThemesEnabled { get; set; }
    }

    /// <summary>The selected nodes of a tree; changing it selects them.</summary>
    public class SelectedNodesCollection : ArrayListExt
    {
        private readonly TreeViewAdv m_Tree;

        internal SelectedNodesCollection(TreeViewAdv tree)
        {
            m_Tree = tree;
        }

        public new TreeNodeAdv this[int index]
        {
            get { return (TreeNodeAdv)base[index]; }
        }

        protected override void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            base.OnCollectionChanged(e);
            m_Tree.OnSelectedNodesChanged();
        }
    }

    public class TreeViewAdv : TreeView, ISupportInitialize
    {
        private readonly TreeNodeAdvCollection m_Nodes;
        private readonly SelectedNodesCollection m_SelectedNodes;
        private bool m_UpdatingSelection;
        private bool m_OwnerDrawNodes;

        public TreeViewAdv()
        {
            Root = new TreeNodeAdv(this, base.Nodes);
            m_Nodes = Root.Nodes;
            m_SelectedNodes = new SelectedNodesCollection(this);
            HelpTextControl = new Label { Visible = false };
            ToolTipControl = new Label { Visible = false };
            ShowNodeToolTips = true;
        }

        public new event EventHandler AfterSelect;

        public event TreeNodeAdvPaintEventHandler BeforeNodePaint;

        /// <summary>Raised after a node's check box changed.</summary>
        public new event TreeNodeAdvEventHandler AfterCheck;

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            AfterCheck?.Invoke(this, new TreeNodeAdvEventArgs(e.Node as TreeNodeAdv));
        }

        public TreeNodeAdv Root { get; private set; }

        public new TreeNodeAdvCollection Nodes
        {
            get { return m_Nodes; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SelectedNodesCollection SelectedNodes
        {
            get { return m_SelectedNodes; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new TreeNodeAdv SelectedNode
        {
            get { return m_SelectedNodes.Count > 0 ? m_SelectedNodes[m_SelectedNodes.Count - 1] : null; }
            set
            {
                m_UpdatingSelection = true;
                m_SelectedNodes.Clear();
                m_UpdatingSelection = false;
                if (value != null)
                {
                    m_SelectedNodes.Add(value);
                }
                else
                {
                    OnSelectedNodesChanged();
                }
            }
        }

        public ImageList StateImageList
        {
            get { return ImageList; }
            set { ImageList = value; }
        }

        public Label HelpTextControl { get; private set; }

        public Label ToolTipControl { get; private set; }

        public TreeSelectionMode SelectionMode { get; set; }

        public bool CanSelectDisabledNode { get; set; }

        public OfficeScrollBars GridOfficeScrollBars { get; set; }

        public Color MetroColor { get; set; }

        public bool Office2007ScrollBars { get; set; }

        public Office2007ColorScheme Office2007ScrollBarsColorScheme { get; set; }

        public Office2010ColorScheme Office2010ScrollBarsColorScheme { get; set; }

        public bool ShowFocusRect { get; set; }

        public Border3DStyle Border3DStyle { get; set; }

        public int GutterSpace { get; set; }

        /// <summary>The images of the nodes' LeftImageIndices.</summary>
        public ImageList LeftImageList
        {
            get { return ImageList; }
            set { ImageList = value; }
        }

        public bool ShowCheckBoxes
        {
            get { return CheckBoxes; }
            set { CheckBoxes = value; }
        }

        public TreeStyle Style { get; set; }

        public bool ThemesEnabled { get; set; }

        /// <summary>With it, BeforeNodePaint is raised before each node's text is drawn.</summary>
        public bool OwnerDrawNodes
        {
            get { return m_OwnerDrawNodes; }
            set
            {
                m_OwnerDrawNodes = value;
                DrawMode = value ? TreeViewDrawMode.OwnerDrawText : TreeViewDrawMode.Normal;
            }
        }

        public TreeNodeAdv PointToNode(Point point)
        {
            return GetNodeAt(point) as TreeNodeAdv;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// A click selects the node; with Ctrl held (and a multiple selection mode) it is added to or
        /// taken from the selection, among nodes of one parent where the mode asks so.
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            var node = e.Node as TreeNodeAdv;
            if (m_UpdatingSelection || e.Action == TreeViewAction.Unknown || node == null)
            {
                return;
            }
            bool add = (ModifierKeys & Keys.Control) != 0 && SelectionMode != TreeSelectionMode.Single
                       && (SelectionMode == TreeSelectionMode.MultiSelectAll || m_SelectedNodes.Cast<TreeNodeAdv>().All(n => n.Parent == node.Parent));
            if (!add)
            {
                SelectedNode = node;
            }
            else if (m_SelectedNodes.Contains(node))
            {
                m_SelectedNodes.Remove(node);
            }
            else
            {
                m_SelectedNodes.Add(node);
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            var node = e.Node as TreeNodeAdv;
            var handler = BeforeNodePaint;
            if (handler != null && node != null)
            {
                handler(this, new TreeNodeAdvPaintEventArgs(node, e.Graphics));
            }
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        /// <summary>Shows the selection (the last node as the tree's own, the others highlighted) and tells AfterSelect.</summary>
        internal void OnSelectedNodesChanged()
        {
            if (m_UpdatingSelection)
            {
                return;
            }
            m_UpdatingSelection = true;
            try
            {
                MarkSelection(Root.Nodes);
                base.SelectedNode = SelectedNode;
            }
            finally
            {
                m_UpdatingSelection = false;
            }
            var handler = AfterSelect;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void MarkSelection(TreeNodeAdvCollection nodes)
        {
            foreach (TreeNodeAdv node in nodes)
            {
                bool selected = m_SelectedNodes.Contains(node);
                node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
                node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
                MarkSelection(node.Nodes);
            }
        }
    }
}
