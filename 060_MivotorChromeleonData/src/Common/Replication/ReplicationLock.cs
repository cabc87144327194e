/*
 * Represents a held replication lock as an already-open FileStream paired with its file path.
 * Disposing the object deletes the file at that path, then disposes the stream and logs the
 * release. A failed delete is logged as an error and does not stop the stream from being closed.
 */
using System;
using System.IO;
using log4net;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    public class ReplicationLock : IDisposable
    {
        #region Data members

        private bool m_Disposed;
        private readonly FileStream m_FileStream;
        private readonly string m_FilePath;

        #endregion

        #region Data members

        private static readonly ILog s_Log = LogManager.GetLogger(typeof (ReplicationLock));

        #endregion

        #region Constructors

        /// <summary>
        /// The stream is checked before the path, so a call with both arguments null reports the
        /// stream argument.
        /// </summary>
        public ReplicationLock(string filePath, FileStream fileStream)
        {
            if (fileStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new StringArgumentNullOrEmptyException("filePath");
            }

            m_FilePath = filePath;
            m_FileStream = fileStream;
        }

        #endregion

        #region Public methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Repeat calls do nothing once m_Disposed is set; with disposing false, only the flag is
        /// set and nothing is deleted or closed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Any exception from the delete is caught here so the stream below is still
                    // disposed.
                    try
                    {
                        File.Delete(m_FilePath);
                    }
                    catch (Exception exc)
                    {
                        s_Log.Error(string.Format("Failed to remove lock file: '{0}'", m_FilePath), exc);
                    }

                    m_FileStream.Dispose();

                    s_Log.DebugFormat("Replication lock released for: '{0}'", m_FilePath);
                }

                m_Disposed = true;
            }
        }

        #endregion
    }
}
