using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Brimerel.DataImport.Utilities;
using JetBrains.Annotations;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    ///     Tree node that represents file info and various options that can be enacted upon those file infos.
    /// </summary>
    internal class FileNode : ImportFormKeyedTreeNodeAdv, IFileSettings, IHasSource<FileInfo>, IHasDestination, IHasName, IHasPlugin
    {
        private Uri m_Destination;

        /// <summary>
        ///     The <see cref="FileInfo" /> instance that represents this file.
        /// </summary>
        private FileInfo m_File;

        /// <summary>
        ///     The preferred name for the sequence. This can get changed to something like <c>"Foo_1"</c> if there is already
        ///     a sequence with the same name.
        /// </summary>
        private string m_Name;

        /// <summary>
        /// Plugin wrapper.
        /// </summary>
        private ImportPluginWrapper m_Plugin;

        /// <summary>
        ///     Public constructor preparing a file node for later import.
        /// </summary>
        /// <param name="fileInfo">
        ///     The source path of the importable.
        /// </param>
        /// <param name="destination">
        ///     The destination to which the contents of <paramref name="fileInfo" /> should be imported to.
        /// </param>
        /// <param name="plugin">The importer plugin.</param>
        [RefreshProperties(RefreshProperties.All)]
        public FileNode([NotNull] FileInfo fileInfo, [NotNull] Uri destination, [NotNull] IImportPluginInfo plugin)
            : base(Path.GetExtension(fileInfo.FullName))
        {
            //instantiate all variables related to options
            m_File = fileInfo;
            m_Destination = destination;
            m_Plugin = new ImportPluginWrapper(plugin);

            //get the name of the file
            var fullName = m_File.FullName;
            var name = Path.GetFileNameWithoutExtension(fullName);
            // Default sequence name is the file name without its extension, e.g. "run01.txt" gives
            // "run01".
            m_Name = name;
            Text = m_Name;

            // Keeps the node's Text in step with Name when Name is later changed through the
            // property setter.
            PropertyChanged += OnPropertyChanged;
        }

        #region Overrides of KeyedTreeNodeAdv

        /// <summary>
        ///     <para>
        ///         This property is a control flag. DO NOT RELY ON THIS LOGIC ELSE WHERE.
        ///     </para>
        ///     <para>
        ///         Gets a value indicating whether this <see cref="FileNode" /> is draggable.
        ///     </para>
        /// </summary>
        /// <remarks>
        ///     This property determines two things.
        ///     <para>
        ///         Firstly, it is a predicate which is invoked when the user tries to begin a drag and drop operation. This
        ///         prevents users from dragging file nodes which are not supported for multi-file imports and thus they can only
        ///         be forced into a workflow folder (which assumes one-file imports). The user gets the classic "-->O" cursor
        ///         when attempting to drag files who do not have their <see cref="IDataPackageImporter.SupportsMultiFileImport" />
        ///         property set to true.
        ///     </para>
        ///     <para>
        ///         Secondly, it determines whether or not the drag-and-drop method will be invoked on <i>this</i>
        ///         file node.
        ///     </para>
        /// </remarks>
        public override bool IsDraggable
        {
            // Dragging is allowed only when a plugin is present and its importer supports
            // multi-file import; single-file importers cannot be dragged.
            get { return PluginWrapper != null && PluginWrapper.Plugin != null && PluginWrapper.Plugin.Instance.SupportsMultiFileImport; }
        }

        #endregion

        #region Overwritable properties

        /// <summary>
        ///     The file that will be imported to Chromeleon.
        /// </summary>
        [DisplayMode("Always")]
        [LocalizableDescription("DescriptionSource", "The source path of the file that will be used.")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDisplayName("DisplayNameSource", "Source Path")]
        public FileInfo Source
        {
            get { return m_File; }
            set
            {
                m_File = value;
                // Changing Source does not change Name or Text; they keep the name taken from the
                // original file.
                OnPropertyChanged(PropertyNameSource);
            }
        }

        [TypeConverter(typeof(DestinationTypeConverter))]
        [Editor(typeof(DestinationEditor), typeof(UITypeEditor))]
        [DisplayMode("Always")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDisplayName("DisplayNameDestination", "Destination Parent")]
        [LocalizableDescription("DescriptionDestination",
            "The location to which the new sequence(s) should be imported to.")]
        public Uri Destination
        {
            get { return m_Destination; }
            set
            {
                m_Destination = value;
                // Raising the notification lets listeners react to a new destination.
                OnPropertyChanged(PropertyNameDestination);
            }
        }

        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDisplayName("DisplayNameSequenceName", "Sequence Name")]
        [LocalizableDescription("DescriptionSequenceName",
            "The preferred name for the new sequence. This may get changed automatically if there is already a " +
            "sequence with that name. e.g. NewSequence may get changed to NewSequence_1. Any changes to sequence " +
            "names will be reported as errors during import.")]
        [TypeConverter(typeof(SequenceNameConverter))]
        [DisplayMode("SequenceName")]
        public string Name
        {
            get { return m_Name; }
            set
            {
                // No check is done here, so the name can be set to any string, including null or
                // empty.
                m_Name = value;
                OnPropertyChanged(PropertyNameName);
            }
        }

        [ReadOnly(true)]
        [LocalizableDescription("DescriptionType", "The type of file that will be imported.")]
        [DisplayMode("Always")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDisplayName("DisplayNameType", "Import Type")]
        public ImportPluginWrapper PluginWrapper
        {
            get { return m_Plugin; }
            set
            {
                // The displayed Text and the tree key, which came from the file extension, stay as
                // they were when the plugin changes.
                m_Plugin = value;
                OnPropertyChanged(PropertyNamePlugin);
            }
        }

        #endregion

        #region Files

        /// <summary>
        ///     The processing method folder used when importing the file.
        /// </summary>
        [DisplayMode("MethodFolder")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDisplayName("DisplayNameMethodFolder", "Method Folder")]
        [LocalizableDescription("DescriptionMethodFolderForFile", "For importing ChemStation batch or sequence files, specify the processing method folder.")]
        [Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string MethodFolder { get; set; }

        #endregion

        #region eWorkflows

        /// <summary>
        ///     The <see cref="ProcedureType" /> assigned to the newly created eWorkflow.
        /// </summary>
        [LocalizableDisplayName("DisplayNameEWorkflowType", "eWorkflow Type")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        [LocalizableDescription("DescriptionEWorkflowType", "The Type that will be assigned to imported eWorkflows.")]
        [TypeConverter(typeof(eWorkflowTypeConverter))]
        [DisplayMode("eWorkflow")]
        public string EWorkflowType { get; set; }

        /// <summary>
        ///     The <see cref="Tag" />s assigned to the newly created eWorkflow.
        /// </summary>
        [Editor(typeof(CheckedListBoxEditor), typeof(UITypeEditor))]
        [LocalizableDisplayName("DisplayNameEWorkflowTags", "eWorkflow Tags")]
        [LocalizableDescription("DescriptionEWorkflowTags", "The Tags that will be assigned to imported eWorkflows.")]
        [DisplayMode("eWorkflow")]
        [LocalizableCategory("CategoryImport", "Import Settings")]
        public string EWorkflowTags { get; set; }

        #endregion

        /// <summary>
        ///     Event handler for when any property of this file node is changed.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Name change alters the displayed text; other property changes are ignored
            // here.
            if (e.PropertyName == PropertyNameName)
            {
                Text = m_Name;
            }
        }

        #region Utilities

        /// <summary>
        ///     Returns a new instance of a <see cref="FileNode" /> set from the properties of
        ///     the <paramref name="groupedFileNode"/> instance.
        /// </summary>
        public static FileNode FromGroupedFileNode(GroupedFileNode groupedFileNode)
        {
            // Only the source, the group's destination and the plugin are copied. Name comes from
            // the file again, and MethodFolder, EWorkflowType and EWorkflowTags start unset.
            var fileNode = new FileNode(
                groupedFileNode.Source, 
                groupedFileNode.Group.Destination, 
                groupedFileNode.PluginWrapper.Plugin);

            return fileNode;
        }

        #endregion
    }
}
