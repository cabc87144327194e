using log4net;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.QueryItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.CopyItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync;
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Runs a task's action list and raises events that the caller must handle for crash recovery,
    /// cleanup and cache renewal.
    /// </summary>
    internal interface IActionListHandler
    {
        /// <summary>
        /// Is raised if something changed in the reconstruction info and TaskInstance should be updated for the crash recovery.
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

        /// <summary>
        /// Is raised if TaskInstane was deleted or is in conflicting mode (run automatically).
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <summary>
        /// Is raised if a new cache has to be created because the old cache expired.
        /// </summary>
        event EventHandler<SchedulerTaskInterpreterEventArgs> RenewTaskItemCache;

        /// <remarks>For testing (Mockup) purpose only.</remarks>
        IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        /// Starts the process of list handling.
        /// </summary>
        /// <param name="cancellation">Signals that the operation should be canceled.</param>
        /// <returns><c>true</c> if everything was executed as planned; <c>false</c> otherwise.</returns>
        bool Start(Cancellation cancellation);
    }
}
