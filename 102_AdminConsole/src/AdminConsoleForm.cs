/*
 * Runs the administration console window: a tree of plug-ins on the left and the editor of the
 * selected plug-in on the right. Plug-in roots are made from the configured list, and their
 * plug-ins become the top-level nodes. A node whose plug-in may have sub plug-ins gets a
 * placeholder child, which is replaced by the real children when the node is first expanded or
 * reached by a path. Selecting a node first asks the active plug-in to deactivate, which may
 * cancel the selection, and then activates the new one and shows its edit control. The tree
 * events, key forwarding, help and closing all read m_ActivePlugin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.AdminConsole.Model;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole
{
    /// <summary>
    /// The admin console's window: the tree of the plug-ins (the root plug-ins of each plug-in
    /// AdminConsolePlugins.xml lists, their sub plug-ins below them, read when a node is first
    /// expanded, in the plug-ins' sort order) and the editor of the selected one beside it. Leaving
    /// a plug-in asks it to deactivate (it may keep the selection where changes are unsaved).
    /// </summary>
    public class AdminConsoleForm : Form, IAdminConsole
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(AdminConsoleForm));

        /// <summary>The child node of a node whose sub plug-ins are not read yet.</summary>
        private const string NotLoadedNodeKey = "\u0001not loaded";

        private readonly TreeView m_Tree;
        private readonly Panel m_EditorPanel;
        private readonly ToolStripStatusLabel m_StatusText;
        private readonly ToolStripStatusLabel m_UserInfoText;
        private readonly ImageList m_Images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
        /// <summary>
        /// Maps each Image object to its index in m_Images, so an image used by many plug-ins is
        /// added only once.
        /// </summary>
        private readonly Dictionary<Image, int> m_ImageIndexes = new Dictionary<Image, int>();
        private readonly List<IAdminConsolePluginRoot> m_PluginRoots = new List<IAdminConsolePluginRoot>();
        private readonly HelpManager m_HelpManager = new HelpManager();
        /// <summary>
        /// The plug-in whose editor is shown; null when none is.
        /// </summary>
        private IAdminConsolePlugin m_ActivePlugin;
        /// <summary>
        /// True while ActivatePlugin runs, so a selection change made during it does not ask a
        /// plug-in to deactivate again.
        /// </summary>
        private bool m_Activating;

        public AdminConsoleForm()
        {
            Text = "Administration Console";
            Size = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;
            // KeyPreview lets the form see keys before the focused control, so OnKeyDown, OnKeyUp
            // and OnKeyPress can pass them on to the active plug-in.
            KeyPreview = true;

            // Sized before the splitter is placed (a splitter beyond the default size would be held back).
            var split = new SplitContainer { Size = new Size(1000, 650), SplitterDistance = 260, FixedPanel = FixedPanel.Panel1, Dock = DockStyle.Fill };
            m_Tree = new TreeView
            {
                Dock = DockStyle.Fill,
                HideSelection = false,
                ImageList = m_Images,
                ShowRootLines = true,
            };
            m_Tree.BeforeExpand += OnTreeBeforeExpand;
            m_Tree.BeforeSelect += OnTreeBeforeSelect;
            m_Tree.AfterSelect += OnTreeAfterSelect;
            split.Panel1.Controls.Add(m_Tree);

            m_EditorPanel = new Panel { Dock = DockStyle.Fill };
            split.Panel2.Controls.Add(m_EditorPanel);

            var status = new StatusStrip();
            m_StatusText = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            m_UserInfoText = new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleRight };
            status.Items.Add(m_StatusText);
            status.Items.Add(m_UserInfoText);

            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (sender, e) => Close()));
            var help = new ToolStripMenuItem("&Help");
            help.DropDownItems.Add(new ToolStripMenuItem("&Help", null, (sender, e) => ShowHelp()) { ShortcutKeys = Keys.F1 });
            menu.Items.Add(file);
            menu.Items.Add(help);
            MainMenuStrip = menu;

            Controls.Add(split);
            Controls.Add(status);
            Controls.Add(menu);

            // The user name is shown only when someone is logged on.
            if (LogonData.IsLoggedOn && LogonData.LoggedOnUser != null)
            {
                StatusBarUserInfoText = LogonData.LoggedOnUser.Name;
            }
            // The window registers itself for the console commands here and unregisters in
            // OnFormClosed.
            AdminConsoleCommands.Register(this);
        }

        /// <summary>The tree of the plug-ins (the program's tests select its nodes as a user does).</summary>
        public TreeView PluginTree
        {
            get { return m_Tree; }
        }

        /// <summary>The panel the selected plug-in's editor is shown in.</summary>
        public Control EditorPanel
        {
            get { return m_EditorPanel; }
        }

        /// <summary>
        /// Makes the plug-ins AdminConsolePlugins.xml lists and shows their root plug-ins. A
        /// plug-in that cannot be made is reported and left out.
        /// </summary>
        public void LoadPlugins()
        {
            // A plug-in that throws while being made is logged and reported, and the loop goes on;
            // one that is made but is no plug-in root is only logged as a warning.
            foreach (AdminConsolePluginClassInfo info in AdminConsolePlugins.AdminModuleList)
            {
                IAdminConsolePluginRoot root;
                try
                {
                    root = info.CreateInstance() as IAdminConsolePluginRoot;
                }
                catch (Exception ex)
                {
                    s_Log.Error("The admin console plug-in " + info.Id + " could not be made", ex);
                    ChromeleonExceptionHandler.ReportError(ex, this);
                    continue;
                }
                if (root == null)
                {
                    s_Log.Warn("The admin console plug-in " + info.Id + " (" + info.Class + ") is no plug-in root");
                    continue;
                }
                AddPluginRoot(root);
            }
        }

        /// <summary>Shows the root plug-ins of a plug-in, again whenever they change.</summary>
        public void AddPluginRoot(IAdminConsolePluginRoot root)
        {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            // The root is listed before the first sync because ShowRootPlugins reads every root in
            // m_PluginRoots; a change event from any root rebuilds the whole top level.
            m_PluginRoots.Add(root);
            root.RootPluginsChanged += (sender, e) => ShowRootPlugins();
            ShowRootPlugins();
        }

        #region IAdminConsole

        /// <summary>
        /// Selects a plug-in's node (its path's nodes read as needed) and shows its editor; the
        /// editor is loaded at once whether or not the caller allows a delay.
        /// </summary>
        public bool SelectPlugin(bool delayLoadEditor, params IAdminConsolePlugin[] pluginPath)
        {
            // Nodes on the path that are not read yet are read on the way, since loadChildren is
            // true.
            TreeNode node = FindNode(pluginPath, true);
            if (node == null)
                return false;
            // The parent is expanded so that the selected node is visible.
            if (node.Parent != null)
                node.Parent.Expand();
            if (m_Tree.SelectedNode == node)
            {
                return true;
            }
            // Setting SelectedNode raises BeforeSelect, where the active plug-in may refuse to
            // deactivate and cancel the change; the old node then stays selected and the result is
            // false.
            m_Tree.SelectedNode = node;
            return m_Tree.SelectedNode == node;
        }

        public void ExpandPlugin(params IAdminConsolePlugin[] pluginPath)
        {
            TreeNode node = FindNode(pluginPath, true);
            if (node != null)
                node.Expand();
        }

        public HelpManager HelpManager
        {
            get { return m_HelpManager; }
        }

        public void ResynchronizePluginChildren(IAdminConsolePlugin plugin)
        {
            // With false, unread nodes are not read here, so a path through an unread node gives
            // null.
            TreeNode node = FindNode(plugin.GetPluginPath(), false);
            // A node whose children were never read is left alone; its first expansion reads the
            // current sub plug-ins anyway.
            if (node == null || IsNotLoaded(node))
                return;
            // A plug-in that may no longer have sub plug-ins passes null, which removes all of the
            // node's children.
            SynchronizeNodes(node.Nodes, plugin, plugin.MayHaveSubPlugins ? plugin.SubPlugins : null);
        }

        public IAdminConsolePlugin ActivePlugin
        {
            get { return m_ActivePlugin; }
            set
            {
                // Null clears the tree's selection and the editor. Any other plug-in is selected
                // through its path as SelectPlugin does, so the plug-in left is asked to
                // deactivate just as on a click.
                if (value == null)
                {
                    m_Tree.SelectedNode = null;
                    ActivatePlugin(null);
                }
                else
                {
                    SelectPlugin(false, value.GetPluginPath());
                }
            }
        }

        public void ShowEditorView(Control view)
        {
            // A view that is already the only control on the panel is left as it is, with no
            // re-docking or relayout.
            if (view != null && m_EditorPanel.Controls.Count == 1 && m_EditorPanel.Controls[0] == view)
                return;
            // Layout is suspended while the old editor goes and the new one comes, and it is
            // resumed in finally even if adding throws.
            m_EditorPanel.SuspendLayout();
            try
            {
                // The editors belong to their plug-ins: they are taken off the panel, not disposed.
                m_EditorPanel.Controls.Clear();
                if (view != null)
                {
                    view.Dock = DockStyle.Fill;
                    m_EditorPanel.Controls.Add(view);
                }
            }
            finally
            {
                m_EditorPanel.ResumeLayout();
            }
        }

        public string StatusBarText
        {
            get { return m_StatusText.Text; }
            set { m_StatusText.Text = value; }
        }

        public string StatusBarUserInfoText
        {
            get { return m_UserInfoText.Text; }
            set { m_UserInfoText.Text = value; }
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Unsaved changes of the shown editor are saved, reverted or keep the window open.
            if (!e.Cancel && m_ActivePlugin != null && !m_ActivePlugin.OnDeactivate())
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Undoes the registration made in the constructor.
            AdminConsoleCommands.Register(null);
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The editor shown belongs to its plug-in (user, role and access group nodes share one each): it is taken
            // off the panel, not disposed with the window.
            if (disposing)
                m_EditorPanel.Controls.Clear();
            base.Dispose(disposing);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Only keys that the form's own handlers left unhandled go to the active plug-in.
            if (m_ActivePlugin != null && !e.Handled)
                m_ActivePlugin.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (m_ActivePlugin != null && !e.Handled)
                m_ActivePlugin.OnKeyUp(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (m_ActivePlugin != null && !e.Handled)
                m_ActivePlugin.OnKeyPress(e);
        }

        private void ShowHelp()
        {
            // F1 opens help on the active plug-in's topic, or on no topic when no plug-in is
            // active.
            HelpTopicId topic = m_ActivePlugin != null ? m_ActivePlugin.HelpTopic : HelpTopicId.None;
            this.ShowHelp(this, topic);
        }

        private void ShowRootPlugins()
        {
            // A root whose RootPlugins is null adds nothing; the plug-ins of all roots together
            // form the top level.
            IEnumerable<IAdminConsolePlugin> roots = m_PluginRoots.SelectMany(root => root.RootPlugins ?? Enumerable.Empty<IAdminConsolePlugin>());
            SynchronizeNodes(m_Tree.Nodes, null, roots);
        }

        /// <summary>
        /// Makes the nodes show the plug-ins (in their sort order): nodes of plug-ins still there
        /// are kept with their expansion, the others removed, new ones added.
        /// </summary>
        private void SynchronizeNodes(TreeNodeCollection nodes, IAdminConsolePlugin parent, IEnumerable<IAdminConsolePlugin> plugins)
        {
            // Null plug-ins are dropped and the rest are sorted by AdminConsoleSortOrder; a null
            // or empty list removes every node.
            List<IAdminConsolePlugin> sorted = (plugins ?? Enumerable.Empty<IAdminConsolePlugin>()).Where(plugin => plugin != null).ToList();
            sorted.Sort(new AdminConsoleSortOrder());

            m_Tree.BeginUpdate();
            try
            {
                // Existing nodes are keyed by their plug-in object so they can be reused with
                // their children. Example: with nodes [C, X, A] and sorted [A, B, C], X is
                // removed; A is taken out and put at 0, giving [A, C]; B is made and put at 1; C
                // is taken out and put back at 2, giving [A, B, C].
                var existing = nodes.Cast<TreeNode>().Where(node => node.Tag is IAdminConsolePlugin).ToDictionary(node => (IAdminConsolePlugin)node.Tag);
                foreach (TreeNode node in nodes.Cast<TreeNode>().ToList())
                {
                    var plugin = node.Tag as IAdminConsolePlugin;
                    if (plugin == null || !sorted.Contains(plugin))
                    {
                        // Removing the node of the active plug-in first deactivates that plug-in
                        // and clears the editor.
                        if (plugin != null && plugin == m_ActivePlugin)
                        {
                            ActivatePlugin(null);
                        }
                        node.Remove();
                    }
                }

                for (int index = 0; index < sorted.Count; index++)
                {
                    IAdminConsolePlugin plugin = sorted[index];
                    // Each plug-in's Parent is set to the plug-in that owns this collection, which
                    // is null at the top level.
                    if (plugin.Parent != parent)
                    {
                        plugin.Parent = parent;
                    }
                    TreeNode node;
                    if (!existing.TryGetValue(plugin, out node))
                    {
                        node = CreateNode(plugin);
                    }
                    else
                    {
                        // A reused node gets the plug-in's current name and image; it is removed
                        // and reinserted to move it to its sorted place.
                        node.Text = plugin.Name;
                        node.ImageIndex = node.SelectedImageIndex = ImageIndex(plugin.Image);
                        node.Remove();
                    }
                    nodes.Insert(index, node);
                }
            }
            finally
            {
                m_Tree.EndUpdate();
            }
        }

        private TreeNode CreateNode(IAdminConsolePlugin plugin)
        {
            int image = ImageIndex(plugin.Image);
            var node = new TreeNode(plugin.Name, image, image) { Tag = plugin };
            if (plugin.MayHaveSubPlugins)
            {
                // The placeholder child makes the node expandable before its sub plug-ins are
                // read; IsNotLoaded recognizes it by its name.
                node.Nodes.Add(new TreeNode { Name = NotLoadedNodeKey });
            }
            return node;
        }

        private int ImageIndex(Image image)
        {
            // -1 means no image. Example: the first new Image gets 0 and the next new one gets 1;
            // the first one again gives 0 without being added a second time.
            if (image == null)
                return -1;
            int index;
            if (!m_ImageIndexes.TryGetValue(image, out index))
            {
                m_Images.Images.Add(image);
                index = m_Images.Images.Count - 1;
                m_ImageIndexes[image] = index;
            }
            return index;
        }

        private static bool IsNotLoaded(TreeNode node)
        {
            // Only a node whose single child is the placeholder counts as unread; a node with no
            // children, or with its sub plug-ins read, counts as loaded.
            return node.Nodes.Count == 1 && node.Nodes[0].Name == NotLoadedNodeKey;
        }

        /// <summary>Reads the sub plug-ins of a node's plug-in the first time it is needed.</summary>
        private void LoadChildren(TreeNode node)
        {
            if (!IsNotLoaded(node))
                return;
            var plugin = (IAdminConsolePlugin)node.Tag;
            // The placeholder is removed before syncing, so SynchronizeNodes starts from an empty
            // collection. If reading the sub plug-ins throws, the node stays without children and
            // is not read again.
            node.Nodes.Clear();
            try
            {
                SynchronizeNodes(node.Nodes, plugin, plugin.SubPlugins);
            }
            catch (Exception ex)
            {
                // The plug-in may handle its own error; otherwise the error is reported.
                if (!plugin.HandleError(ex))
                    ChromeleonExceptionHandler.ReportError(ex, this);
            }
        }

        private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // The children are read before the expansion, so the node opens onto its real
            // children.
            LoadChildren(e.Node);
        }

        /// <summary>The node of a plug-in path (root first); null where the path leads nowhere.</summary>
        private TreeNode FindNode(IAdminConsolePlugin[] pluginPath, bool loadChildren)
        {
            if (pluginPath == null || pluginPath.Length == 0)
                return null;
            TreeNodeCollection nodes = m_Tree.Nodes;
            TreeNode found = null;
            foreach (IAdminConsolePlugin plugin in pluginPath)
            {
                // From the second path element on, the search goes one level down into the
                // previous node's children, reading them first where needed; without loading, an
                // unread node ends the search with null. Example: path [A, B] finds A among the
                // top nodes, reads A's sub plug-ins if it still has the placeholder, then finds B
                // among them.
                if (found != null)
                {
                    if (IsNotLoaded(found))
                    {
                        if (!loadChildren)
                            return null;
                        LoadChildren(found);
                    }
                    nodes = found.Nodes;
                }
                // Nodes are matched by plug-in reference.
                found = nodes.Cast<TreeNode>().FirstOrDefault(node => node.Tag == plugin);
                if (found == null)
                    return null;
            }
            return found;
        }

        private void OnTreeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Nothing is asked while ActivatePlugin runs, when no plug-in is active, or when the
            // active plug-in's own node is selected again.
            if (m_Activating || m_ActivePlugin == null || (e.Node != null && e.Node.Tag == m_ActivePlugin))
                return;
            // The editor left may keep the selection (unsaved changes the user does not give up).
            if (!m_ActivePlugin.OnDeactivate())
            {
                e.Cancel = true;
                return;
            }
            // Cleared here so that the following ActivatePlugin does not ask the same plug-in to
            // deactivate a second time.
            m_ActivePlugin = null;
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            ActivatePlugin(e.Node == null ? null : e.Node.Tag as IAdminConsolePlugin);
        }

        private void ActivatePlugin(IAdminConsolePlugin plugin)
        {
            if (plugin == m_ActivePlugin)
                return;
            m_Activating = true;
            try
            {
                if (m_ActivePlugin != null)
                {
                    m_ActivePlugin.OnDeactivate();
                }
                // The new plug-in is recorded before its editor is shown, so key forwarding and
                // help already use it.
                m_ActivePlugin = plugin;
                if (plugin == null)
                {
                    ShowEditorView(null);
                    return;
                }
                try
                {
                    // An error while showing or activating the editor leaves the plug-in active;
                    // the plug-in may handle the error itself, otherwise it is reported.
                    ShowEditorView(plugin.EditControl);
                    plugin.OnActivate();
                }
                catch (Exception ex)
                {
                    if (!plugin.HandleError(ex))
                        ChromeleonExceptionHandler.ReportError(ex, this);
                }
            }
            finally
            {
                m_Activating = false;
            }
        }
    }
}
