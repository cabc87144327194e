/*
 * Shows the items listed in a backup's header XML as a checkable tree and turns the user's
 * selection into restore items and exclude lists. LoadTreeFromXml clears the shared state, works
 * out how many leading Url segments the top-level items share, and builds folder nodes for them.
 * CreateTreeNode then sends each XML element to a loader chosen by its ItemType. Generic items get
 * a placeholder child and load their real children on first expand. External spectral libraries
 * and linked objects are gathered into lists and appended under header nodes, and their Url
 * dictionaries keep library check states in step across the tree. ReaderManager must be set before
 * any loading, and AddAllRestoreItems and AddExternalLibrariesRestoreItems read the check states
 * the AfterCheck handler maintains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;
using Mivotor.BackupRestore.UI.Utils;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;

namespace Mivotor.BackupRestore.UI
{
    /// <summary>
    /// Raised at the end of every AfterCheck with true when at least one root-level node is Checked
    /// or Indeterminate, so a listener can enable or disable its start action.
    /// </summary>
    internal delegate void UpdateStartButtonEventHandler(object sender, bool startButtonEnabled);

    public partial class RestoreTreeControl : UserControl
    {
        /// <summary>
        /// Appended to the SubFolder type name to form the image key of the open-folder icon;
        /// TreeImages registers it and ExpandCollapseTreeNodeHandler selects it on expand.
        /// </summary>
        private const string ExpandedSuffix = "_Expanded";
        /// <summary>
        /// Appended to an item type name to form the key of that type's icon with the shortcut
        /// overlay; AddLinkImage registers these keys and ReadAllLinkedObjectsNodes looks them up.
        /// </summary>
        private const string LinkIdentifier = "_Link";
        /// <summary>
        /// Set by LoadTreeFromXml before any folder node is built, and read by CreateAncestor to
        /// decide which Url segment becomes the first folder level.
        /// </summary>
        private int m_IndexOfCommonAncestor;
        /// <summary>
        /// Header node under which external spectral libraries are listed; null until
        /// AddHeaderNodes first receives a non-empty list, and reset by each LoadTreeFromXml.
        /// AddRestoreItems skips it, and AddExternalLibrariesRestoreItems handles its children with
        /// their own destination rule.
        /// </summary>
        public TreeListViewNode ExternalLibrariesNode;
        /// <summary>
        /// Header node for linked objects, created and reset the same way as ExternalLibrariesNode.
        /// </summary>
        public TreeListViewNode LinkedObjectsNode;

        /// <summary>
        /// Has no subscribers until the hosting form attaches one, which is why the raise site
        /// checks for null.
        /// </summary>
        internal event UpdateStartButtonEventHandler UpdateStartButton;

        /// <summary>
        /// Source of the header XmlDocument and of item sizes; every loader calls it, so it must be
        /// assigned before LoadTreeFromXml runs.
        /// </summary>
        internal IReaderManager ReaderManager { get; set; }

        /// <summary>
        /// Maps a library Url to its single node under the external libraries header.
        /// AddHeaderNodes uses it to drop duplicate Urls, LoadSequenceIntoTree reads the header
        /// node's check state from it, and NodeCheckedUpdate pushes check changes into it.
        /// </summary>
        internal Dictionary<string, TreeListViewNode> ExternalLibrariesUri { get; private set; }
        /// <summary>
        /// Maps a library Url to every node that shows that library inside a sequence. One library
        /// can be referenced by several sequences, so each Url holds a list and all of them are
        /// rechecked together.
        /// </summary>
        internal Dictionary<string, List<TreeListViewNode>> LibrariesUri { get; private set; }
        /// <summary>
        /// Maps a linked object's Url to its node under the linked objects header, so each Url is
        /// listed once.
        /// </summary>
        internal Dictionary<string, TreeListViewNode> LinkedObjectsUri { get; private set; }

        /// <summary>
        /// Folder path shared by the top-level items, with the first segment upper-cased, as built
        /// by GetIndexOfCommonAncestor.
        /// </summary>
        internal string OriginalLocation { get; private set; }
        /// <summary>
        /// True when the shared depth lies above the deepest item's parent folder, as computed in
        /// GetIndexOfCommonAncestor.
        /// </summary>
        internal bool IsRootOfOriginalLocation { get; private set; }

        public RestoreTreeControl()
        {
            // Must run first, because it creates the tree and its two columns that the following
            // lines configure.
            InitializeComponent();

            //	make the the second column right aligned
            m_treeListViewRestoreItems.Columns[1].StyleFromParent = false;
            // Column 1 is the Size column. It stops taking its style from the parent, so its own
            // right alignment applies to the formatted sizes.
            m_treeListViewRestoreItems.Columns[1].FormatStyle.ContentAlign = HorizontalAlignment.Right;

            // Collapse is wired here while the other tree events are wired by the designer; it
            // restores the closed-folder icon.
            m_treeListViewRestoreItems.BeforeCollapse += OnTreeListViewRestoreItemsBeforeCollapse;

            // The dictionaries are created once per control and only cleared on reload, so the
            // properties never return null.
            ExternalLibrariesUri = new Dictionary<string, TreeListViewNode>();
            LibrariesUri = new Dictionary<string, List<TreeListViewNode>>();
            LinkedObjectsUri = new Dictionary<string, TreeListViewNode>();
        }

        /// <summary>
        /// Counts only root-level nodes, such as top-level items, ancestor folders and header
        /// nodes, not their descendants.
        /// </summary>
        public int NodeCount
        {
            get { return m_treeListViewRestoreItems.Nodes.Count; }
        }

        /// <summary>
        /// The tree images to be displayed by nodes
        /// </summary>
        private ImageList TreeImages
        {
            // Fills the shared image list on first access only; later reads return the same list,
            // including any extension icons added by the loaders. Keys are item type names,
            // SampleType names for injections, the expanded-folder key and the link variants.
            get
            {
                if (m_ImageList.Images.Count == 0)
                {
                    m_ImageList.Images.Add(typeof(DataSource).ToString(), Resources.Datasource_16x16);
                    m_ImageList.Images.Add(typeof(SubFolder).ToString(), Resources.Folder_16x16);
                    m_ImageList.Images.Add(typeof(SubFolder) + ExpandedSuffix, Resources.FolderSelected_16x16);
                    m_ImageList.Images.Add(typeof(Sequence).ToString(), Resources.Sequence_16x16);
                    m_ImageList.Images.Add(typeof(SpectraLibrary).ToString(), Resources.SpectralLibrary_16x16);
                    m_ImageList.Images.Add(typeof(ReportDefinition).ToString(), Resources.ReportDefinition_16x16);
                    m_ImageList.Images.Add(typeof(DataPresentationLayout).ToString(), Resources.Presentation_16x16);
                    m_ImageList.Images.Add(typeof(Procedure).ToString(), Resources.Procedure_16x16);
                    m_ImageList.Images.Add(typeof(InstrumentMethod).ToString(), Resources.InstrumentMethod_16x16);
                    m_ImageList.Images.Add(typeof(ProcessingMethod).ToString(), Resources.ProcessingMethod_16x16);
                    m_ImageList.Images.Add(typeof(Signal).ToString(), Resources.Signal_16x16);
                    m_ImageList.Images.Add(typeof(InjectionQueryDataItem).ToString(), Resources.Query_16x16);
                    m_ImageList.Images.Add(typeof(AuditTrail).ToString(), Resources.AuditTrail_16x16);
                    m_ImageList.Images.Add(typeof(ElectronicReport).ToString(), Resources.ElectronicReport_16x16);
                    // Injections placed inside a sequence take their icon from the SampleType keys
                    // below instead, chosen by their InjectionType attribute.
                    m_ImageList.Images.Add(typeof(Injection).ToString(), Resources.ElectronicReport_16x16);
                    // LoadSequenceIntoTree looks these keys up with the InjectionType attribute
                    // value, falling back to SampleType.Unknown when the attribute is absent.
                    m_ImageList.Images.Add(SampleType.Blank.ToString(), Resources.InjectionBlank_16x16);
                    m_ImageList.Images.Add(SampleType.Matrix.ToString(), Resources.InjectionMatrix_16x16);
                    m_ImageList.Images.Add(SampleType.Spiked.ToString(), Resources.InjectionSpiked_16x16);
                    m_ImageList.Images.Add(SampleType.Standard.ToString(), Resources.InjectionStandard_16x16);
                    m_ImageList.Images.Add(SampleType.Unknown.ToString(), Resources.InjectionUnknown_16x16);
                    m_ImageList.Images.Add(SampleType.Validation.ToString(), Resources.InjectionValidation_16x16);
                    m_ImageList.Images.Add(SampleType.Unspiked.ToString(), Resources.InjectionUnspiked_16x16);

                    // Each link variant is stored under the type name plus LinkIdentifier, for
                    // example the Sequence type name followed by "_Link", which is the key
                    // ReadAllLinkedObjectsNodes builds from an element's ItemType.
                    AddLinkImage(Resources.Datasource_16x16, typeof(DataSource).ToString());
                    AddLinkImage(Resources.Folder_16x16, typeof(SubFolder).ToString());
                    AddLinkImage(Resources.Sequence_16x16, typeof(Sequence).ToString());
                    AddLinkImage(Resources.SpectralLibrary_16x16, typeof(SpectraLibrary).ToString());
                    AddLinkImage(Resources.ReportDefinition_16x16, typeof(ReportDefinition).ToString());
                    AddLinkImage(Resources.Presentation_16x16, typeof(DataPresentationLayout).ToString());
                    AddLinkImage(Resources.Procedure_16x16, typeof(Procedure).ToString());
                    AddLinkImage(Resources.InstrumentMethod_16x16, typeof(InstrumentMethod).ToString());
                    AddLinkImage(Resources.ProcessingMethod_16x16, typeof(ProcessingMethod).ToString());
                    AddLinkImage(Resources.Signal_16x16, typeof(Signal).ToString());
                    AddLinkImage(Resources.Query_16x16, typeof(InjectionQueryDataItem).ToString());
                    AddLinkImage(Resources.AuditTrail_16x16, typeof(AuditTrail).ToString());
                    AddLinkImage(Resources.ElectronicReport_16x16, typeof(ElectronicReport).ToString());
                }
                return m_ImageList;
            }
        }

        /// <summary>
        /// Draws the shortcut overlay, bottom-aligned across the full bounds, directly onto the
        /// given image and then registers that image under objectType plus LinkIdentifier.
        /// </summary>
        private void AddLinkImage(Image mainImage, string objectType)
        {
            var linkedImage = Resources.Shortcut_7x7;

            using (var g = Graphics.FromImage(mainImage))
            {
                ImageHelper.DrawImage(g, new Rectangle(0, 0, mainImage.Width, mainImage.Height), linkedImage,
                                                       VerticalAlignment.Bottom);
                // The image is added while the Graphics is still open; only the Graphics is
                // disposed by the using block, not the image stored in the list.
                m_ImageList.Images.Add(objectType + LinkIdentifier, mainImage);
            }
        }

        /// <summary>
        /// Load the items to be restored into the Tree control
        /// </summary>
        public void LoadTreeFromXml()
        {
            //  clean all
            m_treeListViewRestoreItems.Nodes.Clear();
            // Cleared together with the nodes, so Url lookups from a previous load cannot match
            // nodes that are no longer in the tree.
            ExternalLibrariesUri.Clear();
            LibrariesUri.Clear();
            LinkedObjectsUri.Clear();
            // Resetting both headers makes AddHeaderNodes create fresh header nodes for this load
            // instead of adding to removed ones.
            ExternalLibrariesNode = null;
            LinkedObjectsNode = null;
            // Reading TreeImages here also fills the image list, so every later IndexOfKey call
            // finds the registered keys.
            m_treeListViewRestoreItems.ImageList = TreeImages;
            // Batches the many node additions; the finally block resumes updates and layout even
            // if reading the XML throws.
            m_treeListViewRestoreItems.SuspendUpdate(true);
            m_treeListViewRestoreItems.SuspendLayout();
            try
            {
                // The children of the document element are the top-level items of the backup;
                // their Urls drive both the folder structure and the common-ancestor depth.
                XmlElement rootNode = ReaderManager.HeaderDoc.DocumentElement;
                //  parse the xml file (now in the xmlDocument variable) and place the nodes under a proper folder
                //  generate proper full backup file folder path
                m_IndexOfCommonAncestor = GetIndexOfCommonAncestor(rootNode);

                // CreateTreeNode appends libraries found under sequences' processing methods to
                // the first list; the second is filled only by ReadAllLinkedObjectsNodes below.
                List<TreeListViewNode> externalLibrariesNodes = new List<TreeListViewNode>();
                List<TreeListViewNode> linkedObjectsNodes = new List<TreeListViewNode>();

                // Linked children are left out of the count because they appear under the linked
                // objects header rather than in the main tree.
                int nodesCountWithoutIgnoredItems = rootNode.ChildNodes.Cast<XmlNode>().Count(node => !node.IsLinked());
                // With more than one item, each gets its ancestor folders first. Otherwise the
                // first non-linked child, or the first child if all are linked, goes straight to
                // the root. If there are no children, ChildNodes[0]
                // is null and CreateTreeNode returns at once.
                if (nodesCountWithoutIgnoredItems > 1)
                {
                    //  there are multiple items to be restored, create a common ancestor folder that holds all
                    //  the common folders
                    foreach (XmlNode node in rootNode.ChildNodes)
                    {
                        if (!node.IsLinked())
                        {
                            // CreateAncestor returns null when no folder level remains below the
                            // common depth, and CreateTreeNode then adds the item at the root.
                            TreeListViewNode ancestornode = CreateAncestor(node);
                            CreateTreeNode(node, ancestornode, externalLibrariesNodes);
                        }
                    }
                }
                else
                {
                    //  only one restore item, no parent entity node needs to be created
                    CreateTreeNode(rootNode.ChildNodes.Cast<XmlNode>().FirstOrDefault(node => !node.IsLinked()) ?? rootNode.ChildNodes[0], null, externalLibrariesNodes);
                }

                // Adds every element that carries an ExternalSpectraLibrary attribute to the list
                // the sequences already filled; AddHeaderNodes then keeps only the first node per
                // Url.
                ReadAllExternalLibrariesNodes(externalLibrariesNodes);
                AddHeaderNodes(externalLibrariesNodes, ExternalLibrariesNode, ExternalLibrariesUri);

                // Linked objects are collected only after the main tree is built and go under
                // their own header with their own Url dictionary.
                ReadAllLinkedObjectsNodes(linkedObjectsNodes);
                AddHeaderNodes(linkedObjectsNodes, LinkedObjectsNode, LinkedObjectsUri);
            }
            finally
            {
                m_treeListViewRestoreItems.ResumeUpdate(true);
                m_treeListViewRestoreItems.ResumeLayout(true);
            }
            // Runs after layout resumes so the column widths fit all nodes just loaded.
            AutoSizeTreeListViewColumns();
        }

        /// <summary>
        /// Rebuilds the children of a node from the XmlNode in its Tag. Nodes without one, such as
        /// ancestor folders and header nodes, are left untouched. Clearing first removes the empty
        /// placeholder added by CreateTreeNode, and any libraries found while loading are appended
        /// to externalLibrariesNodes for the caller to attach.
        /// </summary>
        public void LoadTreeItemChildren(TreeListViewNode parentNode, List<TreeListViewNode> externalLibrariesNodes)
        {
            XmlNode parentNodeRootItem = parentNode.Tag as XmlNode;
            if (parentNodeRootItem == null)
            {
                return;
            }
            parentNode.Nodes.Clear();
            foreach (XmlNode child in parentNodeRootItem.ChildNodes)
            {
                CreateTreeNode(child, parentNode, externalLibrariesNodes);
            }
        }

        /// <summary>
        /// Turns one XML element into a tree node under parentNode, or at the root when parentNode
        /// is null. Recycle-bin items are dropped, five item types and linked objects go to their
        /// own loaders, and everything else becomes a generic node whose children are loaded
        /// lazily. A null element returns at once, which is the case for an empty root in
        /// LoadTreeFromXml.
        /// </summary>
        protected void CreateTreeNode(XmlNode xmlNode, TreeListViewNode parentNode, List<TreeListViewNode> externalLibrariesNodes)
        {
            if (xmlNode == null)
            {
                return;
            }

            // The Url attribute is optional at this point; when present and inside the recycle
            // bin, the item and its whole subtree are skipped.
            if (xmlNode.Attributes["Url"] != null)
            {
                Uri uri = new Uri(xmlNode.Attributes["Url"].Value);
                if (RecycleBin.IsInRecycleBin(uri))
                {
                    // An object in the Recycle Bin. We don't need to display it in the GUI.
                    return;
                }
            }

            // ItemType is required: an element without it throws here.
            string itemTypeAsString = xmlNode.Attributes["ItemType"].Value;

            // Each specialised loader adds its node to the collection chosen by the same
            // parent-or-root rule and returns, so none of these types reaches the generic code
            // below.
            if (itemTypeAsString.Equals(typeof(Procedure).ToString()))
            {
                LoadProcedureIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes);
                return;
            }

            if (itemTypeAsString.Equals(typeof(ElectronicReport).ToString()))
            {
                LoadElectronicReportIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes);
                return;
            }

            if (itemTypeAsString.Equals(typeof(ProcessingMethod).ToString()))
            {
                LoadProcessingMethodIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes);
                return;
            }

            if (itemTypeAsString.Equals(typeof(Sequence).ToString()))
            {
                LoadSequenceIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes, externalLibrariesNodes);
                return;
            }

            if (itemTypeAsString.Equals(typeof(InjectionQueryDataItem).ToString()))
            {
                LoadInjectionQueryIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes);
                return;
            }

            // The linked check follows the type checks, so a linked element of one of the five
            // types above is still shown by its type loader rather than as a linked object.
            if (xmlNode.IsLinked())
            {
                LoadLinkedObjectIntoTree(xmlNode, parentNode == null ? m_treeListViewRestoreItems.Nodes : parentNode.Nodes);
                return;
            }

            // BeginEdit and EndEdit batch the property changes on the new node before it is
            // attached to the tree.
            var newNodeProperties = new TreeListViewNode();
            newNodeProperties.BeginEdit();

            //  enable checkboxes for new node
            newNodeProperties.CheckBoxVisible = true;

            int icon;
            // Associated files get an icon per file extension. The icon is created once per
            // extension and then reused by key, so two ".pdf" files share one image entry.
            if (string.Equals(itemTypeAsString, typeof(AssociatedFile).ToString()))
            {
                string fileName = xmlNode.Attributes["Name"].Value;
                string fileExt = Path.GetExtension(fileName);
                if (!TreeImages.Images.ContainsKey(fileExt))
                {
                    TreeImages.Images.Add(fileExt, Helpers.GetImageFromExtension(fileExt));
                }
                icon = TreeImages.Images.IndexOfKey(fileExt);
            }
            else
            {
                // ImageList.IndexOfKey returns -1 for a type with no registered image, which
                // leaves the node without an icon.
                icon = TreeImages.Images.IndexOfKey(itemTypeAsString);

            }

            newNodeProperties.ImageIndex = icon;
            newNodeProperties.SelectedImageIndex = icon;
            // The name goes in the first sub item, which the Item column displays.
            newNodeProperties.SubItems.Add(new TreeListViewSubItem(xmlNode.Attributes["Name"].Value));

            // Elements of unknown type are still listed but cannot be checked. Because their
            // checkbox is hidden, AddRestoreItems and AddExcludeItems both pass over them.
            if (itemTypeAsString == "UnknownItemType")
            {
                newNodeProperties.Checked = false;
                newNodeProperties.Enabled = false;
                newNodeProperties.CheckBoxVisible = false;
            }

            // The raw byte count is kept in the size sub item's Tag so GetSelectedNodeSize can sum
            // numbers rather than parse the formatted text.
            long fsize = ReaderManager.GetItemSize(xmlNode);

            newNodeProperties.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            // The placeholder has no Tag and no sub items. BeforeExpand recognises it by the null
            // Tag and replaces it, and AddRestoreItems recognises it by the empty text and missing
            // sub items as a node whose children were never loaded.
            if (xmlNode.ChildNodes.Count > 0)
            {
                // set it to empty string so there is a "+" for this entry
                newNodeProperties.Nodes.Add(new TreeListViewNode(""));
            }

            // save the xml node associated with this item since we will need
            // it in a later method for actually restoring this item
            newNodeProperties.Tag = xmlNode;

            newNodeProperties.EndEdit();

            // Root nodes keep their default check state; only children inherit from a parent
            // below.
            if (parentNode == null)
            {
                m_treeListViewRestoreItems.Nodes.Add(newNodeProperties); // add the root level note
            }
            else
            {
                parentNode.Nodes.Add(newNodeProperties); // add as a child node
                // A child starts checked only when its parent is fully Checked; under an
                // Indeterminate parent it starts Unchecked. The state is set after Add, so the
                // node is already part of the tree when it changes.
                newNodeProperties.CheckState = parentNode.CheckState == CheckState.Checked ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Called after every load and expand so the columns grow to fit newly visible text.
        /// </summary>
        public void AutoSizeTreeListViewColumns()
        {
            foreach (TreeListViewColumn column in m_treeListViewRestoreItems.Columns)
            {
                column.AutoSize();
            }
        }

        /// <summary>
        /// Swaps the folder icon first and then loads the children on first expansion. The icon
        /// helper checks for null itself, which is why it runs before the null check here.
        /// </summary>
        private void OnTreeListViewRestoreItemsBeforeExpand(object sender, ObjectCancelEventArgs e)
        {
            TreeListViewNode tvAffectedNode = e.Object as TreeListViewNode;
            ExpandCollapseTreeNodeHandler(tvAffectedNode, true);

            if (tvAffectedNode == null)
            {
                return;
            }

            //  populate its subnodes only when the node is expanded and has not been expanded yet
            if (tvAffectedNode.Nodes.Count > 0 && tvAffectedNode.Nodes[0].Tag == null)
            {
                // Libraries discovered in newly loaded sequences go into a fresh list and are
                // appended to the existing external libraries header, or create it if none exists
                // yet.
                var externalLibrariesNodes = new List<TreeListViewNode>();
                LoadTreeItemChildren(tvAffectedNode, externalLibrariesNodes);
                AddHeaderNodes(externalLibrariesNodes, ExternalLibrariesNode, ExternalLibrariesUri);
            }
        }

        /// <summary>
        /// Runs after the expansion, once the new children exist, so their text is measured.
        /// </summary>
        private void OnTreeListViewRestoreItemsAfterExpand(object sender, ObjectEventArgs e)
        {
            AutoSizeTreeListViewColumns();
        }

        /// <summary>
        /// Keeps check states consistent around the node the user changed. A Checked node makes its
        /// parent Checked when every other sibling is Checked, or Indeterminate otherwise, then
        /// pushes its state to its children. An Unchecked node pushes down first, then makes its
        /// parent Unchecked when no sibling is Checked or Indeterminate, or Indeterminate
        /// otherwise. An Indeterminate node makes its parent Indeterminate. Finally the
        /// start-button state is recomputed.
        /// </summary>
        private void OnTreeListViewRestoreItemsAfterCheck(object sender, ObjectEventArgs e)
        {
            TreeListViewNode checkedNode = e.Object as TreeListViewNode;
            if (checkedNode == null)
            {
                return;
            }

            if (checkedNode.CheckState == CheckState.Checked)
            {
                if (checkedNode.Parent != null && checkedNode.Parent.CheckState != CheckState.Checked)
                {
                    // An only child decides the parent alone; for example, checking the single
                    // procedure inside a folder checks the folder.
                    if (checkedNode.Parent.Nodes.Count == 1 && checkedNode.Parent.CheckState != CheckState.Checked)
                    {
                        checkedNode.Parent.CheckState = CheckState.Checked;
                    }
                    else
                    {
                        // update the parent node to reflect the checked state of all child nodes                    
                        bool allChecked = true;
                        foreach (TreeListViewNode node in checkedNode.Parent.Nodes)
                        {
                            // The changed node itself is skipped, since it is known to be Checked.
                            // For siblings A (Checked) and B (Unchecked), checking C leaves
                            // allChecked false and the parent becomes Indeterminate.
                            if (node != checkedNode &&
                                (node.CheckState == CheckState.Unchecked || node.CheckState == CheckState.Indeterminate))
                            {
                                allChecked = false;
                                break;
                            }
                        }
                        CheckState parentCheckState = allChecked ? CheckState.Checked : CheckState.Indeterminate;
                        checkedNode.Parent.CheckState = parentCheckState;
                    }
                }

                // update the child nodes to reflect the parent checked state
                TreeViewNodeCheckedUpdate(checkedNode);
            }
            else if (checkedNode.CheckState == CheckState.Unchecked)
            {
                // update the child nodes to reflect the parent checked state
                TreeViewNodeCheckedUpdate(checkedNode);

                if (checkedNode.Parent != null)
                {
                    if (checkedNode.Parent.Nodes.Count == 1)
                    {
                        checkedNode.Parent.CheckState = CheckState.Unchecked;
                    }
                    else
                    {
                        // The scan stops at the first sibling that is Checked or Indeterminate,
                        // since either one is enough to make the parent Indeterminate.
                        bool someChecked = false;
                        bool someIndeterminate = false;
                        foreach (TreeListViewNode node in checkedNode.Parent.Nodes)
                        {
                            if (node != checkedNode)
                            {
                                // all siblings could have children checked... so check criteria should 
                                // not include the children but rather only the direct siblings checkState
                                if (node.CheckState == CheckState.Checked)
                                {
                                    someChecked = true;
                                    break;
                                }
                                if (node.CheckState == CheckState.Indeterminate)
                                {
                                    someIndeterminate = true;
                                    break;
                                }
                            }
                        }
                        if ((!someChecked) && (!someIndeterminate))
                        {
                            checkedNode.Parent.CheckState = CheckState.Unchecked;
                        }
                        else
                        {
                            checkedNode.Parent.CheckState = CheckState.Indeterminate;
                        }
                    }
                }
            }
            else if ((checkedNode.CheckState == CheckState.Indeterminate) && (checkedNode.Parent != null))
            {
                checkedNode.Parent.CheckState = CheckState.Indeterminate;
            }

            //  update the start button if needed
            bool somethingIsChecked = false;
            foreach (TreeListViewNode rootNode in m_treeListViewRestoreItems.Nodes)
            {
                if (rootNode.CheckState != CheckState.Unchecked)
                {
                    somethingIsChecked = true;
                    break;
                }
            }
            if (UpdateStartButton != null)
            {
                UpdateStartButton(this, somethingIsChecked);
            }
        }

        /// <summary>
        /// Wired in the constructor; it switches the node back to the closed-folder icon before
        /// collapsing.
        /// </summary>
        private void OnTreeListViewRestoreItemsBeforeCollapse(object sender, ObjectCancelEventArgs e)
        {
            TreeListViewNode tvAffectedNode = e.Object as TreeListViewNode;
            ExpandCollapseTreeNodeHandler(tvAffectedNode, false);
        }

        /// <summary>
        /// Copies the node's Checked value to each direct child that differs and syncs each changed
        /// child that is a spectral library. A node without children syncs itself instead. Deeper
        /// levels are not visited by this method.
        /// </summary>
        private void TreeViewNodeCheckedUpdate(TreeListViewNode checkedNode)
        {
            bool parentChecked = checkedNode.Checked;
            if (checkedNode.Nodes.Count > 0)
            {
                foreach (TreeListViewNode node in checkedNode.Nodes)
                {
                    if (node.Checked != parentChecked)
                    {
                        node.Checked = parentChecked;
                        NodeCheckedUpdate(node);
                    }
                }
            }
            else
            {
                NodeCheckedUpdate(checkedNode);
            }
        }

        /// <summary>
        /// Acts only on spectral library nodes. It copies the node's Checked value to the node with
        /// the same Url under the external libraries header and to every node in LibrariesUri for
        /// that Url. For example, unchecking a library that appears in two sequences and under the
        /// header unchecks all three.
        /// </summary>
        private void NodeCheckedUpdate(TreeListViewNode checkedNode)
        {
            XmlNode xmlNode = checkedNode != null ? checkedNode.Tag as XmlNode : null;
            if ((xmlNode == null) || xmlNode.Attributes["ItemType"].Value != typeof(SpectraLibrary).FullName)
            {
                return;
            }

            bool itemChecked = checkedNode.Checked;
            // The Url is the shared key that links copies of one library shown in different parts
            // of the tree.
            string uri = xmlNode.Attributes["Url"].Value;

            if (ExternalLibrariesUri.ContainsKey(uri))
            {
                TreeListViewNode externalLibNodes = ExternalLibrariesUri[uri];
                externalLibNodes.Checked = itemChecked;
            }

            if (LibrariesUri.ContainsKey(uri))
            {
                List<TreeListViewNode> linkedLibNodes = LibrariesUri[uri];
                foreach (TreeListViewNode node in linkedLibNodes)
                {
                    node.Checked = itemChecked;
                }
            }
        }

        /// <summary>
        /// Chooses the open or closed folder icon for a node that is expanding or collapsing.
        /// XML-backed sequences, injection queries, libraries and data sources keep their own
        /// icons, and every other XML-backed node gets the folder icon. Nodes without an XmlNode,
        /// such as ancestor folders, headers and the injection subfolder, are switched only when
        /// they have children.
        /// </summary>
        private void ExpandCollapseTreeNodeHandler(TreeListViewNode node, bool expand)
        {
            if (node == null)
            {
                return;
            }
            string imageKey = typeof(SubFolder).ToString();
            if (expand)
            {
                imageKey += ExpandedSuffix;
            }

            XmlNode xmlNode = node.Tag as XmlNode;
            if (xmlNode != null)
            {
                string itemType = xmlNode.Attributes["ItemType"].Value;

                if (!itemType.Equals(typeof(Sequence).ToString()) &&
                    !itemType.Equals(typeof(InjectionQueryDataItem).ToString()) &&
                    !itemType.Equals(typeof(SpectraLibrary).ToString()) &&
                    !itemType.Equals(typeof(DataSource).ToString()))
                {
                    node.ImageIndex = TreeImages.Images.IndexOfKey(imageKey);
                    node.SelectedImageIndex = node.ImageIndex;
                }
            }
            else if (node.Nodes.Count > 0)
            {
                node.ImageIndex = TreeImages.Images.IndexOfKey(imageKey);
                node.SelectedImageIndex = node.ImageIndex;
            }
        }

        /// <summary>
        /// Returns the segment index CreateAncestor starts from, and also sets OriginalLocation and
        /// IsRootOfOriginalLocation. Each non-linked root child's Url is stripped of its scheme and
        /// split on '/'. All paths are compared with the first one level by level, up to the
        /// shortest depth.
        /// </summary>
        private int GetIndexOfCommonAncestor(XmlElement rootNode)
        {
            //  if there is more than one root node, get the common root node and highlight it
            var backupfolderlist = new List<string[]>();
            int commonAncestor = 0;
            int minfolderdepth = -1;
            int maxfolderdepth = -1;
            //  traverse the first level of the source selection
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.IsLinked())
                {
                    continue;
                }

                string url = node.Attributes["Url"].Value;
                // Drops everything up to and including "://", so the first segment is the host
                // part of the Url.
                url = url.Substring(url.IndexOf("://", StringComparison.CurrentCultureIgnoreCase) + 3);
                string[] path = url.Split(new[] {Path.AltDirectorySeparatorChar.ToString()},
                                          StringSplitOptions.RemoveEmptyEntries);
                //  record down the folder depths to optimize the later loop
                minfolderdepth = minfolderdepth == -1 ? path.Length : Math.Min(minfolderdepth, path.Length);
                maxfolderdepth = maxfolderdepth == -1 ? path.Length : Math.Max(maxfolderdepth, path.Length);
                backupfolderlist.Add(path);
            }
            //  traverse the full path
            bool diverged = false;
            // Bounded by the shortest depth, so every path has an element at index j. With no
            // difference found, commonAncestor stays 0.
            for (int j = 0; j < minfolderdepth && !diverged; j++)
            {
                // Every path is compared with the first one, and the loop stops after the first
                // depth at which they differ. For [pc,v,A,x] and [pc,v,B,y], depth 2 gives 1.
                foreach (var path1 in backupfolderlist)
                {
                    //  compare the first level folder since the drives would always be different
                    const int baseline = 0;
                    string[] path2 = backupfolderlist[baseline];

                    if (path1 != null && path2 != null && !path1[j].Equals(path2[j]))
                    {
                        //  if it is the last element before common ancestor check then decrement by 1
                        if (j == minfolderdepth - 1)
                        {
                            commonAncestor = j;
                        }
                        else
                        {
                            commonAncestor = j - 1;
                        }
                        diverged = true;
                    }
                }
            }
            var ancestorbuild = new StringBuilder();
            int count;
            // With one item, OriginalLocation is its whole path with the first segment
            // upper-cased, so [pc,v,A] becomes "PC/v/A".
            if (backupfolderlist.Count == 1)
            {
                // there is only one item on the root node.
                // Set the common ancestor to be the folder where the item is located
                for (count = 0; count < backupfolderlist[0].Length; count++)
                {
                    // if the folder path is the drive letter, make it uppercase
                    ancestorbuild.Append(count == 0 ? backupfolderlist[0][count].ToUpper() : backupfolderlist[0][count]);
                    if (count < backupfolderlist[0].Length - 1)
                        ancestorbuild.Append(Path.AltDirectorySeparatorChar);
                }
            }
            else
            {
                // With several items, the first commonAncestor segments are joined; for the
                // existing example's value 1 this gives "PC".
                for (count = 0; count < commonAncestor; count++)
                {
                    // if the folder path is the drive letter, make it uppercase
                    ancestorbuild.Append(count == 0 ? backupfolderlist[0][count].ToUpper() : backupfolderlist[0][count]);
                    if (count < commonAncestor - 1)
                        ancestorbuild.Append(Path.AltDirectorySeparatorChar);
                }

            }
            // For [pc,v,A,x] and [pc,v,B,y] this is 1 < 3, so true; with a single item
            // commonAncestor is still 0 here, giving true whenever that path has two or more
            // segments.
            IsRootOfOriginalLocation = (commonAncestor < maxfolderdepth - 1);
            OriginalLocation = ancestorbuild.ToString();

            // Once any root child, linked ones included, is not a SubFolder, itemexist stays true
            // and the result becomes minfolderdepth. In the example above that gives 4.
            // CreateAncestor then starts at index 3 of [pc,vault,A], finds no token and returns
            // null, so both items sit at the root. If both are SubFolders the result stays 1, and
            // a single root folder "pc" holds them.
            if (rootNode.ChildNodes.Count > 0)
            {
                // Once set, itemexist stays true for the rest of the loop, so the assignment is
                // repeated for every remaining child.
                bool itemexist = false;
                foreach (XmlNode entity in rootNode.ChildNodes)
                {
                    string itemtype = entity.Attributes["ItemType"].Value;
                    if (!itemtype.Equals(typeof(SubFolder).ToString()))
                    {
                        itemexist = true;
                    }
                    //  if datavaults are backed up, then need to search the root's children for them.
                    if (itemexist) commonAncestor = minfolderdepth;
                }
            }
            return commonAncestor;
        }

        /// <summary>
        /// Builds or reuses the chain of folder nodes between the common depth and the item's own
        /// folder, and returns the deepest one. The Url is cut between "://" and its last '/',
        /// which drops the item's own name, and then split into folder tokens. With index 1 and
        /// "pc/v/A/x" the tokens are [pc,v,A], the walk starts at 0 and returns A, creating or
        /// reusing pc and v on the way.
        /// </summary>
        private TreeListViewNode CreateAncestor(XmlNode xmlNode)
        {
            string path = xmlNode.Attributes["Url"].Value.Trim();
            string url2 =
                path.Substring(path.IndexOf("://", StringComparison.CurrentCultureIgnoreCase) + 3,
                               path.LastIndexOf(Path.AltDirectorySeparatorChar) - path.IndexOf("://",
                                                                                               StringComparison.
                                                                                                   CurrentCultureIgnoreCase) - 3);
            string[] tokens = url2.Split(new[] {Path.AltDirectorySeparatorChar.ToString()},
                                         StringSplitOptions.RemoveEmptyEntries);
            //  the ancestor index value is the common ancestor value - 1.
            int ancestorfolderindex = m_IndexOfCommonAncestor - 1;
            if (ancestorfolderindex < 0)
                ancestorfolderindex = 0;
            TreeListViewNode ancestorFolderNode = null;
            // When the start index is at or beyond the token count the loop never runs and null is
            // returned, which puts the item at the root.
            for (int i = ancestorfolderindex; i < tokens.Length; i++)
            {
                // Unescaping lets a name like "My%20Folder" show with a space and match an
                // existing node's text, which is compared case-sensitively.
                string foldername = Uri.UnescapeDataString(tokens[i]);
                TreeListViewNodeCollection nodecollection = ancestorFolderNode == null
                                                                ? m_treeListViewRestoreItems.Nodes
                                                                : ancestorFolderNode.Nodes;
                bool foldernamefound = false;
                foreach (TreeListViewNode childnode in nodecollection)
                {
                    if (childnode.Text.Equals(foldername))
                    {
                        foldernamefound = true;
                        ancestorFolderNode = childnode;
                        break;
                    }
                }
                if (!foldernamefound)
                {
                    // New folder nodes get no Tag. LoadTreeItemChildren therefore ignores them,
                    // and AddRestoreItems recurses into them rather than restoring them as items.
                    TreeListViewNode newnode = new TreeListViewNode(foldername);
                    newnode.CheckBoxVisible = true;
                    newnode.ImageIndex = TreeImages.Images.IndexOfKey(typeof(SubFolder).ToString());
                    newnode.SelectedImageIndex = newnode.ImageIndex;
                    nodecollection.Add(newnode);
                    ancestorFolderNode = newnode;
                }
            }

            return ancestorFolderNode;
        }

        /// <summary>
        /// Adds a procedure as a checkable leaf; its XML children, if any, are not shown.
        /// </summary>
        private void LoadProcedureIntoTree(XmlNode procedureXmlNode, TreeListViewNodeCollection nodes)
        {
            var node = new TreeListViewNode();

            node.SubItems.Add(new TreeListViewSubItem(procedureXmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(procedureXmlNode);
            node.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            node.CheckBoxVisible = true;
            node.ImageIndex = TreeImages.Images.IndexOfKey(procedureXmlNode.Attributes["ItemType"].Value);
            node.SelectedImageIndex = node.ImageIndex;

            // save the xml node associated with this item since we will need
            // it in a later method for actually restoring this item
            node.Tag = procedureXmlNode;

            // The parent's state can be read only after Add attaches the node; at the root Parent
            // is null and the default state stays.
            nodes.Add(node);

            if (node.Parent != null && node.Parent.CheckState == CheckState.Checked)
            {
                node.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Adds a processing method as a checkable leaf, using the same pattern as procedures.
        /// </summary>
        private void LoadProcessingMethodIntoTree(XmlNode xmlNode, TreeListViewNodeCollection nodes)
        {
            var node = new TreeListViewNode();

            node.SubItems.Add(new TreeListViewSubItem(xmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(xmlNode);
            node.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            node.CheckBoxVisible = true;
            node.ImageIndex = TreeImages.Images.IndexOfKey(xmlNode.Attributes["ItemType"].Value);
            node.SelectedImageIndex = node.ImageIndex;

            // save the xml node associated with this item since we will need
            // it in a later method for actually restoring this item
            node.Tag = xmlNode;

            nodes.Add(node);

            if (node.Parent != null && node.Parent.CheckState == CheckState.Checked)
            {
                node.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Builds a sequence with all its visible children loaded at once, so it never needs the
        /// lazy-load placeholder. Children have no checkboxes and follow the sequence. Injections
        /// are grouped under an "Injections" subfolder that is appended after every other child.
        /// Libraries are registered in LibrariesUri, and libraries nested under processing methods
        /// are handed to the external libraries header.
        /// </summary>
        private void LoadSequenceIntoTree(XmlNode sequenceXmlNode, TreeListViewNodeCollection nodes, List<TreeListViewNode> externalLibrariesNodes)
        {
            var sequenceNode = new TreeListViewNode();

            sequenceNode.SubItems.Add(new TreeListViewSubItem(sequenceXmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(sequenceXmlNode);
            sequenceNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            sequenceNode.CheckBoxVisible = true;
            sequenceNode.ImageIndex = TreeImages.Images.IndexOfKey(sequenceXmlNode.Attributes["ItemType"].Value);
            sequenceNode.SelectedImageIndex = sequenceNode.ImageIndex;

            // save the xml node associated with this item since we will need
            // it in a later method for actually restoring this item
            sequenceNode.Tag = sequenceXmlNode;

            TreeListViewNode injectionSubFolderItem = new TreeListViewNode();
            injectionSubFolderItem.Text = Resources.Injections;
            injectionSubFolderItem.CheckBoxVisible = false;
            injectionSubFolderItem.ImageIndex = TreeImages.Images.IndexOfKey(typeof(SubFolder).ToString());
            injectionSubFolderItem.SelectedImageIndex = injectionSubFolderItem.ImageIndex;
            // A non-null, non-XML Tag stops BeforeExpand from treating this subfolder as a
            // placeholder when it is the sequence's first child, for example in a sequence with
            // only injections.
            injectionSubFolderItem.Tag = new object();
            foreach (XmlNode childNode in sequenceXmlNode.ChildNodes)
            {
                //  the sequence node may contain chromatogram, that is a hidden item and should not
                //  be displayed
                if (childNode.IsHidden())
                {
                    continue;
                }

                TreeListViewNode node = new TreeListViewNode();
                node.SubItems.Add(new TreeListViewSubItem(childNode.Attributes["Name"].Value));
                long nfsize = ReaderManager.GetItemSize(childNode);
                node.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(nfsize)) { Tag = nfsize });
                // Without a checkbox these children are skipped by AddRestoreItems and
                // AddExcludeItems; they go with their sequence.
                node.CheckBoxVisible = false;
                string itemType = childNode.Attributes["ItemType"].Value;
                if (string.Equals(itemType, typeof(AssociatedFile).ToString()))
                {
                    string fileName = childNode.Attributes["Name"].Value;
                    string fileExt = Path.GetExtension(fileName);
                    if (!TreeImages.Images.ContainsKey(fileExt))
                    {
                        TreeImages.Images.Add(fileExt, Helpers.GetImageFromExtension(fileExt));
                    }
                    node.ImageIndex = TreeImages.Images.IndexOfKey(fileExt);
                    node.SelectedImageIndex = node.ImageIndex;
                }
                else if (string.Equals(itemType, typeof(Injection).ToString()))
                {
                    if (childNode.Attributes != null)
                    {
                        //  if the image could be identified as whether its a blank,matrix...or..
                        //  add the image
                        XmlAttribute injectiontypeattr = childNode.Attributes.GetNamedItem("InjectionType") as XmlAttribute;
                        // A missing InjectionType falls back to the Unknown sample type icon.
                        string injectiontype = injectiontypeattr != null ? injectiontypeattr.Value : SampleType.Unknown.ToString();
                        node.ImageIndex = TreeImages.Images.IndexOfKey(injectiontype);
                    }
                    node.SelectedImageIndex = node.ImageIndex;
                }
                else if (string.Equals(itemType, typeof(SpectraLibrary).ToString()))
                {
                    if (childNode.Attributes != null)
                    {
                        // This reads the same ItemType attribute as above, so the icon is the
                        // library type's own image.
                        XmlAttribute internaltypeattr = childNode.Attributes.GetNamedItem("ItemType") as XmlAttribute;
                        string internaltype = internaltypeattr != null ? internaltypeattr.Value : SampleType.Unknown.ToString();
                        node.ImageIndex = TreeImages.Images.IndexOfKey(internaltype);
                    }
                    node.SelectedImageIndex = node.ImageIndex;

                    // Registering the node lets NodeCheckedUpdate change it whenever another copy
                    // of the same library is checked or unchecked.
                    string uri = childNode.Attributes["Url"].Value;
                    if (!LibrariesUri.ContainsKey(uri))
                    {
                        LibrariesUri.Add(uri, new List<TreeListViewNode>());
                    }
                    List<TreeListViewNode> libraryNodes = LibrariesUri[uri];
                    libraryNodes.Add(node);
                }
                else if (string.Equals(itemType, typeof(ProcessingMethod).ToString()))
                {
                    if (childNode.Attributes != null)
                    {
                        XmlAttribute processingmethod = childNode.Attributes.GetNamedItem("ItemType") as XmlAttribute;
                        string subtype = processingmethod != null ? processingmethod.Value : SampleType.Unknown.ToString();
                        node.ImageIndex = TreeImages.Images.IndexOfKey(subtype);
                    }
                    node.SelectedImageIndex = node.ImageIndex;

                    // Libraries referenced by a processing method are not shown under that method;
                    // they are queued for the external libraries header instead.
                    foreach (XmlNode childNode2 in childNode.ChildNodes)
                    {
                        XmlAttribute childNode2Attributes = childNode2.Attributes["ItemType"];
                        if (childNode2Attributes != null &&
                            string.Equals(childNode2Attributes.Value, typeof(SpectraLibrary).ToString()))
                        {
                            AddLinkedObjectsNodes(childNode2, externalLibrariesNodes, childNode2Attributes.Value);
                        }
                    }
                }
                else
                {
                    node.ImageIndex = TreeImages.Images.IndexOfKey(itemType);
                    node.SelectedImageIndex = node.ImageIndex;
                }

                node.Tag = childNode;
                //  place injections in a different folder
                if (string.Equals(itemType, typeof(Injection).ToString()))
                {
                    injectionSubFolderItem.Nodes.Add(node);
                }
                else if (string.Equals(itemType, typeof(SpectraLibrary).ToString()))
                {
                    node.CheckBoxVisible = false;
                    string uri = childNode.Attributes["Url"].Value;
                    // The library takes the check state of its existing header node when that Url
                    // is already listed; otherwise it starts checked.
                    bool libraryChecked = true;
                    if (ExternalLibrariesUri.ContainsKey(uri))
                    {
                        libraryChecked = ExternalLibrariesUri[uri].Checked;
                    }
                    node.Checked = libraryChecked;
                    sequenceNode.Nodes.Add(node);
                }
                else
                {
                    sequenceNode.Nodes.Add(node);
                }
            }

            nodes.Add(sequenceNode);

            //  if there are injections in this sequence then create the injection subfolder
            if (injectionSubFolderItem.Nodes.Count > 0)
            {
                // Added only when at least one injection was found, so empty sequences get no
                // empty subfolder.
                sequenceNode.Nodes.Add(injectionSubFolderItem);
            }

            if (sequenceNode.Parent != null && sequenceNode.Parent.CheckState == CheckState.Checked)
            {
                sequenceNode.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Adds a linked object as a checkable leaf with the plain folder icon, not a link icon.
        /// </summary>
        private void LoadLinkedObjectIntoTree(XmlNode xmlNode, TreeListViewNodeCollection nodes)
        {
            var linkedObjectNode = new TreeListViewNode();
            linkedObjectNode.SubItems.Add(new TreeListViewSubItem(xmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(xmlNode);
            linkedObjectNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            linkedObjectNode.CheckBoxVisible = true;
            linkedObjectNode.ImageIndex = TreeImages.Images.IndexOfKey(typeof(SubFolder).ToString());
            linkedObjectNode.SelectedImageIndex = linkedObjectNode.ImageIndex;
            linkedObjectNode.Tag = xmlNode;

            nodes.Add(linkedObjectNode);

            if (linkedObjectNode.Parent != null && linkedObjectNode.Parent.CheckState == CheckState.Checked)
            {
                linkedObjectNode.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Builds an injection query with all its children loaded at once; the children have no
        /// checkboxes and go with the query.
        /// </summary>
        private void LoadInjectionQueryIntoTree(XmlNode injectionQueryXmlNode, TreeListViewNodeCollection nodes)
        {
            var injectionQueryNode = new TreeListViewNode();
            injectionQueryNode.SubItems.Add(new TreeListViewSubItem(injectionQueryXmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(injectionQueryXmlNode);
            injectionQueryNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            injectionQueryNode.CheckBoxVisible = true;
            injectionQueryNode.ImageIndex = TreeImages.Images.IndexOfKey(injectionQueryXmlNode.Attributes["ItemType"].Value);
            injectionQueryNode.SelectedImageIndex = injectionQueryNode.ImageIndex;
            injectionQueryNode.Tag = injectionQueryXmlNode;

            foreach (XmlNode node in injectionQueryXmlNode.ChildNodes)
            {
                var injectionQueryChildNode = new TreeListViewNode();
                injectionQueryChildNode.SubItems.Add(new TreeListViewSubItem(node.Attributes["Name"].Value));
                // The child's size is stored only as text, without the numeric Tag that
                // GetSelectedNodeSize reads.
                injectionQueryChildNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(ReaderManager.GetItemSize(node))));
                injectionQueryChildNode.CheckBoxVisible = false;
                string itemType = node.Attributes["ItemType"].Value;
                if (string.Equals(itemType, typeof(AssociatedFile).ToString()))
                {
                    string fileName = node.Attributes["Name"].Value;
                    string fileExt = Path.GetExtension(fileName);
                    if (!TreeImages.Images.ContainsKey(fileExt))
                    {
                        TreeImages.Images.Add(fileExt, Helpers.GetImageFromExtension(fileExt));
                    }
                    injectionQueryChildNode.ImageIndex = TreeImages.Images.IndexOfKey(fileExt);
                    injectionQueryChildNode.SelectedImageIndex = injectionQueryChildNode.ImageIndex;
                }
                else
                {
                    injectionQueryChildNode.ImageIndex = TreeImages.Images.IndexOfKey(itemType);
                    injectionQueryChildNode.SelectedImageIndex = injectionQueryChildNode.ImageIndex;
                }

                injectionQueryChildNode.Tag = node;
                injectionQueryNode.Nodes.Add(injectionQueryChildNode);
            }

            nodes.Add(injectionQueryNode);

            if (injectionQueryNode.Parent != null && injectionQueryNode.Parent.CheckState == CheckState.Checked)
            {
                injectionQueryNode.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Adds an electronic report as a checkable leaf, using the same pattern as procedures.
        /// </summary>
        private void LoadElectronicReportIntoTree(XmlNode erXmlNode, TreeListViewNodeCollection nodes)
        {
            var node = new TreeListViewNode();

            node.SubItems.Add(new TreeListViewSubItem(erXmlNode.Attributes["Name"].Value));
            long fsize = ReaderManager.GetItemSize(erXmlNode);
            node.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            node.CheckBoxVisible = true;
            node.ImageIndex = TreeImages.Images.IndexOfKey(erXmlNode.Attributes["ItemType"].Value);
            node.SelectedImageIndex = node.ImageIndex;

            node.Tag = erXmlNode;
            nodes.Add(node);

            if (node.Parent != null && node.Parent.CheckState == CheckState.Checked)
            {
                node.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// Appends queued nodes under a header node, creating the header on first use. Only Urls
        /// not yet in uriList are added, and each added node is checked. The header is recorded in
        /// ExternalLibrariesNode or LinkedObjectsNode according to which dictionary was passed. An
        /// empty or null list returns at once, so no empty header is ever created.
        /// </summary>
        private void AddHeaderNodes(List<TreeListViewNode> nodes, TreeListViewNode headerNode, Dictionary<string, TreeListViewNode> uriList)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            bool headerAdded = (headerNode != null);

            if (!headerAdded)
            {
                headerNode = new TreeListViewNode(Resources.LinkedObjects);
                headerNode.ImageIndex = TreeImages.Images.IndexOfKey(ItemTypeId.Folder.ToString());
                headerNode.SelectedImageIndex = headerNode.ImageIndex;
                headerNode.Checked = true;
                m_treeListViewRestoreItems.Nodes.Add(headerNode);
                // The reference comparison decides which header field receives the new node, so
                // callers must pass the matching dictionary.
                if (uriList == ExternalLibrariesUri)
                    ExternalLibrariesNode = headerNode;
                else
                    LinkedObjectsNode = headerNode;
            }

            long linkedItemsSize = 0;
            foreach (TreeListViewNode node in nodes)
            {
                XmlNode xmlNode = node.Tag as XmlNode;

                // Every queued node comes from AddLinkedObjectsNodes, which stores its XmlNode in
                // Tag, so the Url lookup has a source.
                string uri = xmlNode.Attributes["Url"].Value;
                if (!uriList.ContainsKey(uri))
                {
                    headerNode.Nodes.Add(node);
                    uriList.Add(uri, node);

                    node.Checked = true;
                    // Only sizes of nodes added during this call are summed, and the sum is
                    // written only when this call created the header. Nodes appended later, after
                    // an expand, leave the header's size text unchanged.
                    linkedItemsSize += GetSelectedNodeSize(node);
                }
            }

            if (!headerAdded)
            {
                headerNode.SubItems.Add(new TreeListViewSubItem(Resources.LinkedObjects));
                headerNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(linkedItemsSize)) { Tag = linkedItemsSize });
                
                headerNode.Expand();
                headerNode.Collapse();
            }
        }

        /// <summary>
        /// Creates a node for a library or linked object that is not yet attached to the tree;
        /// AddHeaderNodes attaches it later. The display name is the Url passed through
        /// Helpers.GetUriStringWithoutFileExtension and then unescaped. The icon is looked up by
        /// the key the caller supplies.
        /// </summary>
        private void AddLinkedObjectsNodes(XmlNode xmlNode, List<TreeListViewNode> linkedObjectsNodes, string typeFullName)
        {
            string uri = xmlNode.Attributes["Url"].Value;
            string libraryName = Helpers.GetUriStringWithoutFileExtension(uri);
            libraryName = Uri.UnescapeDataString(libraryName);

            TreeListViewNode linkedObjectsNode = new TreeListViewNode { Tag = xmlNode };
            linkedObjectsNode.SubItems.Add(new TreeListViewSubItem(libraryName));
            long fsize = ReaderManager.GetItemSize(xmlNode);
            linkedObjectsNode.SubItems.Add(new TreeListViewSubItem(Helpers.FormatFileSize(fsize)) { Tag = fsize });
            linkedObjectsNode.ImageIndex = TreeImages.Images.IndexOfKey(typeFullName);
            linkedObjectsNode.SelectedImageIndex = linkedObjectsNode.ImageIndex;

            linkedObjectsNodes.Add(linkedObjectsNode);
        }

        /// <summary>
        /// The XPath matches every ChromeleonElement at any depth that has an
        /// ExternalSpectraLibrary attribute, whatever its value, and each one is queued with the
        /// library icon.
        /// </summary>
        private void ReadAllExternalLibrariesNodes(List<TreeListViewNode> externalLibrariesNodes)
        {
            XmlNodeList nodeList = ReaderManager.HeaderDoc.SelectNodes("//ChromeleonElement[@ExternalSpectraLibrary]");
            if (nodeList != null)
            {
                foreach (XmlNode xmlNode in nodeList)
                {
                    string typeFullName = typeof (SpectraLibrary).ToString();
                    AddLinkedObjectsNodes(xmlNode, externalLibrariesNodes, typeFullName);
                }
            }
        }

        /// <summary>
        /// Every element with a LinkedObject attribute is queued with its type's link icon key; a
        /// type with no link image registered gets index -1.
        /// </summary>
        private void ReadAllLinkedObjectsNodes(List<TreeListViewNode> linkedObjectsNodes)
        {
            XmlNodeList nodeList = ReaderManager.HeaderDoc.SelectNodes("//ChromeleonElement[@LinkedObject]");
            if (nodeList != null)
            {
                foreach (XmlNode xmlNode in nodeList)
                {
                    string typeFullName = xmlNode.Attributes["ItemType"].Value + LinkIdentifier;
                    AddLinkedObjectsNodes(xmlNode, linkedObjectsNodes, typeFullName);
                }
            }
        }

        private Uri GetDestinationUri(XmlNode node, Uri destinationParentUri)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (node.Attributes["Url"] == null)
            {
                throw new InvalidOperationException("Xml node attribute \"Url\" is missing");
            }

            var originalUri = new Uri(node.Attributes["Url"].Value);
            Uri newUri;
            if (destinationParentUri == null)
            {
                newUri = originalUri;
            }
            else
            {
                string fileName = Path.GetFileName(originalUri.ToString());
                newUri = new Uri(destinationParentUri + Path.AltDirectorySeparatorChar.ToString() + fileName);
            }
            return newUri;
        }

        /// <summary>
        /// Sums the selected size of each root node that is Checked or Indeterminate.
        /// </summary>
        public long UpdateSelectedItemsSize()
        {
            long selectedItemsSize = m_treeListViewRestoreItems.Nodes.Cast<TreeListViewNode>().Where(node => node.CheckState == CheckState.Checked || node.CheckState == CheckState.Indeterminate).Sum(node => GetSelectedNodeSize(node));
            return selectedItemsSize;
        }

        /// <summary>
        /// A fully checked node with a checkbox and a stored size counts its own size and does not
        /// look at its children. Any other node that is not unchecked sums its children. For
        /// example, an Indeterminate folder with a checked 500-byte sequence and an unchecked
        /// procedure yields 500.
        /// </summary>
        private long GetSelectedNodeSize(TreeListViewNode node)
        {
            long itemSize = 0;
            if (node.CheckState == CheckState.Unchecked)
            {
                return 0;
            }
            if (node.CheckState == CheckState.Checked && node.CheckBoxVisible && node.SubItems.Count == 2 &&
                node.SubItems[1].Tag != null)
            {
                return (long) node.SubItems[1].Tag;
            }

            itemSize += node.Nodes.Cast<TreeListViewNode>().Sum(n => GetSelectedNodeSize(n));
            return itemSize;
        }

        /// <summary>
        /// Only root-level nodes are set here; their descendants are not visited by this method.
        /// </summary>
        public void SelectAllItems()
        {
            if (NodeCount > 0)
            {
                foreach (TreeListViewNode tvNode in m_treeListViewRestoreItems.Nodes)
                {
                    tvNode.CheckState = CheckState.Checked;
                }
            }
        }

        public void UnselectAllItems()
        {
            if (NodeCount > 0)
            {
                foreach (TreeListViewNode tvNode in m_treeListViewRestoreItems.Nodes)
                {
                    tvNode.CheckState = CheckState.Unchecked;
                }
            }
        }

        /// <summary>
        /// Returns the Url of every unchecked, checkbox-visible, XML-backed node in the loaded
        /// tree, once each, so the restore can skip them. Children never loaded behind a
        /// placeholder are not visited.
        /// </summary>
        public IEnumerable<string> GetExcludeItems()
        {
            var excludeItems = new List<string>();

            AddExcludeItems(excludeItems, m_treeListViewRestoreItems.Nodes);

            return excludeItems;
        }

        /// <summary>
        /// Recurses into every node, including checked ones, because an unchecked item can sit
        /// below a checked or Indeterminate ancestor.
        /// </summary>
        private void AddExcludeItems(List<string> excludeItems, TreeListViewNodeCollection treeNodes)
        {
            foreach (TreeListViewNode treeNode in treeNodes)
            {
                XmlNode xmlNode = treeNode.Tag as XmlNode;
                if (xmlNode != null && treeNode.CheckBoxVisible && treeNode.CheckState == CheckState.Unchecked)
                {
                    // add all 'unchecked' child nodes in each corresponding sub-tree
                    // into the exclude items list so that in the engine, 
                    // these child related items can be skipped upon the restore process
                    var urlString = xmlNode.Attributes["Url"].Value;
                    if (!excludeItems.Contains(urlString))
                    {
                        excludeItems.Add(urlString);
                    }
                }
                if (treeNode.Nodes.Count > 0)
                {
                    AddExcludeItems(excludeItems, treeNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Restores the main tree only; the external libraries header is skipped here and handled
        /// by AddExternalLibrariesRestoreItems.
        /// </summary>
        internal void AddAllRestoreItems(RestoreItems restoreItems, Uri destinationParentUri)
        {
            AddRestoreItems(restoreItems, m_treeListViewRestoreItems.Nodes, destinationParentUri);
        }

        /// <summary>
        /// Works in two passes over the checked or Indeterminate nodes with checkboxes at one
        /// level. The first pass adds each XML-backed node as an item and recurses into folder
        /// nodes with no XmlNode, using the same destination. The second pass descends: a node
        /// still holding only its placeholder has all its XML children restored wholesale, and a
        /// node with loaded children is recursed into with its own destination.
        /// </summary>
        private void AddRestoreItems(RestoreItems restoreItems, TreeListViewNodeCollection treeNodes, Uri destinationParentUri)
        {
            //  first restore all the current level items, then traverse the child item leaves
            IList<TreeListViewNode> nodes = treeNodes.Cast<TreeListViewNode>().Where(treeNode => treeNode.CheckBoxVisible && treeNode.CheckState != CheckState.Unchecked).ToList();

            foreach (var node in nodes)
            {
                if (node == ExternalLibrariesNode)
                {
                    continue;
                }

                //  both checked and indeterminate items need to be restored, the indeterminate ones are their
                //  childs are being checked
                var xmlNode = node.Tag as XmlNode;
                if (xmlNode == null)
                {
                    if (node.Nodes.Count > 0)
                    {
                        AddRestoreItems(restoreItems, node.Nodes, destinationParentUri);
                    }
                }
                else
                {
                    AddRestoreItem(restoreItems, xmlNode, destinationParentUri);
                }
            }
            //  for all the current level subnodes fetch the Xml nodes
            foreach (var node in nodes)
            {
                if (node == ExternalLibrariesNode)
                {
                    continue;
                }

                // Matches the placeholder from CreateTreeNode: one child with empty text and no
                // sub items means the node was never expanded, so its children exist only in the
                // XML.
                if (node.Nodes.Count == 1 && node.CheckBoxVisible && node.CheckState != CheckState.Unchecked && string.IsNullOrEmpty(node.Nodes[0].Text) && node.Nodes[0].SubItems.Count == 0)
                {
                    var xmlParentNode = node.Tag as XmlNode;
                    if (xmlParentNode == null)
                    {
                        throw new InvalidOperationException("Null xmlNode");
                    }

                    // Children go beneath the destination computed for their parent, keeping the
                    // folder structure under a new destination parent.
                    var destinationUri = GetDestinationUri(xmlParentNode, destinationParentUri);
                    RestoreXmlItems(restoreItems, xmlParentNode.ChildNodes, destinationUri);
                }
                // Also applies to nodes whose children were loaded. Duplicate destinations from
                // overlapping passes are dropped by AddRestoreItem.
                if (node.Nodes.Count > 0 && node.CheckBoxVisible && node.CheckState != CheckState.Unchecked)
                {
                    var xmlParentNode = node.Tag as XmlNode;
                    if (xmlParentNode != null)
                    {
                        var destinationUri = GetDestinationUri(xmlParentNode, destinationParentUri);
                        AddRestoreItems(restoreItems, node.Nodes, destinationUri);
                    }
                }
            }
        }

        /// <summary>
        /// Restores an unexpanded subtree straight from the XML: every element at this level is
        /// added, then each SubFolder is descended into with its own destination. Children of
        /// elements that are not SubFolders are not added by this method.
        /// </summary>
        private void RestoreXmlItems(RestoreItems restoreItems, XmlNodeList nodeList, Uri destinationParentUri)
        {
            //  restore current level items, then restore the child items
            foreach (XmlNode node in nodeList)
            {
                AddRestoreItem(restoreItems, node, destinationParentUri);
            }
            foreach (XmlNode node in nodeList)
            {
                if (node.GetItemType().Equals(typeof(SubFolder).ToString()))
                {
                    Uri destinationUri = GetDestinationUri(node, destinationParentUri);
                    RestoreXmlItems(restoreItems, node.ChildNodes, destinationUri);
                }
            }
        }

        /// <summary>
        /// Computes the destination for the element and adds it only if no item with a matching
        /// destination is already listed.
        /// </summary>
        private void AddRestoreItem(RestoreItems restoreItems, XmlNode node, Uri destinationParentUri)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            Uri destinationUri = GetDestinationUri(node, destinationParentUri);

            AddRestoreItem(restoreItems, destinationUri, node);
        }

        /// <summary>
        /// Adds each checked library under the external libraries header. With no destination
        /// folder a library keeps its Url. Otherwise the text after the prefix returned by
        /// GetDataVaultUrl is appended directly to the destination folder, so the library's path
        /// below that prefix is kept.
        /// </summary>
        internal void AddExternalLibrariesRestoreItems(RestoreItems restoreItems, Uri destinationFolderUri)
        {
            if (ExternalLibrariesNode == null)
            {
                return;
            }

            foreach (TreeListViewNode node in ExternalLibrariesNode.Nodes)
            {
                XmlNode xmlNode = node.Tag as XmlNode;
                if (node.CheckBoxVisible && node.CheckState != CheckState.Unchecked)
                {
                    // Nodes under this header come from AddLinkedObjectsNodes, so each Tag holds
                    // the element whose Url is read here.
                    Uri uri = xmlNode.GetUri();
                    Uri destinationUri;
                    
                    if (destinationFolderUri == null)
                    {
                        destinationUri = uri;
                    }
                    else
                    {
                        string dataVaultUrl = uri.GetDataVaultUrl().ToString();
                        string relativeUrl = uri.ToString().Substring(dataVaultUrl.Length);
                        destinationUri = new Uri(destinationFolderUri + relativeUrl);
                    }

                    AddRestoreItem(restoreItems, destinationUri, xmlNode);
                }
            }
        }

        /// <summary>
        /// Each addition scans the whole list, so an item reached through several selections, or a
        /// library listed in two places, is restored only once per destination.
        /// </summary>
        private void AddRestoreItem(RestoreItems restoreItems, Uri destinationUri, XmlNode node)
        {
            //  when multi-selection happens, only bring in one copy of the item
            bool alreadyInRestoreList = restoreItems.Any(item => UriHelper.IsUriMatch(item.DestUri, destinationUri));
            if (!alreadyInRestoreList)
            {
                restoreItems.Add(destinationUri, node);
            }
        }
    }
}
