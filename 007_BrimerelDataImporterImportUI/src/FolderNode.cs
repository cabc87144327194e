/*
 * Presents one source folder as a node in the import tree and exposes its settings to a property
 * grid. Every setting except the plugin lives in a single FolderNodeInfo created by the
 * constructor, so the node's properties and the FolderNodeInfo getter read and write the same
 * object. Source, Destination, SearchSubfolders and PluginWrapper raise a change notification
 * through the base class when set; the remaining three settings are written silently.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImporter.ImportUI
{
	internal class FolderNode : ImportFormKeyedTreeNodeAdv, IFolderSettings
	{
		private ImportPluginWrapper m_Plugin;
		/// <summary>
		/// Single backing store for the folder settings; readonly, so its reference stays fixed
		/// while its fields are edited through the properties below.
		/// </summary>
		private readonly FolderNodeInfo m_FolderNodeInfo;

		/// <summary>
		/// Starts with subfolder search on, matching the DefaultValue(true) on SearchSubfolders,
		/// and passes the base the same string as ImportControlImageList.FolderKey.
		/// </summary>
		public FolderNode(DirectoryInfo directoryInfo, System.Uri destination, IImportPluginInfo plugin)
			: base("Folder")
		{
			m_FolderNodeInfo = new FolderNodeInfo();

			m_FolderNodeInfo.Source = directoryInfo;
			m_FolderNodeInfo.Destination = destination;
			m_FolderNodeInfo.SearchSubfolders = true;

			m_Plugin = new ImportPluginWrapper(plugin);
			// Reads back through Source, so it must follow the assignment of
			// m_FolderNodeInfo.Source; a null directoryInfo would throw here, and later changes to
			// Source do not update Text.
			Text = Source.Name;
		}

		public override bool IsDraggable
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the live object, not a copy: edits through this node's setters show up in it,
		/// and edits made on it show up in the node's properties.
		/// </summary>
		public FolderNodeInfo FolderNodeInfo
		{
			get
			{
				return m_FolderNodeInfo;
			}
		}

		[LocalizableDisplayName("DisplayNameType", "Import Type")]
		[LocalizableDescription("DescriptionTypeFolder",
			"The type of file that will be imported. If this is set to 'All Types' the folder will be searched for all possible files that can be imported.")]
		[DisplayMode("Always")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[DefaultValue(typeof(ImportPluginWrapper), null)]
		public ImportPluginWrapper PluginWrapper
		{
			get
			{
				return m_Plugin;
			}
			set
			{
				m_Plugin = value;
				OnPropertyChanged(PropertyNamePlugin);
			}
		}

		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameSource", "Source Path")]
		[LocalizableDescription("DescriptionSource", "The source path of the file that will be used.")]
		[DisplayMode("Always")]
		public DirectoryInfo Source
		{
			get
			{
				return m_FolderNodeInfo.Source;
			}
			set
			{
				m_FolderNodeInfo.Source = value;
				OnPropertyChanged(PropertyNameSource);
			}
		}

		[Editor(typeof(DestinationEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DestinationTypeConverter))]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameDestination", "Destination Parent")]
		[LocalizableDescription("DescriptionDestination",
			"The location to which the new sequence(s) should be imported to.")]
		[DisplayMode("Always")]
		public System.Uri Destination
		{
			get
			{
				return m_FolderNodeInfo.Destination;
			}
			set
			{
				m_FolderNodeInfo.Destination = value;
				OnPropertyChanged(PropertyNameDestination);
			}
		}

		/// <summary>
		/// DefaultValue(true) agrees with the constructor, so a property grid treats true as
		/// unchanged and a reset restores true.
		/// </summary>
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameSearchSubfolders", "Search Subfolders")]
		[LocalizableDescription("DescriptionSearchSubfolders",
			"If set to false only the specified folder will be searched. If set to true then any subfolders will also be searched for items to import.")]
		[DefaultValue(true)]
		[DisplayMode("Always")]
		public bool SearchSubfolders
		{
			get
			{
				return m_FolderNodeInfo.SearchSubfolders;
			}
			set
			{
				m_FolderNodeInfo.SearchSubfolders = value;
				OnPropertyChanged(PropertyNameSearchSubfolders);
			}
		}

		/// <summary>
		/// This and the two settings below write straight into FolderNodeInfo without calling
		/// OnPropertyChanged, so PropertyChanged listeners are not told of their changes.
		/// </summary>
		[Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameMethodFolder", "Method Folder")]
		[LocalizableDescription("DescriptionMethodFolder",
			"For importing ChemStation batch or sequence files, specify the processing method folder.")]
		[DisplayMode("Always")]
		public string MethodFolder
		{
			get
			{
				return m_FolderNodeInfo.MethodFolder;
			}

			set
			{
				m_FolderNodeInfo.MethodFolder = value;
			}
		}

		[TypeConverter(typeof(eWorkflowTypeConverter))]
		[LocalizableDisplayName("DisplayNameEWorkflowType", "eWorkflow Type")]
		[LocalizableDescription("DescriptionEWorkflowType", "The Type that will be assigned to imported eWorkflows.")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[DisplayMode("Always")]
		public string EWorkflowType
		{
			get
			{
				return m_FolderNodeInfo.EWorkflowType;
			}

			set
			{
				m_FolderNodeInfo.EWorkflowType = value;
			}
		}

		[Editor(typeof(CheckedListBoxEditor), typeof(UITypeEditor))]
		[LocalizableDisplayName("DisplayNameEWorkflowTags", "eWorkflow Tags")]
		[LocalizableDescription("DescriptionEWorkflowTags", "The Tags that will be assigned to imported eWorkflows.")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[DisplayMode("Always")]
		public string EWorkflowTags
		{
			get
			{
				return m_FolderNodeInfo.EWorkflowTags;
			}

			set
			{
				m_FolderNodeInfo.EWorkflowTags = value;
			}
		}
	}
}
