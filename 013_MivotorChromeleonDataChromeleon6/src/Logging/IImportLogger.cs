/*
 * Receives log entries, progress checks and sequence log attachments during an import.
 */
using System;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    public interface IImportLogger
    {
        void Write(LogEntry entry);
        bool Progress();
        void AttachSequenceImportLog(Guid sequenceId, ISequence sequence = null);
    }
}
