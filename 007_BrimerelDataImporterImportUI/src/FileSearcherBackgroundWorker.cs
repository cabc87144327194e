using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    ///     Searches for files (on a new thread) which match the supplied extensions and an optional search folder property
    /// </summary>
    internal class FileSearcherBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Maps a search pattern such as "*.txt" to the importer that handles it. Several patterns
        /// can map to the same importer.
        /// </summary>
        private readonly IDictionary<string, IImportPluginInfo> m_Extensions;
        private readonly DirectoryInfo m_Folder;
        private readonly Boolean m_SearchSubfolders;

        private int m_Count;
        private IDictionary<IImportPluginInfo, List<string>> m_Files;
        private SequenceArrangementDialog m_SequenceArrangementDialog;

        /// <summary>
        ///     Creates a file searcher capable of initiating searches within specific folders for specific file types.
        /// </summary>
        /// <param name="extensions">
        ///     Importers mapped to extensions. These extensions are used to find files in the
        ///     <paramref name="folder" /> and optionally it's subfolders of which the found files are placed in a dictionary
        ///     mapped to the corresponding importer.
        /// </param>
        /// <param name="folder"><see cref="DirectoryInfo"/> under which files are searched for.</param>
        /// <param name="searchSubfolders">If <c>true</c> then subfolders are also searched through.</param>
        public FileSearcherBackgroundWorker(IDictionary<string, IImportPluginInfo> extensions, DirectoryInfo folder,
            Boolean searchSubfolders)
        {
            m_Extensions = extensions;
            m_Folder = folder;
            m_SearchSubfolders = searchSubfolders;

            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += OnDoWork;
        }

        /// <summary>
        ///     A dictionary of importers mapped to file paths, which are the results of the file search.
        /// </summary>
        public IDictionary<IImportPluginInfo, List<string>> Files
        {
            get { return m_Files; }
        }

        private void OnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // A new result dictionary is built for each run, so results from an earlier run are
            // replaced, not added to.
            m_Files = new Dictionary<IImportPluginInfo, List<string>>();

            //for every distinct plugin a new list needs to be created
            foreach (var distinctPlugin in m_Extensions.Values.Distinct())
            {
                m_Files.Add(distinctPlugin, new List<string>());
            }
            // The search runs on the worker thread. Files is only complete once the work has
            // finished.
            FindFiles(m_Folder);
        }

        /// <summary>
        ///     Recursively searches for files in the root search folder.
        /// </summary>
        private void FindFiles(DirectoryInfo directory)
        {
            var directoryName = directory.FullName;

            //enumerate over every extension, use the value to find all files of type
            //*.extension in the current directory (without subfolders).
            foreach (var extension in m_Extensions.Keys)
            {
                // Cancellation is checked before each pattern, so a cancelled search stops within
                // one directory's pattern. Results found so far stay in Files.
                if (CancellationPending)
                {
                    return;
                }
                try
                {
                    // Drops the leading character of the pattern, e.g. "*.txt" gives ".txt".
                    var ext = extension.Substring(1);

                    // Directory.GetFiles matches 8.3 short names too, so "*.txt" can also return
                    // "a.txte". The EndsWith filter keeps only true suffix matches, ignoring case.
                    var files = (from f in Directory.GetFiles(directoryName, extension) 
                                 where f.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase) 
                                 select f).ToArray();

                    if (files.Length > 0)
                    {
                        AddFilesToList(m_Extensions[extension], files);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    //unauthorized access occurs when enumerating directories in which
                    //you do not have access, since these directories are outside of the
                    //context of chromeleon users should be intelligent enough to not select
                    //folders which they do not have access to. 
                }
            }

            //enumerate over subdirectories
            if (m_SearchSubfolders)
            {
                try
                {
                    // An inaccessible subfolder list is skipped silently, so that branch is simply
                    // left out of the results.
                    var subdirectories = directory.GetDirectories();
                    foreach (var subdirectory in subdirectories)
                    {
                        // Recursion depth follows folder depth. Every subfolder is searched with
                        // the same patterns.
                        FindFiles(subdirectory);
                    }
                }
                catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        ///     Associates the <paramref name="files"/> with the <paramref name="plugin"/>.
        /// </summary>
        private void AddFilesToList(IImportPluginInfo plugin, string[] files)
        {
            List<string> filesForPlugin;
            // Files for an importer not created in OnDoWork are dropped and not counted.
            if (m_Files.TryGetValue(plugin, out filesForPlugin))
            {
                filesForPlugin.AddRange(files);
                m_Count += files.Length;
            }
            // The percentage is always 0. The running total of files found so far is passed as
            // UserState.
            ReportProgress(0, m_Count);
        }

        /// <summary>
        ///     Gets the dialog that was generated on this worker threads completion.
        /// </summary>
        public SequenceArrangementDialog SequenceArrangementDialog
        {
            // Stays null unless this worker was built with the grouping constructor and its work
            // has finished.
            get { return m_SequenceArrangementDialog; }
        }
        #region Backwards compatibility (ChemStation)

        private readonly IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> m_Groups;
        private readonly IImportPluginInfo m_PluginInfo;

        /// <summary>
        /// Constructs a new instance of this class from the given grouped file nodes and the plugin info which is applicable to them.
        /// </summary>
        public FileSearcherBackgroundWorker(IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> groups, IImportPluginInfo plugin)
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            m_Groups = groups;
            m_PluginInfo = plugin;
            DoWork += OnDoArrangementWork;
        }

        void OnDoArrangementWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // The dialog is created on the worker thread, and callers read it after completion.
            m_SequenceArrangementDialog = new SequenceArrangementDialog(m_Groups, m_PluginInfo);
        }

        #endregion
    }
}
