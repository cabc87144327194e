/*
 * Provides the shared base for driver symbols that mirror GC instrument values. Each instance
 * holds a parent device or struct, two reflection qualifier strings, a list of attached
 * dependent-symbol callbacks and GC event information. A static symbol list and a static
 * property-to-symbol map are shared by all instances, so GetBaseCmSymbol can find which symbol
 * owns a property. Status updates and preflight transfers are gated by the CheckArgsFor methods,
 * which require the matching qualifier to be non-empty. During preflight,
 * OnTransferPreflightToRun_EventAssignment scans the run's program steps for this symbol's
 * property assignments and turns matching ones into runtime events queued on the device manager's
 * event manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using AudiLevel = Mivotor.Chromeleon.Symbols.AuditLevel;

using GC7890Client;
using GC7890Communication;
using GC7890Driver.Properties;
using GC7890Toolbox;

using GC7890Helper;


namespace GC7890Driver
{
	/// <summary>
	/// The symbol list and property map are static and shared across all subclasses, while
	/// qualifiers, attached callbacks and event information belong to each instance.
	/// </summary>
	internal abstract class BaseCmSymbol
	{
		#region cmp object
		public enum semanticType
        {
			UNKNOWN = 0,
			EVENT = 1
        }
		#endregion
		#region Non-public Members
		
		/// <summary>
		/// AddToSymbolList appends to this list and CmSymbolList exposes it; no method here removes
		/// entries.
		/// </summary>
		protected static List<BaseCmSymbol> m_gSymbolList = new List<BaseCmSymbol>();
		protected StandardPropertyID? m_StandardPropertyID = null;

		/// <summary>
		/// Guards both reflection qualifier strings. The CustomizeSymbol overloads,
		/// ClearAllReflectionStrings, HasAssignmentQualifierer and the CheckArgsFor methods all
		/// lock on it.
		/// </summary>
		protected Object m_ReflectionStringAccessMutex = new Object();

		/// <summary>
		/// Dependent symbols notified by InvokeDependendPropertyCallbacks; Attach and Detach lock
		/// on this list itself.
		/// </summary>
		private List<AttachedSymbolParameter> m_AttachedSymbolParameterList = new List<AttachedSymbolParameter>();

		protected bool? m_bDebugReflectionPropertyUpdate = false;
		protected bool? m_bDebugReflectionPropertyAssignment = false;

        /// <summary>
        /// Maps each registered property to the symbol that owns it. Dictionary.Add throws on a
        /// duplicate key, so a property can be registered by only one symbol.
        /// </summary>
        private static Dictionary<IProperty, BaseCmSymbol> m_PropertySymbolMap = new Dictionary<IProperty, BaseCmSymbol>();
		#endregion
		#region Public Members
		#region Constructors

		/// <summary>
		/// Init runs before the parent is stored. Each constructor sets only one of m_ParentDevice
		/// or m_ParentStruct, and the other stays null.
		/// </summary>
		public BaseCmSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, String sDeviceName)
		{
			Init(ddk, StandardPropID, sDeviceName);
			m_ParentDevice = ParentDevice;
		}

		public BaseCmSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, String sDeviceName)
		{
			Init(ddk, StandardPropID, sDeviceName);
			m_ParentStruct = ParentStruct;
		}

		protected void Init(IDDK ddk, StandardPropertyID? StandardPropID, String sDeviceName)
		{
			m_DDK = ddk;
			m_sDeviceName = sDeviceName;
			m_StandardPropertyID = StandardPropID;
		}
		#endregion
		#region Base Symbol functions

		/// <summary>
		/// Registers the symbol in the shared static list and reports success.
		/// </summary>
		public virtual bool CreateSymbol()
		{
			AddToSymbolList();

			return true;
		}

		protected void AddToSymbolList()
		{
			m_gSymbolList.Add(this);
		}

		public virtual void CustomizeSymbol(AudiLevel level)
		{
			
		}

		public virtual void CustomizeSymbol(bool bWritable)
		{

		}

		/// <summary>
		/// Customize a Datasource with a "string"
		/// </summary>
		/// <param name="sReflectionStatusUpdateQualifier">"string" for use with PropertyReflector</param> 
		public void CustomizeSymbol(String sReflectionStatusUpdateQualifier)
		{
			// Replaces the update qualifier. Setting it to null or empty makes
			// CheckArgsFor_UpdateSymbolValue return false.
			lock (m_ReflectionStringAccessMutex)
			{
				m_sReflectionPropertyUpdateQualifier = sReflectionStatusUpdateQualifier;
			}
		}

		/// <summary>
		/// Customize a Datasource with a "string"
		/// </summary>
		/// <param name="sReflectionStatusUpdateQualifier">"string" for use with PropertyReflector</param> 
		/// <param name="sReflectionMethodPropertyAssignmentUpdateQualifier">
		///		"string" for use with PropertyReflector when Method_RuntimeSync is enabled</param> 
		public void CustomizeSymbol(String sReflectionStatusUpdateQualifier, 
			String sReflectionMethodPropertyAssignmentUpdateQualifier)
		{
			lock (m_ReflectionStringAccessMutex)
			{
				// An empty status qualifier keeps the current one, while the assignment qualifier
				// below is always overwritten, even with null. The nested call takes the same lock
				// again, which a C# monitor allows on the same thread.
				if (!string.IsNullOrEmpty(sReflectionStatusUpdateQualifier))
				{
					CustomizeSymbol(sReflectionStatusUpdateQualifier);
				}
				m_sReflectionPropertyAssignmentQualifier = sReflectionMethodPropertyAssignmentUpdateQualifier;
			}
		}

		/// <summary>
		/// Customize a Datasource with a "string" and a value for sReflectionStatusUpdateQualifier
		/// </summary>
		/// <param name="sReflectionStatusUpdateQualifier">"string" for use with PropertyReflector</param> 
		/// <param name="bWritable">value indicates whether the element is writable (broadcasting possible)</param>
		public void CustomizeSymbol(String sReflectionStatusUpdateQualifier, bool bWritable)
		{
			lock (m_ReflectionStringAccessMutex)
			{
				if (!string.IsNullOrEmpty(sReflectionStatusUpdateQualifier))
				{
					CustomizeSymbol(sReflectionStatusUpdateQualifier);
				}
			}
			// The writable setting is applied after the qualifier and outside the lock, through
			// the virtual overload that subclasses may override.
			CustomizeSymbol(bWritable);
		}

		/// <summary>
		/// Customize a Datasource with a "string" and a value for sReflectionStatusUpdateQualifier
		/// </summary>
		/// <param name="sReflectionStatusUpdateQualifier">"string" for use with PropertyReflector</param> 
		/// <param name="bWritable">value indicates whether the element is writable (broadcasting possible)</param>
		public void CustomizeSymbol(String sReflectionStatusUpdateQualifier, AuditLevel level, bool bWritable)
		{
			lock (m_ReflectionStringAccessMutex)
			{
				if (!string.IsNullOrEmpty(sReflectionStatusUpdateQualifier))
				{
					CustomizeSymbol(sReflectionStatusUpdateQualifier);
				}
			}
			// The audit level is applied before the writable setting, both through virtual
			// overloads.
			CustomizeSymbol(level);
			CustomizeSymbol(bWritable);
		}

		public void Attach(DependendPropertyCallback ReceiverPropertyCallback, Object InvocationValue)
		{
			AttachedSymbolParameter NewDependendSymbol = new AttachedSymbolParameter(ReceiverPropertyCallback, InvocationValue);
			lock(m_AttachedSymbolParameterList) {
				m_AttachedSymbolParameterList.Add(NewDependendSymbol);
			}
		}

		public void Attach(AttachedSymbolParameter NewDependendSymbol)
		{
			// stores the dependend symbol in the AttachedSymbolParameter list
            // this is needed for the callback method that will be called on OnTransferPreflightToRun
			lock (m_AttachedSymbolParameterList)
			{
				m_AttachedSymbolParameterList.Add(NewDependendSymbol);
			}
		}

		/// <summary>
		/// List.Remove drops only the first entry equal to the argument, and does nothing if no
		/// entry matches.
		/// </summary>
		public void Detach(AttachedSymbolParameter NewDependendSymbol)
		{
			lock (m_AttachedSymbolParameterList)
			{
				m_AttachedSymbolParameterList.Remove(NewDependendSymbol);
			}
		}

		internal virtual void ClearAllReflectionStrings()
		{
			lock (m_ReflectionStringAccessMutex)
			{
				m_sReflectionPropertyAssignmentQualifier = null;
				m_sReflectionPropertyUpdateQualifier = null;
			}
		}
		#endregion

		internal string ReflectionPropertyAssignmentQualifier { get { return m_sReflectionPropertyAssignmentQualifier; } }

		internal static List<BaseCmSymbol> CmSymbolList { get { return m_gSymbolList; } }

		/// <summary>
		/// True once a non-empty assignment qualifier has been set. The same test gates
		/// CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment.
		/// </summary>
		internal bool HasAssignmentQualifierer
		{
			get
			{
				lock (m_ReflectionStringAccessMutex)
				{
					return !String.IsNullOrEmpty(m_sReflectionPropertyAssignmentQualifier);
				}
			}
		}

        /// <summary>
        /// Stores the event type and position that AddGCEvent copies into every runtime event it
        /// builds. Until this is called, both hold default values.
        /// </summary>
        internal void SetEventInformation(Agilent.Analytical.WS7890.Client.EventType type, int position)
		{
			m_EventType = type;
			m_EventPosition = position;
		}

		#region Virtual (inherited) functions

		/// <summary>
		/// Returns false for null status information or an empty update qualifier, so subclasses
		/// can skip updates for symbols that were not customized.
		/// </summary>
		public virtual bool CheckArgsFor_UpdateSymbolValue(Object GCStatusInformation)
		{
			if (GCStatusInformation  == null)
			{
				return false;
			}

			lock (m_ReflectionStringAccessMutex)
			{
				if (String.IsNullOrEmpty(m_sReflectionPropertyUpdateQualifier))
				{
					return false;
				}
			}
			return true;
		}

		public abstract bool UpdateSymbolValue(Object GCStatusInformation);

		public abstract bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data);

		protected abstract bool IsMyProperty(IProperty property);

		protected abstract double GetValueInDriverUnits(IPropertyValue propertyValue);

		//
		//  virtual method 
		//
		public virtual bool OnTransferPreflightToRun_EventAssignment(PreflightData Data)
		{
			// Stays false unless at least one matching assignment reaches AddGCEvent.
			bool ret = false;
			if ((Data != null) && 
				(Data.GC_Method != null) && 
				(Data.PreflightEventArguments != null))
			{
				bool bBroadcast5 = false; // Broadcast.Relative

				// True only when the preflight data is complete and an assignment qualifier is
				// set; it selects how retention times are handled below.
				bool bRelative = CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data);

				// bBroadcast5 is never reset inside the loop. Once a relative broadcast step has
				// been seen, it applies to every later matching assignment in step order.
				foreach (IProgramStep step in Data.PreflightEventArguments.RunContext.ProgramSteps)
				{
					IBroadcastStep broadcastStep = step as IBroadcastStep;
					if (broadcastStep != null)
					{
						if (broadcastStep.Broadcast == Broadcast.Relative ||
                            broadcastStep.Broadcast == Broadcast.RelativeAudit)
						{
							bBroadcast5 = true;
						}
					}

					// compare symbol in CmMethod with symbol in PreflightEvent
					IPropertyAssignmentStep PropertyAssignmentStep = step as IPropertyAssignmentStep;

					if ((PropertyAssignmentStep != null) && IsMyProperty(PropertyAssignmentStep.Property))
					{
                        double value = GetValueInDriverUnits(PropertyAssignmentStep.Value);

						if (bRelative)
						{
							// In relative mode a step at retention 0 is skipped unless a relative
							// broadcast came earlier. For example, retention 0.0 with no earlier
							// broadcast adds no event, while retention 1.5 adds an event at 1.5.
							if (bBroadcast5 || (PropertyAssignmentStep.Retention.Minutes > 0.0))
							{
								ret = AddGCEvent(PropertyAssignmentStep.Retention.Minutes, value);
							}
						}
						else
						{
							// Otherwise non-positive retentions are clamped to zero, so an
							// assignment at -0.5 minutes becomes an event at time 0.
							double retention = 0.0;
							if (PropertyAssignmentStep.Retention.Minutes > 0.0) 
							{
								retention = PropertyAssignmentStep.Retention.Minutes;
							}
							// ret keeps only the result of the last AddGCEvent call, so a later
							// success overwrites an earlier failure.
							ret = AddGCEvent(retention, value);
						}
					 }
				}
			}
			return ret;
		}

		public virtual bool CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
		{
			if ((Data == null) || 
				(Data.PreflightEventArguments == null) || 
				(Data.GC_Method == null))
			{
				return false;
			}

			lock (m_ReflectionStringAccessMutex) {
				if (String.IsNullOrEmpty(m_sReflectionPropertyAssignmentQualifier))
				{
					return false;
				}
			}
			return true;
		}

        protected void InvokeDependendPropertyCallbacks(PreflightData Data)
        {
            InvokeDependendPropertyCallbacks(Data, false);
        }

        /// <summary>
        /// Invokes the attached callbacks in attach order, passing this symbol as sender together
        /// with each entry's stored invocation value.
        /// </summary>
        protected virtual void InvokeDependendPropertyCallbacks(PreflightData Data, bool bIsRamp)
		{
			foreach (AttachedSymbolParameter ParamPair in m_AttachedSymbolParameterList)
			{
				ParamPair.ReceiverPropertyCallback(
					this,
					Data,
					ParamPair.InvocationValue,
                    bIsRamp);
			}
		}

        public virtual void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, Object InvocationValue, bool bIsRamp)
		{

		}

		/// <summary>
		/// A null argument leaves the matching flag unchanged.
		/// </summary>
		public void DebugBreak(bool? bPropertyUpdate, bool? bPropertyAssignment)
		{
			if (bPropertyUpdate.HasValue)
			{
				m_bDebugReflectionPropertyUpdate = bPropertyUpdate.Value;
			}
			if (bPropertyAssignment.HasValue)
			{
				m_bDebugReflectionPropertyAssignment = bPropertyAssignment.Value;
			}
		}

		#endregion Virtual (inherited) functions
		#endregion Public Members

		#region Protected Members
		/// <summary>
		/// Because of the Conditional attribute, calls to this method are removed from non-DEBUG
		/// builds.
		/// </summary>
		[Conditional("DEBUG")]
		protected virtual void DebugBreakOnPropertyUpdate()
		{
			if (m_bDebugReflectionPropertyUpdate.HasValue)
			{
				if (m_bDebugReflectionPropertyUpdate.Value == true)
				{
					String x = m_sReflectionPropertyUpdateQualifier;
				}
			}
		}

		[Conditional("DEBUG")]
		protected virtual void DebugBreakOnPropertyAssignment()
		{
			if (m_bDebugReflectionPropertyAssignment.HasValue)
			{
				if (m_bDebugReflectionPropertyAssignment.Value == true)
				{
					String x = m_sReflectionPropertyAssignmentQualifier;
				}
			}
		}

		/// <summary>
		/// Throws if the property is already mapped, including to another symbol.
		/// </summary>
		protected void AddPropertySymbol(IProperty property)
		{
			m_PropertySymbolMap.Add(property, this);
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unregistered property, so callers check
		/// HasBaseCmSymbol first.
		/// </summary>
		internal static BaseCmSymbol GetBaseCmSymbol(IProperty property)
		{
			return m_PropertySymbolMap[property];
		}

		internal static bool HasBaseCmSymbol(IProperty property)
		{
			return m_PropertySymbolMap.ContainsKey(property);
		}

		/// <summary>
		/// When the reflection write fails, this audits a warning naming the fully qualified
		/// property instead of throwing.
		/// </summary>
		internal void AssignProperyValue<T>(String reflectionString, PreflightData data, 
			T newValue, PropertyReflector<T> reflector, IProperty msgProperty)
		{
			if (!reflector.AssignPropertyValueByReflection(reflectionString, data, newValue))
			{
				String fullProperty = Preflighting.BuildQualifiedSymbolName(msgProperty, m_ParentDevice);
				m_ParentDevice.AuditMessage(AuditLevel.Warning, String.Format(Resources.ERR_PROPERTY_NOT_WRITEABLE, fullProperty));
			}
		}

		protected Mivotor.Chromeleon.DDK.IDDK m_DDK;
		protected Mivotor.Chromeleon.Symbols.IDevice m_ParentDevice;
		protected Mivotor.Chromeleon.Symbols.IStruct m_ParentStruct;

		protected String m_sDeviceName;
		protected String m_sHelpString;

		protected String m_sReflectionPropertyUpdateQualifier;
		protected String m_sReflectionPropertyAssignmentQualifier;
		#endregion

		#region GC events
		protected Agilent.Analytical.WS7890.Client.EventType m_EventType;
		protected int m_EventPosition;
		protected semanticType m_semanticType = semanticType.UNKNOWN;

		/// <summary>
		/// Callers outside the assembly can read the value, but only internal code can change it.
		/// </summary>
		public semanticType SemanticType
        {
			get { return m_semanticType; }
			internal set { m_semanticType = value; }
        }

		[Conditional("DEBUG")]
		internal void CheckGCEventPlausibility()
        {
			switch (SemanticType)
            {
				case semanticType.EVENT:
					break;
			}
        }
		/// <summary>
		/// Builds a runtime event from the stored type and position plus the given run time and
		/// value. If the event manager rejects it, an error naming its MaxEvents limit is audited
		/// and false is returned.
		/// </summary>
		internal bool AddGCEvent(double retention, double value)
		{
			Agilent.Analytical.WS7890.Client.RuntimeEvent rtEvent = new Agilent.Analytical.WS7890.Client.RuntimeEvent();
			rtEvent.Type = m_EventType;
			rtEvent.Position = m_EventPosition;
			rtEvent.RunTime = retention;
			rtEvent.Value = value;
			bool ret = DeviceManager.GetDeviceManager.GCEventManager.AddEvent(rtEvent);
			if (!ret)
			{
				m_ParentDevice.AuditMessage(AuditLevel.Error, string.Format(Resources.ERR_TOO_MANY_GC_EVENTS,
					DeviceManager.GetDeviceManager.GCEventManager.MaxEvents));
			}
			return ret;
		}
		#endregion
	}
}
