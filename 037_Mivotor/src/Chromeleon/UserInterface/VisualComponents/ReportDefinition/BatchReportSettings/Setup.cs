/*
 * Describes one sheet's print setup: a name, an execution mode, an active flag and a
 * SetupCondition that decides which injections the sheet is printed for. In CurrentInjection mode
 * IsActive reads and writes a separate per-injection flag; other modes use the saved flag.
 * Evaluate combines the active flag with the condition. ICmSerializable writes only the condition,
 * while fields marked CmDataMember carry IsActive always and carry mode and per-injection flag
 * only under CloneCondition. Static helpers turn injection-type flags and extended conditions into
 * injection query rules.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System.Xml;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	internal class Setup : ISetup, INotifyPropertyChanged, ICM6Deserializable, ICmSerializable, ICmFormattedSerializable
	{
		#region Fields

		private static List<Type> s_KnownTypeList;

		private readonly String m_Name;
		/// <summary>
		/// The UnknownEnumValue default is replaced in the constructor, and the mode is serialized
		/// only under CloneCondition.
		/// </summary>
		[CmDataMember(MemberName = "Mode", Condition = "CloneCondition")]
		private EnumSerializationAdapter<ExecutionMode> m_Mode = new EnumSerializationAdapter<ExecutionMode>(ExecutionMode.UnknownEnumValue);
		[CmDataMember(MemberName = "IsActive")]
		private Boolean m_IsActive;

		[CmDataMember(MemberName = "IsActiveForCurrentInjection", Condition = "CloneCondition")]
		private Boolean m_IsActiveForCurrentInjection;

		/// <summary>
		/// Not serialized. Set by the Condition setter, by IsActive changes outside
		/// CurrentInjection mode, and from outside through the public setter.
		/// </summary>
		private Boolean m_IsModified;
		private SetupCondition m_Condition;

		#endregion

		#region Constructors

		public Setup(String name, ExecutionMode mode)
		{
			m_Name = name;
			// Starting with an empty condition means Condition is never null.
			m_Condition = new SetupCondition();
			this.m_Mode.Value = mode;
		}

		#endregion

		#region Properties

		protected Boolean IsActiveForCurrentInjection
		{
			get { return m_IsActiveForCurrentInjection; }
			set { m_IsActiveForCurrentInjection = value; }
		}

		#endregion

		#region ISetup Members

		public virtual String Name
		{
			get { return m_Name; }
		}

		public SetupCondition Condition
		{
			get { return m_Condition; }
			set
			{
				// Assigning any non-null value, even the same instance, marks the setup modified.
				if (value == null)
				{ throw new ArgumentNullException("value"); }
				m_Condition = value;
				IsModified = true;
                NotifyPropertyChanged("Condition");
			}
		}

		/// <summary>
		/// In CurrentInjection mode the flag is per injection: setting it neither marks the setup
		/// modified nor touches the saved IsActive. In the other modes the saved flag is used and a
		/// change marks the setup modified.
		/// </summary>
		public Boolean IsActive
		{
			get
			{
				if (Mode == ExecutionMode.CurrentInjection)
					return m_IsActiveForCurrentInjection;
				return m_IsActive;
			}
			set
			{
				if (Mode == ExecutionMode.CurrentInjection)
				{
					if (m_IsActiveForCurrentInjection != value)
					{
						m_IsActiveForCurrentInjection = value;
						// Listeners receive the name "Option" for this change, not "IsActive".
						NotifyPropertyChanged("Option");
					}
				}
				else
				{
					if (m_IsActive != value)
					{
						m_IsActive = value;
						IsModified = true;
						NotifyPropertyChanged("Option");
					}
				}
			}
		}

		public virtual ExecutionMode Mode
		{
			get
			{
				return m_Mode.Value;
			}
			// Raises "IsActive" because a mode change can switch which flag IsActive returns; a
			// mode change does not mark the setup modified.
			internal set
			{
				if (m_Mode.Value != value)
				{
					m_Mode.Value = value;
					NotifyPropertyChanged("IsActive");
				}
			}
		}


		public Boolean IsModified
		{
			get { return m_IsModified; }
			set { m_IsModified = value; }
		}

		public Boolean Evaluate(IInjection injection)
		{
			if (!IsActive)
				return false;
			// At this point IsActive has already returned true, so in CurrentInjection mode the
			// result is true and Condition is never evaluated.
			if (Mode == ExecutionMode.CurrentInjection)
				return IsActiveForCurrentInjection;
			// Outside CurrentInjection mode the condition decides, with null for its two extra
			// arguments.
			return Condition.Evaluate(injection, null, null);
		}

		#endregion

		#region Nested Types

		private static IEnumerable<Type> GetKnownTypes()
		{
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<Type>();
				s_KnownTypeList.Add(typeof(SetupCondition));
			}
			return s_KnownTypeList;
		} 
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String info)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		#endregion

		#region ICM6Deserializable implementation

		/// <summary>
		/// Replaces only the saved flag and the condition; mode and the per-injection flag stay as
		/// they are.
		/// </summary>
		public void ReadXml(XmlNode node)
		{
			m_IsActive = Cm6Helper.ReadXmlSetupIsActive(node);
			m_Condition = Cm6Helper.ReadXmlSetupCondition(node);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Builds one rule on "injtype". None gives a NotEqual rule listing all seven sample types.
		/// Otherwise the rule is Equal and lists the sample type for each set flag, in fixed order;
		/// for example, BlankInjection|StandardInjection gives Equal with Blank and Standard.
		/// </summary>
		internal static IInjectionQueryRule GetInjectionQueryRule(InjectionTypes injTypes)
		{
			IInjectionQueryRule rule;
			var sampleTypes = new List<SampleType>();
			const String rightHandSide = "injtype";

			if (injTypes == InjectionTypes.None)
			{
				rule = new InjectionQueryRule(RuleType.Injection, rightHandSide, ComparisonOperator.NotEqual);
				sampleTypes.Add(SampleType.Blank);
				sampleTypes.Add(SampleType.Matrix);
				sampleTypes.Add(SampleType.Spiked);
				sampleTypes.Add(SampleType.Standard);
				sampleTypes.Add(SampleType.Unknown);
				sampleTypes.Add(SampleType.Unspiked);
				sampleTypes.Add(SampleType.Validation);
			}
			else
			{
				rule = new InjectionQueryRule(RuleType.Injection, rightHandSide, ComparisonOperator.Equal);

				if ((injTypes & InjectionTypes.BlankInjection) == InjectionTypes.BlankInjection)
					sampleTypes.Add(SampleType.Blank);
				if ((injTypes & InjectionTypes.MatrixInjection) == InjectionTypes.MatrixInjection)
					sampleTypes.Add(SampleType.Matrix);
				if ((injTypes & InjectionTypes.SpikedInjection) == InjectionTypes.SpikedInjection)
					sampleTypes.Add(SampleType.Spiked);
				if ((injTypes & InjectionTypes.StandardInjection) == InjectionTypes.StandardInjection)
					sampleTypes.Add(SampleType.Standard);
				if ((injTypes & InjectionTypes.UnknownInjection) == InjectionTypes.UnknownInjection)
					sampleTypes.Add(SampleType.Unknown);
				if ((injTypes & InjectionTypes.UnspikedInjection) == InjectionTypes.UnspikedInjection)
					sampleTypes.Add(SampleType.Unspiked);
				if ((injTypes & InjectionTypes.ValidateInjection) == InjectionTypes.ValidateInjection)
					sampleTypes.Add(SampleType.Validation);
			}
			// Each sample type is stored in an object array, in list order, before being assigned
			// as the rule's values.
			Object[] values = new Object[sampleTypes.Count];
			for (Int32 i = 0; i < sampleTypes.Count; i++)
				values[i] = sampleTypes[i];
			rule.Values.AssignValues(values);
			return rule;
		}

		/// <summary>
		/// Adds one Equal rule on "injnumber" for each set flag. FirstInjection compares with 1,
		/// and the two Last flags compare with the literal strings shown. For example,
		/// FirstInjection|LastInjection yields two rules, and None yields an empty list.
		/// </summary>
		internal static IList<IInjectionQueryRule> GetInjectionQueryRules(ExtendedCondition extCondition)
		{
			var rules = new List<IInjectionQueryRule>();
			if ((extCondition & ExtendedCondition.FirstInjection) == ExtendedCondition.FirstInjection) {
				var firstInjectionRule = new InjectionQueryRule(
					RuleType.Injection, 
					"injnumber",
					ComparisonOperator.Equal);
				firstInjectionRule.Values.AssignValues(1);
				rules.Add(firstInjectionRule);
			}
			if ((extCondition & ExtendedCondition.LastInjection) == ExtendedCondition.LastInjection) {
				var lastInjectionRule = new InjectionQueryRule(
					RuleType.Injection, 
					"injnumber",
					ComparisonOperator.Equal);
				lastInjectionRule.Values.AssignValues("{seq.nInjections}");
				rules.Add(lastInjectionRule);
			}
			if ((extCondition & ExtendedCondition.LastStandardInjection) == ExtendedCondition.LastStandardInjection) {
				var lastStandardInjectionRule = new InjectionQueryRule(
					RuleType.Injection, 
					"injnumber",
					ComparisonOperator.Equal);
				lastStandardInjectionRule.Values.AssignValues("{seq.lastInjectionOfStandards}");
				rules.Add(lastStandardInjectionRule);
			}
			return rules;
		}

		#endregion
		
		#region ICmFormattedSerializable Members

		public virtual void WriteTo(ICmFormattedSerializationTarget target)
		{
			// Inactive setups write nothing. Otherwise only the first matching form is written:
			// each injection, then injection types, then extended condition, then an enabled
			// query. If none match, nothing is written.
			if (IsActive) {
				if (Condition.EachInjection)
					target.WriteProperty(
						Resources.SheetSetup_Condition_DisplayName,
						Resources.SheetSetupCondition_EachInjection_DisplayName);
				else if (Condition.InjectionTypeCondition.InjectionTypes != InjectionTypes.None)
					target.WriteProperty(
						Resources.SheetSetup_Condition_DisplayName,
						Condition.InjectionTypeCondition.WriteInjectionTypes());
				else if (Condition.ExtendedInjectionTypeCondition.ExtendedCondition != ExtendedCondition.None)
					target.WriteProperty(
						Resources.SheetSetup_Condition_DisplayName,
						Condition.ExtendedInjectionTypeCondition.WriteExtendedInjectionTypes());
				else if (Condition.InjectionQueryCondition.Enabled) {
					// An enabled query with no InjectionQuery is written as an empty string.
					String queryString = String.Empty;
					if (Condition.InjectionQueryCondition.InjectionQuery != null)
						queryString = Condition.InjectionQueryCondition.InjectionQuery.ToString();
					target.WriteProperty(Resources.SheetSetup_Condition_DisplayName, queryString);
				}
			}
		}

		#endregion
		
		#region ICmSerializable Members

		public void ReadFrom(ICmSerializationSource source)
		{
			// A fresh condition is created before reading, so no part of the previous condition
			// survives the load.
			m_Condition = new SetupCondition();
			source.ReadObject("SheetSetupCondition", m_Condition, false);
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			target.WriteObject("SheetSetupCondition", m_Condition);
		}
		#endregion
	}
}
