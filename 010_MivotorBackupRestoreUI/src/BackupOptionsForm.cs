/*
 * Shows a dialog where the user picks a target file and options, then backs up a given set of data
 * items to that file. The constructor stores the item URLs and shows a waiting card. On load, a
 * background worker walks the item hierarchy into an in-memory wrapper tree, and the completion
 * handler turns that tree into check-box tree nodes on the UI thread. It also adds a group of
 * linked objects referenced by sequences and unchecks the items excluded at the start. Check
 * changes spread down to children, one level up to parents, and to nodes sharing a spectral
 * library URL. Start turns every unchecked node into an exclude list, checks the path, locks and
 * authorization, and runs the backup engine under a progress dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;
using Mivotor.BackupRestore.UI.Utils;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserManager.UserInterface;
using PrivilegedAction = Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.BackupRestore.UI
{
    public class BackupOptionsForm : BaseForm
    {
        /// <summary>
        /// Card name of the tree view in m_CardLayout; the worker's completion handler switches to
        /// this card once the tree is built.
        /// </summary>
        private const string m_TreeCardName = "data";
        /// <summary>
        /// File extension of the backup target, used for the dialog filter, default extension, MRU
        /// lookup and path validation.
        /// </summary>
        private const string m_cmbx = ".cmbx"; 
        /// <summary>
        /// Suffix appended to a type's full name to form the image key of its linked-object icon;
        /// AddLinkImage and AddLinkedObjectToTree must build the same key.
        /// </summary>
        private const string LinkIdentifier = "_Link";
        /// <summary>
        /// Root items to back up, in the order given; the first entry supplies the default file
        /// name and the item checked for authorization.
        /// </summary>
        private readonly List<Uri> m_BackupItemsUri = new List<Uri>();
        /// <summary>
        /// Exclusions supplied by the caller, applied once to the freshly built tree by
        /// ApplyExcludes; the exclusions actually sent to the engine are rebuilt from the tree on
        /// Start.
        /// </summary>
        private readonly List<Uri> m_ExcludeItemsUri = new List<Uri>();
        /// <summary>
        /// One node per linked object URL under the linked-objects group; the key check in
        /// AddLinkedObjectToTree keeps a URL from being added twice.
        /// </summary>
        private readonly Dictionary<Uri, TreeListViewNode> m_LinkedObjectsUri = new Dictionary<Uri, TreeListViewNode>();
        /// <summary>
        /// Spectral library URL mapped to nodes that must share its check state; entries are
        /// created with empty lists while leaf library nodes are built.
        /// </summary>
        private readonly Dictionary<Uri, List<TreeListViewNode>> m_LibrariesUri = new Dictionary<Uri, List<TreeListViewNode>>(); 

        /// <summary>
        /// Set while a user check change is being spread through the tree, so AfterCheck events
        /// raised in that time are ignored.
        /// </summary>
        private bool m_CheckOperationInProgress;
        private Version m_TargetCmbxVersion; 
        /// <summary>
        /// True when the text in the target box has not yet passed IsPathValid; the BackupFilePath
        /// setter clears it and any edit to the box sets it again.
        /// </summary>
        private bool m_NeedToValidateFilePathOnStart; 

        /// <summary>
        /// Both sequences must be non-null; an empty backupItems is allowed and leads to a
        /// read-only form on load.
        /// </summary>
        public BackupOptionsForm(IEnumerable<Uri> backupItems, IEnumerable<Uri> excludeItems)
        {
            if (backupItems == null)
            {
                throw new ArgumentNullException("backupItems");
            }

            if (excludeItems == null)
            {
                throw new ArgumentNullException("excludeItems");
            }

            // Controls must exist before the lists, worker events and card names below are
            // touched.
            InitializeComponent();
            m_BackupItemsUri.AddRange(backupItems);
            m_ExcludeItemsUri.AddRange(excludeItems);

            // The worker is only started in OnFormLoad, so wiring its handlers here is early
            // enough.
            m_TreeWorker.RunWorkerCompleted += OnTreeWorkerRunWorkerCompleted;
            m_TreeWorker.DoWork += OnTreeWorkerDoWork;
            m_TreeWorker.WorkerSupportsCancellation = true;

            // Card names are set again with fixed strings so that "waiting" and m_TreeCardName
            // match the values later passed to SelectedCard.
            m_CardLayout.BeginInit();
            m_CardLayout.SetCardName(m_WaitingPanel, "waiting");
            m_CardLayout.SetCardName(tlvBackupItems, m_TreeCardName);
            m_CardLayout.LayoutMode = CardLayoutMode.SingleCard;
            m_CardLayout.EndInit();
            m_CardLayout.SelectedCard = "waiting";
            // Runs after the URL list is filled, because the default file name comes from the
            // first item.
            InitFileSaveDialog();
        }

        /// <summary>
        /// Convenience overload with no initial exclusions.
        /// </summary>
        public BackupOptionsForm(IEnumerable<Uri> backupItems)
            : this(backupItems, Enumerable.Empty<Uri>())
        {
        }

        /// <summary>
        /// Sets up the save dialog and derives a default target path from the first item's URL.
        /// </summary>
        private void InitFileSaveDialog()
        {
            saveFileDialog1.Filter = String.Format(Resources.StandardBackupFileFilterExpression, m_cmbx);
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.DefaultExt = m_cmbx;
            // Existing files are accepted without a prompt; IsPathValid also accepts an existing
            // file at once.
            saveFileDialog1.OverwritePrompt = false; 
            saveFileDialog1.FileOk += OnSaveFileDialogFileOk; 
            
            // Version 2.0 corresponds to filter index 1 chosen above.
            TargetCmbxVersion = new Version("2.0"); 
            if (m_BackupItemsUri.Count == 0)
            {
                return;
            }
            Uri firstUri = m_BackupItemsUri[0];
            // Example: a URL whose path is "/C:/Data/My%20Seq" unescapes to "/C:/Data/My Seq",
            // giving the default name "My Seq".
            saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(firstUri.AbsolutePath));

            string fileName = Path.GetFileName(Uri.UnescapeDataString(firstUri.AbsolutePath));
            try
            {
                // The directory comes from the MRU helper; for "My Seq" the target becomes
                // "<dir>\My Seq.cmbx".
                BackupFilePath = Path.Combine(MruFileHelper.GrabMruDirectory(m_cmbx), Path.ChangeExtension(fileName, m_cmbx));
            }
            catch (Exception)
            {
                // If the MRU lookup throws for any reason, the user's personal documents folder is
                // used instead.
                BackupFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.ChangeExtension(fileName, m_cmbx));
            }

            // Set after the setter above has cleared the flag, so the default path is still
            // validated when Start is pressed.
            m_NeedToValidateFilePathOnStart = true; 
        }

        /// <summary>
        /// Builds the shared image list on first access, keyed by item type and sample type names,
        /// and returns the same list afterwards.
        /// </summary>
        private ImageList TreeImages
        {
            get
            {
                // An empty list is the sign that it has not been filled yet; later additions for
                // file extensions make it non-empty.
                if (m_ImageList.Images.Count == 0)
                {
                    m_ImageList.Images.Add(ItemTypeId.DataVault.ToString(), Resources.Datasource_16x16);
                    m_ImageList.Images.Add(ItemTypeId.Folder.ToString(), Resources.Folder_16x16);
                    m_ImageList.Images.Add(ItemTypeId.Sequence.ToString(), Resources.Sequence_16x16);
                    m_ImageList.Images.Add(ItemTypeId.SpectraLibrary.ToString(), Resources.SpectralLibrary_16x16);
                    m_ImageList.Images.Add(ItemTypeId.ReportDefinition.ToString(), Resources.ReportDefinition_16x16);
                    m_ImageList.Images.Add(ItemTypeId.DataPresentationLayout.ToString(), Resources.Presentation_16x16);
                    m_ImageList.Images.Add(ItemTypeId.Procedure.ToString(), Resources.Procedure_16x16);
                    m_ImageList.Images.Add(ItemTypeId.InstrumentMethod.ToString(), Resources.InstrumentMethod_16x16);
                    m_ImageList.Images.Add(ItemTypeId.ProcessingMethod.ToString(), Resources.ProcessingMethod_16x16);
                    m_ImageList.Images.Add(ItemTypeId.Signal.ToString(), Resources.Signal_16x16);
                    m_ImageList.Images.Add(ItemTypeId.InjectionQuery.ToString(), Resources.Query_16x16);
                    m_ImageList.Images.Add(ItemTypeId.AuditTrail.ToString(), Resources.AuditTrail_16x16);
                    m_ImageList.Images.Add(ItemTypeId.ElectronicReport.ToString(), Resources.ElectronicReport_16x16);
                    m_ImageList.Images.Add(ItemTypeId.Injection.ToString(), Resources.InjectionBlank_16x16);
                    // Blank samples reuse the same picture as the generic Injection key.
                    m_ImageList.Images.Add(SampleType.Blank.ToString(), Resources.InjectionBlank_16x16);
                    m_ImageList.Images.Add(SampleType.Matrix.ToString(), Resources.InjectionMatrix_16x16);
                    m_ImageList.Images.Add(SampleType.Spiked.ToString(), Resources.InjectionSpiked_16x16);
                    m_ImageList.Images.Add(SampleType.Standard.ToString(), Resources.InjectionStandard_16x16);
                    m_ImageList.Images.Add(SampleType.Unknown.ToString(), Resources.InjectionUnknown_16x16);
                    m_ImageList.Images.Add(SampleType.Validation.ToString(), Resources.InjectionValidation_16x16);
                    m_ImageList.Images.Add(SampleType.Unspiked.ToString(), Resources.InjectionUnspiked_16x16);

                    // Keys here are full type names plus LinkIdentifier; AddLinkedObjectToTree
                    // concatenates a Type with the same suffix, which uses the same full name.
                    AddLinkImage(Resources.ReportDefinition_16x16, typeof(ReportDefinition).ToString());
                    AddLinkImage(Resources.Presentation_16x16, typeof(DataPresentationLayout).ToString());
                    AddLinkImage(Resources.SpectralLibrary_16x16, typeof(SpectraLibrary).ToString());
                }
                return m_ImageList;
            }
        }

        /// <summary>
        /// Draws the small shortcut arrow at the bottom of the passed image itself, then stores it
        /// under the given key.
        /// </summary>
        private void AddLinkImage(Image mainImage, string objectType)
        {
            Image arrowIcon = Resources.Shortcut_7x7;

            using (Graphics g = Graphics.FromImage(mainImage))
            {
                ImageHelper.DrawImage(g, new Rectangle(0, 0, mainImage.Width, mainImage.Height), arrowIcon,
                                      System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom);
                m_ImageList.Images.Add(objectType + LinkIdentifier, mainImage);
            }
        }

        /// <summary>
        /// Reads and writes the target text box directly, so typed text and paths set by code share
        /// one value.
        /// </summary>
        public string BackupFilePath
        {
            get { return textTargetFile.Text; }
            private set
            {
                textTargetFile.Text = value;
                // Assigning Text fires TextChanged, which sets the flag; clearing it afterwards
                // marks a path set by code as already checked.
                m_NeedToValidateFilePathOnStart = false; 
            }
        }

        public Version TargetCmbxVersion
        {
            get { return m_TargetCmbxVersion; }
            // The label switches to the version 2 text only for exactly 2.0; any other version
            // shows the version 1 text.
            set
            {
                m_TargetCmbxVersion = value;
                labelTargetFile.Text = (value == new Version("2.0")) ? Resources.CreateV2CMBXLabel : Resources.CreateV1CMBXLabel; 
            }
        }

        /// <summary>
        /// Entry point for user check changes; spreads the change through children, parents and
        /// linked library nodes exactly once.
        /// </summary>
        private void OnBackupItemsAfterCheck(object sender, LidorSystems.IntegralUI.ObjectEventArgs e)
        {
            if (m_CheckOperationInProgress)
            {
                return;
            }

            TreeListViewNode checkedNode = e.Object as TreeListViewNode;
            if (checkedNode == null)
            {
                return;
            }
            // The finally block resets the guard even if propagation throws, so later check events
            // are not ignored forever.
            m_CheckOperationInProgress = true;
            try
            {
                BackupItemCheckedUpdate(checkedNode);
            }
            finally
            {
                m_CheckOperationInProgress = false;
            }
        }

        /// <summary>
        /// A node with children pushes its state down one level, and runs the library sync only for
        /// children whose state actually changed. A leaf syncs its libraries and then recomputes
        /// its parent.
        /// </summary>
        private void BackupItemCheckedUpdate(TreeListViewNode checkedNode)
        {
            bool checkedState = checkedNode.Checked; 

            if (checkedNode.Nodes.Count > 0)
            {
                foreach (TreeListViewNode childNode in checkedNode.Nodes)
                {
                    if (childNode.Checked != checkedState)
                    {
                        childNode.Checked = checkedState;
                        NodeCheckedUpdate(childNode);
                    }
                }
            }
            else
            {
                NodeCheckedUpdate(checkedNode);
                NodeCheckedParentUpdate(checkedNode);
            }
        }

        /// <summary>
        /// Recomputes only the direct parent: it takes the children's shared state if all match,
        /// else Indeterminate. Example: with three injections checked, unchecking one makes the
        /// parent Indeterminate; unchecking the other two makes it Unchecked.
        /// </summary>
        private void NodeCheckedParentUpdate(TreeListViewNode checkedNode)
        {
            TreeListViewNode parentNode = ((checkedNode != null) ? checkedNode.Parent : null);
            if (parentNode == null)
            {
                return;
            }

            bool isChecked = checkedNode.Checked; 
            bool checkParent = parentNode.Nodes.Cast<TreeListViewNode>().All(childNode => childNode.Checked == isChecked);
            if (checkParent)
            {
                // Also handles a parent left Indeterminate whose Checked value already equals the
                // new state, so it is still resolved.
                if ((parentNode.Checked != isChecked) || (parentNode.CheckState == CheckState.Indeterminate))
                {
                    parentNode.Checked = isChecked;
                }
            }
            else
            {
                if (parentNode.CheckState != CheckState.Indeterminate)
                {
                    parentNode.CheckState = CheckState.Indeterminate;
                }
            }
        }

        /// <summary>
        /// Only acts for nodes whose wrapper type is SpectraLibrary, compared by full type name. It
        /// copies the node's state to its linked-object node and to each node recorded for that
        /// URL, then recomputes those nodes' parents.
        /// </summary>
        private void NodeCheckedUpdate(TreeListViewNode checkedNode)
        {
            NodeWrapper wrapper = (checkedNode != null) ? (checkedNode.Tag as NodeWrapper) : null;
            if ((wrapper == null) || (wrapper.ItemType.ClassType.FullName != typeof(SpectraLibrary).FullName))
            {
                return;
            }

            bool checkState = checkedNode.Checked;
            Uri uri = wrapper.ItemUrl;
            if (m_LinkedObjectsUri.ContainsKey(uri))
            {
                TreeListViewNode linkedObject = m_LinkedObjectsUri[uri];
                // Only changed nodes are written, so nodes already in the target state do not get
                // their parents recomputed again.
                if (linkedObject.Checked != checkState)
                {
                    linkedObject.Checked = checkState;
                    NodeCheckedParentUpdate(linkedObject);
                }
            }

            if (m_LibrariesUri.ContainsKey(uri))
            {
                List<TreeListViewNode> LinkedObjects = m_LibrariesUri[uri];
                foreach (TreeListViewNode node in LinkedObjects)
                {
                    if (node.Checked != checkState)
                    {
                        node.Checked = checkState;
                        NodeCheckedParentUpdate(node);
                    }
                }
            }
        }

        /// <summary>
        /// Expanding can reveal longer names, so the columns are resized to their content each
        /// time.
        /// </summary>
        private void OnTreeNodeAfterExpand(object sender, LidorSystems.IntegralUI.ObjectEventArgs e)
        {
            AutoSizeTreeListViewColumns();
        }

        /// <summary>
        /// Runs on the worker thread with its own item cache scope, which is disposed when the tree
        /// is built. The result is null if the argument is not a URL sequence.
        /// </summary>
        private static void OnTreeWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            using (ItemCache cache = new ItemCache())
            using (CacheScope scope = new CacheScope(cache))
            {
                IEnumerable<Uri> backupItems = e.Argument as IEnumerable<Uri>;
                if (backupItems != null)
                {
                    e.Result = BuildWrapperTree(backupItems);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. If the form has been disposed meanwhile, the result is dropped.
        /// </summary>
        private void OnTreeWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!IsDisposed)
            {
                // A failure while walking the items aborts the whole dialog rather than showing a
                // partial tree.
                if (e.Error != null)
                {
                    ChromeleonExceptionHandler.ReportError(e.Error, ErrorReportMode.Default, Resources.ErrorDuringInit);
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }
                m_CardLayout.SelectedCard = m_TreeCardName;
                IEnumerable<NodeWrapper> rootNodes = e.Result as IEnumerable<NodeWrapper>;
                // Builds the nodes first; excludes can only be applied to nodes that exist.
                BuildGuiTree(rootNodes);
                foreach (TreeListViewNode rootNode in tlvBackupItems.Nodes)
                {
                    ApplyExcludes(rootNode);
                }
            }
        }

        /// <summary>
        /// Marks the F1 request handled so only this form's help topic is shown.
        /// </summary>
        private void OnFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            ShowHelp();
        }

        /// <summary>
        /// Cancelling stops the default help-button behaviour, and the help topic is shown instead.
        /// </summary>
        private void OnFormHelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ShowHelp();
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            try
            {
                Icon = Resources.TransferFile_general;
                Text = Resources.SendToCaption;
                // With nothing to back up, the form stays open but every top-level control is
                // disabled and no worker is started.
                if (m_BackupItemsUri.Count == 0)
                {
                    SetReadOnlyMode();
                    return;
                }

                CreateTreeListViewLayout();
                // The URL list is passed as the worker argument; OnTreeWorkerDoWork reads it back
                // as a URL sequence.
                m_TreeWorker.RunWorkerAsync(m_BackupItemsUri);
            }
            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Default, Resources.ErrorDuringInit);
                DialogResult = DialogResult.Abort;
                Close();
            }
        }

        /// <summary>
        /// Releases tree nodes and the item list when the form closes, whatever the dialog result.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            tlvBackupItems.Nodes.Clear();
            m_BackupItemsUri.Clear();
        }

        /// <summary>
        /// Any edit in the target box, by the user or by code, requires the path to be validated
        /// again.
        /// </summary>
        private void OnTargetFileTextChanged(object sender, EventArgs e)
        {
            m_NeedToValidateFilePathOnStart = true; 
        }

        /// <summary>
        /// Opens the save dialog in the current target's folder, or with the first item's name if
        /// the box is empty.
        /// </summary>
        private void OnBrowseButtonClick(object sender, EventArgs e)
        {
            // Define initial save.FilenName here 
            if (BackupFilePath.Length > 0)
            {
                saveFileDialog1.InitialDirectory = Path.GetDirectoryName(BackupFilePath);
                saveFileDialog1.RestoreDirectory = true;
                saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(BackupFilePath);
            }
            else
            {
                Uri firstUri = m_BackupItemsUri[0];
                saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(firstUri.AbsolutePath));
            }
            
            if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                BackupFilePath = saveFileDialog1.FileName; 
                // Filter index is one-based: 1 selects format 2.0, and any other filter selects
                // 1.0. Only the 2.0 format keeps the versions check box enabled.
                TargetCmbxVersion = new Version((saveFileDialog1.FilterIndex == 1) ? "2.0" : "1.0"); 
                checkBoxVersions.Enabled = saveFileDialog1.FilterIndex == 1; 
            }
        }

        /// <summary>
        /// Runs the backup. It validates the path, builds exclusions from the tree, warns about
        /// locked injections, checks authorization, then hands off to the engine and shows
        /// progress.
        /// </summary>
        private void OnButtonStartClick(object sender, EventArgs e)
        {
            if (m_BackupItemsUri.Count == 0)
            {
                return;
            }

            // Paths set by code and not edited since skip this step; the validated, possibly
            // normalized path is written back and the flag cleared.
            if (m_NeedToValidateFilePathOnStart)
            {
                string path = BackupFilePath;
                if (!IsPathValid(ref path))
                {
                    return;
                }
                BackupFilePath = path; 
            }

            // Collected before the lock check, so injections the user unchecked do not trigger the
            // warning.
            List<Uri> excludeItemsUri = new List<Uri>();
            AddExcludeItems(tlvBackupItems.Nodes, excludeItemsUri);
            bool showUnlockVersionsInfo = false;
            // The check applies only when version backup is off and the target format is 2.0;
            // Version("2.0").ToString() is "2.0".
            if (checkBoxVersions.Checked == false && TargetCmbxVersion.ToString() == "2.0")
            {
                // Verify if there are injections to include in this backup that are locked 
                foreach (Uri uri in m_BackupItemsUri)
                {
                    // Only top-level items that are sequences are examined. The scan stops at the
                    // first sequence with a locked, non-excluded injection, and the result also
                    // decides KeepLocksFlag below.
                    IDataItem item;
                    if (ItemCache.TryGetItem(uri, out item))
                    {
                        ISequence sequence = item as ISequence;
                        if (sequence != null)
                        {
                            IInjectionList lockedInjections =  sequence.Injections;
                            showUnlockVersionsInfo = (lockedInjections.Any<IInjection>(x => x.SingleInjectionLocked && !excludeItemsUri.Contains(x.Url)));
                            
                            if (showUnlockVersionsInfo)
                            {
                                break;
                            }
                        }
                    }
                }
                if (showUnlockVersionsInfo)
                {
                    DialogResult res = MessageBox.Show(Resources.BackupVersionsNotSelected, 
                        Resources.SendToCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    // Answering No returns to the dialog without starting anything.
                    if (res == DialogResult.No)
                    {
                        return;
                    }
                }
            }
            
            // Default result: authorized with an empty comment, used when the first item is not in
            // the cache.
            PrivilegedAction.PrivilegedActionResult actionResult = new PrivilegedAction.PrivilegedActionResult(true, String.Empty, null) ;
            IDataItem firstBackupItemObject = null;
            if (ItemCache.TryGetItem(m_BackupItemsUri.First(), out firstBackupItemObject))
            {
                // Authorization and the user's comment come from the first item and its restore
                // privilege only; a refused authorization leaves the dialog open.
                actionResult = ContainedObjectsHelper.AuthorizeAndComment(firstBackupItemObject, AccessCheck.GetPrivilegeId(firstBackupItemObject, AccessCheck.PrivilegedOperation.Restore), null);
                if (!actionResult.IsAuthorized)
                {
                    return;
                }
            }
             
            try
            {
                using (IBackup backup = Backup.GetBackupEngine(false, TargetCmbxVersion)) 
                {
                    // The progress form is bound to the engine before Start, and this form is
                    // hidden while the progress dialog is shown.
                    ProgressForm progressForm = new ProgressForm(backup, BackupFilePath);
                    Hide();
                    String backupFileName = BackupFilePath; 
                    // Flags are combined from the check boxes; with all boxes off and no lock
                    // warning the value stays 0.
                    BackupOptions options = 0;
                    if (checkBox3DFields.Checked)
                    {
                        options |= BackupOptions.BackupAssociatedObjects | BackupOptions.BackupAssociatedFolders;
                    }
                    if (checkBoxVersions.Checked)
                    {
                        options |= BackupOptions.BackupInjectionVersions;
                    }
                    if (checkBoxDeleteOriginal.Checked)
                    {
                        options |= BackupOptions.DeleteOriginal;
                    }
                    if (showUnlockVersionsInfo)
                    {
                        options |= BackupOptions.KeepLocksFlag;
                    }
                    // Comment text is trimmed; the final true argument and the exclude list are
                    // passed through unchanged.
                    backup.Start(m_BackupItemsUri, backupFileName, textBackupComment.Text.Trim(), actionResult.Comment, options, true, excludeItemsUri);
                    // This form's result mirrors the progress dialog's, and any result other than
                    // OK clears the target path.
                    DialogResult = progressForm.ShowDialog(Owner); 

                    if (DialogResult != DialogResult.OK)
                    {
                        BackupFilePath = null;
                    }
                }  
                // Runs only after the engine is disposed; an exception skips the close and instead
                // reports the error and sets Abort.
                Close();
            }
            // ReSharper disable once CatchAllClause
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Default);
                DialogResult = DialogResult.Abort;
            }

        }

        /// <summary>
        /// Returns true for an existing file right away. Otherwise the path must be rooted, already
        /// in normalized form, in an existing folder and have a non-empty name. Example:
        /// "C:\a\..\b.cmbx" normalizes to "C:\b.cmbx" and is rejected.
        /// </summary>
        private bool IsPathValid(ref string path)
        {
            // The extension check may rewrite path, which is why it is passed by reference and
            // written back by the caller.
            if (!ValidateFilePathWithExt(ref path, m_cmbx))
            {
                return false; 
            }
            
            try
            {
                if (File.Exists(path))
                {
                    return true; 
                }
                if (!Path.IsPathRooted(path))
                {
                    MessageBox.Show(Resources.IsPathValid_TargetPathMustBeFullPath);
                    return false;
                }
                if ((Path.GetFullPath(path)) != path)
                {
                    MessageBox.Show(Resources.IsPathValid_TargetPathInvalid);
                    return false;
                }
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    MessageBox.Show(Resources.IsPathValid_TargetDirectoryDoesNotExist); 
                    return false;
                }
                if (Path.GetFileNameWithoutExtension(path).Length <= 0)
                {
                    MessageBox.Show(Resources.IsPathValid_TargetPathMustHaveFilename);
                    return false;
                }
            }
            catch
            {
                MessageBox.Show(Resources.IsPathValid_TargetPathInvalid);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This recursive method traverses the assigned tree nodes and their subtrees and collects exclude items
        /// </summary>
        /// <param name="treeNodes">Nodes from which we need to build a exclude item list</param>
        /// <param name="excludeItems">Resulting exclude item list</param>
        private static void AddExcludeItems(TreeListViewNodeCollection treeNodes, List<Uri> excludeItems)
        {
            // Only nodes with a visible check box in the Unchecked state count; Indeterminate
            // nodes and nodes without a wrapper tag are not added, but their children are still
            // visited.
            foreach (TreeListViewNode childNode in treeNodes)
            {
                NodeWrapper childNodeWrapper = childNode.Tag as NodeWrapper;
                if (childNodeWrapper != null)
                {
                    if (childNode.CheckBoxVisible && (childNode.CheckState == CheckState.Unchecked))
                    {
                        if (!excludeItems.Contains(childNodeWrapper.ItemUrl))
                        {
                            excludeItems.Add(childNodeWrapper.ItemUrl);
                        }
                    }
                }
                if (childNode.Nodes.Count > 0)
                {
                    AddExcludeItems(childNode.Nodes, excludeItems);
                }
            }
        }

        /// <summary>
        /// This recursive method creates and adds TreeListViewNodes to the main nodesTree from 
        /// NodeWrapper tree. 
        /// </summary>
        private TreeListViewNode CreateGuiTreeNode(NodeWrapper wrapper, List<TreeListViewNode> linkedObjectsNodes)
        {
            TreeListViewNode guiNode;
            NodeWrapperParent wrapperNode = wrapper as NodeWrapperParent;
            if (wrapperNode != null)
            {
                // Only sequences get an injections group; injection leaves under any other parent
                // are given no place in the tree.
                TreeListViewNode injectionsRootNode = null;
                if (wrapperNode.ItemType.ItemTypeId == ItemTypeId.Sequence)
                {
                    injectionsRootNode = new TreeListViewNode(Resources.Injections);
                }
                
                // Parent nodes have no check box, so they are never excluded by AddExcludeItems.
                guiNode = new TreeListViewNode { CheckBoxVisible = false, Tag = wrapper }; 
                guiNode.SubItems.Add(new TreeListViewSubItem(wrapper.ItemName));
                guiNode.SubItems.Add(new TreeListViewSubItem(string.Empty));
                guiNode.ImageIndex = TreeImages.Images.IndexOfKey(wrapper.ItemType.ItemTypeId.ToString());
                guiNode.SelectedImageIndex = guiNode.ImageIndex;

                // Children are ordered with folders first, then sequences, then all others.
                // OrderBy is stable, so [Report, Sequence, Folder] becomes [Folder, Sequence,
                // Report] while equal ranks keep their order.
                List<ItemTypeId> preferences = new List<ItemTypeId> { ItemTypeId.Folder, ItemTypeId.Sequence };

                // Types outside the preference list rank with Int32.MaxValue, so they all sort
                // after folders and sequences.
                int GetPreferenceIndex(NodeWrapper w)
                {
                    int idx = preferences.IndexOf(w.ItemType.ItemTypeId); 
                    if (idx < 0)
                    {
                        return Int32.MaxValue;
                    }
                    return idx;
                }
                foreach (NodeWrapper child in wrapperNode.Children.OrderBy(GetPreferenceIndex))
                {
                    NodeWrapperParent wrapperChildNode = child as NodeWrapperParent;
                    if (wrapperChildNode != null)
                    {
                        TreeListViewNode subtreeNode = CreateGuiTreeNode(wrapperChildNode, linkedObjectsNodes);
                        guiNode.Nodes.Add(subtreeNode);
                    }
                    else
                    {
                        // Napa3: Detect a spectral library node
                        InjectionNodeWrapper injectionNode = child as InjectionNodeWrapper;
                        SpectraLibraryNodeWrapper libraryNode = child as SpectraLibraryNodeWrapper; 
                        TreeListViewNode leafNode = new TreeListViewNode
                        {
                            Tag = child
                        };
                        leafNode.SubItems.Add(new TreeListViewSubItem(child.ItemName));
                        leafNode.SubItems.Add(new TreeListViewSubItem(string.Empty));
                        if (injectionNode != null)
                        {
                            string imageSampleType = injectionNode.SampleType.ToString();
                            leafNode.CheckBoxVisible = true;
                            leafNode.ImageIndex = TreeImages.Images.IndexOfKey(imageSampleType);
                            leafNode.SelectedImageIndex = leafNode.ImageIndex;
                            if (injectionsRootNode != null)
                            {
                                injectionsRootNode.Nodes.Add(leafNode);
                            }
                            // Injections start checked; only these leaves and linked objects carry
                            // visible check boxes.
                            leafNode.CheckState = CheckState.Checked;
                        }
                        else if (libraryNode != null)
                        {
                            // The image key is the last part of the type's full name, for example
                            // ".SpectraLibrary" without its dot.
                            string imageSampleType = Path.GetExtension(typeof(SpectraLibrary).ToString()).Substring(1); 
                            leafNode.CheckBoxVisible = false;
                            leafNode.ImageIndex = TreeImages.Images.IndexOfKey(imageSampleType);
                            leafNode.SelectedImageIndex = leafNode.ImageIndex;
                            leafNode.CheckState = CheckState.Checked;

                            Uri spectraLibraryReferenceUri = libraryNode.ItemUrl;
                            
                            // Napa3: Every library node might be linked multiple times in the procunits
                            if (!m_LibrariesUri.ContainsKey(spectraLibraryReferenceUri))
                            {
                                m_LibrariesUri.Add(spectraLibraryReferenceUri, new List<TreeListViewNode>());
                            }

                            guiNode.Nodes.Add(leafNode);
                        }
                        else
                        {
                            // Associated files are keyed by file extension and get their image on
                            // first use; an unknown key gives IndexOfKey −1, which leaves the node
                            // without an image.
                            string imageExt = child.ItemType.ItemTypeId.ToString(); 
                            if (child.ItemType.ItemTypeId == ItemTypeId.AssociatedFile)
                            {
                                string ext = Path.GetExtension(child.ItemName);
                                if (!TreeImages.Images.ContainsKey(ext))
                                {
                                    TreeImages.Images.Add(ext, Helpers.GetImageFromExtension(ext));
                                }
                                imageExt = ext;
                            }
                            leafNode.CheckBoxVisible = false; 
                            leafNode.ImageIndex = TreeImages.Images.IndexOfKey(imageExt);
                            leafNode.SelectedImageIndex = leafNode.ImageIndex;
                            guiNode.Nodes.Add(leafNode);
                        }
                    }
                }

                // Napa3: Add the "injections" node if there are some
                if (injectionsRootNode != null && injectionsRootNode.Nodes.Count > 0)
                {
                    injectionsRootNode.ImageIndex = TreeImages.Images.IndexOfKey(ItemTypeId.Folder.ToString());
                    injectionsRootNode.SelectedImageIndex = injectionsRootNode.ImageIndex;
                    guiNode.Nodes.Add(injectionsRootNode);

                    injectionsRootNode.CheckState = CheckState.Checked;
                }


                // Napa3: For every sequence we need to check the metadata - whether there is linked objects that need to be linked
                if (injectionsRootNode != null)
                {
                    // The sequence is loaded through the item cache by its URL.
                    Sequence sequence = ItemCache.GetItem(wrapperNode.ItemUrl) as Sequence;

                    foreach (IProcessingMethod method in sequence.ProcessingMethods)
                    {
                        foreach (IScreeningLibraryReference reference in method.SpectraLibraryScreening.LibraryReferences)
                        {
                            bool isAbsUri = reference.Url.IsAbsoluteUri;

                            // Only absolute library references are followed, and each one is added
                            // once and only if the cache can resolve it.
                            if (isAbsUri)
                            {

                                Uri spectraLibraryReferenceUri =
                                    reference.Url.IsAbsoluteUri
                                        ? reference.Url
                                        : new Uri(sequence.Url.OriginalString + Path.AltDirectorySeparatorChar +
                                                  reference.Url.OriginalString);

                                if (!m_LinkedObjectsUri.ContainsKey(spectraLibraryReferenceUri))
                                {
                                    IDataItem item;
                                    if (ItemCache.TryGetItem(spectraLibraryReferenceUri, out item))
                                    {
                                        AddLinkedObjectToTree(linkedObjectsNodes, item, typeof (SpectraLibrary));
                                    }
                                }
                            }
                        }
                    }

                    // Napa3: Check the PresentationLayout and ReportDefinition references
                    // Re-link report definition
                    if (sequence.PreferredReportDefinitionName != String.Empty &&
                        sequence.PreferredReportDefinition != null)
                    {
                        IDataItem reportDefItem;
                        ItemCache.TryGetItem(sequence.PreferredReportDefinition.Url, out reportDefItem);

                        if (!sequence.ReportDefinitions.Contains(sequence.PreferredReportDefinition))
                        {
                            AddLinkedObjectToTree(linkedObjectsNodes, reportDefItem, typeof(ReportDefinition));
                        }
                    }

                    // Re-link presentation layout
                    if (sequence.PreferredDataPresentationLayoutName != String.Empty &&
                        sequence.PreferredDataPresentationLayout != null)
                    {
                        IDataItem presentationItem;
                        ItemCache.TryGetItem(sequence.PreferredDataPresentationLayout.Url, out presentationItem);

                        if (!sequence.DataPresentationLayouts.Contains(sequence.PreferredDataPresentationLayout))
                        {
                            AddLinkedObjectToTree(linkedObjectsNodes, presentationItem, typeof(DataPresentationLayout));
                        }
                    }
                }

            }
            else // Leaf node
            {
                // A root that is not a parent item gets a single node with no check box and an
                // image chosen like other leaves.
                string imageExt = wrapper.ItemType.ItemTypeId.ToString(); 
                if (wrapper.ItemType.ItemTypeId == ItemTypeId.AssociatedFile)
                {
                    string ext = Path.GetExtension(wrapper.ItemName);
                    if (!TreeImages.Images.ContainsKey(ext))
                    {
                        TreeImages.Images.Add(ext, Helpers.GetImageFromExtension(ext));
                    }
                    imageExt = ext;
                }
                guiNode = new TreeListViewNode
                {
                    Tag = wrapper, CheckBoxVisible = false
                };
                guiNode.SubItems.Add(new TreeListViewSubItem(wrapper.ItemName));
                guiNode.SubItems.Add(new TreeListViewSubItem(string.Empty));
                guiNode.ImageIndex = TreeImages.Images.IndexOfKey(imageExt);
                guiNode.SelectedImageIndex = guiNode.ImageIndex;
            }
            return guiNode;
        }

        /// <summary>
        /// Builds a checked-box node for a referenced object with link icon, name and path columns,
        /// and records it by URL. Duplicates are built but not added.
        /// </summary>
        private void AddLinkedObjectToTree(List<TreeListViewNode> linkedObjectsNodes, IDataItem dataItem, Type objectType)
        {
            // The node text and path column use the item's string form with extension removed and
            // escapes decoded; the name column is its last segment.
            string uri = Mivotor.BackupRestore.UI.Utils.Helpers.GetUriStringWithoutFileExtension(dataItem.ToString());
            uri = Uri.UnescapeDataString(uri); 
            string fileName = Path.GetFileNameWithoutExtension(uri); 

            TreeListViewNode linkedObject = new TreeListViewNode(uri);
            linkedObject.SubItems.Add(new TreeListViewSubItem(fileName));
            linkedObject.SubItems.Add(new TreeListViewSubItem(uri));
            linkedObject.CheckBoxVisible = true;
            // Concatenating a Type with the suffix uses its full name, matching the keys made by
            // AddLinkImage.
            linkedObject.SelectedImageIndex = TreeImages.Images.IndexOfKey(objectType + LinkIdentifier);
            linkedObject.ImageIndex = linkedObject.SelectedImageIndex;
            linkedObject.Tag = new NodeWrapper(dataItem);
            
            if (!m_LinkedObjectsUri.ContainsKey(dataItem.Url))
            {
                linkedObjectsNodes.Add(linkedObject);
                m_LinkedObjectsUri.Add(dataItem.Url, linkedObject);
            }
        }


        /// <summary>
        /// This method creates and adds TreeListViewNodes to the main nodesTree from NodeWrapper tree.
        /// </summary>
        private void BuildGuiTree(IEnumerable<NodeWrapper> rootNodes)
        {
            tlvBackupItems.Nodes.Clear();
            tlvBackupItems.ImageList = TreeImages;

            // Updates and layout are suspended while nodes are added; the finally block resumes
            // them and resizes columns even after an exception.
            tlvBackupItems.SuspendUpdate(true);
            tlvBackupItems.SuspendLayout();

            try
            {
                var wrapperTree = new List<NodeWrapper>(rootNodes);
                var linkedObjects = new List<TreeListViewNode>();

                // Napa3: Create all nodes
                foreach (NodeWrapper rootNode in wrapperTree)
                {
                    TreeListViewNode guiNode = CreateGuiTreeNode(rootNode, linkedObjects);
                    NodeWrapper nodeWrapper = guiNode.Tag as NodeWrapper;
                    if (nodeWrapper != null)
                    {
                        // Subitem 1 is the path column; only root nodes get their unescaped URL
                        // there, for example "%20" shown as a space.
                        guiNode.SubItems[1].Text = Uri.UnescapeDataString(nodeWrapper.ItemUrl.ToString());
                    }

                    tlvBackupItems.Nodes.Add(guiNode);
                }

                // Napa3: Add the linked objects
                if (linkedObjects.Count > 0)
                {
                    // The group node has no wrapper tag, so AddExcludeItems skips it but still
                    // visits its linked children.
                    TreeListViewNode objectLinksNode = new TreeListViewNode(Resources.LinkedObjects);
                    objectLinksNode.ImageIndex = TreeImages.Images.IndexOfKey(ItemTypeId.Folder.ToString());
                    objectLinksNode.SelectedImageIndex = objectLinksNode.ImageIndex;

                    tlvBackupItems.Nodes.Add(objectLinksNode);
                    objectLinksNode.CheckBoxVisible = true;

                    foreach (TreeListViewNode treeListViewNode in linkedObjects)
                     {
                         objectLinksNode.Nodes.Add(treeListViewNode);
                         treeListViewNode.CheckState = CheckState.Checked;
                     }
                }
            }
            finally
            {
                tlvBackupItems.ResumeUpdate(true);
                tlvBackupItems.ResumeLayout(true);
                AutoSizeTreeListViewColumns();
            }
        }

        /// <summary>
        /// This method auto sets the columns "width" of the tlvBackupItems treeListView
        /// </summary>
        private void AutoSizeTreeListViewColumns()
        {
            foreach (TreeListViewColumn column in tlvBackupItems.Columns)
            {
                column.AutoSize();
            }
        }

        /// <summary>
        /// Runs on the worker thread and returns one wrapper per root that passes the checks;
        /// rejected roots are dropped silently.
        /// </summary>
        private static IEnumerable<NodeWrapper> BuildWrapperTree(IEnumerable<Uri> backupItems)
        {
            List<NodeWrapper> rootNodes = new List<NodeWrapper>();

            List<Uri> backupItemsList = new List<Uri>(backupItems);
            foreach (Uri item in backupItemsList)
            {
                IDataItem dataItem = ItemCache.GetItem(item);
                NodeWrapper nodeWrapper = CreateWrapperNode(dataItem);
                if (nodeWrapper != null)
                {
                    rootNodes.Add(nodeWrapper);
                }
            }

            return rootNodes;
        }

        /// <summary>
        /// This recursive method will traverse the chromeleon explorer tree while it builds and returns
        /// the intended "tree" of NodeWrapper in memory.
        /// </summary>
        private static NodeWrapper CreateWrapperNode(IDataItem dataItem)
        {
            // Don't deal with the indirect objects located in the recycle bin
            if (RecycleBin.IsInRecycleBin(dataItem.Url)
                || !AccessCheck.HasAccess(dataItem)
                || !AccessCheck.HasPrivilege(dataItem, "ExportChromeleonData"))
            {
                return null;
            }
            
            NodeWrapper nodeWrapper;
            
            IParentItem parentItem;

            // Only sequences and folders are expanded; each parent child is handled recursively
            // and rejected subtrees are left out.
            if ((dataItem is ISequence) || (dataItem is IFolder))
            {
                parentItem = (IParentItem) dataItem;
                nodeWrapper = new NodeWrapperParent(parentItem);
                foreach (IDataItem child in parentItem.Children)
                {
                    IParentItem childCollection = child as IParentItem;
                    // Spectral libraries that are parent items are treated as leaves, so their
                    // contents are not walked.
                    if ((childCollection != null) && (!(childCollection is ISpectraLibrary)))
                    {
                        NodeWrapper childNodeWrapper = CreateWrapperNode(childCollection);
                        if (childNodeWrapper != null)
                        {
                            ((NodeWrapperParent) nodeWrapper).AddChild(childNodeWrapper);
                        }
                    }
                    else
                    {
                        IInjection injection = child as IInjection;
                        SpectraLibrary spectraLibrary = child as SpectraLibrary;
                        // A leaf child is wrapped as an injection, a spectral library or a plain
                        // item, in that order of checks.
                        NodeWrapper childNodeWrapper = (injection == null) ? ((spectraLibrary != null) ? new SpectraLibraryNodeWrapper(spectraLibrary) : new NodeWrapper(child)) : new InjectionNodeWrapper(injection);
                        ((NodeWrapperParent) nodeWrapper).AddChild(childNodeWrapper);
                    }
                }
            }
            else
            {
                IInjection injection = dataItem as IInjection;
                SpectraLibrary spectraLibrary = dataItem as SpectraLibrary;
                nodeWrapper = (injection == null) ? ((spectraLibrary != null) ? new SpectraLibraryNodeWrapper(spectraLibrary) : new NodeWrapper(dataItem)) : new InjectionNodeWrapper(injection);
            }
            return nodeWrapper;
        }

        /// <summary>
        /// Disables only the form's direct child controls, which also disables everything inside
        /// them.
        /// </summary>
        private void SetReadOnlyMode()
        {
            foreach (Control control in Controls)
            {
                control.Enabled = false;
            }
        }

        /// <summary>
        /// Creates the two columns before the worker starts; the name column's width of 10 is
        /// replaced when columns are autosized.
        /// </summary>
        private void CreateTreeListViewLayout()
        {
            m_NameColumn = new TreeListViewColumn { HeaderText = Resources.ItemName, Width = 10 };
            tlvBackupItems.Columns.Add(m_NameColumn);
            
            m_PathColumn = new TreeListViewColumn { HeaderText = Resources.ItemPath, Width = 300 };
            tlvBackupItems.Columns.Add(m_PathColumn);

            tlvBackupItems.VisualStyle = LidorSystems.IntegralUI.Style.VisualStyle.Office2010;  
        }


        /// <summary>
        /// Shows help for this window.
        /// </summary>
        private void ShowHelp()
        {
            var helpManager = new HelpManager();
            helpManager.DisplayTopicId(this, HelpTopicId.BackupAndRestoreReference);
        }

        /// <summary>
        /// This recursive method applies exclude list to the all subtree nodes from the specified node
        /// </summary>
        /// <param name="node">Root node from which we need to apply a exclude list</param>
        private void ApplyExcludes(TreeListViewNode node)
        {
            if (node == null)
            {
                return;
            }

            if (node.CheckBoxVisible)
            {
                NodeWrapper childNodeWrapper = node.Tag as NodeWrapper;
                if (childNodeWrapper != null)
                {
                    if (m_ExcludeItemsUri.Contains(childNodeWrapper.ItemUrl))
                    {
                        node.CheckState = CheckState.Unchecked;
                    }
                }
            }

            foreach (TreeListViewNode childNode in node.Nodes)
            {
                ApplyExcludes(childNode);
            }
        }

        /// <summary>
        /// Controls and components of the form, created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSelectedItems;
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.CheckBox checkBoxDeleteOriginal;
        private System.Windows.Forms.CheckBox checkBox3DFields;
        private System.Windows.Forms.TextBox textBackupComment;
        private System.Windows.Forms.Label labelComment;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonCancel;
        private LidorSystems.IntegralUI.Lists.TreeListView tlvBackupItems;
        private LidorSystems.IntegralUI.Lists.TreeListViewColumn m_NameColumn;
        private LidorSystems.IntegralUI.Lists.TreeListViewColumn m_PathColumn;
        private System.Windows.Forms.Panel m_CardPanel;
        private System.Windows.Forms.Panel m_WaitingPanel;
        private Syncfusion.Windows.Forms.Tools.CardLayout m_CardLayout;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList m_ImageList;
        private System.ComponentModel.BackgroundWorker m_TreeWorker;
        private System.Windows.Forms.CheckBox checkBoxVersions;
        private System.Windows.Forms.Label labelTargetFile;
        private System.Windows.Forms.TextBox textTargetFile;
        private System.Windows.Forms.Button btnBrowseFileTarget;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Disposes the component container, which owns the card layout, image list and tooltip,
        /// before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, loads their texts and layout from the form's resources, and wires
        /// the events for tree checking, expansion, buttons, target text, help, load and closing.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupOptionsForm));
            LidorSystems.IntegralUI.Style.WatermarkImage watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
            this.m_CardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_CardPanel = new System.Windows.Forms.Panel();
            this.tlvBackupItems = new LidorSystems.IntegralUI.Lists.TreeListView();
            this.m_WaitingPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_TreeWorker = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.btnBrowseFileTarget = new System.Windows.Forms.Button();
            this.textTargetFile = new System.Windows.Forms.TextBox();
            this.labelTargetFile = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelSelectedItems = new System.Windows.Forms.Label();
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.checkBoxVersions = new System.Windows.Forms.CheckBox();
            this.checkBoxDeleteOriginal = new System.Windows.Forms.CheckBox();
            this.checkBox3DFields = new System.Windows.Forms.CheckBox();
            this.textBackupComment = new System.Windows.Forms.TextBox();
            this.labelComment = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).BeginInit();
            this.m_CardPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tlvBackupItems)).BeginInit();
            this.m_WaitingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxOptions.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_CardLayout
            // 
            this.m_CardLayout.ContainerControl = this.m_CardPanel;
            resources.ApplyResources(this.m_CardLayout, "m_CardLayout");
            // 
            // m_CardPanel
            // 
            this.m_CardPanel.Controls.Add(this.tlvBackupItems);
            this.m_CardPanel.Controls.Add(this.m_WaitingPanel);
            resources.ApplyResources(this.m_CardPanel, "m_CardPanel");
            this.m_CardPanel.Name = "m_CardPanel";
            // 
            // tlvBackupItems
            // 
            this.m_CardLayout.SetCardName(this.tlvBackupItems, resources.GetString("tlvBackupItems.CardName"));
            this.tlvBackupItems.CheckBoxes = true;
            this.tlvBackupItems.ContentPanel.BackColor = System.Drawing.Color.Transparent;
            this.tlvBackupItems.ContentPanel.Location = ((System.Drawing.Point)(resources.GetObject("tlvBackupItems.ContentPanel.Location")));
            this.tlvBackupItems.ContentPanel.Name = "";
            this.tlvBackupItems.ContentPanel.Size = ((System.Drawing.Size)(resources.GetObject("tlvBackupItems.ContentPanel.Size")));
            this.tlvBackupItems.ContentPanel.TabIndex = ((int)(resources.GetObject("tlvBackupItems.ContentPanel.TabIndex")));
            this.tlvBackupItems.ContentPanel.TabStop = false;
            this.tlvBackupItems.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.tlvBackupItems, "tlvBackupItems");
            this.m_CardLayout.SetMinimumSize(this.tlvBackupItems, ((System.Drawing.Size)(resources.GetObject("tlvBackupItems.MinimumSize1"))));
            this.tlvBackupItems.Name = "tlvBackupItems";
            this.m_CardLayout.SetPreferredSize(this.tlvBackupItems, ((System.Drawing.Size)(resources.GetObject("tlvBackupItems.PreferredSize"))));
            this.tlvBackupItems.WatermarkImage = watermarkImage1;
            this.tlvBackupItems.AfterExpand += new LidorSystems.IntegralUI.ObjectEventHandler(this.OnTreeNodeAfterExpand);
            this.tlvBackupItems.AfterCheck += new LidorSystems.IntegralUI.ObjectEventHandler(this.OnBackupItemsAfterCheck);
            // 
            // m_WaitingPanel
            // 
            this.m_WaitingPanel.BackColor = System.Drawing.Color.White;
            this.m_WaitingPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_CardLayout.SetCardName(this.m_WaitingPanel, resources.GetString("m_WaitingPanel.CardName"));
            this.m_WaitingPanel.Controls.Add(this.label1);
            this.m_WaitingPanel.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.m_WaitingPanel, "m_WaitingPanel");
            this.m_CardLayout.SetMinimumSize(this.m_WaitingPanel, ((System.Drawing.Size)(resources.GetObject("m_WaitingPanel.MinimumSize1"))));
            this.m_WaitingPanel.Name = "m_WaitingPanel";
            this.m_CardLayout.SetPreferredSize(this.m_WaitingPanel, ((System.Drawing.Size)(resources.GetObject("m_WaitingPanel.PreferredSize"))));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Resources.Connecting;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.OnButtonStartClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // btnBrowseFileTarget
            // 
            resources.ApplyResources(this.btnBrowseFileTarget, "btnBrowseFileTarget");
            this.btnBrowseFileTarget.Name = "btnBrowseFileTarget";
            this.btnBrowseFileTarget.UseVisualStyleBackColor = true;
            this.btnBrowseFileTarget.Click += new System.EventHandler(this.OnBrowseButtonClick);
            // 
            // textTargetFile
            // 
            resources.ApplyResources(this.textTargetFile, "textTargetFile");
            this.textTargetFile.BackColor = System.Drawing.SystemColors.Window;
            this.textTargetFile.Name = "textTargetFile";
            this.toolTip1.SetToolTip(this.textTargetFile, resources.GetString("textTargetFile.ToolTip"));
            this.textTargetFile.TextChanged += new System.EventHandler(this.OnTargetFileTextChanged);
            // 
            // labelTargetFile
            // 
            resources.ApplyResources(this.labelTargetFile, "labelTargetFile");
            this.labelTargetFile.Name = "labelTargetFile";
            this.toolTip1.SetToolTip(this.labelTargetFile, resources.GetString("labelTargetFile.ToolTip"));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelSelectedItems, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxOptions, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.m_CardPanel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // labelSelectedItems
            // 
            resources.ApplyResources(this.labelSelectedItems, "labelSelectedItems");
            this.labelSelectedItems.Name = "labelSelectedItems";
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.Controls.Add(this.checkBoxVersions);
            this.groupBoxOptions.Controls.Add(this.checkBoxDeleteOriginal);
            this.groupBoxOptions.Controls.Add(this.checkBox3DFields);
            this.groupBoxOptions.Controls.Add(this.textBackupComment);
            this.groupBoxOptions.Controls.Add(this.labelComment);
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.TabStop = false;
            // 
            // checkBoxVersions
            // 
            resources.ApplyResources(this.checkBoxVersions, "checkBoxVersions");
            this.checkBoxVersions.Checked = true;
            this.checkBoxVersions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxVersions.Name = "checkBoxVersions";
            this.checkBoxVersions.UseVisualStyleBackColor = true;
            // 
            // checkBoxDeleteOriginal
            // 
            resources.ApplyResources(this.checkBoxDeleteOriginal, "checkBoxDeleteOriginal");
            this.checkBoxDeleteOriginal.Name = "checkBoxDeleteOriginal";
            this.checkBoxDeleteOriginal.UseVisualStyleBackColor = true;
            // 
            // checkBox3DFields
            // 
            resources.ApplyResources(this.checkBox3DFields, "checkBox3DFields");
            this.checkBox3DFields.Checked = true;
            this.checkBox3DFields.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3DFields.Name = "checkBox3DFields";
            this.checkBox3DFields.UseVisualStyleBackColor = true;
            // 
            // textBackupComment
            // 
            resources.ApplyResources(this.textBackupComment, "textBackupComment");
            this.textBackupComment.Name = "textBackupComment";
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.buttonStart);
            this.panel2.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // BackupOptionsForm
            // 
            this.AcceptButton = this.buttonStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.btnBrowseFileTarget);
            this.Controls.Add(this.textTargetFile);
            this.Controls.Add(this.labelTargetFile);
            this.Controls.Add(this.tableLayoutPanel1);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupOptionsForm";
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnFormHelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnFormHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayout)).EndInit();
            this.m_CardPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tlvBackupItems)).EndInit();
            this.m_WaitingPanel.ResumeLayout(false);
            this.m_WaitingPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
