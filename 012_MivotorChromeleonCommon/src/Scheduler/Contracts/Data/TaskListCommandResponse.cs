/*
 * TaskListCommandResponse carries a list of tasks and a list of task instance infos in one
 * response. It serializes them by hand: each list goes under its own named sub-target, with one
 * "Item" child per element. ReadFrom reverses this by reading every child of a section as a Task
 * or a TaskInstanceInfo. Both properties are untyped IList, so each element's type is enforced
 * only when a loop casts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract(ContractName = "Response", KnownTypes = "GetKnownTypes")]
    public class TaskListCommandResponse : ICmExtensibleDataObject, ICmSerializable
    {
        private const string SubTasksTargetName = "Tasks";
        private const string SubTaskInstanceInfosTargetName = "TaskInstances";

        private const string SubTargetItem = "Item";

        public TaskListCommandResponse()
        {
        }

        public IList Tasks
        {
            get;
            set;
        }

        public IList TaskInstanceInfos
        {
            get;
            set;
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            // The "Tasks" section is always written, even when Tasks is null, so a null list and
            // an empty list serialize the same way. Each element must be a Task, or the foreach
            // cast throws.
            ICmSerializationTarget subTarget = target.AddSubTarget(SubTasksTargetName);
            if (Tasks != null)
            {
                foreach (Task task in Tasks)
                {
                    ICmSerializationTarget subSubTarget = subTarget.AddSubTarget(SubTargetItem);
                    subSubTarget.WriteObject(task.GetType().Name, task);
                }
            }
            // The "TaskInstances" section is also created before the null check, so it too appears
            // even when TaskInstanceInfos is null.
            subTarget = target.AddSubTarget(SubTaskInstanceInfosTargetName);
            if (null == TaskInstanceInfos)
            {
                return;
            }
            foreach (TaskInstanceInfo taskInstanceInfo in TaskInstanceInfos)
            {
                ICmSerializationTarget subSubTarget = subTarget.AddSubTarget(SubTargetItem);
                subSubTarget.WriteObject(taskInstanceInfo.GetType().Name, taskInstanceInfo);
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // The section is optional here. If it is missing, Tasks keeps its current value, which
            // is null on a fresh instance; if it is present, it becomes a new list, possibly
            // empty.
            ICmSerializationSource subSource = source.GetSubSource(SubTasksTargetName, false);
            if (subSource != null)
            {
                Tasks = new List<Task>();

                foreach (ICmSerializationSource subSubSource in subSource.SubSources)
                {
                    // Each child is read as a required object under the name "Task", whatever
                    // element name WriteTo gave it.
                    Tasks.Add(subSubSource.ReadKnownObject<Task>(typeof (Task).Name, true));
                }
            }

            subSource = source.GetSubSource(SubTaskInstanceInfosTargetName, false);
            if (null == subSource)
            {
                return;
            }
            TaskInstanceInfos = new List<TaskInstanceInfo>();
            foreach (ICmSerializationSource subSubSource in subSource.SubSources)
            {
                TaskInstanceInfos.Add(subSubSource.ReadKnownObject<TaskInstanceInfo>(typeof (TaskInstanceInfo).Name, true));
            }
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
            {
                typeof (Task),
                typeof (TaskInstanceInfo)
            };
        }
    }
}
