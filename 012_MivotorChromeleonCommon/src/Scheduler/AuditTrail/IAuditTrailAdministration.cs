/*
 * Queries audit trail entries by filter and exposes the expiry setting and the storage directory;
 * implementations are disposable.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public interface IAuditTrailAdministration : System.IDisposable
    {
        IEnumerable<AuditTrailEntry> GetMatchingEntries(AuditTrailFilter filter);
        AuditTrailExpiry AuditTrailExpiry { get; set; }
        string StorageDirectory { get; }
    }
}
