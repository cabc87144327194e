using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Lifecycle of a task item; values are explicit, so keep the ordinals unchanged.
    /// </summary>
    public enum RunningTaskStatus
    {
        /// <summary>
        /// Task item was created
        /// </summary>
        Created = 0,

        /// <summary>
        /// Task item is started
        /// </summary>
        Started = 1,

        /// <summary>
        /// Task item is running
        /// </summary>
        Running = 2,

        /// <summary>
        /// Task item finished
        /// </summary>
        Finished = 3,

        /// <summary>
        /// Task item was aborted
        /// </summary>
        Aborted = 4
    }
}
