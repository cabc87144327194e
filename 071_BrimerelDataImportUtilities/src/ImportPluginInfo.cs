using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Addins;
using Brimerel.DataImport.Utilities.Utilities;
using System.ServiceModel;
using Brimerel.DataImport.Utilities.ImportService;

namespace Brimerel.DataImport.Utilities
{
	/// <summary>
	///     Wraps an import plug-in extension node and keeps the same interface as the original
	///     plugin manager
	/// </summary>
	internal class ImportPluginInfo : IImportPluginInfo, IImportPluginNode, IEquatable<IImportPluginInfo>
	{
		/// <summary>
		/// Cached plug-in. It stays null when the node cannot create one.
		/// </summary>
		private IImportPlugin m_Instance;
		/// <summary>
		/// A separate flag caches a null result as well, so CreateInstance is tried only once.
		/// </summary>
		private bool m_InstanceInitialized;

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the <see cref="ImportPluginInfo" /> class.
		/// </summary>
		/// <param name="manager">The importing add-in manager.</param>
		/// <param name="node">The importing plug-in extension node.</param>
		public ImportPluginInfo(ImportAddinManager manager, ExtensionNode node)
		{
			Manager = manager;
			Node = node;
		}

		#endregion

		#region Protected properties

		/// <summary>
		///     Gets or sets the importing plug-in extension node.
		/// </summary>
		/// <value>The importing plug-in extension node.</value>
		protected ExtensionNode Node { get; private set; }

		/// <summary>
		///     Gets or sets the importing add-in manager.
		/// </summary>
		/// <value>The importing add-in manager.</value>
		protected ImportAddinManager Manager { get; private set; }

		#endregion

		#region Implementation of IImportPluginInfo

		/// <summary>
		///     Gets the display name of the plugin.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{
				// Nodes that do not implement IImportPluginNode get an empty name rather than
				// null.
				IImportPluginNode node = Node as IImportPluginNode;
				return (node == null) ? "" : node.Name ?? "";
			}
		}

		/// <summary>
		/// Gets the supported data file extensions.
		/// </summary>
		/// <value>The supported data file extensions.</value>
		public IEnumerable<string> Extensions
		{
			get
			{
				IImportPluginNode node = Node as IImportPluginNode;
				// An empty list makes CanImport return false for such nodes.
				return (node == null) ? new string[0] : node.Extensions;
			}
		}

		/// <summary>
		/// 判断插件是否满足指定的后缀名
		/// </summary>
		public bool CanImport(string file)
		{
			// Patterns such as "*.csv" become ".CSV", which matches the dotted form
			// Path.GetExtension returns. Both sides are upper-cased, so "Data.csv" matches. A bare
			// "*" becomes "" and matches only files with no extension.
			var items = Extensions
				.Select(extension => new { full = extension, extOnly = extension.Replace("*", "") })
				.Select(a => new { a, result = a.extOnly.ToUpperInvariant() })
				.Select(a => a.result)
				.ToArray();
			var itemName = Path.GetExtension(file);
			// Only a null path gives null here.
			if (itemName == null)
				return false;
			var e = itemName.ToUpperInvariant();
			return items.Any(s => s.Equals(e));
		}

		/// <summary>
		///     Gets the import plugin instance. The instance is created on first access and reused afterwards.
		/// </summary>
		/// <value>The instance.</value>
		public IImportPlugin Instance
		{
			get
			{
				if (!m_InstanceInitialized)
				{
					ImportPluginNode node = Node as ImportPluginNode;
					if (node != null)
						m_Instance = node.CreateInstance() as IImportPlugin;
					m_InstanceInitialized = true;
				}
				return m_Instance;
			}
		}

		/// <summary>
		///     Gets the ID of the Import Plugin Extension Node
		/// </summary>
		public string Id
		{
			get { return Node.Id; }
		}

		/// <summary>
		///     Gets the ID of the add-in that provides the plug-in.
		/// </summary>
		/// <value>The add-in ID.</value>
		public string AddinId
		{
			get { return Node.Addin.Id; }
		}

		/// <summary>
		///     Gets the version of the add-in that provides the plug-in.
		/// </summary>
		/// <value>The add-in version.</value>
		public string AddinVersion
		{
			get { return Node.Addin.Version; }
		}

		/// <summary>
		///     Returns a value indicating whether this instance is equal to another object.
		/// </summary>
		/// <param name="other">The other <see cref="IImportPluginInfo" />.</param>
		/// <returns>
		///     	<c>true</c> if the provided other object is equal to this instance; otherwise <c>false</c>.
		/// </returns>
		public bool Equals(IImportPluginInfo other)
		{
			if (ReferenceEquals(other, null))
				return false;
			// The exact type check keeps a derived class from equalling this one, even when the
			// identity values match.
			return ReferenceEquals(this, other) || (GetType() == other.GetType() && Name == other.Name &&
			                                        AddinId == other.AddinId && AddinVersion == other.AddinVersion &&
			                                        Id == other.Id);
		}

		#endregion

		/// <summary>
		///     Returns a value indicating whether this instance is equal to another object.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Objects that are not IImportPluginInfo become null and so compare unequal.
			return Equals(obj as IImportPluginInfo);
		}

		/// <summary>
		///     Returns the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hash = Name.GetHashCode();
				hash = hash * 31 + (Id == null ? 0 : Id.GetHashCode());
				hash = hash * 31 + (AddinId == null ? 0 : AddinId.GetHashCode());
				hash = hash * 31 + (AddinVersion == null ? 0 : AddinVersion.GetHashCode());
				return hash;
			}
		}
	}
}
