/*
 * Shows a dialog that collects files, file groups and folders in an ImporterControl and turns them
 * into a list of ImportTask objects. The import plugins come from ImportAddinManager. If none are
 * found, the add-in registry is refreshed and queried again, and with still none the dialog
 * reports this and closes. On Import, file and group nodes become tasks at once. Each folder node
 * first gets a FileSearchForm run, and the files it finds are then handled according to the
 * plugin's capabilities. Callers read Tasks and Nodes after the dialog has closed with OK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Help;
using Mono.Addins;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter.Properties;
using FolderNodeInfo = Brimerel.DataImport.Utilities.FolderNodeInfo;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Wraps a plugin info for display and comparison. A wrapper holding a null plugin stands for
    /// every plugin type, and equality and hashing are delegated to the wrapped plugin.
    /// </summary>
    [DebuggerDisplay("{Plugin.Name}")]
    [TypeConverter(typeof(PluginConverter))]
    class ImportPluginWrapper : IEquatable<ImportPluginWrapper>, IEquatable<IImportPluginInfo>
    {
        /// <summary>
        /// Shared wrapper with a null plugin. Any other wrapper whose plugin is null compares equal
        /// to it, since equality looks only at the wrapped plugins.
        /// </summary>
        public static ImportPluginWrapper AllTypes = new ImportPluginWrapper(null);

        public ImportPluginWrapper(IImportPluginInfo plugin)
        {
            Plugin = plugin;
        }

        public IImportPluginInfo Plugin { get; set; }

        #region Comparison overrides

        /// <summary>
        /// Lets a wrapper be compared directly against a bare plugin info as well as against
        /// another wrapper.
        /// </summary>
        public bool Equals(IImportPluginInfo other)
        {
            if (ReferenceEquals(Plugin, null))
            {
                // if both instances contain null, then allow them to be considered equal. Otherwise they're not.
                return ReferenceEquals(other, null);
            }

            return Plugin.Equals(other);
        }

        public bool Equals(ImportPluginWrapper other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived wrapper type never
            // equals a base wrapper.
            if (GetType() != other.GetType())
            {
                return false;
            }

            return Equals(other.Plugin);
        }

        /// <summary>
        /// A null or unrelated object fails both type tests and returns false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is IImportPluginInfo)
            {
                return Equals(obj as IImportPluginInfo);
            }

            return obj is ImportPluginWrapper && Equals(obj as ImportPluginWrapper);
        }

        public override int GetHashCode()
        {
            // Keeps hashing consistent with equality: every null-plugin wrapper hashes to 0.
            return ReferenceEquals(Plugin, null) ? 0 : Plugin.GetHashCode();
        }

        /// <summary>
        /// Two null references are equal, and a null left side never equals a non-null right side.
        /// Otherwise this calls the Equals(ImportPluginWrapper) overload, because rhs is statically
        /// a wrapper.
        /// </summary>
        public static bool operator ==(ImportPluginWrapper lhs, ImportPluginWrapper rhs)
        {
            if (ReferenceEquals(lhs, null))
            {
                // if both instances contain null, then allow them to be considered equal. Otherwise they're not.
                return ReferenceEquals(rhs, null);
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(ImportPluginWrapper lhs, ImportPluginWrapper rhs)
        {
            return !(lhs == rhs);
        }

        #endregion
    }

    /// <summary>
    /// Turns a string value into a DirectoryInfo for that path. Any other source type goes to the
    /// base converter.
    /// </summary>
    class MethodFolderTypeConverter : TypeConverter
    {
        /// <summary>
        /// Determines whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            else
            {
                return base.CanConvertFrom(context, sourceType);
            }
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
            {
                return new DirectoryInfo(value as string);
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }
    }

    class ImportForm : Office2007Form
    {
        /// <summary>
        /// Plugins used by the control and by folder searches. The query is lazy, so it is
        /// re-sorted from the array snapshot on each enumeration.
        /// </summary>
        readonly IEnumerable<IImportPluginInfo> m_ImportPlugins;
        /// <summary>
        /// True when at least one plugin was found. It decides whether the control is initialized
        /// and whether OnShown closes the dialog.
        /// </summary>
        readonly bool m_Success;
        /// <summary>
        /// Stays null until Import is clicked, and is replaced with a new list on each click.
        /// </summary>
        IList<ImportTask> m_Tasks;
        /// <summary>
        /// Set by GetFilesInFolders and later read by ProcessNodes when it opens a FileSearchForm
        /// in the multi-file branch.
        /// </summary>
        int m_StageNum;
        int m_TotalStages;

        IContainer components;
        ButtonAdv buttonCancel;
        ButtonAdv buttonImport;
        FlowLayoutPanel flowLayoutPanel;
        ImporterControl importerControl;

        public ImportForm()
        {
            InitializeComponent();

            Icon = Resources.data_importer;

            // Plugins whose names contain "Chromeleon" get the key false, which sorts ahead of
            // true. Within each group they are ordered by name.
            var svc = ServiceLocator.GetService<ImportAddinManager>();
            //We have to make sure the Chromeleon specific plugins are at the bottom so they don't break the Setup Order filter plugin.
            m_ImportPlugins = svc.GetImportPlugins().ToArray().OrderBy(p => !p.Name.Contains("Chromeleon")).ThenBy(p => p.Name);
            m_Success = m_ImportPlugins.Any();

            // Fallback when nothing was found: Mono.Addins is initialized if needed and its
            // registry rescanned. The retried list keeps the service's order, without the sorting
            // above.
            if (!m_Success)
            {
                if (!AddinManager.IsInitialized)
                {
                    AddinManager.Initialize();
                }

                AddinManager.Registry.Update();
                m_ImportPlugins = svc.GetImportPlugins().ToArray();
                m_Success = m_ImportPlugins.Any();
            }

            ChromeleonColors.Apply(this);

            // The Import button's enabled state follows every change to the control's item
            // collection.
            importerControl.CollectionChanged += ImporterControlOnCollectionChanged;

            // F1 and the title-bar help button both open the same help topic.
            HelpButton = true;
            HelpRequested += OnHelpRequested;
            HelpButtonClicked += OnHelpButtonClicked;
        }

        /// <summary>
        /// The control is initialized only when plugins exist. Otherwise it is left empty and
        /// OnShown closes the form.
        /// </summary>
        public ImportForm(Uri defaultDestination)
            : this()
        {
            if (m_Success)
            {
                importerControl.Initialize(m_ImportPlugins, defaultDestination);
            }
        }

        /// <summary>
        /// Chaining through the destination constructor initializes the control before the nodes
        /// are set.
        /// </summary>
        public ImportForm(Uri defaultDestination, IEnumerable<TreeNodeAdv> nodes)
            : this(defaultDestination)
        {
            importerControl.SetNodes(nodes.ToArray());
        }

        public ImportForm(Uri defaultDestination, IEnumerable<String> files)
            : this(defaultDestination)
        {
            importerControl.AddFiles(files);
        }

        /// <summary>
        /// Rebuilds nodes from existing tasks. A task with exactly one file becomes a FileNode
        /// renamed to the task name. Any other count, including zero, becomes a GroupNode.
        /// </summary>
        public ImportForm(Uri defaultDestination, IEnumerable<ImportTask> tasks)
            : this(defaultDestination)
        {
            foreach (ImportTask task in tasks)
            {
                ReadOnlyCollection<FileInfo> files = task.Files;
                Uri destination = task.Destination;
                IImportPluginInfo plugin = task.Plugin;
                string taskName = task.Name;
                if (files.Count == 1)
                {
                    FileNode file = new FileNode(files[0], destination, plugin);
                    file.Name = taskName;
                    importerControl.AddNode(file);
                }
                else
                {
                    var fileNodes = new List<FileNode>();
                    foreach (FileInfo fileInfo in files)
                    {
                        FileNode fileNode = new FileNode(fileInfo, destination, plugin);
                        fileNodes.Add(fileNode);
                    }

                    GroupNode groupNode = GroupNode.FromFileNodes(destination, plugin, fileNodes, taskName);
                    importerControl.AddNode(groupNode);
                }
            }
        }

        /// <summary>
        /// Valid only after Import has run. Before that m_Tasks is null, and the ReadOnlyCollection
        /// constructor throws ArgumentNullException.
        /// </summary>
        public ReadOnlyCollection<ImportTask> Tasks
        {
            get
            {
                return new ReadOnlyCollection<ImportTask>(m_Tasks);
            }
        }
        
        public IEnumerable<TreeNodeAdv> Nodes
        {
            get
            {
                return importerControl.Nodes;
            }
        }

        /// <summary>
        /// Cancelling stops the form from entering the context-help cursor mode after our own help
        /// window is shown.
        /// </summary>
        void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
            e.Cancel = true;
        }

        void ShowHelp()
        {
            var helpManager = new HelpManager();
            helpManager.DisplayTopicId(this, HelpTopicId.Import_Main_Window);
        }

        void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
            // Marking the request handled keeps it from bubbling to parent controls.
            hlpevent.Handled = true;
        }

        void ImporterControlOnCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Import is allowed only while the control reports that it holds items.
        /// </summary>
        void UpdateControls()
        {
            buttonImport.Enabled = importerControl.ItemsAdded;
        }

        /// <summary>
        /// Runs after the form is first displayed, so the error box gets the form as its owner
        /// before the dialog cancels itself.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            if (!m_Success)
            {
                MessageBox.Show(
                    this, Resources.NoImportAddinsPresentText, Resources.NoImportAddinsPresentCaption, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Works in two passes. File and group nodes become tasks straight away, and a node that
        /// throws is skipped without stopping the others. Folder nodes are collected and expanded
        /// afterwards.
        /// </summary>
        private void ProcessNodes(IEnumerable<ImportFormKeyedTreeNodeAdv> nodes)
        {
            IList<FolderNode> folders = new List<FolderNode>();
            foreach (ImportFormKeyedTreeNodeAdv node in nodes)
            {
                try
                {
                    ImportTask task = null;

                    if (node is FileNode)
                    {
                        FileNode fileNode = node as FileNode;
                        task = new ImportTask(fileNode.Source, fileNode.Destination, fileNode.PluginWrapper.Plugin, fileNode.Name, fileNode.MethodFolder, fileNode.EWorkflowType, fileNode.EWorkflowTags);
                    }
                    else if (node is FolderNode)
                    {
                        FolderNode folderNode = node as FolderNode;
                        folders.Add(folderNode);
                    }
                    else if (node is GroupNode) // Appendix B Grouped Data (Chromeleon Only)
                    {
                        GroupNode groupNode = node as GroupNode;
                        // Only GroupedFileNode children contribute their source files. Other child
                        // node types are ignored.
                        IEnumerable<FileInfo> groupedFiles = groupNode.Nodes.Cast<ImportFormKeyedTreeNodeAdv>().Where(child => child is GroupedFileNode).Select(child => new { child, fileNode = child as GroupedFileNode }).Select(a => a.fileNode.Source);

                        // Uses the shorter ImportTask constructor, so no method folder or workflow
                        // data is passed for groups.
                        task = new ImportTask(groupedFiles, groupNode.Destination, groupNode.PluginWrapper.Plugin, groupNode.Name);
                    }

                    if (task != null)
                    {
                        m_Tasks.Add(task);
                    }
                }
                catch (Exception)
                {
                    // If there is an error skip the import.
                }
            }

            // Records plugins that have already run their own folder handling, so each such plugin
            // runs it once.
            var handledPlugins = new HashSet<IImportPluginInfo>();
            // ToArray runs the whole iterator first, so every folder search dialog is shown before
            // any entry here is processed. The stage fields then hold the values left by the last
            // folder searched.
            foreach (FolderNodeData data in GetFilesInFolders(folders).ToArray())
            {
                IImportPluginInfo plugin = data.Plugin;

                Uri destination = data.Destination;
                IImportPlugin importPlugin = plugin.Instance;
                IEnumerable<FileInfo> files = data.Files;
                // Three paths. Multi-file plugins regroup the files, simple plugins get one task
                // per file, and the rest handle folders themselves.
                if (importPlugin.SupportsMultiFileImport)
                {
                    IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> gatheredFiles = importPlugin.PreImport(files);

                    var searchForm = new FileSearchForm(m_StageNum, m_TotalStages, gatheredFiles, plugin);
                    // Cancelling stops all remaining entries. Tasks already added are kept and the
                    // dialog still closes with OK.
                    if (searchForm.ShowDialog(this) == DialogResult.Cancel)
                    {
                        break;
                    }

                    // Disposed after use. Its Result maps each task name to the files arranged
                    // under it.
                    using (var dialog = searchForm.SequenceArrangementDialog)
                    {
                        var result = dialog.ShowDialog(this);

                        if (result == DialogResult.OK)
                        {
                            var fileCollections = dialog.Result;

                            foreach (var kvp in fileCollections)
                            {
                                var name = kvp.Key;
                                var fileCollection = kvp.Value;
                                var task = new ImportTask(fileCollection, destination, plugin, name, data.MethodFolder, data.EWorkflowType, data.EWorkflowTags);
                                m_Tasks.Add(task);
                            }
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            // Only OK and Cancel are acted on. Any other result skips this entry
                            // and moves to the next.
                            break;
                        }
                    }
                }
                else if (!importPlugin.SupportsPluginSpecificFolderHandling)
                {
                    foreach (FileInfo info in files)
                    {
                        // For example, a file at C:\data\run01.raw gives the task name run01.
                        string taskName = Path.GetFileNameWithoutExtension(info.FullName);
                        var task = new ImportTask(info, destination, plugin, taskName, data.MethodFolder, data.EWorkflowType, data.EWorkflowTags);
                        m_Tasks.Add(task);
                    }
                }
                else
                {
                    // The plugin receives every folder node in the dialog, not only the folder
                    // this entry came from. It is called once for each plugin that reaches this
                    // branch.
                    if (!handledPlugins.Add(plugin))
                    {
                        continue;
                    }

                    // The plugin receives every folder in the dialog, including folders searched
                    // with other plugins.
                    IList<FolderNodeInfo> folderNodes = folders.Select(folderNode => folderNode.FolderNodeInfo).ToList();

                    IList<ImportTask> tempTaskList = importPlugin.PluginSpecificFolderHandling(folderNodes, plugin);
                    foreach (ImportTask task in tempTaskList)
                    {
                        m_Tasks.Add(task);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy iterator that shows one FileSearchForm per folder in order. For each plugin that
        /// matched at least one file, it yields one FolderNodeData carrying that folder's
        /// destination, method folder and workflow settings.
        /// </summary>
        private IEnumerable<FolderNodeData> GetFilesInFolders(IEnumerable<FolderNode> folders)
        {
            FolderNode[] folderNodes = folders.ToArray();

            int numFolderNodes = folderNodes.Length;

            // Consider multiple folder nodes
            for (int i = 0; i < numFolderNodes; i++)
            {
                FolderNode folderNode = folderNodes[i];
                DirectoryInfo sourceDirectory = folderNode.Source;
                ImportPluginWrapper pluginWrapper = folderNode.PluginWrapper;
                IImportPluginInfo plugin = pluginWrapper.Plugin;
                Uri destination = folderNode.Destination;
                bool searchSubfolders = folderNode.SearchSubfolders;
                // A folder whose wrapper holds no plugin (AllTypes) is searched with every
                // available plugin.
                IEnumerable<IImportPluginInfo> plugins = plugin == null ? m_ImportPlugins : new[] { plugin };
                
                // Add 1 since we are starting stages at 1 instead of 0.
                m_StageNum = (i + 1);
                // One more than the folder count. With 3 folders the searches show stages 1/4, 2/4
                // and 3/4.
                m_TotalStages = numFolderNodes + 1;
                using (var searchForm = new FileSearchForm(sourceDirectory, plugins, m_StageNum, m_TotalStages, searchSubfolders))
                {
                    DialogResult result = searchForm.ShowDialog(this);
                    // Handle user cancellation
                    if (result == DialogResult.Cancel)
                    {
                        // Ends the iteration. Later folders are never searched, but data already
                        // yielded for earlier folders is still processed.
                        break;
                    }

                    // Keyed by plugin. The key becomes FolderNodeData's plugin, and plugins with
                    // no matches are dropped.
                    var foundFiles = searchForm.Files;
                    foreach (var kvp in foundFiles)
                    {
                        if (kvp.Value.Count > 0)
                        {
                            FolderNodeData data = new FolderNodeData(kvp.Key, kvp.Value, destination, methodFolderObject: folderNode.MethodFolder, eWorkflowType: folderNode.EWorkflowType, eWorkflowTags: folderNode.EWorkflowTags);
                            yield return data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disabling the form blocks input while the search and arrangement dialogs run. The form
        /// closes with OK even if one of those dialogs was cancelled.
        /// </summary>
        void ImportClick(object sender, EventArgs e)
        {
            Enabled = false;

            IEnumerable<ImportFormKeyedTreeNodeAdv> nodes = importerControl.Nodes;

            m_Tasks = new List<ImportTask>();

            ProcessNodes(nodes);

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes with Cancel, leaving m_Tasks as it was.
        /// </summary>
        void ButtonCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Disposes designer components when called from Dispose, then lets the base form release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the buttons, the button panel and the importer control, taking their layout from
        /// the form's resources. AcceptButton and CancelButton bind Enter to Import and Esc to
        /// Cancel.
        /// </summary>
        void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ImportForm));
            buttonCancel = new ButtonAdv();
            buttonImport = new ButtonAdv();
            flowLayoutPanel = new FlowLayoutPanel();
            importerControl = new ImporterControl();
            flowLayoutPanel.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Appearance = ButtonAppearance.Office2007;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Office2007ColorScheme = Office2007Theme.Managed;
            buttonCancel.UseVisualStyle = true;
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += ButtonCancelClick;

            resources.ApplyResources(buttonImport, "buttonImport");
            buttonImport.Appearance = ButtonAppearance.Office2007;
            buttonImport.Name = "buttonImport";
            buttonImport.Office2007ColorScheme = Office2007Theme.Managed;
            buttonImport.UseVisualStyle = true;
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Click += ImportClick;

            resources.ApplyResources(flowLayoutPanel, "flowLayoutPanel");
            flowLayoutPanel.BackColor = Color.Transparent;
            flowLayoutPanel.Controls.Add(buttonCancel);
            flowLayoutPanel.Controls.Add(buttonImport);
            flowLayoutPanel.Name = "flowLayoutPanel";

            resources.ApplyResources(importerControl, "importerControl");
            importerControl.Name = "importerControl";

            AcceptButton = buttonImport;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(importerControl);
            Controls.Add(flowLayoutPanel);
            Name = "ImportForm";
            UseOffice2007SchemeBackColor = true;
            flowLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
