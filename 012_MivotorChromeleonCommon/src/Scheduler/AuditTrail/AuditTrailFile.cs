/*
 * Stores audit trail entries for one AuditTrailFileId in a single file, appending one serialized
 * record per entry and reading them all back in order. Each entry becomes an XML document from
 * CmDataWriter and is written with BinaryWriter.Write(string). Every record therefore carries a
 * length prefix and is read back with BinaryReader.ReadString; the trailing CR LF is only part of
 * the record text. A ReaderWriterLockSlim lets reads run together while appends and Delete get
 * exclusive access. Once Delete or disposal has run, appends are dropped and reads return an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    internal class AuditTrailFile : IDisposable
    {
        private static ILog s_Logger = LogManager.GetLogger(typeof(AuditTrailFile));

        private static readonly string s_FileExtension = "scheduleraudittrail";
        private static readonly string s_SerializedEntryName = "Entry";
        private string m_Path;

        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
        private volatile bool m_IsDisposed = false;
        private volatile bool m_IsDeleted = false;

        public AuditTrailFile(string fullPath)
        {
            m_Path = fullPath;
            Id = new AuditTrailFileId(fullPath);
        }

        /// <summary>
        /// The file name is Id.ToString() in the given directory with its extension replaced by
        /// FileExtension; Path.ChangeExtension adds the dot.
        /// </summary>
        public AuditTrailFile(AuditTrailFileId id, string directory)
        {
            Id = id;
            var fullPath = Path.Combine(directory, Id.ToString());
            var fullPathWithExtension = Path.ChangeExtension(fullPath, FileExtension);
            m_Path = fullPathWithExtension;
        }

        public AuditTrailFileId Id { get; private set; }

        public static string FileExtension
        {
            get
            {
                return s_FileExtension;
            }
        }

        public string FullPath
        {
            get
            {
                return m_Path;
            }
        }

        public void AppendEntry(AuditTrailEntry entry)
        {
            // Checked once without the lock to skip serialization cheaply. m_IsDeleted is checked
            // again under the write lock, because Delete may have run in between.
            if (m_IsDisposed || m_IsDeleted)
            {
                return;
            }

            var writer = new CmDataWriter();
            writer.Target.WriteObject(s_SerializedEntryName, entry);
            // Write includes a xml version tag, append a new line instead
            var xmlString = writer.XmlDocument.OuterXml + "\r\n";


            // Only IOException is caught and logged; other exceptions propagate, and the finally
            // still releases the write lock.
            try
            {
                m_Lock.EnterWriteLock();
                if (m_IsDeleted)
                {
                    return;
                }
                // OpenOrCreate plus seeking to the end gives append behaviour. Sharing Read and
                // Delete lets other handles read or delete the file while it is open for writing.
                using (var fileStream = File.Open(m_Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read | FileShare.Delete))
                {
                    fileStream.Seek(0, SeekOrigin.End);
                    var fileWriter = new BinaryWriter(fileStream, Encoding.Unicode);
                    fileWriter.Write(xmlString);
                    fileWriter.Close();
                    fileStream.Close();
                }
            }
            catch (IOException ex)
            {
                s_Logger.Error("cannot append " + entry.ToString(), ex);
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        public IEnumerable<AuditTrailEntry> ReadEntries()
        {
            var retVal = new List<AuditTrailEntry>();
            if (m_IsDisposed || m_IsDeleted)
            {
                return retVal;
            }
            try
            {
                m_Lock.EnterReadLock();
                if (m_IsDeleted)
                {
                    return retVal;
                }
                if (!File.Exists(m_Path))
                {
                    return retVal;
                }
                using (var myFs = new FileStream(m_Path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    long length = myFs.Length;
                    var reader = new BinaryReader(myFs, Encoding.Unicode);
                    // Reads length-prefixed records until the position reaches the length taken
                    // when the file was opened, so records appended later are not read. A record
                    // cut short raises EndOfStreamException, which is an IOException, so it is
                    // logged and the entries read before it are still returned. Malformed XML
                    // raises an XmlException, which is not caught here.
                    while (myFs.Position < length)
                    {
                        var xmlString = reader.ReadString();
                        var doc = new XmlDocument();
                        // A null XmlResolver keeps LoadXml from resolving external resources named
                        // in the record.
                        doc.XmlResolver = null;
                        doc.LoadXml(xmlString);
                        var cmReader = new CmDataReader(doc, null);
                        var entry = new AuditTrailEntry();
                        cmReader.Source.ReadObject(s_SerializedEntryName, entry, true);
                        retVal.Add(entry);
                    }
                }
            }
            catch (IOException ex)
            {
                s_Logger.Error("cannot read from audit trail file " + m_Path, ex);
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
            return retVal;
        }

        /// <summary>
        /// Sets m_IsDeleted under the write lock, and appends and reads check it again once they
        /// hold the lock, so none of them touches the file afterwards. The path is cleared even if
        /// deleting the file failed.
        /// </summary>
        public void Delete()
        {
            if (!m_IsDisposed)
            {
                try
                {
                    m_Lock.EnterWriteLock();
                    m_IsDeleted = true;
                    if (File.Exists(m_Path))
                    {
                        try
                        {
                            File.Delete(m_Path);
                        }
                        catch (IOException ex)
                        {
                            s_Logger.Error(ex.Message, ex);
                        }
                    }
                }
                finally
                {
                    m_Lock.ExitWriteLock();
                    m_Path = null;
                }
            }
        }

        public void Close()
        {
            ((IDisposable)this).Dispose();
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                m_IsDisposed = true;
                // ReaderWriterLockSlim.Dispose throws SynchronizationLockException while the lock
                // is held, so disposal is retried. tryCount runs from 1 to 11, giving at most 11
                // attempts 100 ms apart; after that the method stops trying without reporting
                // further.
                if (disposing && m_Lock != null)
                {
                    var success = false;
                    var tryCount = 0;
                    do
                    {
                        try
                        {
                            tryCount++;
                            m_Lock.Dispose();
                            success = true;
                        }
                        catch (SynchronizationLockException ex)
                        {
                            s_Logger.Error(ex.Message, ex);
                            Thread.Sleep(100);
                        }
                    } while (!success && tryCount <= 10);
                }
            }
        }
        #endregion
    }
}
