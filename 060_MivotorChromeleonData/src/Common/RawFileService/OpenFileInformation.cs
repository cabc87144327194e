/*
 * Pairs a file identification with the time the file was last accessed, as plain fields without
 * serialization attributes; LastAccessed stays DateTime.MinValue until it is set.
 */
using System;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    public class OpenFileInformation
    {
        private FileIdentification m_FileId;
        private DateTime m_LastAccessed;

        public OpenFileInformation()
        {
        }

        public FileIdentification FileId
        {
            get { return m_FileId; }
            set { m_FileId = value; }
        }

        public DateTime LastAccessed
        {
            get { return m_LastAccessed; }
            set { m_LastAccessed = value; }
        }
    }
}
