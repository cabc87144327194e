/*
 * Describes the report variables for signal-to-noise intermediate results: the number of noise
 * points, the noise interval start and end times, signal, noise, their ratio, and the slope and
 * offset. The private constructor registers each variable with its display text, column header,
 * value type, unit formula, number format and help topic, and none of them takes parameters. Only
 * the static NeutralInstance creates an object, on first access, and returns that same object
 * afterwards.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    internal class SignalToNoiseIntermediateResultsReportCategory : ReportCategory
    {
        #region Constants

        /// <summary>
        /// These are the identifiers under which the constructor registers each variable, so
        /// changing one changes the registered variable name.
        /// </summary>
        public const string NoiseNumPointsId = "num_noise_points";
        public const string NoiseStartTimeId = "noise_start_time";
        public const string NoiseEndTimeId = "noise_end_time";
        public const string NoiseId = "noise";
        public const string SignalId = "signal";
        public const string RatioId = "ratio";
        public const string SlopeId = "slope";
        public const string OffsetId = "offset";

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so the category is reached only through NeutralInstance; the base receives the
        /// category name and help topic.
        /// </summary>
        private SignalToNoiseIntermediateResultsReportCategory()
            : base(PeakVariableResources.CATEGORYNAME_SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS,
                  HelpTopicId.RepVar_SignalToNoiseIntermediateResults)
        {
            // The unit argument is a formula expression. Here \"\" is an empty literal, so the
            // count has no unit, and the format "0" shows it without decimals.
            AddVariableDescription(NoiseNumPointsId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NUM_NOISE_POINTS,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NUM_NOISE_POINTS_HEADER,
                ReportValue.ValueType.Integer, "\"\"", "0",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_num_noise_points);

            // The start and end times carry the literal unit min and are formatted with three
            // decimals.
            AddVariableDescription(NoiseStartTimeId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NOISE_START_TIME,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NOISE_START_TIME_HEADER,
                ReportValue.ValueType.Integer, "\"min\"", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_noise_start_time);

            AddVariableDescription(NoiseEndTimeId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NOISE_END_TIME,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_NOISE_END_TIME_HEADER,
                ReportValue.ValueType.Integer, "\"min\"", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_noise_end_time);

            // Signal, noise, offset and slope take their unit from the formula chm.signalUnit
            // rather than from fixed text.
            AddVariableDescription(SignalId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_SIGNAL,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_SIGNAL_HEADER,
                ReportValue.ValueType.Integer, "chm.signalUnit", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_signal);

            AddVariableDescription(NoiseId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_NOISE,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_NOISE_HEADER,
                ReportValue.ValueType.Integer, "chm.signalUnit", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_noise);

            // The ratio, like the point count, has an empty unit literal.
            AddVariableDescription(RatioId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RATIO,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RATIO_HEADER,
                ReportValue.ValueType.Integer, "\"\"", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_ratio);

            AddVariableDescription(OffsetId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_OFFSET,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_OFFSET_HEADER,
                ReportValue.ValueType.Integer, "chm.signalUnit", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_offset);

            // The slope's unit is built by concatenating the signal unit with the literal "/min".
            AddVariableDescription(SlopeId,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_SLOPE,
                PeakVariableResources.SIGNAL_TO_NOISE_INTERMEDIATE_RESULTS_SLOPE_HEADER,
                ReportValue.ValueType.Integer, "chm.signalUnit+\"/min\"", "0.000",
                NoParameters, HelpTopicId.RepVar_SignalToNoiseIntermediateResults_slope);
        }

        #endregion

        #region Public

        /// <summary>
        /// A description needed for reporting.
        /// </summary>
        private static IReportObjectDescription s_NeutralInstance;
        /// <summary>
        /// Created on first access and cached in s_NeutralInstance, so every later caller gets the
        /// same object.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // A null field means no instance has been created yet.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new SignalToNoiseIntermediateResultsReportCategory();
                }
                return s_NeutralInstance;
            }
        }


        #endregion
    }
}
