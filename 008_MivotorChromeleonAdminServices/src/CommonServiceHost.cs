namespace Mivotor.Chromeleon.AdminServices
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.IO;

    using Mivotor.Chromeleon.Common;

    using log4net;

    #endregion

    /// <summary>
    /// Common service host implementation.
    /// </summary>
    public partial class CommonServiceHost
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(CommonServiceHost));

        #region Fields

        /// <summary>
        /// The m_ lock.
        /// </summary>
        protected CmServiceLock m_Lock;

        #endregion

        #region Methods

        /// <summary>
        /// Get lock using specified lock file name. If the most recent 
        /// lock belongs to the same current process name, this new 
        /// lock request will be rejected.
        /// </summary>
        /// <param name="lockFile">
        /// Name of the lock file.
        /// </param>
        protected void GetLock(string lockFile)
        {
            s_Logger.Debug("CmServiceLock - Getting lock");

            // Simply create a new lock, and check the lock status
            m_Lock = new CmServiceLock(lockFile);
            // LockAllowed stays false only when the lock file names a live process whose name
            // matches this one; a missing file, an unreadable ID or a dead process all leave it
            // true.
            if (!m_Lock.LockAllowed)
            {
                // Another one is already running, then exit
                s_Logger.InfoFormat("Service already running.  Exiting now.");
                // Throwing here stops StartUp before any endpoint is created, so a second instance
                // never opens the ports held by the first.
                throw new UnauthorizedAccessException("Service is already running.");
            }

            s_Logger.Debug("CmServiceLock - Acquired lock");
        }

        /// <summary>
        /// Release current lock being held if exist.
        /// </summary>
        protected void ReleaseLock()
        {
            // The null check and the reset below let ReleaseLock run again or before GetLock
            // without disposing twice.
            if (m_Lock != null)
            {
                s_Logger.Debug("CmServiceLock - Releasing lock");
                m_Lock.Dispose();
                m_Lock = null;
                s_Logger.Debug("CmServiceLock - Released lock");
            }
        }
        #endregion
    }

    /// <summary>
    /// Lock class for testing out-of-process condition.
    /// </summary>
    public partial class CommonServiceHost
    {
        /// <summary>
        /// Out of process lock class
        /// </summary>
        protected class CmServiceLock : IDisposable
        {
            /// <summary>
            /// Lock file folder
            /// </summary>
            private static readonly string s_CheckFilePath = Path.Combine(
                ApplicationFolders.GetProductDataFolder(), "Cache\\Services");

            /// <summary>
            /// Set only after the lock file has been written, so Dispose deletes the file only when
            /// this instance wrote it, never a file owned by a running instance.
            /// </summary>
            private readonly bool m_CreateSucceeded;

            /// <summary>
            /// Initializes a new instance of the <see cref="CmServiceLock"/> class.
            /// </summary>
            /// <param name="lockFile">
            /// Name of the lock file.
            /// </param>
            public CmServiceLock(string lockFile)
            {
                // Folder creation failures are only logged; the write below then fails too, and
                // the lock is still granted without a file.
                CreateCheckFileFolder();

                // Initialize lock file name
                FileName = Path.Combine(s_CheckFilePath, lockFile + ".lsx");

                // Check if out of process service is already running
                if (File.Exists(FileName))
                {
                    // Only ArgumentException is caught, which covers Process.GetProcessById on an
                    // ID with no running process. A malformed first line makes int.Parse throw
                    // FormatException or ArgumentNullException, and a file held open by another
                    // process throws IOException; these leave the constructor.
                    try
                    {
                        using (StreamReader reader = new StreamReader(FileName))
                        {
                            int processID = int.Parse(reader.ReadLine());
                            // Matching by process name, not ID alone, keeps a recycled ID from an
                            // unrelated program from blocking startup.
                            var foundProcess = Process.GetProcessById(processID);

                            // System.InvalidOperationException may be thrown in 
                            // case process of such id no longer exists
                            // System.ComponentModel.Win32Exception may be thrown
                            // in access denied condition
                            if (foundProcess.ProcessName.Equals(Process.GetCurrentProcess().ProcessName))
                            {
                                // Lock file exists with the same process from this instance,
                                // since path of lock file points directly to product specific
                                // location, it should be safe enough.

                                // NOTE: Assuming a user is not logged in as two different user
                                // names and spawns from two different folders, then this check
                                // may be true for two different instance of the same exe.

                                s_Logger.DebugFormat(
                                    "CmServiceLock - Process {0} appears to already exist", processID);
                                // Returning leaves LockAllowed false and the existing file
                                // untouched.
                                return;
                            }
                        }
                    }
                    catch (ArgumentException exception)
                    {
                        s_Logger.DebugFormat("CmServiceLock - {0}", exception.Message);
                    }
                }

                // No valid service found, create anyway
                LockAllowed = true;
                
                // Write immediately to file for locking
                try
                {
                    // Passing false overwrites any stale file, so a file left by a crashed
                    // instance is replaced with this process's ID.
                    using (StreamWriter writer = new StreamWriter(FileName, false))
                    {
                        writer.WriteLine(Process.GetCurrentProcess().Id);
                        m_CreateSucceeded = true;
                        s_Logger.DebugFormat(
                            "CmServiceLock - Created lock file {0}",
                            FileName);
                    }
                }
                catch (Exception exception)
                {
                    // A failed write is only logged while LockAllowed stays true, so the host runs
                    // without a lock file and a later instance will not see it.
                    s_Logger.Error("CmServiceLock - Could not create lock", exception);
                }
            }

            /// <summary>
            /// Gets or sets FileName.
            /// </summary>
            /// <value>
            /// The file name.
            /// </value>
            private string FileName { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether LockAllowed.
            /// </summary>
            /// <value>
            /// A value indicating whether is lock allowed.
            /// </value>
            public bool LockAllowed { get; set; }

            /// <summary>
            /// Delete file lock on dispose
            /// </summary>
            public void Dispose()
            {
                // Errors are logged and swallowed so that ShutDown can finish after a failed
                // delete.
                try
                {
                    // Delete the file if it still exists
                    if (m_CreateSucceeded && File.Exists(FileName))
                    {
                        File.Delete(FileName);
                    }
                }
                catch (Exception exception)
                {
                    // No-op: cannot ensure clean up on dispose
                    s_Logger.Error("CmServiceLock - Could not delete lock.", exception);
                }
            }

            /// <summary>
            /// Create the folder for storing lock files
            /// </summary>
            private static void CreateCheckFileFolder()
            {
                try
                {
                    // CreateDirectory does nothing if the folder already exists, so calling it on
                    // every lock request is harmless.
                    Directory.CreateDirectory(s_CheckFilePath);
                }
                catch (Exception exception)
                {
                    s_Logger.Error("CmServiceLock - Could not create cache folder.", exception);
                }
            }
        }
    }
}
