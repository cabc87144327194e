/*
 * Imports ChemStation data through the plugin base class and walks folders itself to build import
 * tasks. Import checks the logon privilege and picks an import type from the file count or the
 * single file's extension. It then builds a reader and returns a spectra data item, a processing
 * method, or a sequence flagged as imported. Folder handling gathers injection files from ".d"
 * folders and turns them into one import task per folder holding those ".d" folders. The reader is
 * kept in a field, so the Sequence property relies on Import having run first.
 */
namespace Brimerel.DataImport.ChemStationImportPlugin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using System.Security.Permissions;

    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data;
    using System.Transactions;

    using Brimerel.DataImport.Utilities;
    using Brimerel.DataImport.Utilities.ImportService;
    using Brimerel.DataImport.Utilities.Properties;

    internal class ChemStationImporter : ImportPluginBase
    {
        /// <summary>
        /// Matched case-insensitively against FileInfo.Extension, which includes the leading dot.
        /// </summary>
        private const string InjectionFiles = ".ch,.uv,.log,.mac";
        /// <summary>
        /// Only folders with this extension have their files collected; other folders are only
        /// descended into.
        /// </summary>
        private const string SampleDirectory = ".d";

		/// <summary>
		/// Set by Import; the Sequence property also fills this lazily.
		/// </summary>
		private ISequence m_Sequence;
		private IDataItem m_DataItem;
		private ChemStationReader m_ChemStationReader;

		protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
		{
			// No path through this method sets the lock flag to true.
			requiresLock = false;

			// Without the privilege, a general error is raised and null is returned before any
			// file is read.
			if (!LogonData.HasPrivilege("ImportNonChromeleonData"))
			{
				ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Resources.NoPrivilege_NonCMBX));
				return null;
			}

			ImportType importType;
			// Materialised once so Count and FirstOrDefault do not enumerate the input twice.
			var enumerable = files as IList<FileInfo> ?? files.ToList();
		    // Any selection of two or more files is MultiFile whatever the extensions, e.g. two
		    // ".ch" files.
		    if (enumerable.Count > 1)
			    importType = ImportType.MultiFile;
			else
		    {
		        // Upper-casing lets ".ch" and ".Ch" both match the ".CH" case.
		        string extension = enumerable.FirstOrDefault().Extension.ToUpper();
		        switch (extension)
		        {
		            case ".CH":
		                importType = ImportType.Channel;
		                break;
		            case ".REG":
		                importType = ImportType.DataMethod;
		                break;
		            case ".UVL":
		                importType = ImportType.Spectra;
		                break;
		            case ".CSV":
		                importType = ImportType.SampleList;
		                break;
		            case ".UV":
		                importType = ImportType.Spectra3D;
		                break;
		            case ".B":
		                importType = ImportType.Batch;
		                break;
		            case ".S":
		                importType = ImportType.Sequence;
		                break;
		            default:
		                importType = ImportType.Unknown;
		                break;
		        }
		    }

			// The reader receives the whole file list plus the MethodFolder from the base class.
			m_ChemStationReader = new ChemStationReader(importType, enumerable, MethodFolder);

			if (importType == ImportType.Spectra)
			{
				// Spectra returns here and leaves m_Sequence untouched.
				m_DataItem = m_ChemStationReader.AddSpectraData(enumerable.FirstOrDefault().FullName);

				return m_DataItem;
			}

			if (importType == ImportType.DataMethod)
			{
				// The processing method is returned directly and is not stored in a field.
				return m_ChemStationReader.GetProcessingMethod();
			}

			// All other types, including MultiFile and Unknown, are read as a sequence.
			m_Sequence = m_ChemStationReader.ReadSequence();

			if (m_Sequence != null)
			{
				// The imported flags are set only on a non-null sequence; a null result is
				// returned as is.
				m_Sequence.DisplayingImportedResults = true;
				m_Sequence.Imported = true;
			}

			return m_Sequence;
		}

        public ISequence Sequence
        {
            get
            {
                // Lazy read that needs m_ChemStationReader, which only Import creates.
                if (m_Sequence == null)
                {
                    m_Sequence = m_ChemStationReader.ReadSequence();
                }

                return m_Sequence;
            }
        }

        /// <summary>
        /// Returns "true".
        /// </summary>
        public override bool SupportsPluginSpecificFolderHandling
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Produce import tasks for sequence folders.
        /// One import task is produced for each sequence whose d-folders contain injection files.
        /// </summary>
        /// <param name="folderNodeInfos">List of folder nodes.</param>
        /// <param name="plugin">The import plugin.</param>
        /// <returns>List of import tasks.</returns>
        public override List<ImportTask> PluginSpecificFolderHandling(IList<FolderNodeInfo> folderNodeInfos, IImportPluginInfo plugin)
        {
            // Do not search recursively
            folderNodeInfos.ToList().ForEach(x => x.SearchSubfolders = false);

            // Build list of sequence files
            var sequenceFileDict = new Dictionary<string, SequenceFile>();

            // SearchSubfolders was cleared above, but BuildListOfFilesToProcess still recurses
            // into every subfolder on its own.
            foreach (FolderNodeInfo folderNodeInfo in folderNodeInfos)
            {
                // Recursively build list of files to import
                this.BuildListOfFilesToProcess(sequenceFileDict, folderNodeInfo);
            }

            // Return import tasks
            List<ImportTask> result = new List<ImportTask>();
            // Groups by the full path of the parent folder, so each parent folder becomes its own
            // task named after that folder, even when folder names repeat under the scanned roots.
            foreach (var sequenceGroup in sequenceFileDict.Where(x => !x.Value.FullSequence).GroupBy(y => y.Value.SequenceFileInfo.Directory.Parent.FullName))
            {
                // The first entry of each group supplies the destination, task name and method
                // folder for the whole group.
                ImportTask importTask = new ImportTask(sequenceGroup.Select(x => x.Value.SequenceFileInfo).ToArray(), sequenceGroup.FirstOrDefault().Value.Destination, plugin, sequenceGroup.FirstOrDefault().Value.SequenceName, sequenceGroup.FirstOrDefault().Value.MethodFolder, null, null);
                result.Add(importTask);
            }

            return result;
        }

        private void BuildListOfFilesToProcess(Dictionary<string, SequenceFile> processfiles, FolderNodeInfo folderNodeInfo)
        {
            // Yields ".ch", ".uv", ".log" and ".mac".
            string[] injectionExtensions = InjectionFiles.Split(',').ToArray();

            // Removes any asterisks so a pattern such as "*.ch" would compare as ".ch".
            string[] extensions = injectionExtensions.Select(x => x.Replace("*", "")).ToArray();

            // A folder named "Run1.D" also matches because the comparison ignores case.
            if (string.Equals(folderNodeInfo.Source.Extension, SampleDirectory, StringComparison.InvariantCultureIgnoreCase))
            {
                this.AddFilesFromDirectory(processfiles, folderNodeInfo, extensions);
            }

            foreach (DirectoryInfo subFolder in folderNodeInfo.Source.EnumerateDirectories())
            {
                // The child node inherits the parent's destination and method folder, so every
                // file found below a root maps to that root's destination.
                var node = new FolderNodeInfo();
                node.Destination = folderNodeInfo.Destination;
                node.MethodFolder = folderNodeInfo.MethodFolder;
                node.SearchSubfolders = folderNodeInfo.SearchSubfolders;
                node.Source = subFolder;

                this.BuildListOfFilesToProcess(processfiles, node);
            }
        }

        private void AddFilesFromDirectory(Dictionary<string, SequenceFile> processfiles, FolderNodeInfo folderNodeInfo, IEnumerable<string> injectionExtensions)
        {
            FileInfo[] files = folderNodeInfo.Source.EnumerateFiles().Where(f => injectionExtensions.Contains(f.Extension, StringComparer.InvariantCultureIgnoreCase)).ToArray();

            foreach (FileInfo file in files)
            {
                // The key drops the extension, so "Inj1.ch" and "Inj1.uv" in one folder share a
                // key and only the first one enumerated is kept.
                string key = System.IO.Path.GetDirectoryName(file.FullName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(file.FullName);

                if (!processfiles.ContainsKey(key))
                {
                    // The sequence name is the folder above the ".d" folder; FullSequence is
                    // always false here, so the filter in PluginSpecificFolderHandling keeps every
                    // entry.
                    processfiles.Add(key, new SequenceFile() { SequenceName = file.Directory.Parent.Name, SequenceFileInfo = file, Destination = folderNodeInfo.Destination, FullSequence = false, MethodFolder = folderNodeInfo.MethodFolder });
                }
            }
        }

        /// <summary>
        /// A new list is built on each read.
        /// </summary>
        public override List<string> AttributeStrings
        {
            get
            {
                return new List<string>() { "SequenceName", "MethodFolder" };
            }
        }
	}
}
