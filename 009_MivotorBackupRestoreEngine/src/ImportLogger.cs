using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Implements the <see cref="IImportLogger"/> to interface to the CM6 Import module.
    /// This is used in the engine to handle callbacks from CM6 import code.
    /// </summary>
    class ImportLogger : IImportLogger
    {
        /// <summary>
        /// Every attached log file gets this same name, whichever sequence it belongs to.
        /// </summary>
        private const string ImportLogFilename = "CM6ImportLog.csv";
        /// <summary>
        /// Holds the formatted text of each message already reported, so the same text reaches the
        /// UI and the log only once.
        /// </summary>
        private readonly HashSet<string> m_AlreadyReported = new HashSet<string>();

        /// <summary>
        /// Throws on a null baseUri because every message is formatted relative to it; engine is
        /// not checked.
        /// </summary>
        public ImportLogger(Uri baseUri, RestoreCM6 engine)
        {
            if (baseUri == null)
            {
                throw new ArgumentNullException("baseUri");
            }

            BaseUri = baseUri;
            Engine = engine;
            ImportLog = new Dictionary<Guid, List<string>>();
        }

        /// <summary>
        /// Absolute base location where objects are imported to.
        /// </summary>
        private Uri BaseUri { get; set; }

        /// <summary>
        /// Reference to the engine doing the actual import to fire additional events.
        /// </summary>
        private RestoreCM6 Engine { get; set; }

        /// <summary>
        /// Dictionary to store all import log messages for all imported sequences.
        /// </summary>
        private Dictionary<Guid, List<string>> ImportLog { get; set; }

        /// <summary>
        /// Writes a log entry from import to the engine.
        /// </summary>
        public void Write(LogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // The duplicate check comes first, so a repeated message is neither logged nor shown a
            // second time.
            if (!IsNewMessage(entry))
            {
                return;
            }

            // Only entries tied to an item are logged; entries without an item still go on to the
            // notification below.
            if (entry.Item != null)
            {
                AddImportLogEntry(entry);
            }

            // Severities not listed here are logged but never shown to the user.
            switch (entry.Severity)
            {
                case Severity.Info:
                    if (entry.Issue == ImportIssue.OverwriteItem)
                    {
                        // The overwrite item issue is used to trigger an information message with verbose
                        // debug messages while overwriting items, this prevents the main window to update
                        // the status bar and progress which caused the controls to move around in a rapid
                        // fashion while clicking on the cancel button. Since the debug messages will flash
                        // by anyway this information is of small interest for the UI itself, it is kept in
                        // the log file though.
                        Engine.RaiseEventStatusUpdating(entry.GetLocationString(BaseUri));
                    }
                    else
                    {
                        Engine.RaiseEventNotification(NotificationEventArgs.GeneralInfo(FormatLogEntry(entry)));
                    }
                    break;

                case Severity.Warning:
                    Engine.RaiseEventNotification(NotificationEventArgs.GeneralWarning(FormatLogEntry(entry)));
                    break;

                case Severity.Error:
                case Severity.Critical:
                    Engine.RaiseEventNotification(NotificationEventArgs.GeneralError(FormatLogEntry(entry)));
                    break;
            }
        }

        /// <summary>
        /// Checks if a message already has been reported. Duplicate messages can occur
        /// during main import, when a single message gets reported on the data item and
        /// later, while walking the directory tree.
        /// </summary>
        /// <returns>True if the message is new</returns>
        private bool IsNewMessage(LogEntry entry)
        {
            // Overwrite messages skip the check and are never stored, so each one is logged and
            // shown.
            if (entry.Issue == ImportIssue.OverwriteItem)
            {
                return true;
            }

            return m_AlreadyReported.Add(FormatLogEntry(entry));
        }

        /// <summary>
        /// Generic method to format log entries into human readable strings.
        /// Used for both generating notification messages as well as detailed import logs.
        /// </summary>
        private string FormatLogEntry(LogEntry entry)
        {
            // Falls back to Details when Message is null or empty; a null location gives an empty
            // prefix.
            return string.Format
            (
                CultureInfo.CurrentCulture, "{0}: {1}",
                entry.GetLocationString(BaseUri),
                !string.IsNullOrEmpty(entry.Message) ? entry.Message : entry.Details
            );
        }

        /// <summary>
        /// Continue with our work after this call unless we got cancelled.
        /// </summary>
        /// <returns>True to continue working</returns>
        public bool Progress()
        {
            // Returning false tells the import code to stop, so cancelling the engine ends the
            // import.
            return Engine.KeepRunning;
        }

        #region Import logging

        /// <summary>
        /// Add an item to the import log file structure.
        /// </summary>
        private void AddImportLogEntry(LogEntry entry)
        {
            if (entry.Item == null || entry.Item.Sequence == null)
            {
                return;
            }

            ISequence itemSequence = entry.Item.Sequence;
            // The first entry for a sequence opens its log with a start line that names the
            // sequence.
            if (!ImportLog.ContainsKey(itemSequence.Id))
            {
                ImportLog.Add(itemSequence.Id, new List<string>());
                AddImportLogString
                (
                    itemSequence.Id,
                    Severity.Info,
                    string.Format(CultureInfo.CurrentCulture, Resources.ImportLogStart, itemSequence.Name)
                );
            }

            AddImportLogString(itemSequence.Id, entry.Severity, FormatLogEntry(entry));
        }

        /// <summary>
        /// Add a line to the import log.
        /// </summary>
        private void AddImportLogString(Guid sequenceId, Severity severity, string message)
        {
            // Fields are joined by commas and never quoted, so a comma inside a message adds extra
            // columns; the time uses the current culture.
            string logEntry = string.Format
            (
                CultureInfo.CurrentCulture, "{0},{1},{2}",
                DateTimeOffset.Now, severity, message
            );
            ImportLog[sequenceId].Add(logEntry);
        }

        /// <summary>
        /// Attach the import log to the sequence data.
        /// </summary>
        public void AttachSequenceImportLog(Guid sequenceId, ISequence sequence = null)
        {
            // Does nothing for sequences that never logged anything.
            if (!ImportLog.ContainsKey(sequenceId))
            {
                return;
            }

            // May still be null if entire directory got skipped, main directory is a
            // version folder, or the sequence got overwritten and the old associated files
            // are discarded.
            if (sequence != null)
            {
                // The finished line is added only when a sequence is given to attach the log to.
                AddImportLogString(sequenceId, Severity.Info, Resources.ImportLogFinished);
                AttachImportLogFile(sequence.AssociatedFiles, ImportLog[sequenceId]);
            }

            // The log is dropped even when nothing was attached, so a later call for the same id
            // finds nothing.
            ImportLog.Remove(sequenceId);
        }

        /// <summary>
        /// Write the accumulated log entries into a UTF-8 encoded CSV file and 
        /// add that to the associated files of a sequence.
        /// </summary>
        private void AttachImportLogFile(IAssociatedFileList associatedFiles,
            IReadOnlyCollection<string> logEntries)
        {
            // Does nothing when there is no file list or no log lines.
            if (associatedFiles == null || logEntries.Count <= 0)
            {
                return;
            }

            // Any failure is only traced, so a failed log file never stops the restore.
            try
            {
                string tempFilename = Path.GetTempFileName();
                if (!string.IsNullOrEmpty(tempFilename))
                {
                    // Using a UTF-8 stream writer will allow us to write non-ASCII strings
                    // into the log file. Versions folder may contain non-Latin characters.
                    using (StreamWriter sw = new StreamWriter(tempFilename, false, Encoding.UTF8))
                    {
                        foreach (string line in logEntries)
                        {
                            sw.WriteLine(line);
                            // Flushes after each line so the file is complete on disk before it is
                            // copied below.
                            sw.Flush();
                        }
                        // This will copy the file content into the associated files folder.
                        IAssociatedFile importLog = new AssociatedFile(tempFilename, false,
                            Resources.ImportLogComment)
                        {
                            Name = ImportLogFilename
                        };
                        // Added inside the using block, so the copy happens while the writer is
                        // still open on the temp file.
                        associatedFiles.Add(importLog);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        #endregion Import logging
    }
}
