/*
 * Immutable payload for audit trail events: a message plus an optional task action and progress.
 * The three shorter constructors forward to the full one, passing null for the parts they omit.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    public class AuditTrailEventArgs : EventArgs
    {
        private readonly string m_Message;
        private readonly TaskAction m_Action;
        private readonly TaskProgress m_Progress;

        public AuditTrailEventArgs(string message)
            : this(null, message, null)
        { }

        public AuditTrailEventArgs(TaskAction taskAction, string message)
            : this(taskAction, message, null)
        { }

        public AuditTrailEventArgs(string message, TaskProgress taskProgress)
            : this(null, message, taskProgress)
        { }

        /// <summary>
        /// No argument is checked, so any of the three values may be null.
        /// </summary>
        public AuditTrailEventArgs(TaskAction taskAction, string message, TaskProgress taskProgress)
        {
            m_Message = message;
            m_Action = taskAction;
            m_Progress = taskProgress;
        }

        public String Message
        {
            get { return m_Message; }
        }

        public TaskAction Action
        {
            get { return m_Action; }
        }

        public TaskProgress Progress
        {
            get { return m_Progress; }
        }
    }
}
