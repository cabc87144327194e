/*
 * Carries the settings gathered for one import: plugin, files, destination, name and optional
 * folder and tag values, none of which can be reassigned after construction.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.DataImport.Utilities;
using System.IO;

namespace Brimerel.DataImporter.ImportUI
{
	internal class FolderNodeData
	{
		public FolderNodeData(IImportPluginInfo plugin, IEnumerable<string> files, System.Uri destination, string name = null, string methodFolderObject = null, string eWorkflowType = null, string eWorkflowTags = null)
		{
			Plugin = plugin;
			// Select is deferred: the paths become FileInfo objects only when Files is enumerated,
			// anew on each pass, while a null files argument throws right here.
			Files = files.Select(file => new FileInfo(file));
			Destination = destination;
			Name = name;
			MethodFolder = methodFolderObject;
			EWorkflowType = eWorkflowType;
			EWorkflowTags = eWorkflowTags;
		}

		/// <summary>
		/// Takes FileInfo objects as they are and requires every argument, unlike the string-path
		/// overload whose trailing values default to null.
		/// </summary>
		public FolderNodeData(IImportPluginInfo plugin, IEnumerable<FileInfo> files, System.Uri destination, string name, string methodFolder, string eWorkflowType, string eWorkflowTags)
		{
			Plugin = plugin;
			Files = files;
			Destination = destination;
			Name = name;
			MethodFolder = methodFolder;
			EWorkflowType = eWorkflowType;
			EWorkflowTags = eWorkflowTags;
		}

		public IImportPluginInfo Plugin { get; private set; }

		public IEnumerable<FileInfo> Files { get; private set; }

		public System.Uri Destination { get; private set; }

		public string Name { get; private set; }

		public string MethodFolder { get; private set; }

		public string EWorkflowType { get; private set; }

		public string EWorkflowTags { get; private set; }
	}
}
