/*
 * Describes the detection-parameter variables that report formulas can read for a fraction
 * channel, and answers those variables from one FractionDetectionParameters instance. The category
 * half builds a single shared description on first use, registering each variable with its display
 * texts, value type, unit, format and help topic. The report object half resolves an identifier
 * through that shared category, switches on the registered spelling, and reads the matching
 * property. Parameters that can be null report the OFF_VALUE text instead of a number. Several
 * variables also accept a second, alternative identifier that is answered exactly like the main
 * one.
 */
using System;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using ID = Mivotor.Chromeleon.Help.HelpTopicId;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    /// <summary>
    /// Its constructor is private, so the only instance anyone can reach is the one handed out by
    /// NeutralInstance, after its variables have been filled in.
    /// </summary>
    internal class FractionDetectionParameterReportCategory : ReportCategory
    {
        /// <summary>
        /// These strings are the identifiers formulas use; GetValue switches on the same constants,
        /// so a changed value changes both what is registered and what is matched.
        /// </summary>
        public const string ChannelId = "channel",
                            NameId = "name";

        public const string StartSlopeId = "start_slope",
                            StartCurveId = "start_curve",
                            StartTrueTimeId = "start_trueTime",
                            StartThresholdId = "start_threshold";

        /// <summary>
        /// Each Cm6 constant is an alternative spelling of the variable declared next to it
        /// (max_slope for maxSlope, max_truetime for maxTrueTime, and likewise at 33 and 37); it is
        /// registered only as a known identifier, and GetValue handles it through a case label
        /// shared with the main identifier.
        /// </summary>
        public const string MaxSlopeId = "maxSlope";
        public const string Cm6MaxSlopeId = "max_slope";
        public const string MaxTrueTimeId = "maxTrueTime";
        public const string Cm6MaxTrueTimeId = "max_truetime";

        public const string EndSlopeId = "end_slope",
                            EndThresholdId = "end_threshold",
                            EndCurveId = "end_curve",
                            EndTrueTimeId = "end_trueTime";

        public const string ThresholdNoPeakEndId = "thresholdNoPeakEnd";
        public const string Cm6ThresholdNoPeakEndId = "threshold_no_peak_end";
        public const string BaselineDriftId = "baseline_drift";
        public const string BaselineOffsetId = "baseline_offset";
        public const string ThresholdDoNotResolveId = "thresholdNoResolve";
        public const string Cm6ThresholdDoNotResolveId = "thrs_no_resolve";
        public const string DerivStepId = "deriv_step";

        /// <summary>
        /// Null until NeutralInstance is first read, then holds the single category that every
        /// report object returns as its description.
        /// </summary>
        private static FractionDetectionParameterReportCategory s_NeutralInstance = null;

        /// <summary>
        /// The base receives only the category name and help topic; the variables are added
        /// afterwards by CreateVariables, so an instance is incomplete until that call has run.
        /// </summary>
        private FractionDetectionParameterReportCategory() : base(FractionVariableResources.NAME_FRACTIONDETPARAM_CATEGORY, ID.RepVar_FractionDetParam)
        {
        }

        /// <summary>
        /// Registers every variable in a fixed order: identifier, display name, column header,
        /// value type, unit, format, parameter description, help topic. Units are given as formula
        /// text, either a quoted literal such as "min" or an expression that appends "/min" or
        /// "/min²" to chm.signalUnit. A variable that GetValue may answer with the OFF_VALUE text
        /// is declared String, and one it reads without a null check is declared Number.
        /// </summary>
        private void CreateVariables()
        {
            // None of these variables takes arguments, so one shared no-parameter description
            // serves all of them.
            IReportVariableParameterDescription _noParams = ReportVariableParameterDescription.NoParameters;

            this.AddVariableDescription(ChannelId, FractionVariableResources.DETECTIONCHANNEL, FractionVariableResources.DETECTIONCHANNEL_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_channel
            );
            this.AddVariableDescription(NameId, FractionVariableResources.NAME, FractionVariableResources.NAME_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_name
            );
            // Declared String, not Number, because GetValue returns the OFF_VALUE text for this
            // slope when the parameter is null.
            this.AddVariableDescription(StartSlopeId, FractionVariableResources.STARTSLOPE, FractionVariableResources.STARTSLOPE_HEADER,
                ReportValue.ValueType.String, "chm.signalUnit+\"/min\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_startSlope
            );
            this.AddVariableDescription(StartCurveId, FractionVariableResources.STARTCURVE, FractionVariableResources.STARTCURVE_HEADER,
                ReportValue.ValueType.String, "chm.signalUnit + \"/min²\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_startCurve
            );
            // Numeric with format "0.000", so a start time of 2.5 min is shown with three decimals
            // as 2.500.
            this.AddVariableDescription(StartTrueTimeId, FractionVariableResources.STARTTRUETIME, FractionVariableResources.STARTTRUETIME_HEADER,
                ReportValue.ValueType.Number, "\"min\"", "0.000", _noParams,
                ID.RepVar_FractionDetParam_startTrueTime
            );
            this.AddVariableDescription(StartThresholdId, FractionVariableResources.STARTTHRESHOLD, FractionVariableResources.STARTTHRESHOLD_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_startThreshold
            );
            // The alternative spelling is registered just before its main variable; it gets no
            // description of its own here.
            this.AddKnownVariableIdentifier(Cm6MaxSlopeId);
            this.AddVariableDescription(MaxSlopeId, FractionVariableResources.MAXSLOPE, FractionVariableResources.MAXSLOPE_HEADER,
                ReportValue.ValueType.String, "chm.signalUnit+\"/min\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_maxSlope
            );
            this.AddKnownVariableIdentifier(Cm6MaxTrueTimeId);
            this.AddVariableDescription(MaxTrueTimeId, FractionVariableResources.MAXTRUETIME, FractionVariableResources.MAXTRUETIME_HEADER,
                ReportValue.ValueType.Number, "\"min\"", "0.000", _noParams,
                ID.RepVar_FractionDetParam_maxTrueTime
            );
            this.AddVariableDescription(EndSlopeId, FractionVariableResources.ENDSLOPE, FractionVariableResources.ENDSLOPE_HEADER,
                ReportValue.ValueType.String, "chm.signalUnit+\"/min\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_endSlope
            );
            this.AddVariableDescription(EndThresholdId, FractionVariableResources.ENDTHRESHOLD, FractionVariableResources.ENDTHRESHOLD_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_endThreshold
            );
            this.AddVariableDescription(EndCurveId, FractionVariableResources.ENDCURVE, FractionVariableResources.ENDCURVE_HEADER,
                ReportValue.ValueType.String, "chm.signalUnit + \"/min²\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_endCurve
            );
            // Unlike the start and max true times, which use "0.000", the end true time is
            // formatted with Constants.GeneralFormat.
            this.AddVariableDescription(EndTrueTimeId, FractionVariableResources.ENDTRUETIME, FractionVariableResources.ENDTRUETIME_HEADER,
                ReportValue.ValueType.Number, "\"min\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_endTruetime
            );
            this.AddKnownVariableIdentifier(Cm6ThresholdNoPeakEndId);
            this.AddVariableDescription(ThresholdNoPeakEndId, FractionVariableResources.THRESHOLDNOPEAKEND, FractionVariableResources.THRESHOLDNOPEAKEND_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_thresholdNoPeakEnd
            );
            // Drift and offset are numeric with no unit text, formatted to three decimals.
            this.AddVariableDescription(BaselineDriftId, FractionVariableResources.BASELINEDRIFT, FractionVariableResources.BASELINEDRIFT_HEADER,
                ReportValue.ValueType.Number, "\"\"", "0.000", _noParams,
                ID.RepVar_FractionDetParam_baselineDrift
            );
            this.AddVariableDescription(BaselineOffsetId, FractionVariableResources.BASELINEOFFSET, FractionVariableResources.BASELINEOFFSET_HEADER,
                ReportValue.ValueType.Number, "\"\"", "0.000", _noParams,
                ID.RepVar_FractionDetParam_baselineOffset
            );
            this.AddKnownVariableIdentifier(Cm6ThresholdDoNotResolveId);
            this.AddVariableDescription(ThresholdDoNotResolveId, FractionVariableResources.THRESHOLDNORESOLVE, FractionVariableResources.THRESHOLDNORESOLVE_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_FractionDetParam_thrshldNoResolve
            );
            // The derivative step is numeric, in minutes, with three decimals.
            this.AddVariableDescription(DerivStepId, FractionVariableResources.DERIVSTEP, FractionVariableResources.DERIVSTEP_HEADER,
                ReportValue.ValueType.Number, "\"min\"", "0.000", _noParams,
                ID.RepVar_FractionDetParam_derivStep
            );

        }

        /// <summary>
        /// Builds the category and fills its variables on the first read, then keeps returning the
        /// same object. It is typed as the interface, which is why GetValue has to cast it back to
        /// reach GetIdCaseInsensitively.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new FractionDetectionParameterReportCategory();
                    s_NeutralInstance.CreateVariables();
                }

                return s_NeutralInstance;
            }
        }
    }

    /// <summary>
    /// Exposes one set of fraction detection parameters to report formulas; its description is the
    /// shared category above, so the available identifiers are exactly the ones registered there.
    /// </summary>
    public class FractionDetectionParameterReportObject : ReportObjectBase
    {
        /// <summary>
        /// A null argument is accepted here; it is caught on every GetValue call instead.
        /// </summary>
        public FractionDetectionParameterReportObject(FractionDetectionParameters detectionParameters)
        {
            DetectionParameters = detectionParameters;
        }

        private FractionDetectionParameters DetectionParameters { get; set; }

        public override IReportObjectDescription Description
        {
            get
            {
                return FractionDetectionParameterReportCategory.NeutralInstance;
            }
        }

        /// <summary>
        /// The default value of this object is the channel name, read as if the formula had asked
        /// for the name variable with no arguments.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            return this.GetValue(FractionDetectionParameterReportCategory.NameId, ReportVariableArguments.Empty);
        }

        /// <summary>
        /// Checks for missing parameters first, then normalizes the identifier through the
        /// category, then maps it to one property. Any identifier that matches no case falls
        /// through to the unknown-variable error at the end.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // This check runs before the identifier is looked at, so with no parameters even an
            // unknown identifier yields the missing-parameters error, not the unknown-variable
            // error.
            if (DetectionParameters == null)
                return new ReportValue(new FormulaEvaluationException(FractionVariableResources.ERR_NO_DET_PARAMS));

            // If the cast gives null, the request cannot be resolved and a cannot-compute error
            // for this identifier is returned.
            var customReportCategory = FractionDetectionParameterReportCategory.NeutralInstance as FractionDetectionParameterReportCategory;
            if (customReportCategory == null)
                return ReportUtilities.CantComputeError(identifier);

            // The switch compares the spelling returned by the category's GetIdCaseInsensitively,
            // not the raw identifier the formula supplied.
            switch (customReportCategory.GetIdCaseInsensitively(identifier))
            {
                case FractionDetectionParameterReportCategory.ChannelId:
                    return new ReportValue(DetectionParameters.DetectionChannel);
                case FractionDetectionParameterReportCategory.NameId:
                    return new ReportValue(DetectionParameters.ChannelName);
                // Nullable parameter pattern used by every String-typed numeric variable: a null
                // value becomes the OFF_VALUE text, otherwise the unwrapped number is returned.
                case FractionDetectionParameterReportCategory.StartSlopeId:
                    if (DetectionParameters.PeakStartSlope == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakStartSlope.Value);
                case FractionDetectionParameterReportCategory.StartCurveId:
                    if (DetectionParameters.PeakStartCurve == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakStartCurve.Value);
                // True times are read directly with no null check.
                case FractionDetectionParameterReportCategory.StartTrueTimeId:
                    return new ReportValue(DetectionParameters.PeakStartTrueTime);
                case FractionDetectionParameterReportCategory.StartThresholdId:
                    if (DetectionParameters.PeakStartThreshold == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakStartThreshold.Value);
                // Fall through case
                case FractionDetectionParameterReportCategory.MaxSlopeId:
                // Stacked labels share one body, so max_slope and maxSlope return the same value,
                // including the OFF_VALUE text when the slope is null.
                case FractionDetectionParameterReportCategory.Cm6MaxSlopeId:
                    if (DetectionParameters.PeakMaxSlope == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakMaxSlope.Value);
                // Fall through case
                case FractionDetectionParameterReportCategory.MaxTrueTimeId:
                // max_truetime and maxTrueTime both return the max true time.
                case FractionDetectionParameterReportCategory.Cm6MaxTrueTimeId:
                    return new ReportValue(DetectionParameters.PeakMaxTrueTime);
                case FractionDetectionParameterReportCategory.EndSlopeId:
                    if (DetectionParameters.PeakEndSlope == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakEndSlope.Value);
                case FractionDetectionParameterReportCategory.EndThresholdId:
                    if (DetectionParameters.PeakEndThreshold == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakEndThreshold.Value);
                case FractionDetectionParameterReportCategory.EndCurveId:
                    if (DetectionParameters.PeakEndCurve == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.PeakEndCurve.Value);
                case FractionDetectionParameterReportCategory.EndTrueTimeId:
                    return new ReportValue(DetectionParameters.PeakEndTrueTime);
                // Fall through case
                case FractionDetectionParameterReportCategory.ThresholdNoPeakEndId:
                // threshold_no_peak_end and thresholdNoPeakEnd share this body.
                case FractionDetectionParameterReportCategory.Cm6ThresholdNoPeakEndId:
                    if (DetectionParameters.ThresholdNoPeakEnd == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.ThresholdNoPeakEnd.Value);
                // Baseline drift and offset are returned as stored, without a null check.
                case FractionDetectionParameterReportCategory.BaselineDriftId:
                    return new ReportValue(DetectionParameters.BaselineDrift);
                case FractionDetectionParameterReportCategory.BaselineOffsetId:
                    return new ReportValue(DetectionParameters.BaselineOffset);
                // Fall through case
                case FractionDetectionParameterReportCategory.ThresholdDoNotResolveId:
                // thrs_no_resolve and thresholdNoResolve share this body and give the OFF_VALUE
                // text when the threshold is null.
                case FractionDetectionParameterReportCategory.Cm6ThresholdDoNotResolveId:
                    if (DetectionParameters.ThresholdDoNotResolve == null)
                        return new ReportValue(FractionVariableResources.OFF_VALUE);
                    return new ReportValue(DetectionParameters.ThresholdDoNotResolve.Value);
                case FractionDetectionParameterReportCategory.DerivStepId:
                    return new ReportValue(DetectionParameters.DerivStep);
            }

            // Reached only when the identifier matched no registered variable; the error names
            // this category and echoes the identifier.
            return new ReportValue(ReportUtilities.UnknownVariableException(FractionVariableResources.NAME_FRACTIONDETPARAM_CATEGORY, identifier));


        }
    }
}
