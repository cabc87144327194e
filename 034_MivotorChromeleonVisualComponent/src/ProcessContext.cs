/*
 * Tracks one temporary file being edited, at the folder and file name given to the constructor,
 * and raises RequireSave when its last write time changes. The watcher is created at construction
 * but only starts once ActivateFileWatcher is called and the folder exists, taking the current
 * write time as the baseline. Dispose stops the watcher and tries to delete the file and then the
 * folder, ignoring any failure.
 */
using System;
using Mivotor.Chromeleon.VisualComponents.Procedures;
using System.IO;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// ProcessContext is the information relevant to a single use case: a file being edited.
    /// Basically, the temporary folder/filename combination.
    /// </summary>
    internal class ProcessContext : IDisposable
    {
        /// <summary>
        /// Raised from the watcher callback; with no SynchronizingObject set, FileSystemWatcher
        /// delivers it on a thread-pool thread.
        /// </summary>
        public event EventHandler RequireSave;

        private string m_TempFolder;
        private string m_FileName;

        private FileSystemWatcher m_Watcher;
        private bool m_WatcherActivated;

        private FileInfo m_FileInfo;
        /// <summary>
        /// Last write time already reported, used to drop Changed events that carry no new write.
        /// </summary>
        private DateTime m_LastWriteTimeStamp;

        private bool m_Disposed;

        private void OnWatcherChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                // FileInfo caches its values, so Refresh is needed to read the current write time.
                m_FileInfo.Refresh();
                // One save can raise several Changed events; only the first with a new timestamp
                // triggers RequireSave.
                if (m_LastWriteTimeStamp.Ticks != m_FileInfo.LastWriteTime.Ticks)
                {
                    m_LastWriteTimeStamp = m_FileInfo.LastWriteTime;
                    // Copying the delegate first keeps a concurrent unsubscribe from leaving a
                    // null to call.
                    EventHandler handler = RequireSave;
                    if (handler != null)
                        handler(this, new EventArgs());
                }
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessContext"/> class.
        /// </summary>
        public ProcessContext(string tempFolderPath, string fileName)
        {
            m_Watcher = new FileSystemWatcher();
            m_Watcher.Changed += OnWatcherChanged;

            m_FileName = fileName;
            m_TempFolder = tempFolderPath;

            // Built once from folder and name, so it always points at TempFile.
            m_FileInfo = new FileInfo(TempFile);
        }

        /// <summary>
        /// Gets the temp folder.
        /// </summary>
        /// <value>The temp folder.</value>
        public string TempFolder
        {
            get { return m_TempFolder; }
        }

        /// <summary>
        /// Gets the temp file.
        /// </summary>
        /// <value>The temp file.</value>
        public string TempFile
        {
            get { return Path.Combine(m_TempFolder, m_FileName); }
        }

        public string TempFileName
        {
            get { return m_FileName; }
        }

        public bool FileWatcherActivated
        {
            get { return m_WatcherActivated; }
        }

        public DateTime LastUpdatedDateTime { get; set; }

        public void ActivateFileWatcher()
        {
            // A second call or a missing folder does nothing; the call can be repeated once the
            // folder exists.
            if (!m_WatcherActivated && Directory.Exists(TempFolder))
            {
                m_FileInfo.Refresh();
                m_LastWriteTimeStamp = m_FileInfo.LastWriteTime;

                m_Watcher.Path = TempFolder;
                m_Watcher.Filter = TempFileName;
                m_Watcher.EnableRaisingEvents = true;
                // LastWrite and CreationTime changes are reported, but only Changed events are
                // handled.
                m_Watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;

                m_WatcherActivated = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_Watcher != null)
                    {
                        m_Watcher.Changed -= OnWatcherChanged;
                        m_Watcher.EnableRaisingEvents = false;
                        m_Watcher.Dispose();
                    }

                    if (!string.IsNullOrEmpty(TempFile))
                    {
                        try
                        {
                            FileInfo info = new FileInfo(TempFile);
                            // FileInfo.Delete fails on read-only files, so the flag is cleared
                            // first.
                            info.Attributes &= ~FileAttributes.ReadOnly;
                            info.Delete();
                        }
                        catch
                        {
                        }
                    }

                    if (!string.IsNullOrEmpty(TempFolder))
                    {
                        try
                        {
                            DirectoryInfo info = new DirectoryInfo(TempFolder);
                            info.Attributes &= ~FileAttributes.ReadOnly;
                            // DirectoryInfo.Delete without recursion fails on a non-empty folder;
                            // that and any other error is swallowed.
                            info.Delete();
                        }
                        catch
                        {
                        }
                    }
                }

                m_Disposed = true;
            }
        }

        ~ProcessContext()
        {
            // With disposing false only the flag is set; the watcher and files are left alone.
            this.Dispose(false);
        }
    }
}
