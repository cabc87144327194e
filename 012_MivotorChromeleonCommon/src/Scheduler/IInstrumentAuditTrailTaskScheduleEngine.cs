/*
 * Adds instrument audit trail synchronization to a task schedule engine. Each call identifies the
 * sync by a CustomizedSyncParameters object, and adding or updating returns a string.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface IInstrumentAuditTrailTaskScheduleEngine : ITaskScheduleEngine
    {
        string AddOrUpdateInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject);
        void RemoveInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject);
        CustomizedSyncStatusInfo GetTaskStatusOfInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject);
        IList<CustomizedSyncParameters> GetTaskStatusListOfInstrumentAuditTrailSynchronization();
    }
}
