/*
 * Decides which rows of an integration report table are shown, and stores those choices.
 * PeakFilter.IsIncluded puts each row through a fixed chain of tests. Rows without a peak are
 * judged only by the table-row flags. The tentative-peak mode replaces all other tests. Otherwise
 * the identified/unidentified flags, an optional relative-area threshold and an optional user
 * query apply, in that order. The user query becomes a report formula that is built once and
 * cached, and every row is evaluated against one shared context that is prepared again for each
 * row. PeakFilterSerializationExtensions persist the flags and turn a relative-area threshold into
 * a one-rule custom condition, which TryGetRelativeAreaRejectLimit can recognise again.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    public class PeakFilter
    {
        #region Public properties
        public bool IncludeIdentifiedPeaks { get; set; }
        public bool IncludeUnidentifiedPeaks { get; set; }
        public bool IncludeComponentTable { get; set; }
        public bool IncludeUnidentifiedPeakGroupTable { get; set; }
        public bool IncludePeptideComponents { get; set; }
        /// <summary>
        /// When true, IsIncluded skips IncludeIdentifiedPeaks, IncludeUnidentifiedPeaks, the area
        /// threshold and the custom conditions for every row that carries a peak.
        /// </summary>
        public bool IncludeTentativePeaks { get; set; }
        #endregion

        #region Custom conditions
        /// <summary>
        /// IsIncluded reads this only after the identified, unidentified and area tests pass. When
        /// it is true and CustomConditions is null, every row with a peak is rejected.
        /// </summary>
        public bool CustomConditionsEnabled { get; set; }

        public IInjectionQueryDataModel CustomConditions
        {
            get
            {
                return customConditions_;
            }
            set
            {
                // Only a different instance clears the cached formula. Assigning the same object
                // again, or editing it in place, keeps the formula built earlier.
                // AllowFormulaValues is switched on for any non-null model assigned here.
                if (!object.ReferenceEquals(customConditions_, value))
                {
                    customConditions_ = value;
                    if (customConditions_ != null)
                        customConditions_.AllowFormulaValues = true;
                    customConditionsFormula_ = null;
                }
            }
        }

        /// <summary>
        /// GetRelativeAreaRejectCustomCondition writes this rule variable, and
        /// TryGetRelativeAreaRejectLimit compares against it with exact string equality.
        /// </summary>
        internal const string RelativeAreaRejectVariable = "peak.rel_area(\"total\")";

        public bool RejectPeaksByRelativeArea { get; set; }

        /// <summary>
        /// A peak is kept when its computed relative area is equal to or above this limit.
        /// </summary>
        public decimal RelativeAreaRejectLimit { get; set; }

        /// <summary>
        /// Row used to prepare the context when the custom-condition formula is first built.
        /// Changing it later does not rebuild the cached formula.
        /// </summary>
        public RowPeak CurrentPeak { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the peak's rel_area("total") report value through a PeakReportObject. Any
        /// exception, or a result that is not numeric, yields 0.001. Such peaks therefore pass a
        /// limit of 0.001 or less, while a limit of 0.5 rejects them.
        /// </summary>
        private static decimal ComputeRelativePeakArea(IPeak peak)
        {
            try
            {
                PeakReportObject reportObject = new PeakReportObject(peak, null, null);
                
                ReportValue result = reportObject.GetValue("rel_area", ReportVariableArguments.CreateFromObjects("total"));

                if (result.IsNumeric)
                    return (decimal)result.NumericValue;
            }
            catch
            {
            }
            return 0.001M;
        }

        /// <summary>
        /// The first rule that applies decides the result. A null row throws.
        /// </summary>
        public bool IsIncluded(RowPeak rowPeak)
        {
            if (rowPeak == null)
                throw new ArgumentNullException("rowPeak");

            IPeak peak = rowPeak.Peak;
            // Rows without a peak are included only when their identification is a component and
            // IncludeComponentTable is set, or is an unidentified peak group and
            // IncludeUnidentifiedPeakGroupTable is set. Any other identification is excluded.
            if (peak == null)
            {
                return (rowPeak.Identification is IComponent && IncludeComponentTable) ||
                       (rowPeak.Identification is IUnidentifiedPeakGroup && IncludeUnidentifiedPeakGroupTable);
            }

            // Tentative mode keeps only peaks on the TIC channel of an injection that has at least
            // one MS raw item. Among those, it keeps unassigned peaks and peaks whose assigned
            // component has StandardMethod.IsISTDComponent set to true.
            if (IncludeTentativePeaks)
            {
                if (peak.Chromatogram == null || peak.Chromatogram.Injection == null || peak.Chromatogram.Channel == null)
                    return false;

                IMSRawItem msRawItem = peak.Chromatogram.Injection.MSRawItems.FirstOrDefault();
                if (msRawItem == null)
                    return false;

                if (peak.Chromatogram.Channel.ChannelName != "TIC")
                    return false;

                if (peak.AssignedComponent == null)
                    return true;

                if (peak.AssignedComponent != null && peak.AssignedComponent.StandardMethod.IsISTDComponent == true)
                    return true;

                return false;
            }

            // A peak counts as identified when it has an AssignedComponent.
            if (!IncludeIdentifiedPeaks && peak.AssignedComponent != null)
            {
                return false;
            }

            if (!IncludeUnidentifiedPeaks && peak.AssignedComponent == null)
            {
                return false;
            }

            // Example: with a limit of 1.0, a computed area of 0.8 rejects the peak, while exactly
            // 1.0 passes because the test is strictly less than.
            if (RejectPeaksByRelativeArea)
            {
                decimal relativeArea = ComputeRelativePeakArea(peak);
                if (relativeArea < RelativeAreaRejectLimit)
                    return false;
            }

            if (CustomConditionsEnabled)
            {
                if (CustomConditions == null)
                    return false;

                // Only a boolean true result includes the row. Numeric, text or other results
                // exclude it.
                ReportValue value = EvaluateCustomCondition(rowPeak);
                return value.IsBoolean && value.BooleanValue;
            }

            return true;
        }

        private ReportValue EvaluateCustomCondition(RowPeak rowPeak)
        {
            Mivotor.Common.ReportFormula.ReportFormula formula = this.GetCustomConditionsFormula();
            IReportObject reportContext = PrepareReportContext(rowPeak);
            return formula.ComputeResult(reportContext);
        }

        /// <summary>
        /// One IntegrationReportTableContext is reused for all rows and prepared with each row just
        /// before evaluation, so it always reflects the most recent row.
        /// </summary>
        private IReportObject PrepareReportContext(RowPeak rowPeak)
        {
            if (customConditionEvaluationContext_ == null)
                customConditionEvaluationContext_ = new IntegrationReportTableContext(null);

            customConditionEvaluationContext_.Prepare(rowPeak);

            return customConditionEvaluationContext_;
        }

        private Mivotor.Common.ReportFormula.ReportFormula GetCustomConditionsFormula()
        {
            if (customConditionsFormula_ == null)
            {
                customConditionsFormula_ = CreateFormula(CustomConditions, CurrentPeak);
            }
            return customConditionsFormula_;
        }

        /// <summary>
        /// Builds the formula text from the query model, using a separate context prepared with
        /// currentPeak, which may be null. The text is then parsed with the current thread's parser
        /// localization.
        /// </summary>
        private static Mivotor.Common.ReportFormula.ReportFormula CreateFormula(IInjectionQueryDataModel customConditions, RowPeak currentPeak)
        {
            IntegrationReportTableContext context = new IntegrationReportTableContext(null);
            context.Prepare(currentPeak);

            string pattern = InjectionQuery.GetReportFormula(customConditions, false, context);
            return new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization(), pattern);
        }

        /// <summary>
        /// Builds the one-rule query peak.rel_area("total") &gt;= limit with three digits, which is
        /// the exact shape TryGetRelativeAreaRejectLimit accepts. Example: 0.5 is stored as the
        /// double 0.5 and is recognised again as 0.5.
        /// </summary>
        public static IInjectionQueryDataModel GetRelativeAreaRejectCustomCondition(decimal relativeAreaRejectLimit)
        {
            InjectionQueryDataModel result = new InjectionQueryDataModel();
            result.AllowFormulaValues = true;
            result.LogicalOperator = LogicalOperator.Or;
            InjectionQueryRule relativeAreaRejectRule = new InjectionQueryRule(RuleType.Result, RelativeAreaRejectVariable, ComparisonOperator.GreaterEqual);

            // TryGetRelativeAreaRejectLimit rejects any rule whose numeric type does not report 3
            // digits, so this value must stay in step with that check.
            var numericType = (Common.DataTypes.TypeNumeric)relativeAreaRejectRule.Values.ChromeleonType;
            numericType.Digits = 3;
            relativeAreaRejectRule.Values.AssignValues((double)relativeAreaRejectLimit);

            relativeAreaRejectRule.RuleType = RuleType.Result;
            result.QueryRules.Add(relativeAreaRejectRule);
            return result;
        }

        /// <summary>
        /// Returns the threshold only for exactly one GreaterEqual rule on
        /// RelativeAreaRejectVariable with a single numeric value of 3 digits. Null conditions and
        /// every other shape yield null and are handled as general custom conditions.
        /// </summary>
        public static decimal? TryGetRelativeAreaRejectLimit(IQueryDataModel conditions)
        {
            if (conditions == null || conditions.QueryRuleCollection.Count != 1)
                return null;

            IQueryRule rule = conditions.QueryRuleCollection[0];
            if (rule.Comparison != ComparisonOperator.GreaterEqual)
                return null;
            if (rule.Variable != RelativeAreaRejectVariable)
                return null;

            IQueryValueCollection values = rule.Values;
            if (values.ValueCount != 1)
                return null;

            Common.DataTypes.INumericValue number = rule.Values[0].NumericValue;
            if (number == null || number.Value == null)
                return null;

            Common.DataTypes.TypeNumeric type = number.ChromeleonType as Common.DataTypes.TypeNumeric;
            if (type == null || type.Digits != 3)
                return null;

            // Example: a stored 0 or 150 lies outside 0.001 to 100, so the rule is not treated as
            // a threshold.
            decimal value = (decimal)number.Value.Value;
            if (value < 0.001M || value > 100.0M)
                return null;

            return value;
        }
        #endregion

        #region Member variables
        /// <summary>
        /// Created on the first custom-condition evaluation and reused by later IsIncluded calls.
        /// </summary>
        IntegrationReportTableContext customConditionEvaluationContext_;
        IInjectionQueryDataModel customConditions_;
        /// <summary>
        /// Cleared by the CustomConditions setter whenever a different instance is assigned.
        /// </summary>
        Mivotor.Common.ReportFormula.ReportFormula customConditionsFormula_;
        #endregion
    }

    #region Helper class PeakFilterSerializationExtensions
    /// <summary>
    /// Persists a PeakFilter as key/value pairs and writes a localized yes/no summary.
    /// IncludePeptideComponents, IncludeTentativePeaks and RejectPeaksByRelativeArea are neither
    /// read nor written here.
    /// </summary>
    public static class PeakFilterSerializationExtensions
    {
        const string IncludeIdentifiedPeaksID = "IncludeIdentifiedPeaks";
        const string IncludeUnidentifiedPeaksID = "IncludeUnidentifiedPeaks";
        const string IncludeComponentTableID = "IncludeComponentTable";
        const string IncludeUnidentifiedPeakGroupTableID = "IncludeUnidentifiedPeakGroupTable";
        const string RejectPeaksByRelativeAreaID = "RejectPeaksByRelativeArea";
        const string RelativeAreaRejectLimitID = "RelativeAreaRejectLimit";
        const string CustomConditionsID = "CustomConditions";
        const string UseCustomConditionsID = "UseCustomConditions";

        public static PeakFilter ReadPeakFilter(this Mivotor.Common.Serialization.ICmSerializationSource source)
        {
            PeakFilter result = new PeakFilter();

            bool value;
            source.ReadBoolean(IncludeUnidentifiedPeaksID, out value, true);
            result.IncludeUnidentifiedPeaks = value;
            bool value1;
            source.ReadBoolean(IncludeComponentTableID, out value1, true);
            result.IncludeComponentTable = value1;
            bool value2;

            // If this read returns false, identified peaks default to included.
            if (!source.ReadBoolean(IncludeIdentifiedPeaksID, out value2, false))
            {
                result.IncludeIdentifiedPeaks = true;
            }
            else
            {
                result.IncludeIdentifiedPeaks = value2;
            }
            bool value3;
            // If this read returns false, the group-table flag copies the IncludeComponentTable
            // value read above.
            if (!source.ReadBoolean(IncludeUnidentifiedPeakGroupTableID, out value3, false))
            {
                result.IncludeUnidentifiedPeakGroupTable = value1;
            }
            else
            {
                result.IncludeUnidentifiedPeakGroupTable = value3;
            }

            ReadPeakFilterCustomCondition(source, result);

            return result;
        }

        /// <summary>
        /// The group-table key is written only on request. When it is absent, ReadPeakFilter takes
        /// IncludeComponentTable for it.
        /// </summary>
        public static void WritePeakFilter(this Mivotor.Common.Serialization.ICmSerializationTarget target, PeakFilter peakFilter, bool writeUnidentifiedPeakGroupTableValue)
        {
            target.WriteBoolean(IncludeIdentifiedPeaksID, peakFilter.IncludeIdentifiedPeaks);
            target.WriteBoolean(IncludeUnidentifiedPeaksID, peakFilter.IncludeUnidentifiedPeaks);
            target.WriteBoolean(IncludeComponentTableID, peakFilter.IncludeComponentTable);
            if (writeUnidentifiedPeakGroupTableValue)
            {
                target.WriteBoolean(IncludeUnidentifiedPeakGroupTableID, peakFilter.IncludeUnidentifiedPeakGroupTable);
            }
            WritePeakFilterCustomCondition(peakFilter, target);
        }

        /// <summary>
        /// Writes the same settings as localized yes/no lines for display instead of keyed values.
        /// </summary>
        public static void WritePeakFilter(this Mivotor.Common.Serialization.ICmFormattedSerializationTarget target, PeakFilter peakFilter, bool writeUnidentifiedPeakGroupTableValue)
        {
            target.WriteYesNo(Properties.Resources.FORMATTED_INCLUDE_IDENTIFIED_PEAKS, peakFilter.IncludeIdentifiedPeaks);
            target.WriteYesNo(Properties.Resources.FORMATTED_INCLUDE_UNIDENTIFIED_PEAKS, peakFilter.IncludeUnidentifiedPeaks);
            target.WriteYesNo(Properties.Resources.FORMATTED_INCLUDE_ALL_COMPONENTS, peakFilter.IncludeComponentTable);
            if (writeUnidentifiedPeakGroupTableValue)
            {
                target.WriteYesNo(Properties.Resources.FORMATTED_INCLUDE_UNIDENTIFIED_PEAK_GROUP_TABLE, peakFilter.IncludeUnidentifiedPeakGroupTable);
            }
            SharedClasses.CustomConditionsHelper.WriteCustomConditions(target, peakFilter.CustomConditionsEnabled, peakFilter.CustomConditions);
        }

        /// <summary>
        /// There are three outcomes. If the reject flag is true, custom conditions are enabled with
        /// a threshold condition for the stored limit, and RejectPeaksByRelativeArea itself stays
        /// false. Else, if the UseCustomConditions read returns true, its value and the stored
        /// query model are used. Otherwise conditions are disabled but preset to a threshold
        /// condition for the stored limit.
        /// </summary>
        private static void ReadPeakFilterCustomCondition(Mivotor.Common.Serialization.ICmSerializationSource source, PeakFilter peakFilter)
        {
            bool value;
            source.ReadBoolean(RejectPeaksByRelativeAreaID, out value, true);
            decimal value1;
            source.ReadDecimal(RelativeAreaRejectLimitID, out value1, true);
            if (value)
            {
                peakFilter.CustomConditionsEnabled = value;
                peakFilter.CustomConditions = PeakFilter.GetRelativeAreaRejectCustomCondition(value1);
                return;
            }

            bool value2;
            if (source.ReadBoolean(UseCustomConditionsID, out value2, false))
            {
                peakFilter.CustomConditionsEnabled = value2;
                peakFilter.CustomConditions = source.ReadKnownObject<Chromeleon.Common.InjectionQuery.InjectionQueryDataModel>(CustomConditionsID, true);
                return;
            }
                
            peakFilter.CustomConditionsEnabled = false;
            peakFilter.CustomConditions = PeakFilter.GetRelativeAreaRejectCustomCondition(value1);
        }

        /// <summary>
        /// Threshold-shaped conditions are stored only as the reject flag, which carries
        /// CustomConditionsEnabled, plus the limit. Example: disabled conditions with limit 2.5 are
        /// written as false and 2.5, and no UseCustomConditions key follows.
        /// </summary>
        private static void WritePeakFilterCustomCondition(PeakFilter peakFilter, Mivotor.Common.Serialization.ICmSerializationTarget target)
        {
            decimal? relativeAreaRejectLimit = PeakFilter.TryGetRelativeAreaRejectLimit(peakFilter.CustomConditions);
            if (relativeAreaRejectLimit.HasValue)
            {
                target.WriteBoolean(RejectPeaksByRelativeAreaID, peakFilter.CustomConditionsEnabled);
                target.WriteDecimal(RelativeAreaRejectLimitID, relativeAreaRejectLimit.Value);
                return;
            }
            
           //write a trick here to avoid old version crush
            target.WriteBoolean(RejectPeaksByRelativeAreaID, false);
            target.WriteDecimal(RelativeAreaRejectLimitID, 0.001M);

            // Other conditions come after the placeholder flag and limit. Nothing more is written
            // when they are both disabled and empty.
            if (HasCustomConditions(peakFilter))
            {
                target.WriteBoolean(UseCustomConditionsID, peakFilter.CustomConditionsEnabled);
                target.WriteObject(CustomConditionsID, peakFilter.CustomConditions);
                return;
            }
        }

        /// <summary>
        /// True when conditions are enabled, or when a disabled model still holds at least one
        /// rule.
        /// </summary>
        private static bool HasCustomConditions(PeakFilter peakFilter)
        {
            if (peakFilter.CustomConditionsEnabled)
                return true;
            return peakFilter.CustomConditions != null && peakFilter.CustomConditions.QueryRuleCollection.Count != 0;
        }
    }
    #endregion
}
