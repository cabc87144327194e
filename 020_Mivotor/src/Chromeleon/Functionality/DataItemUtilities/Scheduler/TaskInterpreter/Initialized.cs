using System;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    /// <summary>
    /// Represents the initialized state for the interpreter machine
    /// </summary>
    internal class Initialized : ITaskInterpreterStatus, IDisposable
    {
        #region ITaskInterpreterState Members

        /// <summary>
        /// See <see cref="ITaskInterpreterState.ReconstructionInfoChanged" />
        /// </summary>
        public event EventHandler<SchedulerTaskInterpreterEventArgs> ReconstructionInfoChanged;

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
            get { return TaskInterpreterStatus.Initialized; }
        }

        /// <summary>
        /// See <see cref="ITaskInterpreterState.IsCanceled" />
        /// </summary>
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Initialized" /> class.
        /// </summary>
        /// <param name="taskInterpreter">The task interpreter.</param>
        public Initialized(IInterpreterMachine taskInterpreter)
        {
            Machine = taskInterpreter;
        }

        /// <summary>
        /// See <see cref="ITaskInterpreterState.Transform" />
        /// </summary>
        public void Transform()
        {
            // ValidateTask takes this by ref but only changes its members, so the machine's status
            // object is updated in place.
            TaskInstanceInfo instanceInfo = Machine.RunningTaskStatus;
            ValidateTask(Machine.TaskDefinition, ref instanceInfo);

            //clone the instance information before sending it on a workerEvent args as simultaneous changes to the status could trigger a failure to serialize the
            //TaskInstance Info to string.
            InvokeReconstructionInfoChanged(new SchedulerTaskInterpreterEventArgs
                                            {
                Message = new AuditTrailProgress {Text = instanceInfo.Result},
                ItemInstanceInfo = (TaskInstanceInfo) instanceInfo.Clone()
            });

            //When we have no valid Task definition we need to set the machine on Cancelled so that it is not transformed to the
            //executing state which would result in a NullReferenceException in the executing state
            if (instanceInfo.Status == TaskStatus.Failed)
            {
                IsCanceled = true;
            }

            Workflow.Transform(this);
        }

        /// <summary>
        /// See <see cref="ITaskInterpreterState.Stop" />
        /// </summary>
        public void Stop()
        {
            IsCanceled = true;
        }

        #endregion

        /// <summary>
        /// Invokes the ReconstructionInfoChanged event
        /// </summary>
        /// <param name="e"></param>
        private void InvokeReconstructionInfoChanged(SchedulerTaskInterpreterEventArgs e)
        {
            // Copying the delegate keeps a handler removed on another thread from causing a null
            // call.
            var @event = ReconstructionInfoChanged;
            if (@event != null)
                @event(this, e);
        }

        /// <summary>
        /// Check if task is valid. Null or missing task Definition is regarded as invalid task.
        /// </summary>
        /// <param name="task">Task that needs to be verified.</param>
        /// <param name="taskInstanceInfo">By reference. Status of task instance.</param>
        private static void ValidateTask(Task task, ref TaskInstanceInfo taskInstanceInfo)
        {
            // A null task or null instance info leaves the status unchanged, so such a task is not
            // marked failed here.
            if (task == null)
            {
                //task instance is always passed into the transform method we usually don't
                //expect task to be null
                return;
            }

            if (taskInstanceInfo == null)
            {
                //task instance information must have been retrieved with a the task definition otherwise 
                //the user is reusing an old instance and he is most likely doing something wrong anyhow
                return;
            }

            // A missing definition is reported with the NoTaskActionDefined error value but with
            // the invalid-definition message.
            if (task.Definition == null)
            {
                taskInstanceInfo.Status = TaskStatus.Failed;
                taskInstanceInfo.AddErrorCode(new Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode
                                              {
                                                  Message = Resources.InvalidTaskDefinition,
                                                  Value = TaskInstanceErrorCode.NoTaskActionDefined
                                              });
                taskInstanceInfo.Result = Resources.InvalidTaskDefinition;
                return;
            }

            var actions = task.Definition.Actions;
            if (actions == null)
            {
                taskInstanceInfo.Status = TaskStatus.Failed;
                taskInstanceInfo.AddErrorCode(new Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode
                                              {
                                                  Message = Resources.NoTaskActionDefined,
                                                  Value = TaskInstanceErrorCode.NoTaskActionDefined
                                              });
                taskInstanceInfo.Result = Resources.NoTaskActionDefined;
                return;
            }

            bool isValid = false;
            // A task is valid if at least one action is not null; an empty list or one with only
            // null actions fails.
            foreach (var action in actions)
            {
                isValid = null != action;
                if (isValid)
                    break;
            }

            if (isValid)
            {
                //Good
                return;
            }

            taskInstanceInfo.Status = TaskStatus.Failed;
            taskInstanceInfo.Result = Resources.NoTaskActionDefined;
            taskInstanceInfo.AddErrorCode(new Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode
                                          {
                                              Message = Resources.NoTaskActionDefined,
                                              Value = TaskInstanceErrorCode.NoTaskActionDefined
                                          });
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer and Dispose call an empty method; there are no resources to release.
        /// </summary>
        ~Initialized()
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
