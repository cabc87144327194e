/*
 * Wraps an EvaluationContext for one report table and records which of its values differ from the
 * previous row, so a caller can decide per column whether a cell's result changed from the row
 * above. Begin methods mark the first row of a group, of the detailed results or of the aggregated
 * injections. The property setters and ConfigureInjectionOfSSTRow record changes as they are set.
 * ResultHasChanged combines these flags for a column. RowFinished then clears the first-row
 * markers and the change flags it resets, ready for the next row.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
	internal class RowTrackerContext : IReportObject
	{
		#region Fields
			private EvaluationContext m_Context;
			private bool m_TestCaseChanged = false;
			private bool m_BaseInjectionChanged = false;
			private bool m_BasePeakChanged = false;
			private bool m_AggregatedPeakChanged = false;
			private bool m_AggregatedInjectionChanged = false;
		#endregion
		#region Properties
			private bool FirstRowOfGroup
			{
				get;
				set;
			}

			private bool FirstRowOfDetailedResults
			{
				get;
				set;
			}

			private bool FirstRowOfAggregatedInjections
			{
				get;
				set;
			}

			public IInjection BaseInjection
			{
				get => m_Context.BaseInjection;
				set
				{
					// The flag compares with the value already held, so setting the same injection
					// twice in one row leaves it false even if an earlier set in that row made it
					// true.
					m_BaseInjectionChanged = !(m_Context.BaseInjection == value);
					m_Context.BaseInjection = value;
				}
			}

			public IPeak BasePeak
			{
				get => m_Context.BasePeak;
				set
				{
					m_BasePeakChanged = !(m_Context.BasePeak == value);
					m_Context.BasePeak = value;
				}
			}

			public ISystemSuitabilityTest TestCase
			{
				get => m_Context.TestCase;
				set
				{
					m_TestCaseChanged = !(m_Context.TestCase == value);
					m_Context.TestCase = value;
				}
			}

			public bool IsSummary
			{
				get;
				private set;
			}

			public bool HasDetailedResults
			{
				get;
				private set;
			}
		#endregion
		#region Constructor
			public RowTrackerContext(bool isSummary, bool hasDetailedResults, ReportTable table)
			{
				IsSummary = isSummary;
				HasDetailedResults = hasDetailedResults;
				m_Context = new EvaluationContext(null, table);
			}

		#endregion
		#region Public Methods
			public void BeginNewGroup()
			{
				FirstRowOfGroup = true;
				ResetContext();
			}

			public void BeginDetailedResults()
			{
				FirstRowOfDetailedResults = true;
				ResetContext();
			}

			/// <summary>
			/// Setting null marks a change only if a value was held before, so an already empty
			/// context reports no change.
			/// </summary>
			private void ResetContext()
			{
				BaseInjection = null;
				BasePeak = null;
				ConfigureInjectionOfSSTRow(null, null, null);
			}

			public void BeginAggregatedInjections()
			{
				FirstRowOfAggregatedInjections = true;
			}

			public void RowFinished()
			{
				FirstRowOfAggregatedInjections = false;
				FirstRowOfDetailedResults = false;
				FirstRowOfGroup = false;
				m_BaseInjectionChanged = false;
				m_AggregatedPeakChanged = false;
				m_AggregatedInjectionChanged = false;
				m_TestCaseChanged = false;
			}

			public IReportObjectDescription Description => m_Context.Description;
			public ReportValue GetDefaultValue()
			{
				return m_Context.GetDefaultValue();
			}

			public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
			{
				return m_Context.GetValue(identifier, arguments);
			}

			internal void ConfigureInjectionOfSSTRow(IInjection injection, IChromatogram chromatogram, IPeak iPeak)
			{
				// The old Injection and Peak are read before the context is reconfigured, because
				// the comparison needs them.
				m_AggregatedInjectionChanged = !(m_Context.Injection == injection);
				m_AggregatedPeakChanged = !(m_Context.Peak == iPeak);
				m_Context.ConfigureInjectionOfSSTRow(injection, chromatogram, iPeak);
			}

			public bool ResultHasChanged(Column column)
			{
				// The first row of a group always counts as changed. The first row of the detailed
				// results counts only in a table that is not a summary and has detailed results.
				bool hasChanged = FirstRowOfGroup || (!IsSummary && HasDetailedResults && FirstRowOfDetailedResults);
				if (column.DependsOnAggregatedInjection)
				{
					// A test case change affects this kind of column only in summary tables. For
					// example, with IsSummary true, a new TestCase and no other flags set, the
					// result is true. With IsSummary false and the same flags, it stays false.
					hasChanged |= FirstRowOfAggregatedInjections | m_AggregatedInjectionChanged | m_BaseInjectionChanged | (IsSummary & m_TestCaseChanged);
				}
				if (column.DependsOnTestCaseDefinition)
				{
					hasChanged |= m_TestCaseChanged;
				}
				if (column.DependsOnTestCaseResults)
				{
					hasChanged |= m_TestCaseChanged | m_BaseInjectionChanged;
				}
				if (column.DependsOnAggregatedPeak)
				{
					hasChanged |= m_TestCaseChanged | m_AggregatedPeakChanged;
				}
				if (column.DependsOnBasePeakOnly)
				{
					hasChanged |= m_TestCaseChanged | m_BasePeakChanged;
				}
				return hasChanged;
			}
		#endregion
	}
}
