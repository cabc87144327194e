/*
 * Stores audit trail entries in files under one storage directory, one file per file id, and
 * removes old files on a timer. The constructor indexes the files already in the directory. Each
 * Append overload builds an entry from an action, a task, a task instance or a progress report.
 * The entry then goes to the file whose id it maps to, and that file is created when it is
 * missing. Queries pick files by id under the files lock, then read and filter their entries
 * outside it. The timer deletes every file whose id matches the configured expiry cutoff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using AuditTrailAction = Mivotor.Chromeleon.Common.Scheduler.AuditTrail.AuditTrailAction;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public sealed class SchedulerAuditTrail : IAuditTrailLogger, IAuditTrailAdministration, IDisposable
    {
        /// <summary>
        /// Guards m_AuditTrailFiles. Append, queries and timer cleanup can run at the same time, so
        /// every read or change of the dictionary is made while holding this lock.
        /// </summary>
        private readonly object m_FilesSync = new object();
        /// <summary>
        /// Maps each file id to its open file. File ids come from the directory scan in the
        /// constructor, or they are added when the first entry for a new id arrives.
        /// </summary>
        private readonly Dictionary<AuditTrailFileId, AuditTrailFile> m_AuditTrailFiles;
        private Timer m_CleanUpTimer;

        /// <summary>
        /// Guards m_Expiry separately from the files lock. The timer thread and callers of the
        /// AuditTrailExpiry setter can therefore swap the expiry without waiting on file work.
        /// </summary>
        private object m_ExpirySync = new object();
        private AuditTrailExpiry m_Expiry;

        internal SchedulerAuditTrail(string storageDirectory)
        {
            var manager = new SettingsManager();
            // The expiry is read from the current settings before the directory is checked, so it
            // is set even though construction may still throw.
            AuditTrailExpiry = manager.CurrentSettings.AuditTrailExpiry;

            if (string.IsNullOrEmpty(storageDirectory))
            {
                throw new ArgumentNullException(storageDirectory);
            }

            StorageDirectory = storageDirectory;
            // Every file with the audit trail extension is indexed now. Entries for these ids
            // append to the existing files instead of creating new ones.
            m_AuditTrailFiles = GetAllAuditTrailFiles(storageDirectory);

            m_CleanUpTimer = new Timer();
            // The configured minutes become milliseconds for the timer; for example, 60 minutes
            // gives an Interval of 3,600,000.
            m_CleanUpTimer.Interval = TimeSpan.FromMinutes(Scheduler.Default.AuditTrailCleanUpFilesIntervalMinutes).TotalMilliseconds;
            // Elapsed is raised on a thread pool thread, because no synchronizing object is set.
            // Cleanup can therefore overlap Append and queries, which is why both locks exist.
            m_CleanUpTimer.Elapsed += OnCleanupTimerElapsed;
            m_CleanUpTimer.Start();
        }

        public string StorageDirectory { get; private set; }

        public void Append(string action, string message)
        {
            Append(CreateEntry(action, message));
        }

        public void Append(Contracts.Data.Task task, ITaskInstanceInfo taskInstance, string action)
        {
            Append(CreateEntry(task, taskInstance, action));
        }

        /// <summary>
        /// A null progress falls back to a generic action with no message. Otherwise the action
        /// comes from the progress action, or is "ActionProgressInfo" when there is none.
        /// </summary>
        public void Append(Contracts.Data.Task task, ITaskInstanceInfo taskInstance, AuditTrailProgress progress)
        {
            if (null != progress)
            {
                string action = string.Empty;
                if (null != progress.Action)
                {
                    action = progress.Action.ToAuditTrailAction();
                }
                else
                {
                    action = "ActionProgressInfo";
                }

                var entry = CreateEntry(task, taskInstance, action, progress.Text);
                // A reported error overrides the level that CreateEntry derived from the action:
                // FatalError when the error is fatal, Error otherwise.
                if (null != progress.Error)
                {
                    if (progress.Error.IsFatal)
                    {
                        entry.Level = AuditTrailEntryLevel.FatalError;
                    }
                    else
                    {
                        entry.Level = AuditTrailEntryLevel.Error;
                    }
                }

                Append(entry);
            }
            else
            {
                Append(task, taskInstance, "ActionGeneric");
            }
        }

        public void Append(AuditTrailEntry entry)
        {
            // The caller's entry is changed in place: its Action is replaced by the localized
            // string before it is written.
            entry.Action = AuditTrailAction.ToLocalizedString(entry.Action);

            // Only the file lookup is locked. The write itself happens after the lock is released.
            var file = GetAuditTrailFileForEntry(entry);
            file.AppendEntry(entry);
        }

        /// <summary>
        /// A null filter returns an empty list without touching any file.
        /// </summary>
        public IEnumerable<AuditTrailEntry> GetMatchingEntries(AuditTrailFilter filter )
        {
            var auditTrailEntries = new List<AuditTrailEntry>();

            IEnumerable<AuditTrailFile> files = null;
            // GetMatchingFiles returns a new list, so the files can be read after the lock is
            // released without blocking appends or cleanup.
            lock (m_FilesSync)
            {
                if (null != filter)
                {
                    files = GetMatchingFiles(filter);
                }
            }

            if (null == files)
            {
                return auditTrailEntries;
            }

            foreach (var file in files)
            {
                var entries = file.ReadEntries();
                var matchingEntries = entries.Where(entry => filter.Matches(entry)).ToList();
                auditTrailEntries.AddRange(matchingEntries);
            }

            return auditTrailEntries;
        }

        public AuditTrailExpiry AuditTrailExpiry
        {
            get { lock (m_ExpirySync) { return m_Expiry; } }
            set { lock (m_ExpirySync) { m_Expiry = value; } }
        }

        public void Dispose()
        {
            if (null != m_AuditTrailFiles)
            {
                foreach (var file in m_AuditTrailFiles.Values.Where(file => null != file))
                {
                    file.Close();
                }
            }

            if (m_CleanUpTimer != null)
            {
                m_CleanUpTimer.Stop();
                m_CleanUpTimer.Dispose();
            }
        }

        /// <summary>
        /// Builds the id-to-file map from the file names in the directory. Files whose
        /// AuditTrailFile constructor throws ArgumentException are skipped silently. When two files
        /// yield the same id, the one enumerated last wins.
        /// </summary>
        internal static Dictionary<AuditTrailFileId, AuditTrailFile> GetAllAuditTrailFiles(string directory)
        {
            var auditTrailFiles = new Dictionary<AuditTrailFileId, AuditTrailFile>();

            var files = Directory.GetFiles(directory, "*." + AuditTrailFile.FileExtension);
            foreach (var file in files)
            {
                try
                {
                    var auditTrailFile = new AuditTrailFile(file);
                    auditTrailFiles[auditTrailFile.Id] = auditTrailFile;
                }
                catch (ArgumentException)
                {
                }
            }

            return auditTrailFiles;
        }

        /// <summary>
        /// Selects files with the filter range from DateTimeOffset.MinValue to the cutoff. These
        /// files are first taken out of the dictionary under the lock, so later appends for those
        /// ids create fresh files. They are then deleted and disposed outside the lock.
        /// </summary>
        private void DeleteFiles(DateTime deleteAllBeforeUtcDate)
        {
            var deletionCriterion = new AuditTrailFilter
            {
                From = DateTimeOffset.MinValue,
                To = deleteAllBeforeUtcDate
            };

            IEnumerable<AuditTrailFile> matchingFiles = null;
            lock (m_FilesSync)
            {
                matchingFiles = GetMatchingFiles(deletionCriterion);
                foreach (var matchingFile in matchingFiles)
                {
                    m_AuditTrailFiles.Remove(matchingFile.Id);
                }
            }

            foreach (var matchingFile in matchingFiles)
            {
                using (matchingFile)
                {
                    try
                    {
                        matchingFile.Delete();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Category and level are both derived from the action name alone. A task-based overload
        /// can later override these values.
        /// </summary>
        private static AuditTrailEntry CreateEntry(string action, string message)
        {
            var category = AuditTrailAction.GetActionCategory(action);
            var entryLevel = AuditTrailAction.GetAuditTrailEntryLevel(action);

            var entry = new AuditTrailEntry
            {
                Category = category,
                Level = entryLevel,
                Action = action,
                Message = message
            };

            return entry;
        }

        private static AuditTrailEntry CreateEntry(Contracts.Data.Task task, ITaskInstanceInfo taskInstance, string action)
        {
            return CreateEntry(task, taskInstance, action, string.Empty);
        }

        /// <summary>
        /// TaskId and TaskName become empty strings when the task, or its registration info, is
        /// null. When no message is given, the instance's Result is used as the message.
        /// </summary>
        private static AuditTrailEntry CreateEntry(Contracts.Data.Task task, ITaskInstanceInfo taskInstance,
            string action, string message)
        {
            AuditTrailEntry entry = CreateEntry(action, message);

            entry.TaskId = null != task ? task.Identifier : string.Empty;
            entry.TaskName = (null != task && null != task.RegistrationInfo) ? task.RegistrationInfo.Name : string.Empty;

            if (null != taskInstance)
            {
                entry.Status = taskInstance.LocalizedStatusString;

                if (string.IsNullOrEmpty(message))
                {
                    entry.Message = taskInstance.Result;
                }
            }
            else
            {
                entry.Status = string.Empty;
            }

            return entry;
        }

        /// <summary>
        /// Lookup and creation share one lock, so two concurrent appends with the same file id get
        /// the same file object.
        /// </summary>
        private AuditTrailFile GetAuditTrailFileForEntry(AuditTrailEntry entry)
        {
            lock (m_FilesSync)
            {
                var fileId = entry.GetMatchingFileId();

                AuditTrailFile trailFile;
                if (m_AuditTrailFiles.TryGetValue(fileId, out trailFile))
                {
                    return trailFile;
                }

                trailFile = new AuditTrailFile(fileId, StorageDirectory);
                m_AuditTrailFiles[fileId] = trailFile;

                return trailFile;
            }
        }

        /// <summary>
        /// Callers must hold m_FilesSync. Only file ids are tested against the filter, not the
        /// entries inside the files.
        /// </summary>
        private IEnumerable<AuditTrailFile> GetMatchingFiles(AuditTrailFilter filter)
        {
            var files = new List<AuditTrailFile>();

            foreach (AuditTrailFileId fileId in m_AuditTrailFiles.Keys)
            {
                if (fileId.MatchesFilter(filter))
                {
                    files.Add(m_AuditTrailFiles[fileId]);
                }
            }

            return files;
        }


        private void CleanUp()
        {
            // Deletes every file whose id matches the range up to the expiry's cutoff date, read
            // through the locked property.
            DeleteFiles(AuditTrailExpiry.DeleteAllUpToAndIncludingUtcDate);
        }

        private void OnCleanupTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CleanUp();
        }
    }
}
