/*
 * Hosts the import list: a tree of files, folders and groups in the first split panel, and a
 * property grid in the second that shows settings of the selected nodes. Initialize must run
 * first, since it stores the plugins and builds the extension-to-plugin table that adding files
 * and judging file drags both read. Files arrive through the toolbar dialogs or by dropping them
 * from outside; AddFiles sorts them per plugin and turns them into file nodes or, for multi-file
 * plugins, into group nodes. Nodes already in the tree are rearranged by drag and drop, where the
 * drag-over checks and the drop handler share the highlight tracker's drop position. Most changes
 * end in UpdateControl, which resets labels and toolbar buttons from the current tree and
 * selection.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Drawing;

using System.IO;

using System.Linq;

using System.Reflection;

using System.Text;

using System.Windows.Forms;



using Syncfusion.Collections;

using Syncfusion.Windows.Forms.Tools;



using Brimerel.DataImport.Utilities;

using Brimerel.DataImport.Utilities.Properties;

using Brimerel.DataImporter.Properties;



using DataFormats = System.Windows.Forms.DataFormats;

using Keys = System.Windows.Forms.Keys;

using Resources = Brimerel.DataImporter.Properties.Resources;



namespace Brimerel.DataImporter.ImportUI

{

    /// <summary>

    /// <see cref="UserControl"/> to handle the drag-and-drop logic of the import tool.

    /// </summary>

    internal class ImporterControl : UserControl

    {

        #region Fields



        /// <summary>

        /// The tracker for tree view node drag highlighting.

        /// </summary>

        private readonly TreeViewAdvDragHighlightTracker m_Tracker;



        /// <summary>

        /// The default destination to import files to.

        /// </summary>

        private Uri m_DefaultDestination;



        /// <summary>

        /// Represents all known extensions.

        /// </summary>

        private IDictionary<string, IList<IImportPluginInfo>> m_PluginExtensions;



        /// <summary>

        /// Gets the plugins for import.

        /// </summary>

        private IImportPluginInfo[] m_Plugins;



        #endregion



        #region ctor



        /// <summary>

        /// Creates a new instance of the <see cref="ImporterControl"/> class.

        /// </summary>

        public ImporterControl()

        {

            // Designer setup must run first, as every step below uses the controls it creates.
            InitializeComponent();



            // set provider that allows to show dialogs

            // from within the PropertyGrid control

            foreach (Control control in propertyGrid.Controls)

            {

                // The internal view type is not public, so it is matched by its full name,
                // ignoring case, and its private field is reached by reflection.
                if (string.Compare(

                        control.GetType().FullName,

                        "System.Windows.Forms.PropertyGridInternal.PropertyGridView",

                        true,

                        global::System.Globalization.CultureInfo.InvariantCulture) == 0)

                {

                    FieldInfo info = control.GetType().GetField(

                        "serviceProvider",

                        BindingFlags.Instance | BindingFlags.NonPublic);                    

                    // If the framework has no such field, the lookup yields null and the grid
                    // keeps its own provider; no error is raised.
                    if (info != null)

                    {

                        info.SetValue(control, new PropertyGridServiceProvider(propertyGrid));

                    }

                }

            }



            // Starts in the empty state; UpdateControl hides this hint once nodes exist.
            labelInfo.Text = Resources.NoFilesSelected;



            // The tracker owns drag highlighting for this tree; its DropPosition is later read by
            // the drop checks, so it must be fed the current target before those checks run.
            m_Tracker = new TreeViewAdvDragHighlightTracker(treeViewItems);

            treeViewItems.StateImageList = ImportControlImageList.Instance;



            // Until something is selected, the grid shows only properties tagged with the import
            // category; TreeViewItemsAfterSelect replaces this filter with a display-mode filter.
            propertyGrid.BrowsableAttributes = new AttributeCollection(

                new LocalizableCategoryAttribute("CategoryImport", "Import Settings"));



            // setup the width of the first splitter panel

            splitContainer.SplitterDistance = Width / 3;

        }



        #endregion



        #region Properties



        /// <summary>

        /// Gets whether any import items were added.

        /// </summary>

        public bool ItemsAdded

        {

            get

            {

                // Counts only root nodes; children inside groups do not change the result.
                return (treeViewItems.Nodes.Count > 0);

            }

        }



        /// <summary>

        /// Allows to overview the content.

        /// </summary>

        /// <remarks>

        /// We only handle <see cref="ImportFormKeyedTreeNodeAdv"/> nodes here!

        /// </remarks>

        public IEnumerable<ImportFormKeyedTreeNodeAdv> Nodes

        {

            get

            {

                // Lazy query over the root nodes: roots of other types are skipped, and each
                // enumeration reflects the tree as it is at that moment.
                return from node in treeViewItems.Nodes.Cast<TreeNodeAdv>()

                       select new { node } into a

                       let casted = a.node as ImportFormKeyedTreeNodeAdv

                       where casted != null

                       select casted;

            }

        }



        #endregion



        #region functions



        /// <summary>

        /// Programmatically set up nodes.

        /// </summary>

        /// <param name="nodes">A <see cref="TreeNodeAdv"/> array.</param>

        internal void SetNodes(TreeNodeAdv[] nodes)

        {

            // Nodes are added as roots without being expanded, unlike AddNode; the control state
            // is refreshed once for the whole batch.
            treeViewItems.Nodes.AddRange(nodes);

            UpdateControl();

        }



        /// <summary>

        /// Initializes the control to import the given files to the given destination.

        /// </summary>

        /// <param name="plugins">The import plugins to use for import.</param>

        /// <param name="defaultDestination">The default destination to import to.</param>

        public void Initialize(IEnumerable<IImportPluginInfo> plugins, Uri defaultDestination)

        {

            // The plugins are copied to an array, so later reads, such as building the file dialog
            // filter, see a fixed set.
            m_Plugins = plugins.ToArray();

            m_DefaultDestination = defaultDestination;

            // The table is rebuilt from scratch, so calling Initialize again drops the mapping of
            // an earlier call.
            m_PluginExtensions = new Dictionary<string, IList<IImportPluginInfo>>();



            // Create a dictionary where the extension

            // is the key and the value is a list of all

            // plugins supporting this extension.

            foreach (IImportPluginInfo plugin in m_Plugins)

            {

                // extensions are case insensitive

                foreach (string extension in plugin.Extensions)

                {

                    // Keys are upper-cased; GetExtension builds lookup keys as an asterisk plus
                    // the upper-cased extension, so a file only matches when the plugin lists its
                    // extension in that form, for example "*.csv" becomes "*.CSV".
                    string key = extension.ToUpperInvariant();

                    IList<IImportPluginInfo> pluginList;

                    if (!m_PluginExtensions.TryGetValue(key, out pluginList))

                    {

                        pluginList = new List<IImportPluginInfo>();

                        m_PluginExtensions[key] = pluginList;

                    }

                    // A plugin listing the same extension twice, such as "*.dat" and "*.DAT",
                    // appears only once under that key.
                    if (!pluginList.Contains(plugin))

                    {

                        pluginList.Add(plugin);

                    }

                }

            }

            // Refreshes labels and buttons, which matters when nodes were already added through
            // SetNodes.
            UpdateControl();

        }



        /// <summary>

        /// Add a folder to import.

        /// </summary>

        private void FolderToolStripMenuItemClick(object sender, EventArgs e)

        {

            using (FolderBrowserDialog fbd = new FolderBrowserDialog())

            {

                // The remembered folder is preselected only while it still exists; otherwise the
                // dialog opens at its own default.
                if (!string.IsNullOrEmpty(Settings.Default.LastOpenedFolder) &&

                    Directory.Exists(Settings.Default.LastOpenedFolder))

                {

                    fbd.SelectedPath = Settings.Default.LastOpenedFolder;

                }

                fbd.ShowNewFolderButton = false;

                fbd.Description = Resources.Select_the_folder_to_add;

                DialogResult result = fbd.ShowDialog(this);

                if (result == DialogResult.OK)

                {

                    string path = fbd.SelectedPath;

                    // The chosen folder is saved to the user settings right away, so the next
                    // folder dialog starts there.
                    Settings.Default.LastOpenedFolder = path;

                    Settings.Default.Save();

                    DirectoryInfo folder = new DirectoryInfo(path);

                    // Folders get no plugin (null); the node is created against the default
                    // destination.
                    FolderNode node = new FolderNode(folder, m_DefaultDestination, null);

                    AddNode(node);

                }

            }

        }



        /// <summary>

        /// Add a file to import.

        /// </summary>

        private void FileToolStripMenuItemClick(object sender, EventArgs e)

        {

            using (OpenFileDialog ofd = new OpenFileDialog())

            {

                ofd.Multiselect = true;

                ofd.Title = Resources.Select_the_files_to_add;

                // The filter is built from all initialized plugins, so Initialize must have run;
                // selected files still pass through the extension table in AddFiles.
                ofd.Filter = ImportHelper.CreateFilter(m_Plugins, true);

                DialogResult result = ofd.ShowDialog(this);

                if (result == DialogResult.OK)

                {

                    string[] files = ofd.FileNames;

                    AddFiles(files);

                }

            }

        }



        /// <summary>

        /// Handler for removal of nodes.

        /// </summary>

        private void ToolStripButtonRemoveClick(object sender, EventArgs e)

        {

            // Removal acts on the current selection; with nothing selected the button is already
            // disabled by UpdateControl.
            if (treeViewItems.SelectedNodes != null)

            {

                RemoveNode(treeViewItems.SelectedNodes);

            }

        }



        private void RemoveNode(SelectedNodesCollection nodes)

        {

            // The selection is copied first, so the loop does not walk the live selection while
            // removing nodes changes it.
            object[] nodeArray = nodes.ToArray();

            foreach (TreeNodeAdv node in nodeArray)

            {

                node.Remove();

            }

            UpdateControl();

        }



        /// <summary>

        /// Adds a new node to the internal <see cref="TreeView"/>.

        /// </summary>

        /// <param name="node">A <see cref="TreeNodeAdv"/>.</param>

        internal void AddNode(TreeNodeAdv node)

        {

            // New nodes always go to the root level and are expanded so group children are visible
            // right away.
            treeViewItems.Nodes.Add(node);

            node.Expand();

            UpdateControl();

        }



        private void UpdateControl()

        {

            // The hint label covers the empty tree and disappears as soon as one root node exists.
            labelInfo.Visible = !ItemsAdded;



            bool anySelected = treeViewItems.SelectedNodes.Count > 0;

            // The properties hint is visible only when there are items but none is selected; with
            // no items its text is empty.
            labelProperties.Text = ItemsAdded ? Resources.SelectItemForSettings : string.Empty;

            labelProperties.Visible = !anySelected;

            toolStripButtonRemove.Enabled = anySelected;



            TreeNodeAdv[] selectedNodes = treeViewItems.GetSelectedNodes().ToArray();

            // Move up/down applies only when every selected node is a GroupedFileNode; sorting
            // needs exactly one selected GroupNode. Example: selecting one GroupNode enables sort
            // and disables both move buttons.
            bool isOnlyFileNodeSelection = selectedNodes.Length > 0 && selectedNodes.All(n => n is GroupedFileNode);

            bool isOnlyGroupNodeSelection = selectedNodes.Length == 1 && selectedNodes[0] is GroupNode;



            sortByAcquisitionDatetimeToolStripMenuItem.Enabled = isOnlyGroupNodeSelection;

            if (isOnlyFileNodeSelection)

            {

                // The extension sets the enabled state of both move buttons from the selected
                // nodes.
                selectedNodes.SetUpDownControlsEnabled(moveUpToolStripMenuItem, moveDownToolStripMenuItem);

            }

            else

            {

                moveUpToolStripMenuItem.Enabled = false;

                moveDownToolStripMenuItem.Enabled = false;

            }

        }



        /// <summary>

        /// Occurs when the content of the collection changes.

        /// </summary>

        public event CollectionChangeEventHandler CollectionChanged

        {

            // Handlers are attached directly to the tree's root node collection, so this control
            // keeps no list of them.
            add { treeViewItems.Nodes.CollectionChanged += value; }

            remove { treeViewItems.Nodes.CollectionChanged -= value; }

        }



        /// <summary>

        /// Updates the <see cref="PropertyGrid"/>.

        /// </summary>

        private void TreeViewItemsAfterSelect(object sender, EventArgs e)

        {

            // The grid edits all selected nodes at once, showing the properties they share.
            object[] selectedObjects = treeViewItems.SelectedNodes.ToArray();

            propertyGrid.SelectedObjects = selectedObjects;



            // The display-mode filter always holds "Always", followed by each attribute string of
            // the selected file nodes' plugins, without duplicates. Example: plugins giving
            // ["A","B"] and ["B","C"] yield "Always,A,B,C".
            StringBuilder always = new StringBuilder("Always");



            List<string> attributeStringList = new List<string>();

            foreach (FileNode fileNode in selectedObjects.OfType<FileNode>())

            {

                // Attribute strings come from the plugin instance behind each file node; null or
                // empty lists add nothing.
                List<string> attributeStrings = fileNode.PluginWrapper.Plugin.Instance.AttributeStrings;

                if (attributeStrings != null && attributeStrings.Count > 0)

                {

                    foreach (string attribute in attributeStrings.Where(attrib => !attributeStringList.Contains(attrib)))

                    {

                        attributeStringList.Add(attribute);

                    }

                }

            }



            foreach (string attribute in attributeStringList)

            {

                always.AppendFormat(",{0}", attribute);

            }



            // Replaces the category filter set in the constructor, so after the first selection
            // properties are filtered by display mode instead.
            propertyGrid.BrowsableAttributes = new AttributeCollection(new DisplayModeAttribute(always.ToString()));

            propertyGrid.Refresh();



            // Selection changes the remove, sort and move buttons, so the control state is
            // refreshed last.
            UpdateControl();

        }



        /// <summary>

        /// Logic to check if an item can be dragged over.

        /// </summary>

        private void TreeViewItemsDragOver(object sender, DragEventArgs e)

        {

            // Starts from refusal, so data that is neither a file drop nor a node array is
            // rejected; files from outside are checked before node arrays.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))

            {

                OnFileDragOver(e);

            }

            else if (e.Data.GetDataPresent(typeof(TreeNodeAdv[])))

            {

                OnNodeDragOver(e);

            }

        }



        private void OnNodeDragOver(DragEventArgs e)

        {

            // Node drags can only move; copying is never offered here.
            e.Effect = CanMoveNodes(e) ? DragDropEffects.Move : DragDropEffects.None;

        }



        private bool CanMoveNodes(DragEventArgs e)

        {

            Point targetLocation;

            TreeNodeAdv target = GetTarget(e, out targetLocation);

            // The highlight is updated before any check, because VerifyNodeCombination reads the
            // tracker's DropPosition and needs it for this pointer position.
            m_Tracker.SetHighlightNode(target, targetLocation);



            // nodes are dragged around

            TreeNodeAdv[] dropNodes = e.Data.GetData(typeof(TreeNodeAdv[])) as TreeNodeAdv[];

            if (dropNodes == null || dropNodes.Length <= 0)

            {

                return false;

            }



            // various checks prior to allow changing the tree structure

            int typeCount = GetDropTypeCount(dropNodes);

            // All dragged nodes must share one runtime type; mixing, for example, a FileNode with
            // a GroupedFileNode gives a count of 2 and is refused.
            if (typeCount != 1)

            {

                return false;

            }



            // If dropNodes only contains file nodes it is possible to

            // use multiple different plugin instances, so new groups

            // that require a plugin can be created, but if specific

            // plugins are used (because nodes of different import plugins

            // would not work together/would not be logical) no check

            // is done here for what plugin is actually moved/added.

            ImportPluginWrapper[] plugins = GetDropPlugins(dropNodes);

            // Nodes without a plugin are ignored here, so a drag made only of such nodes yields
            // zero plugins and is refused, as are nodes from two different plugin wrappers.
            if (plugins.Length > 1 || plugins.Length == 0)

            {

                return false;

            }



            // without a target only grouped files may be dropped

            Type dropType = dropNodes[0].GetType();

            // Dropping on empty space is allowed only for grouped files, which OnNodeDragDrop then
            // moves out of their group to the root.
            if (target == null)

            {

                if (dropType == typeof(GroupedFileNode))

                {

                    return true;

                }

                return false;

            }



            ImportPluginWrapper dropPlugin = plugins[0];

            // A target without a plugin passes the plugin check; the node-type and drop-position
            // rules then decide.
            if (VerifyPluginsMatch(dropPlugin, target))

            {

                Type targetType = target.GetType();

                if (VerifyNodeCombination(dropType, targetType))

                {

                    return true;

                }

            }



            return false;

        }



        private int GetDropTypeCount(IEnumerable<TreeNodeAdv> dropNodes)

        {

            // Counts distinct runtime types, so a subclass counts separately from its base type.
            return (from node in dropNodes

                    select new { node } into n

                    let type = n.node.GetType()

                    select type).Distinct().Count();

        }



        private ImportPluginWrapper[] GetDropPlugins(IEnumerable<TreeNodeAdv> dropNodes)

        {

            // Distinct uses the wrapper's own equality; nodes that do not implement IHasPlugin
            // contribute nothing.
            return (from node in dropNodes

                    select new { node } into n

                    let plugin = n.node as IHasPlugin

                    where plugin != null

                    select plugin.PluginWrapper).Distinct().ToArray();

        }



        private bool VerifyPluginsMatch(ImportPluginWrapper dropPlugin, TreeNodeAdv targetNode)

        {

            IHasPlugin pluginNode = targetNode as IHasPlugin;

            // Compares with the wrapper's != operator; only a target that carries a different
            // plugin fails.
            if (pluginNode != null && pluginNode.PluginWrapper != dropPlugin)

            {

                return false;

            }

            return true;

        }



        private bool VerifyNodeCombination(Type dropType, Type targetType)

        {

            bool validCombination = false;



            // Read from the tracker, which CanMoveNodes updated just before calling this method.
            TreeViewDropPositions dropTargetPosition = m_Tracker.DropPosition;



            // Exact type comparisons: FileNode onto GroupNode or FileNode only when above the
            // node, FileNode onto GroupedFileNode when below or on it, and GroupedFileNode onto
            // any target at any position. Any other pair, including subclasses of these types, is
            // refused.
            if (dropType == typeof(FileNode) && targetType == typeof(GroupNode))

            {

                if (dropTargetPosition == TreeViewDropPositions.AboveNode)

                {

                    validCombination = true;

                }

            }

            else if (dropType == typeof(FileNode) && targetType == typeof(FileNode))

            {

                if (dropTargetPosition == TreeViewDropPositions.AboveNode)

                {

                    validCombination = true;

                }

            }

            else if (dropType == typeof(FileNode) && targetType == typeof(GroupedFileNode))

            {

                if (dropTargetPosition == TreeViewDropPositions.BelowNode ||

                    dropTargetPosition == TreeViewDropPositions.OnNode)

                {

                    validCombination = true;

                }

            }

            else if (dropType == typeof(GroupedFileNode))

            {

                return true;

            }



            return validCombination;

        }



        private void OnFileDragOver(DragEventArgs e)

        {

            // files are dragged onto control

            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];

            // With a null payload the effect stays None.
            if (files != null)

            {

                foreach (string fileName in files)

                {

                    // Paths that are not existing files, such as folders, are skipped, so folder
                    // drops are accepted and later handled by AddFiles.
                    if (File.Exists(fileName))

                    {

                        string extension = string.Format("*{0}", Path.GetExtension(fileName));

                        // One existing file with an unknown extension refuses the whole drop.
                        // Example: dropping a.csv and b.xyz is refused when only "*.CSV" is
                        // registered.
                        if (!m_PluginExtensions.Keys.Contains(extension, StringComparer.InvariantCultureIgnoreCase))

                        {

                            return;

                        }

                    }

                }

                // Reached when every existing file is known, including an empty list; files come
                // in as new nodes, so the effect is Copy.
                e.Effect = DragDropEffects.Copy;

            }

        }



        private string GetExtension(string path)

        {

            // Builds the lookup key used in AddFiles: "report.csv" gives "*.CSV".
            // Path.GetExtension returns null only for a null path, which maps to "*.*".
            string localExtension = Path.GetExtension(path);

            if (localExtension != null)

            {

                string normalizedExtension = localExtension.ToUpperInvariant();

                return string.Format("*{0}", normalizedExtension); // if not done the import dialog works case sensitive

            }

            return "*.*";

        }



        /// <summary>

        /// Handle dropping to tree view.

        /// </summary>

        private void TreeViewItemsDragDrop(object sender, DragEventArgs e)

        {

            // Same priority as drag-over: file drops first, then node arrays.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))

            {

                OnFileDragDrop(e);

            }

            else if (e.Data.GetDataPresent(typeof(TreeNodeAdv[])))

            {

                OnNodeDragDrop(e);

            }

            // The highlight is cleared after every drop, whichever branch ran.
            m_Tracker.ClearHighlightNode();

        }



        private void OnNodeDragDrop(DragEventArgs e)

        {

            TreeNodeAdv[] nodes = e.Data.GetData(typeof(TreeNodeAdv[])) as TreeNodeAdv[];

            if (nodes != null && nodes.Length > 0)

            {

                Point targetLocation;

                // The target is measured again from the drop point rather than taken from the last
                // drag-over.
                TreeNodeAdv target = GetTarget(e, out targetLocation);



                // Only the first node's type is checked; drag-over already required one type for
                // all.
                Type nodeType = nodes[0].GetType();

                // A FileNode dropped on empty space changes nothing.
                if (target == null)

                {

                    if (nodeType == typeof(GroupedFileNode))

                    {

                        GroupedFileNode[] groupedNodes = (from node in nodes

                                                          select new { node } into a

                                                          let grouped = a.node as GroupedFileNode

                                                          where grouped != null

                                                          select grouped).ToArray();

                        MoveFilesOutOfGroup(groupedNodes);

                        return;

                    }

                }

                else

                {

                    Type targetType = target.GetType();

                    if (nodeType == typeof(FileNode))

                    {

                        // Lazy query over the dragged array, so removing nodes from the tree while
                        // it is enumerated does not change its items.
                        IEnumerable<FileNode> fileNodes = (from node in nodes

                                                           select new { node } into a

                                                           let fileNode = a.node as FileNode

                                                           where fileNode != null

                                                           select fileNode);



                        // File nodes dropped on a group are appended to its end; on a grouped file
                        // they are inserted next to it; on another file they form a new group
                        // together with it.
                        if (targetType == typeof(GroupNode))

                        {

                            GroupNode groupNode = target as GroupNode;

                            DragFilesToGroup(groupNode, fileNodes);

                        }

                        else if (targetType == typeof(GroupedFileNode))

                        {

                            GroupedFileNode groupedFileNode = target as GroupedFileNode;

                            DragFilesToGroup(groupedFileNode, fileNodes);

                        }

                        else if (targetType == typeof(FileNode))

                        {

                            FileNode fileNode = target as FileNode;

                            CreateGroupFromFiles(fileNode, fileNodes);

                        }

                    }

                    else if (nodeType == typeof(GroupedFileNode))

                    {

                        GroupedFileNode[] groupedNodes = (from node in nodes

                                                          select new { node } into a

                                                          let grouped = a.node as GroupedFileNode

                                                          where grouped != null

                                                          select grouped).ToArray();



                        // Grouped files dropped on a grouped file move to that file's group at its
                        // position; on a group node only with OnNode, where they go to the top at
                        // index 0; anywhere else they leave their group as root file nodes.
                        if (targetType == typeof(GroupedFileNode))

                        {

                            GroupedFileNode groupedFileNode = target as GroupedFileNode;

                            MoveFilesInGroup(groupedFileNode, groupedNodes);

                        }

                        else if (targetType == typeof(GroupNode) &&

                                 m_Tracker.DropPosition == TreeViewDropPositions.OnNode)

                        {

                            GroupNode groupNode = target as GroupNode;

                            MoveFilesInGroup(groupNode, groupedNodes);

                        }

                        else

                        {

                            MoveFilesOutOfGroup(groupedNodes);

                        }

                    }

                }

            }

        }



        private void CreateGroupFromFiles(FileNode fileNode, IEnumerable<FileNode> fileNodes)

        {

            // Union also drops the target if it was among the dragged nodes, so it is not counted
            // twice.
            FileNode[] actualFileNodes = fileNodes.Union(new[] { fileNode }).ToArray();

            // Example: three files with two distinct destinations give a count of 2, so the group
            // uses m_DefaultDestination.
            int destinationCount = actualFileNodes.Select(node => node.Destination).Distinct().Count();



            // only one plugin allowed

            int pluginCount = actualFileNodes.Select(node => node.PluginWrapper.Plugin).Distinct().Count();

            // With files from more than one plugin no group is created and the drop has no effect.
            if (pluginCount == 1)

            {

                // if there is more than one destination, use the default one in the group

                Uri destination = destinationCount == 1 ? actualFileNodes[0].Destination : m_DefaultDestination;

                IImportPluginInfo plugin = actualFileNodes[0].PluginWrapper.Plugin;

                // The new group gets the first free "SequenceNN" name and is added as a root node.
                GroupNode groupNode = GroupNode.FromFileNodes(destination, plugin, actualFileNodes, GetNewName());

                AddNode(groupNode);

            }

        }



        private void DragFilesToGroup(GroupedFileNode groupedFileNode, IEnumerable<FileNode> fileNodes)

        {

            GroupNode group = groupedFileNode.Group;

            // Insert position is the target's index, plus one when dropped on it. Example: a
            // target at index 2 gives 2 for BelowNode and 3 for OnNode.
            int index = groupedFileNode.Index;

            if (m_Tracker.DropPosition == TreeViewDropPositions.OnNode)

            {

                index++;

            }

            DragFilesToGroup(group, fileNodes, index);

        }



        private void MoveFilesOutOfGroup(IEnumerable<GroupedFileNode> groupedFileNodes)

        {

            foreach (GroupedFileNode gfn in groupedFileNodes)

            {

                // Each grouped file becomes a new root FileNode appended at the end, and the old
                // node is removed after the new one is added; UpdateControl is not called here.
                FileNode n = FileNode.FromGroupedFileNode(gfn);

                treeViewItems.Nodes.Add(n);

                gfn.Remove();

            }

        }



        private void MoveFilesInGroup(GroupedFileNode groupedFileNode, GroupedFileNode[] groupedFileNodes)

        {

            GroupNode group = groupedFileNode.Group;

            TreeViewDropPositions position = m_Tracker.DropPosition;

            // Same index rule as for dropping file nodes on a grouped file.
            int index = groupedFileNode.Index;

            if (position == TreeViewDropPositions.OnNode)

            {

                index++;

            }

            MoveFilesInGroup(group, groupedFileNodes, index);

        }



        private void MoveFilesInGroup(GroupNode group, GroupedFileNode[] groupedFileNodes, int index = 0)

        {

            List<TreeNodeAdv> newNodes = new List<TreeNodeAdv>();

            foreach (GroupedFileNode gfn in groupedFileNodes)

            {

                GroupedFileNode dup = GroupedFileNode.FromGroupedFileNode(gfn);

                // Copies are inserted before the originals are removed, so the index measured at
                // drop time still refers to the unchanged group. Example: children A,B,C with A
                // dropped on C gives index 3, so A,B,C,A, then removing the old A leaves B,C,A.
                group.Nodes.Insert(index++, dup);

                newNodes.Add(dup);

            }

            // The moved copies replace the old selection, so the same files can be dragged again
            // at once.
            treeViewItems.SelectedNodes.Clear();

            treeViewItems.SelectedNodes.AddRange(newNodes);

            foreach (GroupedFileNode gfn in groupedFileNodes)

            {

                gfn.Remove();

            }

        }



        private void DragFilesToGroup(GroupNode groupNode, IEnumerable<FileNode> fileNodes, int index = -1)

        {

            foreach (FileNode fileNode in fileNodes)

            {

                GroupedFileNode node = new GroupedFileNode(fileNode);

                // -1 appends to the end; any other index inserts the files one after another,
                // keeping their dragged order.
                if (index == -1)

                {

                    groupNode.Nodes.Add(node);

                }

                else

                {

                    groupNode.Nodes.Insert(index++, node);

                }

                // The root FileNode is removed after its grouped copy is placed.
                fileNode.Remove();

            }

        }



        private TreeNodeAdv GetTarget(DragEventArgs e, out Point clientPoint)

        {

            Point treeViewPoint = new Point(e.X, e.Y);

            // DragEventArgs coordinates are in screen space and are turned into tree client
            // coordinates; the point is also returned so the tracker can work out the drop
            // position.
            clientPoint = treeViewItems.PointToClient(treeViewPoint);

            // Returns null when the point is over empty tree space.
            TreeNodeAdv target = treeViewItems.PointToNode(clientPoint);

            return target;

        }



        private void OnFileDragDrop(DragEventArgs e)

        {

            // files are dragged onto control

            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];

            if (files != null)

            {

                AddFiles(files);

            }

        }



        /// <summary>

        /// Add files - use this method only if the match between plugins and files already exists!

        /// </summary>

        /// <param name="paths">An enumeration of absolute paths of files/folders to add.</param>

        internal void AddFiles(IEnumerable<string> paths)

        {

            // Paths are bucketed per plugin first, so each plugin gets all its files in one call,
            // which multi-file plugins need for grouping.
            IDictionary<IImportPluginInfo, IList<string>> validFiles =

                new Dictionary<IImportPluginInfo, IList<string>>();



            foreach (string path in paths)

            {

                // Folders are added as folder nodes directly and skip the extension lookup.
                if (Directory.Exists(path))

                {

                    AddFolder(new DirectoryInfo(path));

                    continue;

                }

                string extension = GetExtension(path);



                IList<IImportPluginInfo> plugins;

                // Files whose extension is unknown are skipped without notice; a file whose
                // extension maps to several plugins is added once for each.
                if (m_PluginExtensions.TryGetValue(extension, out plugins))

                {

                    foreach (IImportPluginInfo plugin in plugins)

                    {

                        IList<string> list;

                        if (!validFiles.TryGetValue(plugin, out list))

                        {

                            list = new List<string>();

                            validFiles[plugin] = list;

                        }

                        list.Add(path);

                    }

                }

            }



            foreach (KeyValuePair<IImportPluginInfo, IList<string>> kvp in validFiles)

            {

                IImportPluginInfo plugin = kvp.Key;

                IList<string> filesForPlugin = kvp.Value;

                AddFiles(plugin, filesForPlugin);

            }

        }



        private void AddFiles(IImportPluginInfo plugin, IEnumerable<string> fileNames)

        {

            // Paths are sorted with the default string comparer, so plugin input and single file
            // nodes follow that order.
            string[] filesArray = (from @file in fileNames

                                   orderby @file

                                   select @file).ToArray();



            // Check if the plugin supports multiple files being imported at once

            if (plugin.Instance.SupportsMultiFileImport && filesArray.Length > 1)

            {

                // the plugin supports multi file import,

                // so the plugin is asked for file combinations.

                IImportPlugin importPlugin = plugin.Instance;

                FileInfo[] files = (from @file in filesArray

                                    select new FileInfo(@file)).ToArray();



                // The plugin decides the grouping: each pair is a group name and its files, and
                // each pair becomes one group node.
                IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> preImport = importPlugin.PreImport(files);

                foreach (KeyValuePair<string, IEnumerable<FileInfo>> groupedFiles in preImport)

                {

                    IEnumerable<FileNode> fileNodes = from sortedFile in groupedFiles.Value

                                                      select new FileNode(sortedFile, m_DefaultDestination, plugin);

                    // A null name falls back to the next free generated name; because each group
                    // is added before the next name is chosen, generated names do not repeat
                    // within one call.
                    string newName = groupedFiles.Key ?? GetNewName();

                    GroupNode groupNode = GroupNode.FromFileNodes(m_DefaultDestination, plugin, fileNodes, newName);

                    AddNode(groupNode);

                }

            }

            else

            {

                // there are multiple files for a plugin which doesn't support multi-file import

                // so split the import into multiple single imports

                foreach (string file in filesArray)

                {

                    // A single file takes this branch even for a multi-file plugin and becomes a
                    // plain file node.
                    FileInfo fileInfo = new FileInfo(file);

                    AddFile(plugin, fileInfo);

                }

            }

        }



        private string GetNewName()

        {

            // Only root-level group names count as taken.
            string[] existingNames = (from node in treeViewItems.Nodes.Cast<TreeNodeAdv>()

                                      select new { node } into a

                                      let groupNode = a.node as GroupNode

                                      where groupNode != null

                                      select groupNode.Name).ToArray();



            int nameCounter = 1;

            while (true)

            {

                // Two-digit padding: 1 gives "Sequence01", 100 gives "Sequence100". Example: with
                // Sequence01 and Sequence03 present the result is Sequence02.
                string name = string.Format("Sequence{0:00}", nameCounter);

                if (!existingNames.Contains(name))

                {

                    return name;

                }

                nameCounter++;

            }

        }



        private void AddFile(IImportPluginInfo plugin, FileInfo fileInfo)

        {

            // A null plugin or file info adds nothing.
            if (plugin != null && fileInfo != null)

            {

                // The file's icon is registered before the node is created.
                ImportControlImageList.AddIcon(fileInfo.FullName);

                FileNode node = new FileNode(fileInfo, m_DefaultDestination, plugin);

                AddNode(node);

            }

        }



        private void AddFolder(DirectoryInfo folder)

        {

            FolderNode node = new FolderNode(folder, m_DefaultDestination, null);

            AddNode(node);

        }



        private void TreeViewItemsItemDrag(object sender, ItemDragEventArgs e)

        {

            // all selected nodes are dragged

            IEnumerable<ImportFormKeyedTreeNodeAdv> draggedNodes = treeViewItems.GetSelectedNodes().Cast<ImportFormKeyedTreeNodeAdv>();



            // drag and drop operations are performed only on ImportFormKeyedTreeNodeAdv

            bool isDraggable = draggedNodes.All(n => n.IsDraggable);

            // The cast above requires every selected node to be an ImportFormKeyedTreeNodeAdv, and
            // dragging starts only when each allows it; the item from the tree is the payload that
            // drag-over and drop read back as a TreeNodeAdv array.
            if (isDraggable)

            {

                DoDragDrop(e.Item, DragDropEffects.Move);

            }

        }



        /// <summary>

        /// Clears highlight when drag left the tree view.

        /// </summary>

        private void TreeViewItemsDragLeave(object sender, EventArgs e)

        {

            m_Tracker.ClearHighlightNode();

        }



        private void MoveUpToolStripMenuItemClick(object sender, EventArgs e)

        {

            IEnumerable<TreeNodeAdv> selectedNodes = treeViewItems.GetSelectedNodes();

            // Moves the selection one step; UpdateControl then re-evaluates whether the move
            // buttons stay enabled.
            selectedNodes.MoveUp(1u);

            UpdateControl();

        }



        private void MoveDownToolStripMenuItemClick(object sender, EventArgs e)

        {

            IEnumerable<TreeNodeAdv> selectedNodes = treeViewItems.GetSelectedNodes();

            selectedNodes.MoveDown(1u);

            UpdateControl();

        }



        private void SortByAcquisitionDatetimeToolStripMenuItemClick(object sender, EventArgs e)

        {

            SelectedNodesCollection selectedNodes = treeViewItems.SelectedNodes;

            // Acts only on a single selected GroupNode with a plugin, the same selection rule
            // under which UpdateControl enables the button.
            if (selectedNodes.Count == 1 && selectedNodes[0] is GroupNode)

            {

                GroupNode groupNode = selectedNodes[0] as GroupNode;

                ImportPluginWrapper pluginWrapper = groupNode.PluginWrapper;

                if (pluginWrapper != null && pluginWrapper.Plugin != null)

                {

                    IImportPluginInfo plugin = pluginWrapper.Plugin;

                    IImportPlugin importPlugin = plugin.Instance;

                    // Every child is cast to GroupedFileNode, so the group must hold only such
                    // nodes.
                    IEnumerable<FileInfo> fileList = from fileNode in groupNode.Nodes.Cast<GroupedFileNode>()

                                                     select fileNode.Source;

                    // Dates come from the group's plugin through its GetDateTime method.
                    FileInfo[] sortedFileList = fileList.SortByDate(importPlugin.GetDateTime).ToArray();



                    // prevent events while we manually add files

                    groupNode.DisableAutoRemoval();

                    // Clearing happens only between the disable and enable calls; the files are
                    // then re-added in sorted order through the group's own AddFile.
                    groupNode.Nodes.Clear();



                    // add all files again to correct the sort order by calling

                    // a specific internal method for this plugin

                    foreach (FileInfo sortedFile in sortedFileList)

                    {

                        groupNode.AddFile(sortedFile);

                    }



                    // enable removal of the file from the group if all nodes are removed again.

                    groupNode.EnableAutoRemoval();

                }

            }

        }



        /// <summary>

        /// If the users presses escape on the <see cref="ImporterControl"/> and the parent windows has a

        /// <see cref="Form.CancelButton"/> assigned, the cancel event is triggered, which should usually

        /// close the form.

        /// </summary>

        private void TreeViewItemsKeyDown(object sender, KeyEventArgs e)

        {

            // Escape is forwarded to the parent form's cancel button only when both exist.
            if (e.KeyCode == Keys.Escape &&

                ParentForm != null &&

                ParentForm.CancelButton != null)

            {

                ParentForm.CancelButton.PerformClick();

            }

        }



        #endregion



        #region IDisposable overrides



        /// <summary>

        /// Clean up any resources being used.

        /// </summary>

        /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>

        protected override void Dispose(bool disposing)

        {

            // components holds designer-created components that need disposal.
            if (disposing && (components != null))

            {

                components.Dispose();

            }

            base.Dispose(disposing);

        }

        #endregion



        #region Designer



        /// <summary>

        /// Required designer variable.

        /// </summary>

        private IContainer components;

        private SplitContainer splitContainer;

        private TreeViewAdv treeViewItems;

        /// <summary>
        /// Shows the selected nodes; its filter is set in the constructor and replaced on each
        /// selection.
        /// </summary>
        private PropertyGrid propertyGrid;

        /// <summary>
        /// Shown over the empty tree; it accepts drops and is wired to the same drag handlers, so
        /// dropping works while it covers the tree.
        /// </summary>
        private Label labelInfo;

        private ToolStrip toolStrip;

        private ToolStripButton fileToolStripMenuItem;

        private ToolStripButton folderToolStripMenuItem;

        private ToolStripButton toolStripButtonRemove;

        private ToolStripSeparator toolStripSeparator1;

        private ToolStripSeparator toolStripSeparator2;

        private ToolStripButton moveUpToolStripMenuItem;

        private ToolStripButton moveDownToolStripMenuItem;

        private Label labelProperties;

        /// <summary>
        /// Enabled only for a single selected GroupNode.
        /// </summary>
        private ToolStripButton sortByAcquisitionDatetimeToolStripMenuItem;



        /// <summary>

        /// Required method for Designer support - do not modify

        /// the contents of this method with the code editor.

        /// </summary>

        private void InitializeComponent()

        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImporterControl));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.labelInfo = new System.Windows.Forms.Label();
            this.treeViewItems = new Syncfusion.Windows.Forms.Tools.TreeViewAdv();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripButton();
            this.folderToolStripMenuItem = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripButton();
            this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripButton();
            this.sortByAcquisitionDatetimeToolStripMenuItem = new System.Windows.Forms.ToolStripButton();
            this.labelProperties = new System.Windows.Forms.Label();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeViewItems)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.labelInfo);
            this.splitContainer.Panel1.Controls.Add(this.treeViewItems);
            this.splitContainer.Panel1.Controls.Add(this.toolStrip);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.labelProperties);
            this.splitContainer.Panel2.Controls.Add(this.propertyGrid);
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.TabStop = false;
            // 
            // labelInfo
            // 
            this.labelInfo.AllowDrop = true;
            this.labelInfo.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreeViewItemsDragDrop);
            this.labelInfo.DragOver += new System.Windows.Forms.DragEventHandler(this.TreeViewItemsDragOver);
            // 
            // treeViewItems
            // 
            this.treeViewItems.AllowDrop = true;
            this.treeViewItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewItems.CanSelectDisabledNode = false;
            resources.ApplyResources(this.treeViewItems, "treeViewItems");
            this.treeViewItems.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
            // 
            // 
            // 
            this.treeViewItems.HelpTextControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewItems.HelpTextControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewItems.HelpTextControl.Location")));
            this.treeViewItems.HelpTextControl.Name = "helpText";
            this.treeViewItems.HelpTextControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewItems.HelpTextControl.Size")));
            this.treeViewItems.HelpTextControl.TabIndex = ((int)(resources.GetObject("treeViewItems.HelpTextControl.TabIndex")));
            this.treeViewItems.HelpTextControl.Text = resources.GetString("treeViewItems.HelpTextControl.Text");
            this.treeViewItems.HideSelection = false;
            this.treeViewItems.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.treeViewItems.Name = "treeViewItems";
            this.treeViewItems.Office2007ScrollBars = true;
            this.treeViewItems.SelectionMode = Syncfusion.Windows.Forms.Tools.TreeSelectionMode.MultiSelectSameLevel;
            this.treeViewItems.ShowFocusRect = true;
            this.treeViewItems.Style = Syncfusion.Windows.Forms.Tools.TreeStyle.Default;
            this.treeViewItems.ThemesEnabled = true;
            // 
            // 
            // 
            this.treeViewItems.ToolTipControl.BackColor = System.Drawing.SystemColors.Info;
            this.treeViewItems.ToolTipControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewItems.ToolTipControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewItems.ToolTipControl.Location")));
            this.treeViewItems.ToolTipControl.Name = "toolTip";
            this.treeViewItems.ToolTipControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewItems.ToolTipControl.Size")));
            this.treeViewItems.ToolTipControl.TabIndex = ((int)(resources.GetObject("treeViewItems.ToolTipControl.TabIndex")));
            this.treeViewItems.ToolTipControl.Text = resources.GetString("treeViewItems.ToolTipControl.Text");
            this.treeViewItems.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.TreeViewItemsItemDrag);
            this.treeViewItems.AfterSelect += new System.EventHandler(this.TreeViewItemsAfterSelect);
            this.treeViewItems.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreeViewItemsDragDrop);
            this.treeViewItems.DragOver += new System.Windows.Forms.DragEventHandler(this.TreeViewItemsDragOver);
            this.treeViewItems.DragLeave += new System.EventHandler(this.TreeViewItemsDragLeave);
            this.treeViewItems.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeViewItemsKeyDown);
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.folderToolStripMenuItem,
            this.toolStripSeparator1,
            this.toolStripButtonRemove,
            this.sortByAcquisitionDatetimeToolStripMenuItem,
            this.toolStripSeparator2,
            this.moveDownToolStripMenuItem,
            this.moveUpToolStripMenuItem});
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.TabStop = true;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fileToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.AddFile16;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.FileToolStripMenuItemClick);
            // 
            // folderToolStripMenuItem
            // 
            this.folderToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.folderToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.AddFolder16;
            this.folderToolStripMenuItem.Name = "folderToolStripMenuItem";
            resources.ApplyResources(this.folderToolStripMenuItem, "folderToolStripMenuItem");
            this.folderToolStripMenuItem.Click += new System.EventHandler(this.FolderToolStripMenuItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonRemove
            // 
            this.toolStripButtonRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemove.Image = global::Brimerel.DataImporter.Properties.Resources.Minus16;
            resources.ApplyResources(this.toolStripButtonRemove, "toolStripButtonRemove");
            this.toolStripButtonRemove.Name = "toolStripButtonRemove";
            this.toolStripButtonRemove.Click += new System.EventHandler(this.ToolStripButtonRemoveClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // moveUpToolStripMenuItem
            // 
            resources.ApplyResources(this.moveUpToolStripMenuItem, "moveUpToolStripMenuItem");
            this.moveUpToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Up16;
            this.moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.MoveUpToolStripMenuItemClick);
            this.moveUpToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.moveUpToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // moveDownToolStripMenuItem
            // 
            resources.ApplyResources(this.moveDownToolStripMenuItem, "moveDownToolStripMenuItem");
            this.moveDownToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Down16;
            this.moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.MoveDownToolStripMenuItemClick);
            this.moveDownToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.moveDownToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // sortByAcquisitionDatetimeToolStripMenuItem
            // 
            this.sortByAcquisitionDatetimeToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Sort16;
            this.sortByAcquisitionDatetimeToolStripMenuItem.Name = "sortByAcquisitionDatetimeToolStripMenuItem";
            resources.ApplyResources(this.sortByAcquisitionDatetimeToolStripMenuItem, "sortByAcquisitionDatetimeToolStripMenuItem");
            this.sortByAcquisitionDatetimeToolStripMenuItem.Click += new System.EventHandler(this.SortByAcquisitionDatetimeToolStripMenuItemClick);
            this.sortByAcquisitionDatetimeToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.sortByAcquisitionDatetimeToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // labelProperties
            // 
            this.labelProperties.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.labelProperties, "labelProperties");
            this.labelProperties.Name = "labelProperties";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.ToolbarVisible = false;
            // 
            // ImporterControl
            // 
            this.Controls.Add(this.splitContainer);
            this.Name = "ImporterControl";
            resources.ApplyResources(this, "$this");
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeViewItems)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }



        #endregion

    }

}
