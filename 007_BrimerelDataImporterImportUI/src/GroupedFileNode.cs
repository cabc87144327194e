/*
 * Represents one file inside a group: it holds the source file and a display name taken from the
 * file name, and reads its import plugin from the parent group. The private copy constructor,
 * reached through FromGroupedFileNode, duplicates the source, name and method folder into a new
 * node.
 */
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImporter.ImportUI
{
	internal class GroupedFileNode : ImportFormKeyedTreeNodeAdv, IGroupedFileSettings
	{
		#region Fields (2)

		private readonly string m_Name;
		private FileInfo m_Source;

		#endregion Fields

		#region Constructors (3)

		//--------------------------------------------------

		public GroupedFileNode(FileNode fileNode)
			: this(fileNode.Source)
		{
		}

		//--------------------------------------------------

		private GroupedFileNode(GroupedFileNode other)
			: this(other.Source)
		{
			// The chained constructor derived source, name and Text from other.Source; these lines
			// then copy other's stored name, which can differ if other's Source was changed after
			// construction, and its method folder.
			m_Name = other.Name;
			m_Source = other.Source;
			MethodFolder = other.MethodFolder;
			Text = m_Name;
		}

		//--------------------------------------------------

		public GroupedFileNode(FileInfo fileInfo)
			: base(Path.GetExtension(fileInfo.FullName))
		{
			// The name drops folder and extension, e.g. C:\data\run1.csv gives run1 while the base
			// receives .csv; a null fileInfo throws before this body runs.
			m_Source = fileInfo;
			m_Name = Path.GetFileNameWithoutExtension(m_Source.FullName);
			Text = m_Name;
		}

		#endregion Constructors

		#region Properties (6)

		//--------------------------------------------------

		public GroupNode Group
		{
			get
			{
				// Null when the node is detached or sits under something other than a GroupNode.
				return Parent as GroupNode;
			}
		}

		//--------------------------------------------------

		public override bool IsDraggable
		{
			get
			{
				return true;
			}
		}

		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameSource", "Source Path")]
		[LocalizableDescription("DescriptionSource", "The source path of the file that will be used.")]
		[DisplayMode("Always")]
		public FileInfo Source
		{
			get
			{
				return m_Source;
			}
			set
			{
				m_Source = value;
				OnPropertyChanged(PropertyNameSource);
			}
		}

		[LocalizableDisplayName("DisplayNameMethodFolder", "Method Folder")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDescription("DescriptionMethodFolder",
			"For importing ChemStation batch or sequence files, specify the processing method folder.")]
		[DisplayMode("MethodFolder")]
		public string MethodFolder
		{
			get;
			set;
		}

		[LocalizableDisplayName("DisplayNameItemName", "Item Name")]
		[LocalizableDescription("DescriptionItemName", "The name of this particular item in the sequence.")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[DisplayMode("Always")]
		public string Name
		{
			// Fixed at construction: setting Source later changes neither Name nor Text.
			get
			{
				return m_Name;
			}
		}

		//--------------------------------------------------

		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameType", "Import Type")]
		[LocalizableDescription("DescriptionType", "The type of file that will be imported.")]
		[DisplayMode("Always")]
		public ImportPluginWrapper PluginWrapper
		{
			get
			{
				// Requires a parent implementing IGroupSettings; with no such parent the cast
				// yields null and this getter throws NullReferenceException.
				return (Parent as IGroupSettings).PluginWrapper;
			}
		}

		#endregion Properties

		//--------------------------------------------------

		#region Methods (1)

		// Public Methods (1) 

		public static GroupedFileNode FromGroupedFileNode(GroupedFileNode original)
		{
			return new GroupedFileNode(original);
		}

		#endregion Methods
	}
}
