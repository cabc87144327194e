using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    /// <summary>
    /// Sets up the service locator before the raw file server starts (IoCReconfigurator).
    /// </summary>
    public interface IIoCReconfigurator
    {
        void Initialize();
    }

    /// <summary>
    /// Starts and stops the raw file server's services (RawFileServerHost).
    /// </summary>
    public interface IRawFileServerHost
    {
        void StartUp();

        void StartUpInternal();

        void ShutDown();
    }

    /// <summary>
    /// What the periodic clean-up of open files does.
    /// </summary>
    [Flags]
    internal enum CleanUpOptions
    {
        None = 0,
        CheckMemoryUsage = 1,
        CloseExpiredHandles = 2
    }

    /// <summary>
    /// What to do with a data source's lock file.
    /// </summary>
    internal enum LockFileActionResult
    {
        Create,
        Update,
        NothingToDo
    }

    /// <summary>
    /// Asks a data source for the replication lock of one item.
    /// </summary>
    public class AcquireReplicationLockCommand
    {
        public AcquireReplicationLockCommand(string dataSourceName, Guid itemId, int retries, TimeSpan retryWait)
        {
            DataSourceName = dataSourceName;
            ItemId = itemId;
            Retries = retries;
            RetryWait = retryWait;
        }

        public string DataSourceName { get; private set; }

        public Guid ItemId { get; private set; }

        public int Retries { get; private set; }

        public TimeSpan RetryWait { get; private set; }
    }

    /// <summary>
    /// One client connection: its version, its queued commands and the signal formats agreed
    /// with it.
    /// </summary>
    internal class SessionData
    {
        public SessionData(Version clientVersion)
        {
            ClientVersion = clientVersion;
            TaskContainer = new TaskContainer();
            AgreedSignalTransformations = new Dictionary<FileIdentification, SignalFormat>();
        }

        public Version ClientVersion { get; private set; }

        public TaskContainer TaskContainer { get; private set; }

        public IDictionary<FileIdentification, SignalFormat> AgreedSignalTransformations { get; private set; }
    }

    /// <summary>
    /// The commands of one session, run one after the other in the background; the oldest one not
    /// yet removed is the current one.
    /// </summary>
    internal class TaskContainer
    {
        private readonly BackgroundQueue m_Queue = new BackgroundQueue();
        private readonly Queue<CommandTask> m_Tasks = new Queue<CommandTask>();

        public CommandTask CurrentTask
        {
            get
            {
                lock (m_Tasks)
                {
                    return m_Tasks.Count > 0 ? m_Tasks.Peek() : null;
                }
            }
        }

        public void Enqueue(CommandTask task)
        {
            lock (m_Tasks)
            {
                m_Tasks.Enqueue(task);
            }
            m_Queue.Enqueue(task);
        }

        public void RemoveTask()
        {
            lock (m_Tasks)
            {
                if (m_Tasks.Count > 0)
                {
                    m_Tasks.Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// The session an operation of the server runs for, on the thread that runs it; disposing it
    /// restores the context that was current before.
    /// </summary>
    internal sealed class ServerOperationContext : IDisposable
    {
        [ThreadStatic]
        private static ServerOperationContext s_Current;

        private readonly ServerOperationContext m_Previous;

        public ServerOperationContext(SessionData sessionData)
        {
            SessionData = sessionData;
            OperationTime = DateTimeOffset.Now;
            m_Previous = s_Current;
            s_Current = this;
        }

        public static ServerOperationContext Current
        {
            get { return s_Current; }
        }

        public SessionData SessionData { get; private set; }

        public DateTimeOffset OperationTime { get; private set; }

        public bool ForceDirty { get; set; }

        public IDictionary<FileIdentification, SignalFormat> AgreedSignalTransformations
        {
            get { return SessionData.AgreedSignalTransformations; }
        }

        public void Dispose()
        {
            if (s_Current == this)
            {
                s_Current = m_Previous;
            }
        }
    }

    /// <summary>
    /// Sizes of the buffers and hashes of raw files.
    /// </summary>
    internal static class IOBufferInformation
    {
        /// <summary>
        /// Size of an MD5 hash; raw file hashes of this size are MD5, all others SHA-256.
        /// </summary>
        public const int MD5HashSizeInBytes = 16;
    }

    /// <summary>
    /// Error codes of the faults of MS raw files.
    /// </summary>
    internal static class FaultCode
    {
        /// <summary>The raw file could not be opened (the code of the raw data faults).</summary>
        public const int OPENING_RAW_FILE = 7;

        /// <summary>The MS reader does not support the system's locale (the system's "not supported").</summary>
        public const int MS_UnsupportedNativeLocale = 50;
    }

    /// <summary>
    /// System queries of the raw file server.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The free, total and total free bytes of the drive that holds the directory; false when
        /// the drive cannot be queried. Read through the framework's drive information, which the
        /// runtime answers on every system.
        /// </summary>
        public static bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes)
        {
            freeBytesAvailable = totalNumberOfBytes = totalNumberOfFreeBytes = 0;
            try
            {
                var drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(directoryName)));
                freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
                totalNumberOfBytes = (ulong)drive.TotalSize;
                totalNumberOfFreeBytes = (ulong)drive.TotalFreeSpace;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
