/*
 * Collects static helpers for the instrument server: shortening a message to a limit, building the
 * machine-wide instrument data folder, writing a Windows event log entry, and finding the system
 * drive root and its free space. The only shared state is the static logger, which receives
 * failures that are caught rather than rethrown. SystemDriveFreeSpace uses OperatingSystemRootPath
 * to pick its drive.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using log4net;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal static class InstrumentControllerUtilities
    {
        private static ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentControllerUtilities)));

        public static string LimitedMessage(string message, int maxLength)
        {
            // A non-positive limit is rejected. A null message, or one within the limit, is
            // returned unchanged. For "abcdefghij" with maxLength 4, only "abcd" is passed to the
            // truncation format.
            if (maxLength <= 0)
                throw new ArgumentOutOfRangeException("maxLength");
            if (message == null || message.Length <= maxLength)
                return message;
            string newString = String.Format(CultureInfo.CurrentCulture, Resources.MessageTruncatedFormat, message.Substring(0, maxLength));
            return newString;
        }

        public static string ExternalDataFolder
        {
            get
            {
                // This is rebuilt on every read from the system-level product data folder, with an
                // Instruments subfolder added.
                var dataSourceUserLevel = DataSourceUserLevel.System;
                var folder = Path.Combine(ApplicationFolders.GetProductDataFolder(dataSourceUserLevel), "Instruments");
                return folder;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An error when creating an event log entry (that is usually done after a severe error) should not lead to an additional unhandled exception.")]
        internal static bool CreateEventLogEntry(string message, EventLogEntryType type)
        {
            // Any failure to write the entry is caught and logged, so the caller only sees false.
            var success = false;
            var eventLog = new EventLog();
            try
            {
                eventLog.Source = "ChromeleonInstrumentServer";
                eventLog.WriteEntry(message, type);
                success = true;
            }
            catch (Exception ex)
            {
                string action = null;
                try
                {
                    // Reading OverflowAction can itself throw InvalidOperationException; action
                    // then stays null and the original exception is logged without it.
                    action = eventLog.OverflowAction.ToString();
                }
                catch (InvalidOperationException exCatch)
                {
                    sm_Log.Error(exCatch.Message, exCatch);
                }
                if (action == null)
                {
                    sm_Log.Error(ex.Message, ex);
                }
                else
                {
                    var logMessage = String.Format(CultureInfo.InvariantCulture, "{0} (Overflow action: {1})", ex.Message, action);
                    sm_Log.Error(logMessage, ex);
                }
            }
            return success;
        }

        internal static string OperatingSystemRootPath()
        {
            var systemFolder = Environment.SystemDirectory;
            // For a system folder such as C:\Windows\system32, this yields C:\.
            var systemRoot = Path.GetPathRoot(systemFolder);
            return systemRoot;
        }

        internal static long SystemDriveFreeSpace()
        {
            // -1 means unknown. It stays when no drive matches, the drive is not ready, or an I/O
            // or access error is caught.
            var freeSpace = -1L;
            try
            {
                var systemRoot = OperatingSystemRootPath();
                var drives = DriveInfo.GetDrives();
                // Picks the first drive whose name is a case-insensitive prefix of the root, so
                // root C:\ matches drive C:\.
                var systemDrive = Array.Find(drives, driveInfo => systemRoot.StartsWith(driveInfo.Name, StringComparison.CurrentCultureIgnoreCase));
                if (systemDrive != null && systemDrive.IsReady)
                {
                    freeSpace = systemDrive.AvailableFreeSpace;
                }
            }
            catch (IOException ex)
            {
                sm_Log.Warn(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                sm_Log.Error(ex.Message, ex);
            }
            return freeSpace;
        }

        /// <summary>
        /// Returns a number from a file in the current working folder.
        /// This function is used for test purposes only.
        /// </summary>
        /// <returns>a number if the file exists and contains an integer number or <c>null</c> otherwise</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This function is used for test purposes only.")]
        internal static long? TestNumber()
        {
            // Stays null when the file is missing, its first line is empty, or parsing throws, for
            // example on "abc".
            long? result = null;
            var testFile = "InstrumentControllerTest.txt";
            try
            {
                // no folder specification, just the file name
                if (File.Exists(testFile))
                {
                    using (var test = new StreamReader(testFile))
                    {
                        var testString = test.ReadLine();
                        if (!String.IsNullOrEmpty(testString))
                        {
                            result = Convert.ToInt64(testString, CultureInfo.CurrentCulture);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.Message);
            }
            return result;
        }
    }
}
