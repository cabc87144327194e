/*
 * Carries a scheduler task interpreter event's data: a task instance info, the identifier of an
 * item to remove and an audit trail progress message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    #region Class: SchedulerTaskInterpreterEventArgs

    public class SchedulerTaskInterpreterEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Leaves all three properties at their defaults; callers fill them through the public
        /// setters, which do no checking.
        /// </summary>
        public SchedulerTaskInterpreterEventArgs()
        {
        }

        #endregion



        #region Properties

        public TaskInstanceInfo ItemInstanceInfo
        {
            get;
            set;
        }

        public string IdentifierOfItemToRemove
        {
            get;
            set;
        }

        public AuditTrailProgress Message
        {
            get;
            set;
        }

        #endregion
    }

    #endregion
}
