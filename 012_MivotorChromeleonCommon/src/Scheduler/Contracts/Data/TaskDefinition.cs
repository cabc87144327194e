/*
 * TaskDefinition holds a task's actions, triggers and object handles, together with its creation
 * and update timestamps, as a serializable, cloneable contract. The three lists are private and
 * readonly. They are exposed only as IEnumerable, and internal Add and Clear methods change them,
 * so other code in the assembly builds a definition step by step. A new definition already
 * contains one enabled Manually trigger. Clone and Expiration both read the trigger list: Clone
 * first drops the default trigger before copying, and Expiration takes the latest end boundary
 * among the enabled triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class TaskDefinition : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        /// <summary>
        /// Each list member is required in the serialized form. GetKnownTypes, which the contract
        /// attribute names, supplies the concrete subclasses that may appear in these lists.
        /// </summary>
        [CmDataMember(MemberName = "Actions", IsRequired = true, SerializeUnknownTypeAs = typeof(TaskAction))]
        private readonly List<TaskAction> m_Actions;


        [CmDataMember(MemberName = "Triggers", IsRequired = true, SerializeUnknownTypeAs = typeof(TaskTrigger))]
        private readonly List<TaskTrigger> m_Triggers;


        [CmDataMember(MemberName = "ObjectHandles", IsRequired = true, SerializeUnknownTypeAs = typeof(TaskObjectHandle))]
        private readonly List<TaskObjectHandle> m_ObjectHandles;


        public TaskDefinition()
        {
            m_Actions = new List<TaskAction>();
            m_ObjectHandles = new List<TaskObjectHandle>();
            m_Triggers = new List<TaskTrigger>();

            // Every new definition, including the one that Clone creates, starts with this enabled
            // manual trigger. Callers that need a different trigger set must call ClearTriggers
            // first.
            AddTaskTrigger(new Manually { Enabled = true });

            Created = DateTime.Now;
            LastUpdateSend = DateTime.Now;
            // Created and LastUpdateSend take the construction time, while LastUpdateReceived
            // starts at DateTime.MinValue.
            LastUpdateReceived = DateTime.MinValue;
            AdjustHourlyTriggerStartBoundryBeforeSaving = false;
        }

        public IEnumerable<TaskTrigger> Triggers
        {
            get { return m_Triggers; }
        }

        public IEnumerable<TaskAction> Actions
        {
            get { return m_Actions; }
        }

        public IEnumerable<TaskObjectHandle> ObjectHandles
        {
            get { return m_ObjectHandles; }
        }


        /// <summary>
        /// Timestamp at which this task was created
        /// </summary>
        [CmDataMember(MemberName = "Created", IsRequired = true)]
        public DateTime Created { get; set; }

        /// <summary>
        /// Timestamp at which this task was last send by Client.
        /// </summary>
        [CmDataMember(MemberName = "LastUpdateSend", IsRequired = true)]
        public DateTime LastUpdateSend { get; set; }

        /// <summary>
        /// Timestamp at which this task was last update by Client.
        /// </summary>
        [CmDataMember(MemberName = "LastUpdateReceived", IsRequired = true)]
        public DateTime LastUpdateReceived { get; set; }

        /// <summary>
        /// Instructs the Scheduler to correct the Hourly trigger start boundy before saving.
        /// </summary>
        public bool AdjustHourlyTriggerStartBoundryBeforeSaving { get; set; }

        /// <summary>
        /// Gets the latest expiration date of the enabled triggers.
        /// </summary>
        public DateTime Expiration
        {
            get
            {
                return GetExpiration();
            }
        }

        /// <summary>
        /// Answers whether this Definition has an expiration date set.
        /// </summary>
        public bool Expires
        {
            // DateTime.MinValue marks the case with no expiration. This happens when there are no
            // enabled triggers, or when none of them has an EndBoundry later than MinValue.
            get { return Expiration != DateTime.MinValue; }
        }

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
        }

        public void ReadFrom(ICmSerializationSource source)
        {
        }

        public object Clone()
        {
            // The initializer runs after the constructor, so these timestamps overwrite the ones
            // the constructor set. Each action, trigger and handle is then cloned one by one, so
            // the clone shares no list element with this instance.
            var clone = new TaskDefinition
            {
                Created = Created,
                LastUpdateReceived = LastUpdateReceived,
                LastUpdateSend = LastUpdateSend,
                AdjustHourlyTriggerStartBoundryBeforeSaving = AdjustHourlyTriggerStartBoundryBeforeSaving
            };

            foreach (TaskAction action in m_Actions)
            {
                clone.AddTaskAction(action.Clone() as TaskAction);
            }
            
            // The constructor has already added a default Manually trigger. Without this clear,
            // the clone would have one more trigger than the source.
            clone.ClearTriggers();

            foreach (TaskTrigger trigger in Triggers)
            {
                clone.AddTaskTrigger(trigger.Clone() as TaskTrigger);
            }
            
            foreach (TaskObjectHandle objectHandle in ObjectHandles)
            {
                clone.AddObjectHandle(objectHandle.Clone() as TaskObjectHandle);
            }

            return clone;
        }

        internal void AddTaskAction(TaskAction taskAction)
        {
            m_Actions.Add(taskAction);
        }

        public void ReplaceAction(TaskAction action)
        {
            for (int i = 0; i < m_Actions.Count; i++)
            {
                TaskAction ownAction = m_Actions[i];
                // Actions match by ordinal ActionId. Only the first match is replaced, in place,
                // so its position is kept. If no action has that id, the call changes nothing and
                // the new action is not added.
                if (0 == String.CompareOrdinal(ownAction.ActionId, action.ActionId))
                {
                    m_Actions[i] = action;
                    return;
                }
            }
        }

        internal void ClearActions()
        {
            m_Actions.Clear();
        }

        internal void AddTaskTrigger(TaskTrigger taskTrigger)
        {
            m_Triggers.Add(taskTrigger);
        }

        internal void ClearTriggers()
        {
            m_Triggers.Clear();
        }

        internal void AddObjectHandle(TaskObjectHandle taskObjectHandle)
        {
            m_ObjectHandles.Add(taskObjectHandle);
        }

        internal void ClearObjectHandles()
        {
            m_ObjectHandles.Clear();
        }

        internal bool HasNoActions()
        {
            // This is true when the action list is empty. Task uses it to decide whether actions
            // can be copied to a running instance.
            return (null == Actions || !Actions.Any());
        }

        private DateTime GetExpiration()
        {
            DateTime expiration = DateTime.MinValue;

            if (m_Triggers == null)
                return expiration;

            // The fold starts at MinValue, skips null and disabled triggers, and keeps the later
            // EndBoundry at each step. For example, enabled triggers ending on the 10th and the
            // 20th, plus a disabled one ending on the 30th, give the 20th.
            DateTime dateTime = m_Triggers
                .Where(taskTrigger => taskTrigger != null && taskTrigger.Enabled)
                .Aggregate(expiration, (current, taskTrigger) => current < taskTrigger.EndBoundry ? taskTrigger.EndBoundry : current);

            return dateTime;
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            // This list covers the trigger, action and object-handle subclasses that the
            // serializer can resolve inside the lists. A new subclass must be added here to
            // round-trip as its own type.
            return new List<Type>
            {
                typeof(Hourly),
                typeof(Monthly),
                typeof(Manually),
                typeof(Daily),
                typeof(Weekly),

                typeof(ExternalProgram),
                typeof(Download),
                typeof(DownloadBaseMethodFromEWorkflow),
                typeof(Synchronization),
                typeof(Upload),
                typeof(CopySequences),
                typeof(MoveSequences),
                typeof(CopySingleItem),
                typeof(CleanupDownload),
                typeof(CustomizedSynchronization),
                typeof(CleanupDataVaults),
                typeof(CleanupKeptRawData),
                typeof(DiagnosticTest),

                typeof(RedirectedItem),
                typeof(RedirectedFolderItem),
                typeof(QueryItem),
                typeof(CopyItem),
                typeof(DiagnosticTestItem)
            };
        }
    }
}
