/*
 * Pairs a task with its optional instance status data, and refuses status data whose identifier
 * differs from the task's. Its identity is the task's identifier. Instances sort by the task's
 * ToString text, and cloning copies the task and, when present, the status data.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class TaskMetaData : ICloneable, IComparable<TaskMetaData>, IUniqueItem<string>
    {
        private Task m_TaskData;
        private TaskInstanceInfo m_TaskInstanceInfo;

        private readonly bool m_IsNetworkDataAcquisitionTask;
        public TaskMetaData(Task task) : this(task, false) { }
        public TaskMetaData(Task task, bool isNetworkDataAcquisitionTask)
        {
            TaskData = task;
            StatusData = null;
            m_IsNetworkDataAcquisitionTask = isNetworkDataAcquisitionTask;
        }

        public bool IsNetworkDataAcquisitionTask { get { return m_IsNetworkDataAcquisitionTask; } }

        internal Task TaskData
        {
            get { return m_TaskData; }
            set { m_TaskData = value; }
        }

        internal TaskInstanceInfo StatusData
        {
            get { return m_TaskInstanceInfo; }
            set
            {
                // Either null is set, or the stored status carries the same identifier as the
                // task.
                Contract.Ensures(null == value || value.Identifier.Equals(TaskData.Identifier));

                // Non-null status data needs TaskData assigned first and an identical identifier;
                // otherwise the setter throws InvalidOperationException. Null is always accepted
                // and clears the status.
                if (null != value)
                {
                    if (null == m_TaskData)
                    {
                        throw new InvalidOperationException(string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            "A task data object must be assigned first."));
                    }

                    if (0 == m_TaskData.Identifier.CompareTo(value.Identifier))
                    {
                        m_TaskInstanceInfo = value;
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            "Task status data and task data do not match."));
                    }
                }
                else
                {
                    m_TaskInstanceInfo = value;
                }
            }
        }

        public int CompareTo(TaskMetaData other)
        {
            // The ordering uses the culture-sensitive string comparison of both tasks' ToString
            // output, not their identifiers.
            return TaskData.ToString().CompareTo(other.TaskData.ToString());
        }

        public object Clone()
        {
            // The object initializer runs after the constructor has set TaskData. The StatusData
            // setter therefore sees task data when the cloned status is assigned.
            return new TaskMetaData(TaskData.Clone() as Task, IsNetworkDataAcquisitionTask)
            {
                StatusData = null != StatusData ? StatusData.Clone() as TaskInstanceInfo : null,
            };
        }

        /// <summary>
        /// The identifier is always read from TaskData, and the setter always throws, so it can
        /// only change through the task.
        /// </summary>
        public string Identifier
        {
            get { return TaskData.Identifier; }
            set { throw new InvalidOperationException("Must be assigned through the task data object."); }
        }
    }
}
