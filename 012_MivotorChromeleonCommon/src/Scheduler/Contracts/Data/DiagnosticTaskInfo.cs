namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
	using System.Text;
	using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// DiagnosticTaskInfo represents the parameters of a diagnostic test that is scheduled.
	/// </summary>
	[CmDataContract(
		KnownTypes = "GetKnownTypes"
		)]
	public class DiagnosticTaskInfo : IExtensibleDataObject, ICmSerializable, ICloneable
	{
		#region Members
		/// <summary>
		/// Serialized as a required member, so a payload without an identifier is expected to fail
		/// deserialization rather than leave the instrument and command unset.
		/// </summary>
		[CmDataMember(
			MemberName		 = "DiagnosticTaskIdentifier",
			IsRequired		 = true,
			SerializeUnknownTypeAs = typeof(DiagnosticTaskIdentifier))]
		private DiagnosticTaskIdentifier m_DiagnosticTaskIdentifier;

		/// <summary>
		/// Keys and values are compared case-insensitively on values only when building audit
		/// messages, see AreTestPropertiesTheSame.
		/// </summary>
		[CmDataMember(
			MemberName = "Properties",
			IsRequired = false
			)]
		private Dictionary<string,string> m_Properties;

		[CmDataMember(
			MemberName = "CommandParameters",
			IsRequired = false
			)]
		private Dictionary<string, string> m_CommandParameters;

		/// <summary>
		/// Required on the wire; the public constructor also rejects a null trigger, but the
		/// property setter and deserialization do not.
		/// </summary>
		[CmDataMember(
			MemberName		 = "MyTaskTrigger",
			IsRequired		 = true,
			SerializeUnknownTypeAs = typeof(TaskTrigger))]
		private TaskTrigger m_TaskTrigger;

		[CmDataMember(
			MemberName = "AppendDiagnosticTestOnRunningQueue",
			IsRequired = true
			)]
		private bool m_AppendDiagnosticTestOnRunningQueue;

		[CmDataMember(
			MemberName = "TaskResult",
			IsRequired = false,
			SerializeUnknownTypeAs = typeof(DiagnosticTaskResult)
			)]
		private DiagnosticTaskResult m_TaskResult;

		/// <summary>
		/// Wrapped in an adapter so the enum travels as a serializable member; starts as All for
		/// instances built by the parameterless constructor.
		/// </summary>
		[CmDataMember(
			MemberName = "TaskUpdateType",
			IsRequired = true
			)]
		private EnumSerializationAdapter<TaskUpdateType> m_TaskUpdateType = new EnumSerializationAdapter<TaskUpdateType>(TaskUpdateType.All);

		[CmDataMember(
			MemberName = "LastChangedBy",
			IsRequired = false
			)]
		private string m_LastChangedBy;

		/// <summary>
		/// MinValue stands for no known next start; the public constructor always passes it, and
		/// only Clone carries a real value through.
		/// </summary>
		[CmDataMember(
			MemberName = "NextStartDateTime",
			IsRequired = false
			)]
		private DateTime m_NextStartDateTime = DateTime.MinValue;

		/// <summary>
		/// Required on the wire and guarded against null or empty by both the constructor and the
		/// property setter.
		/// </summary>
		[CmDataMember(
			MemberName = "TaskNameToDisplay",
			IsRequired = true
			)]
		private string m_TaskNameToDisplay;

		/// <summary>
		/// Holds members from newer contract versions so they survive a round trip through this
		/// type.
		/// </summary>
		private ExtensionDataObject m_ExtensionData;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor provided for Serialization
		/// </summary>
		public DiagnosticTaskInfo()
		{
		}

		/// <summary>
		/// Constructor for a new calssObject
		/// </summary>
		/// <param name="instrumentName">name of the instrument</param>
		/// <param name="commandIdentifier">Workflow</param>
		/// <param name="commandParameters">Input Parameters for the diagnostic test</param>
		/// <param name="properties">Instrument Tree Selections</param>
		/// <param name="taskTrigger">Task Trigger</param>
		/// <param name="appendDiagnosticTestOnRunningQueue">Append the Diagnostic Task on the RunningQueue if this test needs to be executed immediately</param>
		/// <param name="taskResult">Last Executed Status</param>
		/// <param name="updateType">Scheduling Type</param>
		/// <param name="lastChangedBy">Last Changed By</param>
		/// <param name="taskNameToDisplay">task name which needs to displayed</param>
		public DiagnosticTaskInfo(
			string instrumentName,
			string commandIdentifier,
			Dictionary<string,string> commandParameters,
			Dictionary<string,string> properties,
			TaskTrigger taskTrigger,
			bool appendDiagnosticTestOnRunningQueue,
			DiagnosticTaskResult taskResult,
			TaskUpdateType updateType,
			string lastChangedBy,
			string taskNameToDisplay
			)
		:this(
			instrumentName,
			commandIdentifier,
			commandParameters,
			properties,
			taskTrigger,
			appendDiagnosticTestOnRunningQueue,
			taskResult,
			updateType,
			lastChangedBy,
			DateTime.MinValue,
			taskNameToDisplay
			)
		{
		}

		/// <summary>
		/// Constructor for a new DiagnosticTaskInfo
		/// </summary>
		private DiagnosticTaskInfo(
			string instrumentName,
			string commandIdentifier,
			Dictionary<string,string> commandParameters,
			Dictionary<string,string> properties,
			TaskTrigger taskTrigger,
			bool appendDiagnosticTestOnRunningQueue,
			DiagnosticTaskResult taskResult,
			TaskUpdateType updateType,
			string lastChangedBy,
			DateTime nextStartDateTime,
			string taskNameToDisplay
			)
		{
			// Properties, command parameters and trigger must be present; the comparison and
			// report methods read them after construction.
			if(properties == null)
			{
				throw new ArgumentNullException("properties");
			}
			if(commandParameters == null)
			{
				throw new ArgumentNullException("commandParameters");
			}
			if(taskTrigger == null)
			{
				throw new ArgumentNullException("taskTrigger");
			}
			if(string.IsNullOrEmpty(commandIdentifier))
			{
				throw new ArgumentException("CommandIdentifier cannot be null or empty.");
			}
			// A missing editor name is stored as empty so LastChangedBy is never null for
			// instances built here.
			if(lastChangedBy == null)
			{
				lastChangedBy = String.Empty;
			}
			if(string.IsNullOrEmpty(taskNameToDisplay))
			{
				throw new ArgumentException("taskNameToDisplay cannot be null or empty.");
			}

			m_AppendDiagnosticTestOnRunningQueue = appendDiagnosticTestOnRunningQueue;
			m_Properties = properties;
			m_CommandParameters = commandParameters;
			m_TaskTrigger = taskTrigger;
			m_TaskResult = taskResult;
			m_TaskUpdateType = new EnumSerializationAdapter<TaskUpdateType>(updateType);
			// Instrument and command are kept only inside the identifier; InstrumentName and
			// CommandIdentifier read through it.
			m_DiagnosticTaskIdentifier = new DiagnosticTaskIdentifier(instrumentName, commandIdentifier);
			m_LastChangedBy = lastChangedBy;
			m_NextStartDateTime = nextStartDateTime;
			m_TaskNameToDisplay = taskNameToDisplay;
		}
		#endregion

		#region public methods

		/// <summary>
		/// Instrument instance name e.g. LC1, LC2, GC1
		/// </summary>
		public string InstrumentName
		{
			// Reads through the identifier, so this throws if the identifier is null, which can
			// happen after the setter below or after a bare parameterless construction.
			get{ return m_DiagnosticTaskIdentifier.InstrumentName;}
		}

		/// <summary>
		/// Workflow Identifer(e.g. "Taake")
		/// </summary>
		public string CommandIdentifier
		{
			get { return m_DiagnosticTaskIdentifier.CommandIdentifier; }
		}

		/// <summary>
		/// Get or set DiagnosticTaskIdentifier.
		/// This is used to restore DiagnosticTaskIdentifier from server side after serialization.
		/// </summary>
		public DiagnosticTaskIdentifier DiagnosticTaskIdentifier
		{
			get { return m_DiagnosticTaskIdentifier; }
			// Lets the server put back the identifier after deserialization; no validation is
			// applied to the value.
			set { m_DiagnosticTaskIdentifier = value; }
		}

		/// <summary>
		/// Returns if the dtest should be appended on the Running Queue or not for immediate execution. This is a one time operation
		/// where the dtest is appended on the Running Queue irrespective of its start and End Date
		/// </summary>
		public bool AppendDiagnosticTestOnRunningQueue
		{
			// Read-only after construction; only the constructor and deserialization set it.
			get{ return m_AppendDiagnosticTestOnRunningQueue;}
		}

		/// <summary>
		/// The parameters of this TaskInfo
		/// </summary>
		public Dictionary<string,string> CommandParameters
		{
			// Returned by reference, so callers that change the dictionary change this task too.
			get{ return m_CommandParameters; }
			set{ m_CommandParameters = value; }
		}

		/// <summary>
		/// The information of instrument tree structure stored in this diagnosticTaskInfo to run a dtest.
		/// </summary>
		public Dictionary<string,string> Properties
		{
			get{return m_Properties;}
			set{m_Properties = value;}
		}

		/// <summary>
		/// The rule of the scheduling job
		/// </summary>
		public TaskTrigger TaskTrigger
		{
			get{return m_TaskTrigger;}
			set{m_TaskTrigger = value;}
		}

		/// <summary>
		/// The Diagnostic Task Result to be update during or after the execution of the diagnostic test.
		/// </summary>
		public DiagnosticTaskResult TaskResult
		{
			get{ return m_TaskResult; }
			set{ m_TaskResult = value; }
		}

		/// <summary>
		/// The scheduling update type of the task.
		/// </summary>
		public TaskUpdateType TaskUpdateType
		{
			// Goes through the adapter; the adapter instance is shared and only its Value changes.
			get{ return m_TaskUpdateType.Value; }
			set{ m_TaskUpdateType.Value = value; }
		}

		/// <summary>
		/// Creates the modification message for the audit trail.
		/// </summary>
		/// <param name="otherDiagnosticTaskInfo">The modified task info</param>
		/// <param name="userName">The modifier of the task.</param>
		public string CreateModificationMessageForInstrumentAuditTrail(DiagnosticTaskInfo otherDiagnosticTaskInfo, string userName)
		{
			// The other task is required because its display name leads the message and all its
			// fields are compared.
			if(otherDiagnosticTaskInfo == null)
			{
				throw new ArgumentNullException("otherDiagnosticTaskInfo");
			}

			if(string.IsNullOrEmpty(userName))
			{
				throw new ArgumentException("userName");
			}

			StringBuilder sb = new StringBuilder();
			// The lead text names the user and the updated task's display name; CreateReport
			// appends the change list to it.
			sb.AppendFormat(SchedulerResources.Diagnostics_ChangeDetectedWithUser, userName, otherDiagnosticTaskInfo.TaskNameToDisplay);
			// Returns empty when nothing differs, so callers can skip writing an audit entry.
			return CreateReport(sb, otherDiagnosticTaskInfo);
		}

		/// <summary>
		/// Creates the modification message for the audit trail.
		/// </summary>
		/// <param name="otherDiagnosticTaskInfo">The modified task info</param>
		public string CreateModificationMessageForDataAuditTrail(DiagnosticTaskInfo otherDiagnosticTaskInfo)
		{
			if(otherDiagnosticTaskInfo == null)
			{
				throw new ArgumentNullException("otherDiagnosticTaskInfo");
			}

			StringBuilder sb = new StringBuilder();
			// Same report as the instrument variant, but the lead text carries no user name.
			sb.AppendFormat(SchedulerResources.Diagnostics_ChangeDetected, otherDiagnosticTaskInfo.TaskNameToDisplay);
			return CreateReport(sb, otherDiagnosticTaskInfo);
		}

		/// <summary>
		/// Appends the text to the string builder using the seperator if needed.
		/// </summary>
		/// <param name="sb">StringBuilder</param>
		/// <param name="flag">if the first modification report separator is to be appended or not.</param>
		/// <param name="text">The text to be appended to the string builder.</param>
		/// <param name="seperator">Seperator to use if it is not the first string ot be appended to this.</param>
		private static void AppendToStringBuilder(StringBuilder sb, bool flag, string text, string seperator)
		{
			// flag is true for the first entry, so the separator only goes between entries, e.g.
			// "A, B, C" rather than ", A, B, C".
			if(!flag)
			{
				sb.Append(seperator);
			}
			sb.Append(text);
		}

		/// <summary>
		/// Compares the Test Properties attributes.
		/// </summary>
		/// <param name="otherTestProperties">The test properties to compare this object.</param>
		/// <returns></returns>
		private bool AreTestPropertiesTheSame(Dictionary<string, string> otherTestProperties)
		{
			// A null dictionary counts as empty, so null and an empty dictionary compare equal.
			int otherCount = otherTestProperties == null ? 0 : otherTestProperties.Count;
			int thisCount  = this.m_Properties == null ? 0 : this.m_Properties.Count;
			
			if(otherCount != thisCount)
			{
				return false;
			}

			// Both empty here, since the counts already matched; this also keeps the loop below
			// from enumerating a null dictionary.
			if(otherCount == 0 && thisCount == 0)
			{
				return true;
			}
			
			// Equal counts plus every key of the other present here means the key sets match.
			foreach(var kvPair in otherTestProperties)
			{
				if(m_Properties.ContainsKey(kvPair.Key))
				{
					var otherValue = kvPair.Value;
					var thisValue = m_Properties[kvPair.Key];
					// Values are compared ordinal and case-insensitive, e.g. "ON" equals "on"; a
					// null value and an empty one count as equal.
					if(!String.IsNullOrEmpty(otherValue) && !otherValue.Equals(thisValue, StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
					else if(String.IsNullOrEmpty(otherValue) && !String.IsNullOrEmpty(thisValue))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Compares the Test Command Params attributes.
		/// </summary>
		/// <param name="otherTestCommandParameters">The test properties to compare this object.</param>
		/// <returns></returns>
		private bool AreTestCommandParamsTheSame(Dictionary<string, string> otherTestCommandParameters)
		{
			// Same rules as AreTestPropertiesTheSame: null equals empty, keys exact, values
			// case-insensitive.
			int otherCount = otherTestCommandParameters == null ? 0 : otherTestCommandParameters.Count;
			int thisCount  = m_CommandParameters == null ? 0 : m_CommandParameters.Count;

			if(otherCount != thisCount)
			{
				return false;
			}

			if(otherCount == 0 && thisCount == 0)
			{
				return true;
			}

			// Equal counts plus every key present here means the key sets match.
			foreach(var kvPair in otherTestCommandParameters)
			{
				if(m_CommandParameters.ContainsKey(kvPair.Key))
				{
					var otherValue = kvPair.Value;
					var thisValue = m_CommandParameters[kvPair.Key];
					// A null value and an empty one count as equal; other values are compared
					// case-insensitively.
					if(!String.IsNullOrEmpty(otherValue) && !otherValue.Equals(thisValue, StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
					else if(String.IsNullOrEmpty(otherValue) && !String.IsNullOrEmpty(thisValue))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates the modification report.
		/// </summary>
		/// <param name="sb">StringBuilder with the lead text</param>
		/// <param name="updatedTaskInfo">The task to compare to this.</param>
		/// <returns></returns>
		private string CreateReport(StringBuilder sb, DiagnosticTaskInfo updatedTaskInfo)
		{
			bool isTriggerEnabled;
			// Each flag below is true when the two tasks agree on that aspect, despite the
			// Modified and Changed names.
			bool isTriggerEnableStateDifferent = IsTriggerEnabledStateTheSame(updatedTaskInfo.TaskTrigger, out isTriggerEnabled);
			bool testPropertiesModified        = AreTestPropertiesTheSame(updatedTaskInfo.Properties);
			bool testInputParamsModified       = AreTestCommandParamsTheSame(updatedTaskInfo.CommandParameters);
			bool taskTriggerModified           = IsTaskTriggerTheSame(updatedTaskInfo.TaskTrigger);
			// True when both tasks have the same append-to-queue setting.
			bool appendTaskChanged             = m_AppendDiagnosticTestOnRunningQueue == updatedTaskInfo.AppendDiagnosticTestOnRunningQueue;

			// Everything matches, so no report is produced and the lead text already in sb is
			// dropped.
			if(
				isTriggerEnableStateDifferent &&
				testPropertiesModified        &&
				taskTriggerModified           &&
				appendTaskChanged             &&
				testInputParamsModified
			  )
			{
				return string.Empty;
			}

			// Entries are added in a fixed order: enable state, scheduling, input parameters,
			// queue append.
			bool isfirst = true;

			// The triggle enable/disable has been changed
			if(!isTriggerEnableStateDifferent)
			{
				// Reports the updated trigger's state, or this task's state if the updated trigger
				// is null.
				AppendToStringBuilder(sb, isfirst, 
					isTriggerEnabled ? SchedulerResources.Diagnostics_TriggerWasEnabled :
									   SchedulerResources.Diagnostics_TriggerWasDisabled,
					SchedulerResources.Diagnostics_ModificationSeparator);
				isfirst = false;
			}

			//Scheduling has been changed
			if(!taskTriggerModified)
			{
				AppendToStringBuilder(sb, isfirst, SchedulerResources.Diagnostics_SchedulingWasChanged, 
					SchedulerResources.Diagnostics_ModificationSeparator);
				isfirst = false;
			}

			//Input Parameter has been changed
			if(!testPropertiesModified || !testInputParamsModified)
			{
				AppendToStringBuilder(sb, isfirst, SchedulerResources.Diagnostics_InputParametersWereChanged,
					SchedulerResources.Diagnostics_ModificationSeparator);
				isfirst = false;
			}
			
			// AppendToQueue has been changed
			if(!appendTaskChanged)
			{
				AppendToStringBuilder(sb, isfirst, SchedulerResources.Diagnostics_StartAfterQueueWasChanged, 
					SchedulerResources.Diagnostics_ModificationSeparator);
				isfirst = false;
			}

			// Terminating text is always added once at least one change was listed.
			sb.Append(SchedulerResources.Diagnostics_Dot);
			return sb.ToString();
		}

		/// <summary>
		/// Compares the task trigger with the given one.
		/// </summary>
		/// <returns>true if both triggers are the same</returns>
		private bool IsTaskTriggerTheSame(TaskTrigger updatedTaskTrigger)
		{
			// Two null triggers count as the same; one null and one set count as different.
			if(this.m_TaskTrigger == null)
			{
				return updatedTaskTrigger == null;
			}
			else if(updatedTaskTrigger == null)
			{
				return false;
			}

			if(this.m_TaskTrigger.TriggerType != updatedTaskTrigger.TriggerType)
			{
				return false;
			}
			if(this.m_TaskTrigger.EndBoundry != updatedTaskTrigger.EndBoundry)
			{
				return false;
			}
			if(this.m_TaskTrigger.StartBoundry != updatedTaskTrigger.StartBoundry)
			{
				return false;
			}
			if(this.m_TaskTrigger.ExecutionTimeLimit != updatedTaskTrigger.ExecutionTimeLimit)
			{
				return false;
			}
			if(!IsRepetitionTheSame(this.m_TaskTrigger.Repetition, updatedTaskTrigger.Repetition))
			{
				return false;
			}
			// ExtensionData is compared by reference, so two separately deserialized objects
			// differ even with equal content.
			if(this.m_TaskTrigger.ExtensionData != updatedTaskTrigger.ExtensionData)
			{
				return false;
			}

			// Non-calendar triggers yield null for both casts and pass this check.
			if(!IsCalendarTriggerTheSame(this.m_TaskTrigger as CalendarTrigger, updatedTaskTrigger as CalendarTrigger))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Two null repetitions count as the same; otherwise duration, interval and stop flag must
		/// all match.
		/// </summary>
		private bool IsRepetitionTheSame(TimeRepetition left, TimeRepetition right)
		{
			if(left == null)
			{
				return right == null;				
			}
			else if(right == null)
			{
				return false;
			}

			bool repetitionSame = true;
			repetitionSame = repetitionSame && (left.Duration == right.Duration);
			repetitionSame = repetitionSame && (left.Interval == right.Interval);
			repetitionSame = repetitionSame && (left.StopAtDurationEnd == right.StopAtDurationEnd);

			return repetitionSame;
		}

		/// <summary>
		/// Returns true when both triggers have the same enabled state; the out value is the state
		/// to report.
		/// </summary>
		private bool IsTriggerEnabledStateTheSame(TaskTrigger updatedTaskTrigger, out bool isTriggerEnabled)
		{
			isTriggerEnabled = false;

			if(m_TaskTrigger == null)
			{
				if(updatedTaskTrigger != null)
				{
					// When only the updated trigger exists, its state is the one to report.
					isTriggerEnabled = updatedTaskTrigger.Enabled;
				}
				return updatedTaskTrigger == null;
			}
			else if (updatedTaskTrigger == null)
			{
				isTriggerEnabled = m_TaskTrigger.Enabled;
				return false;
			}

			isTriggerEnabled = updatedTaskTrigger.Enabled;
			if(m_TaskTrigger.Enabled != updatedTaskTrigger.Enabled)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Compares only the runtime type of the schedule, not its settings, e.g. two Weekly
		/// schedules on different days compare equal here.
		/// </summary>
		private bool IsCalendarTriggerTheSame(CalendarTrigger left, CalendarTrigger right)
		{
			if(left == null)
			{
				return right == null;
			}
			else if(right == null)
			{
				return false;
			}

			// now left and right are valid
			if(left.ScheduleType == null)
			{
				return right.ScheduleType == null;
			}
			else if(right.ScheduleType == null)
			{
				return false;
			}

			return left.ScheduleType.GetType() == right.ScheduleType.GetType();
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Clone method.
		/// </summary>
		/// <returns>A copy of this instance</returns>
		public object Clone()
		{
			// Goes through the private constructor so NextStartDateTime is kept; dictionaries,
			// trigger and result are passed by reference and shared with the copy.
			return new DiagnosticTaskInfo(
				InstrumentName,
				CommandIdentifier,
				CommandParameters,
				Properties,
				TaskTrigger,
				AppendDiagnosticTestOnRunningQueue,
				TaskResult,
				TaskUpdateType,
				LastChangedBy,
				NextStartDateTime,
				TaskNameToDisplay
				);
		}
		#endregion

		/// <summary>
		/// Returns all type that can possibly be serialized by DataContractSerializer.
		/// </summary>
		/// <returns>a list of type</returns>
		private static IEnumerable<System.Type> GetKnownTypes()
		{
			// Types that may appear in polymorphic members; a subtype missing here cannot be
			// deserialized by DataContractSerializer.
			return new List<System.Type> 
				{
					typeof(Trigger.Hourly),
					typeof(Trigger.Monthly),
					typeof(Trigger.Manually),
					typeof(Trigger.Daily),
					typeof(Trigger.Weekly),
					typeof(DiagnosticTaskResult),
					typeof(DiagnosticTaskIdentifier),
					typeof(TaskUpdateType),
					typeof(DiagnosticReadyCheckResultItem)
				};
		}

		/// <summary>
		/// The name of the tasks in user UI.
		/// </summary>
		public string TaskNameToDisplay
		{
			get { return m_TaskNameToDisplay; }
			set 
			{ 
				// Same rule as the constructor, so a display name can never be cleared after
				// construction.
				if(string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("taskNameToDisplay cannot be null or empty.");
				}
				m_TaskNameToDisplay = value; 
			}
		}

		#region IExtensibleDataObject members
		/// <summary>
		/// IExtensibleDataObject
		/// </summary>
		public ExtensionDataObject ExtensionData
		{
			get { return m_ExtensionData;}
			set { m_ExtensionData = value;}
		}
		#endregion

		/// <summary>
		/// Gets or sets the LastChangedBy.
		/// </summary>
		public string LastChangedBy
		{
			get { return m_LastChangedBy; }
			set { m_LastChangedBy = value; }
		}

		/// <summary>
		/// Gets or sets the nextStartDateTime.
		/// </summary>
		public DateTime NextStartDateTime
		{
			get { return m_NextStartDateTime; }
			set { m_NextStartDateTime = value; }
		}

		#region ICmSerialization members
		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void WriteTo(ICmSerializationTarget target)
		{
		}

		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
		}

		#endregion
	}
}
