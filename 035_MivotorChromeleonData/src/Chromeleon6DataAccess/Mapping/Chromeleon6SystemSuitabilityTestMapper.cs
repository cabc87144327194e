/*
 * Converts the system suitability tests of a CmQntFile into ISystemSuitabilityTest objects and
 * adds them to a target list. A static constructor fills lookup tables once; after that, each test
 * case is translated field by field through those tables. Map stores the file in m_QntFile only
 * for the length of the call, because resolving a peak GUID to a name needs the file's peak table.
 * COM objects read on the way are released in finally blocks, so they are released even when a
 * mapping step throws. CreateMapperAndMap wraps this in a new instance for each call.
 */
using System;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	class Chromeleon6SystemSuitabilityTestMapper
	{
		/// <summary>
		/// These lookup tables are shared by all instances and filled only by the static
		/// constructor; every mapping reads them through the indexer or TryGetValue.
		/// </summary>
		private static EnumerationMapping<CmSSTFailAction, FailAction> s_FailAction;
		private static EnumerationMapping<string, SampleType> s_InjectionType;
		private static EnumerationMapping<CmSSTPredicateOp, InjectionPropertyComparisonOperator> s_InjectionComparisonOperator;
		private static EnumerationMapping<CmSSTPredicateOp, TestConditionComparisonOperator> s_TestConditionComparisonOperator;
		private static EnumerationMapping<CmSSTSampleConditionType, InjectionSpecificationMode> s_InjectionSpecificationMode;
		private static EnumerationMapping<CmSSTAggregateFunction, AggregationMode> s_AggregationMode;
		/// <summary>
		/// Set only while the public Map runs and cleared afterwards, so GetCm7ComponentName works
		/// only inside that call.
		/// </summary>
		private CmQntFile m_QntFile;

		static Chromeleon6SystemSuitabilityTestMapper()
		{
			CreateFailActionMapping();
			CreateInjectionTypeMapping();
			CreateInjectionComparisonOperatorMapping();
			CreateInjectionSpecificationMode();
			CreateTestConditionComparisonOperatorMapping();
			CreateAggregationMode();
		}

		static void CreateAggregationMode()
		{
			// Eight aggregate functions, each mapped to its own mode.
			s_AggregationMode = new EnumerationMapping<CmSSTAggregateFunction, AggregationMode>("Aggregation Mode");
			s_AggregationMode[CmSSTAggregateFunction.AF_MEAN] = AggregationMode.Mean;
			s_AggregationMode[CmSSTAggregateFunction.AF_AVERAGE] = AggregationMode.Average;
			s_AggregationMode[CmSSTAggregateFunction.AF_MEDIAN] = AggregationMode.Median;
			s_AggregationMode[CmSSTAggregateFunction.AF_MINIMUM] = AggregationMode.Minimum;
			s_AggregationMode[CmSSTAggregateFunction.AF_MAXIMUM] = AggregationMode.Maximum;
			s_AggregationMode[CmSSTAggregateFunction.AF_STAT_STD] = AggregationMode.StatisticalStandardDeviation;
			s_AggregationMode[CmSSTAggregateFunction.AF_STAT_RSD] = AggregationMode.StatisticalStandardDeviationInPercent;
			s_AggregationMode[CmSSTAggregateFunction.AF_CV] = AggregationMode.CoefficientOfVariation;
		}

		static void CreateFailActionMapping()
		{
			s_FailAction = new EnumerationMapping<CmSSTFailAction, FailAction>("OldFailAction");
			s_FailAction[CmSSTFailAction.fo_Continue] = FailAction.Continue;
			s_FailAction[CmSSTFailAction.fo_Abort] = FailAction.Abort;
		}

		static void CreateInjectionTypeMapping()
		{
			// Keys are lower case, and callers lower-case the name before lookup; "validation" and
			// "validate" both map to Validation.
			s_InjectionType = new EnumerationMapping<string, SampleType>("InjectionType");
			s_InjectionType["blank run"] = SampleType.Blank;
			s_InjectionType["matrix blank"] = SampleType.MatrixBlank;
			s_InjectionType["spiked"] = SampleType.Spike;
			s_InjectionType["standard"] = SampleType.Standard;
			s_InjectionType["unknown"] = SampleType.Unknown;
			s_InjectionType["unspiked"] = SampleType.Unspiked;
			s_InjectionType["validation"] = SampleType.Validation;
			s_InjectionType["validate"] = SampleType.Validation;
		}

		static void CreateInjectionSpecificationMode()
		{
			// Position and property conditions both become PropertyDependent, because a position
			// is written as an smp.position property condition; sample numbers become
			// CustomConditional because they are turned into a formula.
			s_InjectionSpecificationMode = new EnumerationMapping<CmSSTSampleConditionType, InjectionSpecificationMode>("InjectionSpecification");
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_ALLSAMPLES] = InjectionSpecificationMode.AllInjections;
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_SMPNUMBER] = InjectionSpecificationMode.CustomConditional;
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_SMPPOSITION] = InjectionSpecificationMode.PropertyDependent;
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_SMPPROPERTY] = InjectionSpecificationMode.PropertyDependent;
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_SMPTYPE] = InjectionSpecificationMode.InjectionType;
			s_InjectionSpecificationMode[CmSSTSampleConditionType.tc_USER_DEFINED] = InjectionSpecificationMode.CustomConditional;
		}

		static void CreateInjectionComparisonOperatorMapping()
		{
			s_InjectionComparisonOperator = new EnumerationMapping<CmSSTPredicateOp, InjectionPropertyComparisonOperator>("Injection ComparisonOperator");
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_EQUAL] = InjectionPropertyComparisonOperator.Equal;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_NONEQUAL] = InjectionPropertyComparisonOperator.NonEqual;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_LESS] = InjectionPropertyComparisonOperator.Less;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_LESSOREQUAL] = InjectionPropertyComparisonOperator.LessOrEqual;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_GREATER] = InjectionPropertyComparisonOperator.Greater;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_GREATEROREQUAL] = InjectionPropertyComparisonOperator.GreaterOrEqual;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_IBETWEEN] = InjectionPropertyComparisonOperator.IsBetween;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_XBETWEEN] = InjectionPropertyComparisonOperator.IsNotBetween;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_CONTAINS] = InjectionPropertyComparisonOperator.Contains;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_NOTCONTAINS] = InjectionPropertyComparisonOperator.DoesNotContain;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_STARTSWITH] = InjectionPropertyComparisonOperator.StartsWith;
			s_InjectionComparisonOperator[CmSSTPredicateOp.tc_ENDSWITH] = InjectionPropertyComparisonOperator.EndsWith;
		}

		static void CreateTestConditionComparisonOperatorMapping()
		{
			// Uses the same source operators as the injection table but maps them to the
			// test-condition enum.
			s_TestConditionComparisonOperator = new EnumerationMapping<CmSSTPredicateOp, TestConditionComparisonOperator>("Test ComparisonOperator");
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_EQUAL] = TestConditionComparisonOperator.Equal;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_NONEQUAL] = TestConditionComparisonOperator.NonEqual;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_LESS] = TestConditionComparisonOperator.Less;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_LESSOREQUAL] = TestConditionComparisonOperator.LessOrEqual;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_GREATER] = TestConditionComparisonOperator.Greater;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_GREATEROREQUAL] = TestConditionComparisonOperator.GreaterOrEqual;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_IBETWEEN] = TestConditionComparisonOperator.IsBetween;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_XBETWEEN] = TestConditionComparisonOperator.IsNotBetween;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_CONTAINS] = TestConditionComparisonOperator.Contains;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_NOTCONTAINS] = TestConditionComparisonOperator.DoesNotContain;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_STARTSWITH] = TestConditionComparisonOperator.StartsWith;
			s_TestConditionComparisonOperator[CmSSTPredicateOp.tc_ENDSWITH] = TestConditionComparisonOperator.EndsWith;
		}

		public void Map(CmQntFile qntFile, ISystemSuitabilityTestList target)
		{
			if(qntFile == null)
				throw new ArgumentNullException("qntFile");
			if(target == null)
				throw new ArgumentNullException("target");

			// Must be set before mapping, because peak name lookups read it during the loop below.
			m_QntFile = qntFile;
			CmSST sst = qntFile.SST;
			try
			{
				Map(sst, target);
			}
			finally
			{
				MappingHelper.SafeReleaseComObject(sst);
				// Cleared even on failure, so the instance keeps no reference to the file after
				// the call.
				m_QntFile = null;
			}
		}

		private void Map(CmSST sst, ISystemSuitabilityTestList target)
		{
			if(sst == null)
				throw new ArgumentNullException("sst");

			// Test cases are read by index from 0 to SSTSize - 1, and each one is added before the
			// next is read, so the target keeps the source order.
			int nTestCases = sst.SSTSize;
			for(int i = 0; i < nTestCases; i++)
			{
				CmSSTSingle cm6TestCase = sst.GetSingleSST(i);
				try
				{
					target.Add(CreateCm7TestCase(cm6TestCase));
				}
				finally
				{
					// Each single test is released after its conversion, including when
					// CreateCm7TestCase or Add throws.
					MappingHelper.SafeReleaseComObject(cm6TestCase);
				}
			}
		}

		private ISystemSuitabilityTest CreateCm7TestCase(CmSSTSingle cm6TestCase)
		{
			SystemSuitabilityTest testCase = new SystemSuitabilityTest();
			Map(cm6TestCase, testCase.ChannelSpecification);
			Map(cm6TestCase, testCase.Condition);
			testCase.IncomputableInterpretation = GetIncomputableInterpretation(cm6TestCase);
			Map(cm6TestCase, testCase.InjectionSpecification);
			testCase.Name.Value = cm6TestCase.Name;
			Map(cm6TestCase, testCase.PeakSpecification);
			// Only the abort code adds an action; any other code leaves FailActions as it was.
			if(cm6TestCase.FailAction == CmSSTFailAction.fo_Abort)
				testCase.IRCStep.FailActions.Add(new AbortAction());

			return testCase;
		}

		private void Map(CmSSTSingle cm6TestCase, ITestCondition testCondition)
		{
			// Fills the condition in this order: rounding, aggregation, test formula, operator,
			// then compare value.
			MapUseRounding(cm6TestCase, testCondition);
			MapAggregation(cm6TestCase, testCondition);
			testCondition.TestValueFormula.CultureInvariantFormula = cm6TestCase.TestCondition;
			testCondition.Operator = s_TestConditionComparisonOperator[cm6TestCase.TestConditionOperation];
			testCondition.CompareValueFormula1.CultureInvariantFormula = cm6TestCase.TestConditionValue;
		}

		private static void MapAggregation(CmSSTSingle cm6TestCase, ITestCondition testCondition)
		{
			IAggregation aggregation = testCondition.Aggregation;
			aggregation.Mode = s_AggregationMode[cm6TestCase.AggregateFunction];
			// A minimum or maximum outside the allowed range of the target type is skipped, and
			// the target keeps its current value.
			SetIfValueIsInRange(aggregation.MinimumNumberOfInjections, cm6TestCase.AggregateMinSamples);
			SetIfValueIsInRange(aggregation.MaximumNumberOfInjections, cm6TestCase.AggregateMaxSamples);
			MapAggregationInjectionCondition(cm6TestCase, aggregation);
		}

		private static void SetIfValueIsInRange(INumericValue target, double value)
		{
			ITypeNumeric type = (ITypeNumeric)target.ChromeleonType;
			IRange<double> range = type.Range;
			if (MappingHelper.Contains(range, value))
				target.Value = value;
		}

		private static void MapAggregationInjectionCondition(CmSSTSingle cm6TestCase, IAggregation aggregation)
		{
			string property = cm6TestCase.AggregateCondition;
			string compareValueFormula = cm6TestCase.AggregateValue;
			// The aggregated injection condition is switched on only when both the property and
			// the compare value are non-empty.
			bool isAggregationInjectionConditionNotSet = string.IsNullOrEmpty(property) || string.IsNullOrEmpty(compareValueFormula);
			if (!isAggregationInjectionConditionNotSet)
			{
				aggregation.UseAggregatedInjectionCondition = true;
				SetPropertyCondition(aggregation.AggregatedInjectionCondition, AppendInjectionCategoryNameIfMissing(property), s_InjectionComparisonOperator[cm6TestCase.AggregateOperation], compareValueFormula);
			}
		}

		private static string AppendInjectionCategoryNameIfMissing(string property)
		{
			// Checks the prefix without regard to case, so "type" becomes "smp.type" and
			// "SMP.Type" is kept as it is.
			if (!property.StartsWith("smp.", StringComparison.OrdinalIgnoreCase))
				return "smp." + property;
			return property;
		}

		private static void MapUseRounding(CmSSTSingle cm6TestCase, ITestCondition testCondition)
		{
			int digits = cm6TestCase.TestConditionRndDigits;
			// Every negative digit count is stored as -1, so -3 becomes -1 and 2 stays 2.
			testCondition.NumberOfDecimalPlaces.Value = (digits < 0) ? -1 : digits;
		}

		private static void Map(CmSSTSingle cm6TestCase, IInjectionSpecification injectionSpecification)
		{
			// The mode comes from the table first; the switch then fills in the details that go
			// with that mode.
			injectionSpecification.Mode = s_InjectionSpecificationMode[cm6TestCase.SampleConditionType];
			switch (cm6TestCase.SampleConditionType)
			{
			case CmSSTSampleConditionType.tc_ALLSAMPLES:
				break;
			case CmSSTSampleConditionType.tc_SMPNUMBER:
				// For example, "1-3,5" becomes "injection.number IS BETWEEN 1 AND 3 OR
				// injection.number = 5".
				Chromeleon6RangeSpecification range = new Chromeleon6RangeSpecification(cm6TestCase.SampleConditionSmpNumber);
				injectionSpecification.CustomCondition.CultureInvariantFormula = range.ToReportFormula("injection.number");
				break;
			case CmSSTSampleConditionType.tc_SMPPOSITION:
				SetPropertyCondition(injectionSpecification, "smp.position", InjectionPropertyComparisonOperator.Equal, cm6TestCase.SampleConditionSmpPosition);
				break;
			case CmSSTSampleConditionType.tc_SMPPROPERTY:
				SetPropertyCondition(injectionSpecification, cm6TestCase.SampleCondition, s_InjectionComparisonOperator[cm6TestCase.SampleConditionOperation], cm6TestCase.SampleConditionValue);
				break;
			case CmSSTSampleConditionType.tc_SMPTYPE:
				injectionSpecification.InjectionType = GetInjectionType(cm6TestCase.SampleConditionSmpType);
				break;
			case CmSSTSampleConditionType.tc_USER_DEFINED:
				injectionSpecification.CustomCondition.CultureInvariantFormula = cm6TestCase.SampleConditionUserDefined;
				break;
			default:
				break;
			}
		}

		private static SampleType GetInjectionType(string cm6TypeName)
		{
			// Lower-cases the name to match the table keys, so "Standard" gives
			// SampleType.Standard.
			return s_InjectionType[cm6TypeName.ToLower()];
		}

		private static void SetPropertyCondition(IInjectionSpecification specification, string property, InjectionPropertyComparisonOperator comparisonOperator, string compareValueFormula)
		{
			IInjectionPropertyCondition condition = specification.PropertyCondition;
			SetPropertyCondition(condition, property, comparisonOperator, compareValueFormula);
		}

		private static void SetPropertyCondition(IInjectionPropertyCondition condition, string property, InjectionPropertyComparisonOperator comparisonOperator, string compareValueFormula)
		{
			// Only smp.type compared with = or <> has its value translated into the target sample
			// type text.
			if (IsSampleTypeComparison(property, comparisonOperator))
				compareValueFormula = GetCm7SampleTypeString(compareValueFormula);
			condition.Property.Value = property;
			condition.ComparisonOperator = comparisonOperator;
			condition.CompareValueFormula.CultureInvariantFormula = compareValueFormula;
		}

		private static string GetCm7SampleTypeString(string cm6Type)
		{
			// For example, "\"Blank Run\"" is unquoted to "Blank Run", lower-cased to "blank run"
			// to give Blank, and returned as the quoted localized name.
			string normalized = Unquote(cm6Type);
			SampleType sampleType;
			if(s_InjectionType.TryGetValue(normalized.ToLower(), out sampleType))
				return Quote(sampleType.ToLocalizedString());
			// Unknown names come back unchanged, with their original quotes.
			return cm6Type;
		}

		private static string Quote(string p)
		{
			return string.Format("\"{0}\"", p);
		}

		private static string Unquote(string cm6Type)
		{
			string trimmed = cm6Type.Trim();
			// Only the first character is checked; when it is a quote, the first and last
			// characters of the trimmed text are removed. Text that is not quoted is returned
			// untrimmed.
			if(trimmed.Length >= 2 && trimmed[0] == '\"')
				return trimmed.Substring(1, trimmed.Length - 2);
			return cm6Type;
		}

		private static bool IsSampleTypeComparison(string property, InjectionPropertyComparisonOperator comparisonOperator)
		{
			// The property name is matched without regard to case.
			return property.Equals("smp.type", StringComparison.OrdinalIgnoreCase)
				&& (comparisonOperator == InjectionPropertyComparisonOperator.Equal
				|| comparisonOperator == InjectionPropertyComparisonOperator.NonEqual);
		}

		private void Map(CmSSTSingle cm6TestCase, IPeakSpecification peakSpecification)
		{
			// Average sets only the mode; extremum also copies the property and picks highest or
			// lowest; name and number fill their own fields. Other condition types leave the peak
			// specification untouched.
			switch (cm6TestCase.PeakConditionType)
			{
			case CmSSTPeakConditionType.pc_AVERAGE:
				peakSpecification.Mode = PeakSpecificationMode.Average;
				break;
			case CmSSTPeakConditionType.pc_EXTREMUM:
				peakSpecification.ExtremizedProperty.Value = cm6TestCase.PeakCondition;
				peakSpecification.Mode = MappingHelper.ToBool(cm6TestCase.PeakHighest) ? PeakSpecificationMode.ExtremumHighest : PeakSpecificationMode.ExtremumLowest;
				break;
			case CmSSTPeakConditionType.pc_NAME:
				peakSpecification.Mode = PeakSpecificationMode.Component;
				peakSpecification.Name.Value = GetCm7ComponentName(cm6TestCase.PeakID);
				break;
			case CmSSTPeakConditionType.pc_NUMBER:
				peakSpecification.Mode = PeakSpecificationMode.Number;
				peakSpecification.Number.Value = cm6TestCase.PeakNumber;
				break;
			default:
				break;
			}
		}

		private string GetCm7ComponentName(string guidString)
		{
			CmPeakTable peakTable = m_QntFile.PeakTable;
			// Scans the rows linearly and returns the name of the first row whose GUID equals the
			// given text, compared case-sensitively.
			for(int i = 0, count = peakTable.NRows; i < count; i++)
			{
				CmPeakTabRow row = peakTable.get_Row(i);
				if(guidString.Equals(row.PeakGUID))
					return MappingHelper.GetCm7PeakIdentificationName(row.PeakName);
			}
			// When no row matches, the name is set to an empty string.
			return string.Empty;
		}

		private static void Map(CmSSTSingle cm6TestCase, IChannelSpecification channelSpecification)
		{
			string channel = cm6TestCase.PeakConditionChannel;
			// A null or empty channel means the test applies to all channels.
			if(string.IsNullOrEmpty(channel))
			{
				channelSpecification.Mode = ChannelSpecificationMode.AllChannels;
			}
			else
			{
				channelSpecification.Mode = ChannelSpecificationMode.Channel;
				channelSpecification.Name.Value = channel;
			}
		}

		private static IncomputableInterpretation GetIncomputableInterpretation(CmSSTSingle cm6TestCase)
		{
			// A false NAPassed turns an incomputable result into a failure; otherwise it counts as
			// a pass.
			if(!MappingHelper.ToBool(cm6TestCase.NAPassed))
				return IncomputableInterpretation.Fail;
			return IncomputableInterpretation.Pass;
		}

		public static void CreateMapperAndMap(CmQntFile qntFile, ISystemSuitabilityTestList target)
		{
			// A new instance for each call keeps the m_QntFile state of separate mappings apart.
			Chromeleon6SystemSuitabilityTestMapper mapper = new Chromeleon6SystemSuitabilityTestMapper();
			mapper.Map(qntFile, target);
		}
	}
}
