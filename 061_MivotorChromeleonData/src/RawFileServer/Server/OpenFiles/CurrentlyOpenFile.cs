/*
 * Wraps a file path and a lazily opened FileStream, so a caller can hold a file without keeping it
 * open. GetOrOpen creates the stream on first use, Length and SetLength go through it, and Close
 * drops it so the next use reopens the file. The base class opens an existing file for shared read
 * and write. TransactionFile creates or truncates its file, and TempReadFile picks a new temporary
 * file each time it opens; both use DeleteOnClose, so the file is gone once the stream closes.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "I have implemented a Close method, that is enough")]
    public class CurrentlyOpenFile
    {
        public string FullName { get; set; }
        protected FileStream Stream { get; set; }

        public CurrentlyOpenFile(string fullName)
        {
            FullName = fullName;
        }

        public CurrentlyOpenFile(string fullName, FileStream stream)
        {
            FullName = fullName;
            Stream = stream;
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "well, here it's not.")]
        public virtual FileStream GetOrOpen()
        {
            if (Stream == null)
            {
                // FileMode.Open throws if the file is missing, and FileShare.ReadWrite lets other
                // streams read and write the same file at the same time.
                Stream = new FileStream(FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            return Stream;
        }

        public void SetStream(FileStream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// True only while a stream is held; reading Length on a closed file reopens it as a side
        /// effect.
        /// </summary>
        public bool IsOpen
        {
            get { return Stream != null; }
        }

        public Int64 Length
        {
            get { return GetOrOpen().Length; }
        }

        public virtual void Close()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream.Dispose();
                Stream = null;
            }
        }

        public void Flush() {
            if (Stream != null) {
                Stream.Flush();
            }
        }

        public void SetLength(Int64 length)
        {
            GetOrOpen().SetLength(length);
        }

        public void Delete()
        {
            Close();
            File.Delete(FullName);
            s_Log.DebugFormat("deleted file {0}", FullName);
        }

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());
    }

    class TransactionFile : CurrentlyOpenFile
    {
        public TransactionFile(string fullName) : base(fullName) {}
        public override FileStream GetOrOpen()
        {
            if (Stream == null)
            {
                // FileMode.Create truncates an existing file of that name, and DeleteOnClose
                // removes it on Close, so its content lasts only while the stream is open.
                Stream = new FileStream(FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, FileOptions.DeleteOnClose);
            }
            return Stream;
        }
    }

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Close method is enough")]
    class TempReadFile : CurrentlyOpenFile
    {
        public long LastCommittedLength { get; set; }

        public TempReadFile()
            : base("") {}

        public override FileStream GetOrOpen()
        {
            if (!IsOpen)
            {
                // GetTempFileName creates an empty file with a new name on each call, so reopening
                // after Close uses a different file and the earlier content is gone.
                FullName = Path.GetTempFileName();
                Stream = new FileStream(FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, FileOptions.DeleteOnClose);
            }
            return Stream;
        }
    }
}
