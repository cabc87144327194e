using System;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    /// <summary>
    /// Represents the stopped state for the interpreter machine
    /// </summary>
    internal class Stopped : ITaskInterpreterStatus, IDisposable
    {
        #region ITaskInterpreterState Members

        /// <summary>
        /// The stopped state never raises this event, so handlers attached here are discarded.
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged
        {
            add { }       //Never invoked
            remove { }    //Never invoked
        }

        public event EventHandler<SchedulerTaskInterpreterEventArgs> CleanupOtherTaskCommand
        {
            add { }       //Never invoked
            remove { }    //Never invoked
        }
        /// <summary>
        /// See <see cref="ITaskInterpreterState.Machine" />
        /// </summary>
        public IInterpreterMachine Machine { get; set; }

        /// <summary>
        /// See <see cref="ITaskInterpreterState.Name" />
        /// </summary>
        public TaskInterpreterStatus Name
        {
            get { return TaskInterpreterStatus.Stopped; }
        }

        /// <summary>
        /// See <see cref="ITaskInterpreterState.IsCanceled" />
        /// </summary>
        public bool IsCanceled { get; private set; }

        public void Transform()
        {
            Workflow.Transform(this);
        }

        /// <summary>
        /// Stopping again is harmless, because the cache reference is cleared after it is disposed.
        /// </summary>
        public void Stop()
        {
            IsCanceled = true;

            //if it's in the stopped state still has a cache set, we cleanup other opened tasks to remove the cache correctly
            var holder = Machine as ITaskCacheHolder;
            // A cache left on the machine is disposed here so it does not stay open after the
            // interpreter has stopped.
            if (null != holder && holder.TaskCache != null)
            {
                holder.TaskCache.Dispose();
                holder.TaskCache = null;
            }
        }

        /// <summary>
        /// The finalizer and Dispose call an empty method; there are no resources to release.
        /// </summary>
        ~Stopped()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // ReSharper disable once UnusedParameter.Local
        private static void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
