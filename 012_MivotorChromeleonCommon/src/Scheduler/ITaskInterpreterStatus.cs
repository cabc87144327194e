/*
 * One state of a task interpreter's state machine; IStateMachine.ChangeStatus takes one of these
 * as its new status. Each state holds its machine, reports a status name and a cancel flag, moves
 * on through Transform, and raises reconstruction and cleanup events. It is disposable.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines the interface of the concrete scheduler worker.
    /// </summary>
    public interface ITaskInterpreterStatus : IDisposable
    {
        event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;
        
        event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand;

        /// <summary>
        /// Settable, so the machine can be attached to a state after the state is created.
        /// </summary>
        IInterpreterMachine Machine { get; set; }

        TaskInterpreterStatus Name { get; }

        bool IsCanceled { get; }

        void Transform();

        void Stop();
    }
}
