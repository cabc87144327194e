/*
 * Enums for the audit trail: the refresh event types as combinable flags, and the severity levels
 * of entries.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    [Flags]
    public enum AuditTrailCacheEventType
    {
        RefreshStarted = 1,
        RefreshFinished = 2,
        /// <summary>
        /// 3 equals RefreshStarted | RefreshFinished (1 | 2), so All matches both events; a new
        /// flag needs the value 4, and All must include it.
        /// </summary>
        All = 3
    }

    [CmDataContract]
    public enum AuditTrailEntryLevel
    {
        UnknownEnumValue = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        FatalError = 4,
        ServiceStarted = 5,
        ServiceStopped = 6
    }
}
