using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// A scheduled task made of an identifier, registration info, definition and settings. Ordering
    /// and ToString both use the registration name.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Task : ICmExtensibleDataObject, IComparable<Task>, IUniqueItem<string>, ICloneable
    {
        [CmDataMember(MemberName = "Compatibility", IsRequired = true)]
        private readonly EnumSerializationAdapter<TaskCompatibility> m_EnumSerializationAdapterTaskCompatibility;

        public Task()
        {
            m_EnumSerializationAdapterTaskCompatibility = new EnumSerializationAdapter<TaskCompatibility>();
            Compatibility = TaskCompatibility.V1;
            // Each new task gets a fresh GUID string as its identifier. Clone copies the
            // identifier instead of creating a new one.
            Identifier = Guid.NewGuid().ToString();
            Definition = new TaskDefinition();
            Settings = new TaskSettings();
            RegistrationInfo = new TaskRegistrationInfo();
            ConsiderDataVaultUnavailability = false;
        }

        /// <summary>
        /// Gets or sets the compatibility mode of this task.
        /// </summary>
        public TaskCompatibility Compatibility
        {
            get
            {
                return m_EnumSerializationAdapterTaskCompatibility.Value;
            }
            set
            {
                m_EnumSerializationAdapterTaskCompatibility.Value = value;
            }
        }


        /// <summary>
        /// Gets or sets the unique identifier
        /// </summary>
        [CmDataMember(MemberName = "Identifier", IsRequired = true)]
        public string Identifier { get; set; }


        /// <summary>
        /// Gets or sets the Task Registration Properties
        /// </summary>
        [CmDataMember(MemberName = "RegistrationInfo", IsRequired = true)]
        public TaskRegistrationInfo RegistrationInfo { get; set; }


        /// <summary>
        /// Gets or sets the Task Definition
        /// </summary>
        [CmDataMember(MemberName = "Definition", IsRequired = true)]
        public TaskDefinition Definition { get; set; }


        /// <summary>
        /// Gets or sets the Task Settings
        /// </summary>
        [CmDataMember(MemberName = "Settings", IsRequired = true)]
        public TaskSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the Requests creation of unit test data source.
        /// </summary>
        [CmDataMember(MemberName = "NeedsUnitTestDataSource", IsRequired = false)]
        public bool NeedsUnitTestDataSource { get; set; }

        /// <summary>
        /// Gets whether the Task is Enabled (Not Disable)
        /// </summary>
        public bool Enabled
        {
            get { return (Settings != null && Settings.Enabled); }
        }

        /// <summary>
        /// Gets whether the Task should be persisted 
        /// </summary>
        public bool StorePersistent
        {
            // A task with null Settings counts as persistent, while Enabled treats null Settings
            // as disabled.
            get { return (Settings == null || Settings.StorePersistent); }
        }

        /// <summary>
        /// Gets or sets if the scheduler should scheduler a retry if task finished as a result of a network error and Datavault is not available.
        /// </summary>
        public bool ConsiderDataVaultUnavailability { get; set; }

        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Gets a Task suitable for Server use.
        /// </summary>
        public static Task GetAdminTask()
        {
            string id = Guid.NewGuid().ToString();
            var now = DateTime.Now;
            var task = new Task
            {
                Identifier = id,
                Compatibility = TaskCompatibility.V1,
                Definition = new TaskDefinition
                {
                    Created = now,
                    LastUpdateReceived = now,
                    LastUpdateSend = now
                },

                RegistrationInfo = new TaskRegistrationInfo(),

                Settings = new TaskSettings
                {
                    Hidden = false,
                    Enabled = true,
                    Priority = ProcessPriorityClass.Normal,
                    RestartCount = 0,
                    RestartInterval = TimeSpan.Zero,
                    StartWhenAvailable = true,
                    AllowDemandStart = true,
                    AllowHardTerminate = true,
                    DeleteExpiredTaskAfter = false,
                    ExecutionTimeLimit = TimeSpan.Zero,
                    MultipleInstances = TaskInstancesPolicy.IgnoreNew,
                    DeleteWhenDisabled = false,
                    ExpiresOnFailure = false,
                    ExpiresOnSuccess = false,
                }
            };

            return task;
        }


        /// <summary>
        /// Gets a Task suitable for Console use.
        /// </summary>
        public static Task GetConsoleTask()
        {
            string id = Guid.NewGuid().ToString();
            var now = DateTime.Now;
            var task = new Task
            {
                Identifier = id,
                Compatibility = TaskCompatibility.V1,
                Definition = new TaskDefinition
                {
                    Created = now,
                    LastUpdateReceived = now,
                    LastUpdateSend = now
                },

                RegistrationInfo = new TaskRegistrationInfo(),

                Settings = new TaskSettings
                {
                    Hidden = false,
                    Enabled = true,
                    Priority = ProcessPriorityClass.Normal,
                    RestartProgressively = true,
                    RestartCount = -1, // Restart infinitely until user aborts.
                    RestartInterval = new TimeSpan(0, 0, 5, 0), // every 5 minutes
                    StartWhenAvailable = true,
                    AllowDemandStart = true,
                    AllowHardTerminate = true,
                    DeleteExpiredTaskAfter = true,
                    ExecutionTimeLimit = TimeSpan.Zero, // never stop
                    MultipleInstances = TaskInstancesPolicy.IgnoreNew,
                    DeleteWhenDisabled = false,
                    ExpiresOnFailure = false,
                    ExpiresOnSuccess = false
                }
            };

            return task;
        }

        /// <summary>
        /// Gets a Task suitable for Instrument use.
        /// </summary>
        public static Task GetInstrumentTask()
        {
            string id = Guid.NewGuid().ToString();
            var now = DateTime.Now;
            var task = new Task
            {
                Identifier = id,
                Compatibility = TaskCompatibility.V1,
                Definition = new TaskDefinition
                {
                    Created = now,
                    LastUpdateReceived = now,
                    LastUpdateSend = now
                },

                RegistrationInfo = new TaskRegistrationInfo(),

                Settings = new TaskSettings
                {
                    Hidden = true,
                    Enabled = true,
                    Priority = ProcessPriorityClass.Normal,
                    RestartProgressively = true,
                    RestartCount = -1, // Restart infinitely until user aborts.
                    RestartInterval = new TimeSpan(0, 0, Scheduler.Default.InstrumentsRestartInterval, 0), // every x minutes
                    StartWhenAvailable = true,
                    AllowDemandStart = false,
                    AllowHardTerminate = false,
                    DeleteExpiredTaskAfter = true,
                    ExecutionTimeLimit = TimeSpan.Zero, // never stop
                    MultipleInstances = TaskInstancesPolicy.IgnoreNew,
                    DeleteWhenDisabled = false,
                    ExpiresOnFailure = false,
                    ExpiresOnSuccess = false,
                    StorePersistent = false
                }
            };

            return task;
        }

        /// <summary>
        /// Compares the display strings using the current culture, so the order can differ between
        /// locales. Two tasks with the same name compare as equal.
        /// </summary>
        public int CompareTo(Task other)
        {
            return string.Compare(ToString(), other.ToString(), CultureInfo.CurrentCulture, CompareOptions.None);
        }

        public override string ToString()
        {
            // A task without registration info is shown as the empty-task text followed by its
            // identifier.
            if (RegistrationInfo == null)
                return string.Format(CultureInfo.CurrentCulture, "{0} id={1}", DataResources.EmptyTask, Identifier);

            return RegistrationInfo.Name;
        }

        /// <summary>
        /// Gets a deep copy of this object that can be assigned to the current state of this object.
        /// Only client defined properties are saved, any meta information e.g. TimeStamp, User is reset when restoring.
        /// </summary>
        public TaskMemento SaveMemento()
        {
            // Clones the three parts so that later edits to this task do not change the memento.
            // Identifier and Compatibility are not saved. Throws if any of the parts is null.
            var taskMemento = new TaskMemento
            {
                RegistrationInfo = RegistrationInfo.Clone() as TaskRegistrationInfo,
                Settings = Settings.Clone() as TaskSettings,
                Definition = Definition.Clone() as TaskDefinition
            };

            return taskMemento;
        }

        /// <summary>
        /// Assigns a deep copy of the state of this object that had been saved to the memento.
        /// </summary>
        public void RestoreMemento(TaskMemento memento)
        {
            // A null memento is ignored.
            if (memento == null)
                return;

            // The memento's objects are copied, so the task and the memento never share an instance.
            RegistrationInfo = memento.RegistrationInfo == null ? null : memento.RegistrationInfo.Clone() as TaskRegistrationInfo;
            Settings = memento.Settings == null ? null : memento.Settings.Clone() as TaskSettings;
            Definition = memento.Definition == null ? null : memento.Definition.Clone() as TaskDefinition;
        }

        /// <summary>
        /// Copies all Actions from this Task to the Definition of the specified TaskInstanceInfo.
        /// </summary>
        /// <param name="taskInstanceInfo">The taskInstanceInfo to which actions are added to.</param>
        public void AddOrUpdateActionsToRunningInstanceDefinition(TaskInstanceInfo taskInstanceInfo)
        {
            IEnumerable<TaskAction> runningInstanceActions = taskInstanceInfo.Actions;
            // ToDictionary throws ArgumentException when two running actions share an ActionId.
            Dictionary<string, TaskAction> runningInstanceDictionary = runningInstanceActions.ToDictionary(
                instanceAction => instanceAction.ActionId,
                instanceAction => instanceAction.Clone() as TaskAction);

            IEnumerable<TaskAction> definitionTaskActions = Definition.Actions;

            // Rebuilds the instance action list in the definition's order. An action already
            // running keeps its cloned state, definition actions not yet running are added as they
            // are, and running actions missing from the definition are dropped.
            taskInstanceInfo.ClearActions();

            foreach (var definitionTaskAction in definitionTaskActions)
            {
                taskInstanceInfo.AddAction(runningInstanceDictionary.ContainsKey(definitionTaskAction.ActionId)
                    ? runningInstanceDictionary[definitionTaskAction.ActionId]
                    : definitionTaskAction);
            }
        }

        /// <summary>
        /// Answers whether the actions from this task can be copied over to the TaskInstanceInfo definition.
        /// </summary>
        /// <param name="taskInstanceInfo">Definition design to answer copy question for.</param>
        public bool CanCopyActionsToRunningInstanceDefinition(TaskInstanceInfo taskInstanceInfo)
        {
            // The instance argument is not used. The answer depends only on this task having at
            // least one action.
            return !HasNoActions();
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A deep copy of this object.</returns>
        public object Clone()
        {
            // Deep copy that keeps the same Identifier, so the clone stands for the same task.
            var clone = new Task
            {
                Identifier = Identifier,
                Compatibility = Compatibility,
                Definition = Definition.Clone() as TaskDefinition,
                RegistrationInfo = RegistrationInfo.Clone() as TaskRegistrationInfo,
                Settings = Settings.Clone() as TaskSettings,
                NeedsUnitTestDataSource = NeedsUnitTestDataSource,
                ConsiderDataVaultUnavailability = ConsiderDataVaultUnavailability
            };

            return clone;
        }

        private bool HasNoActions()
        {
            return Definition == null || Definition.HasNoActions();
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>();
        }
    }
}
