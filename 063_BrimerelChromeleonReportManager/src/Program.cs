/*
 * Runs a monitor for one sequence whose URI is the single command-line argument. Main takes a lock
 * file so only one live process with this process's name monitors a given sequence. It then
 * initializes inside an SDK scope and runs SequenceMonitor with the recorded start time. Reset
 * runs afterwards whether or not the monitor throws. Exceptions are logged, not rethrown.
 */
namespace Brimerel.Chromeleon.ReportManager
{
    using System;
    using System.Globalization;
    using System.IO;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.Addins;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Discovery.Client;
    using Mivotor.Chromeleon.Instruments.Client;
    using Mivotor.Common.Utilities;
    using log4net;

    internal partial class Program
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(Program));

        private static readonly ServiceLocatorScope s_ServiceScope = new ServiceLocatorScope();

        private static readonly IDiscoveryAccess s_DiscoveryAccess = DiscoveryAccess.Instance;

        private static readonly IAddinScope s_AddinScope = new AddinScope(s_Log);

        /// <summary>
        /// Captured during type initialization, before Main runs, and passed to the monitor as its
        /// start time.
        /// </summary>
        private static readonly DateTimeOffset s_StartTime = DateTimeOffset.Now;

        [STAThread]
        public static void Main(string[] args)
        {
            s_Log.Debug("Started with args: " + args.ToDelimitedString());

            // Anything other than exactly one non-blank argument only logs an error and returns.
            if (args.Length == 1 && !string.IsNullOrWhiteSpace(args[0]))
            {
                try
                {
                    // A malformed URI throws UriFormatException here, which the outer catch logs.
                    var sequenceUri = new Uri(args[0]);
                    s_Log.InfoFormat("Sequence={0};", sequenceUri);
                    using (var monitorLock = new MonitorLock(sequenceUri))
                    {
                        if (!monitorLock.LockAllowed)
                        {
                            s_Log.InfoFormat(CultureInfo.InvariantCulture, "Settings already monitored ({0}).  Exiting now.", monitorLock.FileName);
                            // Returning inside the using still disposes the lock, but Dispose
                            // deletes the file only if this instance wrote it, so the other
                            // process's lock file is left in place.
                            return;
                        }

                        using (new Brimerel.Chromeleon.Sdk.Common.CmSdkScope())
                        {
                            Initialize();
                            s_Log.Info("Starting monitor");
                            try
                            {
                                SequenceMonitor.Run(sequenceUri, s_StartTime);
                            }
                            finally
                            {
                                // Runs before the SDK scope closes, even when Run throws.
                                Reset();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error(e);
                }
            }
            else
            {
                s_Log.Error("Must specify a sequence uri.");
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed so a failing reset inside the finally does not
        /// replace an exception thrown by the monitor.
        /// </summary>
        private static void Reset()
        {
            try
            {
                s_DiscoveryAccess.Reset();
                s_ServiceScope.Dispose();
            }
            catch (Exception e)
            {
                s_Log.Error("Error during reset.", e);
            }
        }

        /// <summary>
        /// A lock file named from the sequence URI holds the owning process ID. An existing file
        /// blocks the lock only when that ID belongs to a running process with this process's name.
        /// A missing file, a process that has exited, or an ID reused by another program lets this
        /// process overwrite the file.
        /// </summary>
        internal class MonitorLock : IDisposable
        {
            private readonly bool m_CreateSucceeded;

            private static readonly string s_CheckFilePath = Path.Combine(
                ApplicationFolders.GetProductDataFolder(DataSourceUserLevel.System),
                @"Cache\ReportManager");

            public MonitorLock(Uri sequenceUri)
            {
                CreateCheckFileFolder();
                FileName = MonitoringCheckFileName(sequenceUri);
                if (File.Exists(FileName))
                {
                    try
                    {
                        using (var reader = new StreamReader(FileName))
                        {
                            // A null first line throws ArgumentNullException and an exited process
                            // throws ArgumentException, and the catch below handles both. A
                            // non-numeric line throws FormatException, which reaches Main's catch
                            // instead.
                            int processId = int.Parse(reader.ReadLine());
                            var process = System.Diagnostics.Process.GetProcessById(processId);

                            // Yikes, the process still exists
                            if (process.ProcessName.Equals(System.Diagnostics.Process.GetCurrentProcess().ProcessName))
                            {
                                s_Log.DebugFormat("MonitorLock - Process {0} appears to already exist", processId);
                                return;
                            }
                        }
                    }
                    catch (ArgumentException ae)
                    {
                        s_Log.DebugFormat("MonitorLock - {0}", ae.Message);
                    }
                }

                // LockAllowed is set even if writing the file fails below. m_CreateSucceeded
                // records whether the file was written, so Dispose removes only a file this
                // process created.
                LockAllowed = true;
                try
                {
                    using (var writer = new StreamWriter(FileName, false))
                    {
                        writer.WriteLine(System.Diagnostics.Process.GetCurrentProcess().Id);
                        m_CreateSucceeded = true;
                        s_Log.DebugFormat("MonitorLock - Created lock file {0}", FileName);
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error("MonitorLock - Could not create lock", e);
                }
            }

            public string FileName { get; private set; }

            public bool LockAllowed { get; private set; }

            public void Dispose()
            {
                // Delete file
                try
                {
                    if (m_CreateSucceeded && File.Exists(FileName))
                    {
                        File.Delete(FileName);
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error("MonitorLock - Could not delete lock.", e);
                }
            }

            private static void CreateCheckFileFolder()
            {
                try
                {
                    Directory.CreateDirectory(s_CheckFilePath);
                }
                catch (Exception e)
                {
                    s_Log.Error("MonitorLock - Could not create cache folder.", e);
                }
            }

            internal static string MonitoringCheckFileName(Uri sequenceUri)
            {
                // The string hash is formatted as hexadecimal, so a hash of -1 gives
                // "FFFFFFFF.rmx". Different URIs with equal hashes share one lock file.
                string hashCode = string.Format("{0:X}.rmx", sequenceUri.ToString().GetHashCode());
                return Path.Combine(s_CheckFilePath, hashCode);
            }
        }
    }
}
