// Stand-in for the Syncfusion tree view (Syncfusion.Tools.Windows: TreeViewAdv, TreeNodeAdv and their
// collections): a Windows Forms TreeView whose nodes live in ArrayList-based collections, with a
// selection of several nodes, a root node above the top-level nodes, node images by index, events
// before and after a node is drawn (a text color set before is used), node paths, the Syncfusion-style
// select, expand and collapse events and the editing of a node's text (through the tree's label edit).
// The look settings of the original are kept but draw nothing.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Collections;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>
    /// Imitates Syncfusion's tree on top of a Windows Forms TreeView. Adding, inserting, removing
    /// at an index and clearing a TreeNodeAdvCollection change both its own list and the TreeView
    /// node collection it was built with, and the tree's Root node holds the top-level nodes. The
    /// selection lives in SelectedNodesCollection. Each change to it calls back into TreeViewAdv,
    /// which paints the selected nodes in highlight colors, hands the last one to the Windows Forms
    /// selection and then raises AfterSelect; m_UpdatingSelection keeps these steps from setting
    /// each other off again. Syncfusion's own TreeViewAdv is not a Windows Forms TreeView and draws
    /// its nodes and selection itself.
    /// </summary>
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

        /// <summary>The color the node's text is drawn in (set by a BeforeNodePaint handler; empty: the node's own).</summary>
        public Color ForeColor { get; set; }

        /// <summary>The bounds of the node's text.</summary>
        public Rectangle Bounds
        {
            get { return Node.Bounds; }
        }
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

        /// <summary>A list of nodes that stay where they are in their tree (as the tree's ExpandedNodes).</summary>
        internal TreeNodeAdvCollection(System.Collections.Generic.IEnumerable<TreeNodeAdv> nodes)
        {
            foreach (TreeNodeAdv node in nodes)
            {
                base.Add(node);
            }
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

        /// <summary>Orders the nodes by the comparer (as they are shown too).</summary>
        public override void Sort(IComparer comparer)
        {
            TreeNodeAdv[] nodes = this.Cast<TreeNodeAdv>().ToArray();
            Array.Sort(nodes, comparer);
            if (nodes.SequenceEqual(this.Cast<TreeNodeAdv>()))
            {
                return;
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
            // OpenImgIndex goes to the Windows Forms SelectedImageIndex, so its image shows while
            // the node is selected. In Syncfusion it is the image of an expanded node.
            set { m_OpenImgIndex = value; SelectedImageIndex = value; }
        }

        /// <summary>The bounds of the node's image and text.</summary>
        public Rectangle TextAndImageBounds
        {
            get
            {
                var tree = TreeView;
                int image = ImageIndex >= 0 && tree != null && tree.ImageList != null ? tree.ImageList.ImageSize.Width + 3 : 0;
                return new Rectangle(Bounds.X - image, Bounds.Y, Bounds.Width + image, Bounds.Height);
            }
        }

        /// <summary>The depth of the node: the tree's root is 0, its top-level nodes 1.</summary>
        public new int Level
        {
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }

        public new TreeNodeAdv PrevVisibleNode
        {
            get { return base.PrevVisibleNode as TreeNodeAdv; }
        }

        public bool HasChildren
        {
            get { return m_Nodes.Count > 0; }
        }

        public Color TextColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        /// <summary>Whether the node lies below this one.</summary>
        public bool IsParent(TreeNodeAdv node)
        {
            for (var parent = node == null ? null : node.Parent; parent != null; parent = parent.Parent)
            {
                if (parent == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Whether the node lies below this one.</summary>
        public bool HasNode(TreeNodeAdv node)
        {
            return IsParent(node);
        }

        /// <summary>Collapses the node and all below it (the root: all the tree's nodes).</summary>
        public void CollapseAll()
        {
            if (m_RootOf != null)
            {
                foreach (TreeNodeAdv node in m_Nodes)
                {
                    node.CollapseAll();
                }
                return;
            }
            Collapse(false);
        }

        public int NoChildrenImgIndex { get; set; } = -1;

        public int CollapseImageIndex { get; set; } = -1;

        public int ExpandImageIndex { get; set; } = -1;

        /// <summary>The images shown left of the node; the first is the node's image.</summary>
        public int[] LeftImageIndices
        {
            // Only the first index is kept, as the node's single Windows Forms image. Syncfusion
            // draws every image of the array left of the node.
            get { return ImageIndex >= 0 ? new[] { ImageIndex } : new int[0]; }
            set { ImageIndex = value != null && value.Length > 0 ? value[0] : -1; SelectedImageIndex = ImageIndex; }
        }

        public CheckState CheckState
        {
            // An Indeterminate state is stored as Checked and read back as Checked, because the
            // Windows Forms node has only a bool. Syncfusion's node keeps the third state.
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

        private TreeNodeAdv m_EditingNode;

        public TreeViewAdv()
        {
            VScrollBar = new Syncfusion.Windows.Forms.ScrollBarWrapper(ScrollVertically);
            Root = new TreeNodeAdv(this, base.Nodes);
            m_Nodes = Root.Nodes;
            m_SelectedNodes = new SelectedNodesCollection(this);
            HelpTextControl = new Label { Visible = false };
            ToolTipControl = new Label { Visible = false };
            ShowNodeToolTips = true;
            // Node paths are joined by a slash (the data navigator builds them from item URLs).
            PathSeparator = "/";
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

        /// <summary>Raised after a node was painted.</summary>
        public event TreeNodeAdvPaintEventHandler AfterNodePaint;

        /// <summary>Raised before the user selects a node (by mouse or keyboard); it may refuse.</summary>
        public new event TreeNodeAdvBeforeSelectEventHandler BeforeSelect;

        public new event TreeViewAdvCancelableNodeEventHandler BeforeExpand;

        public new event TreeViewAdvNodeEventHandler AfterExpand;

        public new event TreeViewAdvNodeEventHandler AfterCollapse;

        /// <summary>Raised before a node's text is edited; it may refuse.</summary>
        public event TreeViewAdvBeforeEditEventHandler BeforeEdit;

        /// <summary>Raised when an edited text is to be taken; it may refuse it (and end or go on editing).</summary>
        public event TreeNodeAdvCancelableEditEventHandler NodeEditorValidating;

        /// <summary>Raised when an edited text was taken.</summary>
        public event TreeNodeAdvEditEventHandler NodeEditorValidated;

        /// <summary>Raised when an edit ended without a text to take.</summary>
        public event TreeNodeAdvEditEventHandler EditCancelled;

        public TreeNodeAdv Root { get; private set; }

        public Syncfusion.Windows.Forms.AccelerateScrollingBehavior AccelerateScrolling { get; set; }

        public bool DragOnText { get; set; }

        public bool OwnerDrawNodesBackground { get; set; }

        public bool SortWithChildNodes { get; set; }

        public Syncfusion.Drawing.BrushInfo SelectedNodeBackground { get; set; } = new Syncfusion.Drawing.BrushInfo(SystemColors.Highlight);

        public Color SelectedNodeForeColor { get; set; } = SystemColors.HighlightText;

        public Syncfusion.Drawing.BrushInfo InactiveSelectedNodeBackground { get; set; } = new Syncfusion.Drawing.BrushInfo(SystemColors.Control);

        public Color InactiveSelectedNodeForeColor { get; set; } = SystemColors.ControlText;

        public Syncfusion.Windows.Forms.ScrollBarWrapper VScrollBar { get; private set; }

        /// <summary>The node the right mouse button went down on last.</summary>
        public TreeNodeAdv RMouseDownNode { get; private set; }

        /// <summary>Whether a node's text is being edited.</summary>
        public bool IsEditing
        {
            get { return m_EditingNode != null; }
        }

        /// <summary>The expanded nodes, top down.</summary>
        public TreeNodeAdvCollection ExpandedNodes
        {
            get { return new TreeNodeAdvCollection(Expanded(Root.Nodes)); }
        }

        private static System.Collections.Generic.IEnumerable<TreeNodeAdv> Expanded(TreeNodeAdvCollection nodes)
        {
            foreach (TreeNodeAdv node in nodes)
            {
                if (node.IsExpanded)
                {
                    yield return node;
                    foreach (TreeNodeAdv child in Expanded(node.Nodes))
                    {
                        yield return child;
                    }
                }
            }
        }

        public TreeNodeAdv GetNodeAtPoint(Point point)
        {
            return GetNodeAt(point) as TreeNodeAdv;
        }

        /// <summary>The node reached from the top-level nodes through the texts of the path (split at PathSeparator).</summary>
        public TreeNodeAdv GetNodeFromPath(string path)
        {
            TreeNodeAdv node = Root;
            foreach (string text in path.Split(new[] { PathSeparator }, StringSplitOptions.None))
            {
                node = node.Nodes.Cast<TreeNodeAdv>().FirstOrDefault(n => string.Equals(n.Text, text, StringComparison.OrdinalIgnoreCase));
                if (node == null)
                {
                    return null;
                }
            }
            return node == Root ? null : node;
        }

        public Rectangle NodeToRectangle(TreeNodeAdv node)
        {
            return node.Bounds;
        }

        public void EnsureVisible(TreeNodeAdv node)
        {
            if (node != null)
            {
                node.EnsureVisible();
            }
        }

        public void EnsureVisibleV(TreeNodeAdv node, bool scrollHorizontally)
        {
            EnsureVisible(node);
        }

        public void BeginUpdate(Syncfusion.Windows.Forms.BeginUpdateOptions options)
        {
            BeginUpdate();
        }

        /// <summary>
        /// redraw is ignored. The Windows Forms EndUpdate repaints the tree either way, whereas
        /// Syncfusion's leaves the redraw out when it is false.
        /// </summary>
        public void EndUpdate(bool redraw)
        {
            EndUpdate();
        }

        /// <summary>Starts editing the node's text.</summary>
        public void BeginEdit(TreeNodeAdv node)
        {
            if (!LabelEdit)
            {
                return;
            }
            node.EnsureVisible();
            node.BeginEdit();
        }

        /// <summary>Ends the edit of a node's text, taking the text entered.</summary>
        public void EndEdit()
        {
            if (m_EditingNode != null)
            {
                m_EditingNode.EndEdit(false);
            }
        }

        private void ScrollVertically(ScrollEventType type)
        {
            if (Root.Nodes.Count == 0)
            {
                return;
            }
            if (type == ScrollEventType.First)
            {
                TopNode = Root.Nodes[0];
            }
            else if (type == ScrollEventType.Last)
            {
                TreeNode last = Root.Nodes[Root.Nodes.Count - 1];
                while (last.IsExpanded && last.Nodes.Count > 0)
                {
                    last = last.Nodes[last.Nodes.Count - 1];
                }
                last.EnsureVisible();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                RMouseDownNode = GetNodeAtPoint(e.Location);
            }
            base.OnMouseDown(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            var node = e.Node as TreeNodeAdv;
            var handler = BeforeSelect;
            if (m_UpdatingSelection || handler == null || node == null || e.Action == TreeViewAction.Unknown)
            {
                return;
            }
            var action = e.Action == TreeViewAction.ByMouse ? TreeViewAdvAction.ByMouse
                : e.Action == TreeViewAction.ByKeyboard ? TreeViewAdvAction.ByKeyboard : TreeViewAdvAction.Unknown;
            var args = new TreeViewAdvCancelableSelectionEventArgs(new[] { node }, action);
            handler(this, args);
            e.Cancel |= args.Cancel;
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            var node = e.Node as TreeNodeAdv;
            if (BeforeExpand != null && node != null)
            {
                var args = new TreeViewAdvCancelableNodeEventArgs(node);
                BeforeExpand(this, args);
                e.Cancel |= args.Cancel;
            }
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            if (AfterExpand != null && e.Node is TreeNodeAdv node)
            {
                AfterExpand(this, new TreeViewAdvNodeEventArgs(node));
            }
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            if (AfterCollapse != null && e.Node is TreeNodeAdv node)
            {
                AfterCollapse(this, new TreeViewAdvNodeEventArgs(node));
            }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            var node = e.Node as TreeNodeAdv;
            if (BeforeEdit != null && node != null)
            {
                var args = new TreeNodeAdvBeforeEditEventArgs(node);
                BeforeEdit(this, args);
                e.CancelEdit |= args.Cancel;
            }
            if (!e.CancelEdit)
            {
                m_EditingNode = node;
            }
        }

        /// <summary>
        /// An edit that ends with a text asks NodeEditorValidating; a text it refuses is not taken (editing goes on
        /// where it asks so), one it takes is told by NodeEditorValidated. An edit ending without a text is told by
        /// EditCancelled.
        /// </summary>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            var node = e.Node as TreeNodeAdv;
            m_EditingNode = null;
            if (node == null || e.CancelEdit)
            {
                return;
            }
            if (e.Label == null)
            {
                EditCancelled?.Invoke(this, new TreeNodeAdvEditEventArgs(node, node.Text));
                return;
            }
            var validating = new TreeNodeAdvCancelableEditEventArgs(node, e.Label);
            NodeEditorValidating?.Invoke(this, validating);
            if (validating.Cancel)
            {
                e.CancelEdit = true;
                if (validating.ContinueEditing && !IsDisposed)
                {
                    BeginInvoke(new Action(() => BeginEdit(node)));
                }
                return;
            }
            NodeEditorValidated?.Invoke(this, new TreeNodeAdvEditEventArgs(node, e.Label));
        }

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

        /// <summary>
        /// StateImageList and LeftImageList are both the Windows Forms tree's single ImageList, so
        /// setting one replaces the other. In Syncfusion they are separate lists.
        /// </summary>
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
            var args = node == null ? null : new TreeNodeAdvPaintEventArgs(node, e.Graphics);
            if (handler != null && node != null)
            {
                handler(this, args);
            }
            if (args != null && !args.ForeColor.IsEmpty)
            {
                TextRenderer.DrawText(e.Graphics, node.Text, node.NodeFont ?? Font, e.Bounds, args.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
            else if (node != null && !node.BackColor.IsEmpty)
            {
                // a highlighted node: Mono's default drawing leaves out the node's own background
                using (var brush = new SolidBrush(node.BackColor))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
                TextRenderer.DrawText(e.Graphics, node.Text, node.NodeFont ?? Font, e.Bounds, node.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
            else
            {
                e.DrawDefault = true;
            }
            base.OnDrawNode(e);
            if (AfterNodePaint != null && args != null)
            {
                AfterNodePaint(this, args);
            }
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
                // Selected nodes always take the system highlight colors, and
                // SelectedNodeBackground, SelectedNodeForeColor and the inactive ones are not
                // used. Syncfusion paints the selection with those properties.
                node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
                node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
                MarkSelection(node.Nodes);
            }
        }
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    public enum TreeViewAdvAction
    {
        Unknown,
        ByMouse,
        ByKeyboard,
    }

    public class TreeViewAdvNodeEventArgs : EventArgs
    {
        public TreeViewAdvNodeEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    public delegate void TreeViewAdvNodeEventHandler(object sender, TreeViewAdvNodeEventArgs e);

    public class TreeViewAdvCancelableNodeEventArgs : CancelEventArgs
    {
        public TreeViewAdvCancelableNodeEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    public delegate void TreeViewAdvCancelableNodeEventHandler(object sender, TreeViewAdvCancelableNodeEventArgs e);

    public class TreeViewAdvCancelableSelectionEventArgs : CancelEventArgs
    {
        public TreeViewAdvCancelableSelectionEventArgs(TreeNodeAdv[] selectedNodes, TreeViewAdvAction action)
        {
            SelectedNodes = Array.AsReadOnly(selectedNodes);
            Action = action;
        }

        /// <summary>The nodes to be selected.</summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<TreeNodeAdv> SelectedNodes { get; private set; }

        public TreeViewAdvAction Action { get; private set; }
    }

    public delegate void TreeNodeAdvBeforeSelectEventHandler(object sender, TreeViewAdvCancelableSelectionEventArgs e);

    public class TreeNodeAdvBeforeEditEventArgs : CancelEventArgs
    {
        public TreeNodeAdvBeforeEditEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }

        public TreeNodeAdv Node { get; private set; }
    }

    public delegate void TreeViewAdvBeforeEditEventHandler(object sender, TreeNodeAdvBeforeEditEventArgs e);

    public class TreeNodeAdvEditEventArgs : EventArgs
    {
        public TreeNodeAdvEditEventArgs(TreeNodeAdv node, string label)
        {
            Node = node;
            Label = label;
        }

        public TreeNodeAdv Node { get; private set; }

        /// <summary>The text entered.</summary>
        public string Label { get; private set; }
    }

    public delegate void TreeNodeAdvEditEventHandler(object sender, TreeNodeAdvEditEventArgs e);

    public class TreeNodeAdvCancelableEditEventArgs : CancelEventArgs
    {
        public TreeNodeAdvCancelableEditEventArgs(TreeNodeAdv node, string label)
        {
            Node = node;
            Label = label;
        }

        public TreeNodeAdv Node { get; private set; }

        /// <summary>The text entered.</summary>
        public string Label { get; private set; }

        /// <summary>With Cancel: whether editing goes on (else it ends, the text not taken).</summary>
        public bool ContinueEditing { get; set; } = true;
    }

    public delegate void TreeNodeAdvCancelableEditEventHandler(object sender, TreeNodeAdvCancelableEditEventArgs e);
}
