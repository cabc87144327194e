/*
 * Event data for a task status change; the task and its instance info are public, the raw status
 * only internal.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class RunningTaskStatusChangedEventArgs : EventArgs
    {
        internal RunningTaskStatus Status { get; set; }

        public Task TaskDefinition { get; set; }

        public TaskInstanceInfo RunningTaskStatusInfo { get; set; }
    }
}
