/*
 * Collects several file nodes under one tree node that carries a shared destination, plugin and
 * name. FromFileNodes is the only way to build one: it moves each given FileNode into a new
 * GroupedFileNode child, then derives the name from the children's common prefix. Setting Name
 * also updates Text, and while auto-removal is on the group removes itself once its last child is
 * gone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms.Design;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImporter.ImportUI
{
	internal class GroupNode : ImportFormKeyedTreeNodeAdv, IGroupSettings
	{
		#region Static Fields (1)

		private const int MinNameLength = 3;

		#endregion Static Fields

		#region Fields (3)

		private System.Uri m_Destination;
		private string m_Name;
		private ImportPluginWrapper m_Plugin;

		#endregion Fields

		#region Constructors (1)

		//--------------------------------------------------

		private GroupNode(System.Uri destination, IImportPluginInfo plugin, string name)
			: base("Group")
		{
			m_Destination = destination;
			m_Plugin = new ImportPluginWrapper(plugin);
			m_Name = name;
			Text = m_Name;

			// Adding children cannot trigger auto-removal, since the handler only acts on an empty
			// collection.
			PropertyChanged += OnPropertyChanged;
			EnableAutoRemoval();
		}

		#endregion Constructors

		#region Properties (4)

		//--------------------------------------------------

		public override bool IsDraggable
		{
			get
			{
				return false;
			}
		}

		//--------------------------------------------------

		private void RemoveCollectionWhenEmpty(object sender, EventArgs e)
		{
			// Runs on every change to the children, additions included; only a change that leaves
			// none removes the group.
			if (Nodes.Count == 0)
			{
				Remove();
			}
		}

		//--------------------------------------------------

		public void EnableAutoRemoval()
		{
			Nodes.CollectionChanged += RemoveCollectionWhenEmpty;
		}

		//--------------------------------------------------

		public void DisableAutoRemoval()
		{
			Nodes.CollectionChanged -= RemoveCollectionWhenEmpty;
		}

		[LocalizableDisplayName("DisplayNameDestination", "Destination Parent")]
		[LocalizableDescription("DescriptionDestination",
			"The location to which the new sequence(s) should be imported to.")]
		[TypeConverter(typeof(DestinationTypeConverter))]
		[Editor(typeof(DestinationEditor), typeof(UITypeEditor))]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		[DisplayMode("Always")]
		public System.Uri Destination
		{
			get
			{
				return m_Destination;
			}
			set
			{
				m_Destination = value;
				OnPropertyChanged(PropertyNameDestination);
			}
		}

		//--------------------------------------------------

		[LocalizableCategory("CategoryImport", "Import Settings")]
		[LocalizableDisplayName("DisplayNameType", "Import Type")]
		[LocalizableDescription("DescriptionType", "The type of file that will be imported.")]
		[ReadOnly(true)]
		[DisplayMode("Always")]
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

		//--------------------------------------------------

		[TypeConverter(typeof(SequenceNameConverter))]
		[LocalizableDisplayName("DisplayNameSequenceName", "Sequence Name")]
		[LocalizableDescription("DescriptionSequenceName", "The preferred name for the new sequence. This may get changed automatically if there is already a sequence with that name. e.g. NewSequence may get changed to NewSequence_1. Any changes to sequence names will be reported as errors during import.")]
		[DisplayMode("SequenceName")]
		[LocalizableCategory("CategoryImport", "Import Settings")]
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				OnPropertyChanged(PropertyNameName);
			}
		}

		#endregion Properties

		#region Methods (4)

		// Public Methods (3) 

		//--------------------------------------------------

		public void CalculateName()
		{
			// Every child must be a GroupedFileNode, or Cast throws InvalidCastException when the
			// array is built.
			var names = Nodes.Cast<GroupedFileNode>().Select(node => node.Name).ToArray();

			if (names.Length < 1)
			{
				return;
			}

			// The common prefix can be no longer than the shortest name, so a shortest name under
			// MinNameLength can never yield an acceptable result.
			var length = names.Select(name => name.Length).Min();

			if (length < MinNameLength)
			{
				return;
			}

			var result = new StringBuilder();

			for (var i = 0; i < length; ++i)
			{
				// Compares the i-th character of every name, case-sensitively, and the loop stops
				// at the first position where they differ. For Run001, Run002 and Run010 the
				// prefix stops at Run0, four characters, which is applied; for AB1 and AB2 it is
				// AB, too short, so Name is left unchanged.
				var match = names.Select(name => new { name, character = name[i] })
								 .Select(a => a.character)
								 .Distinct()
								 .Count() == 1;

				if (!match)
				{
					break;
				}

				result.Append(names[0][i]);
			}

			var calculatedName = result.ToString();

			if (calculatedName.Length >= MinNameLength)
			{
				Name = calculatedName;
			}
		}

		//--------------------------------------------------

		public void AddFile(FileInfo file)
		{
			// Unlike FromFileNodes, registers no icon for the file's extension and does not
			// recalculate the name.
			var node = new GroupedFileNode(file);
			Nodes.Add(node);
		}

		//--------------------------------------------------

		public static GroupNode FromFileNodes(System.Uri destination, IImportPluginInfo plugin, IEnumerable<FileNode> fileNodes, string name)
		{
			// Materialised once, because the loop below detaches each node from its parent.
			var nodeArray = fileNodes.ToArray();
			// Distinct compares Uri values by equality; with no nodes the array is empty, so the
			// destination argument is kept as well.
			var destinations = nodeArray.Select(fileNode => new { fileNode, destination = fileNode.Destination })
				.Select(a => a.destination).Distinct().ToArray();

			var groupDestination = destination;

			// When the files all agree, their common destination is used; when they disagree, the
			// passed destination is used.
			if (destinations.Length == 1)
			{
				groupDestination = destinations[0];
			}

			var group = new GroupNode(groupDestination, plugin, name);

			foreach (var file in nodeArray)
			{
				// The extension icon is registered first, and the wrapper is built before Remove
				// detaches the FileNode.
				var fileNode = file.Source;
				ImportControlImageList.AddIcon(fileNode.FullName);
				var newNode = new GroupedFileNode(file);
				file.Remove();
				group.Nodes.Add(newNode);
			}

			// Runs after every child is in place; if the common prefix is under MinNameLength, the
			// name argument stays as the group's name.
			group.CalculateName();

			return group;
		}

		// Private Methods (1) 

		//--------------------------------------------------

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == PropertyNameName)
			{
				Text = m_Name;
			}
		}

		#endregion Methods
	}
}
