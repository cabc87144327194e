using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using System;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Instance data of a task step, keyed by TA.
    /// </summary>
    interface IItemInstanceData<TA> : IUniqueItem<TA>, ICloneable
    {
        /// <summary>
        /// executes only one time if the <see cref="TaskInstanceInfo"/>'s are newly created
        /// </summary>
        bool InstanceCreated { get; }

        /// <summary>
        /// whether the task step instance is enabled or its time is expired
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// whether the task step instance item is startable
        /// </summary>
        bool Startable { get; }

        /// <summary>
        /// gets the time span until the next start time has been expired
        /// </summary>
        TimeSpan GetTimeUntilNextStart();
    }
}
