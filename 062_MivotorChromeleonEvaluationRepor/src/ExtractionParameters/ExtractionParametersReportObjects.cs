using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters
{
    /// <summary>
    /// The report category containing the report variables for IMSSignalExtractionParameters.
    /// </summary>
    public class MsSignalReportCategory : ReportCategory
    {
        /// <summary>
        /// Constant containing the id for the auto filter variable.
        /// </summary>
        public const string AutoFilterId = "autoFilter";
        /// <summary>
        /// Constant containing the id for the start time variable.
        /// </summary>
        public const string StartTimeId = "startTime";
        /// <summary>
        /// Constant containing the id for the end time variable.
        /// </summary>
        public const string EndTimeId = "endTime";
        /// <summary>
        /// Constant containing the id for the mass range variable.
        /// </summary>
        public const string MassRangesId = "massRanges";
        /// <summary>
        /// Constant containing the id for the trace type variable.
        /// </summary>
        public const string TraceTypeId = "traceType";
        /// <summary>
        /// Constant containing the id for the smoothing algorithm variable.
        /// </summary>
        public const string SmoothingAlgorithmId = "smoothingAlgorithm";
        /// <summary>
        /// Constant containing the id for the number of smoothing points varialbe.
        /// </summary>
        public const string NumberOfSmoothingPointsId = "nSmoothingPoints";
        /// <summary>
        /// Constant containing the id for the evaluation type.
        /// </summary>
        public const string EvaluationTypeId = "evaluationType";

        private static MsSignalReportCategory s_NeutralInstance;

        private MsSignalReportCategory()
            : base(ExtractionParametersResources.Name_MsSigExtractionParamsReportCategory,
              HelpTopicId.RepVar_MsSigExtractionParams)
        {
        }

        /// <summary>
        /// Gets a neutral instance of this ReportCategory.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The instance is created lazily and its variables are filled right after
                // construction; the check and assignment are not synchronized.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new MsSignalReportCategory();
                    s_NeutralInstance.CreateVariables();
                }

                return s_NeutralInstance;
            }
        }

        private void CreateVariables()
        {
            var noParameters = ReportVariableParameterDescription.NoParameters;
            // Each variable is registered with its id, display and short name, value type, unit
            // text, number format and help topic. The ids must match the constants dispatched in
            // MsSignalReportObject.GetValue.
            AddVariableDescription(AutoFilterId, ExtractionParametersResources.AutoFilter_DisplayName,
                ExtractionParametersResources.AutoFilter_ShortName, ReportValue.ValueType.String, "\"\"",
                Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_MsSigExtractionParams_autoFilter);
            // Start and end times are numbers shown in minutes with two decimals.
            AddVariableDescription(StartTimeId, ExtractionParametersResources.StartTime_DisplayName,
                ExtractionParametersResources.StartTime_ShortName, ReportValue.ValueType.Number,
                "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_MsSigExtractionParams_startTime);
            AddVariableDescription(EndTimeId, ExtractionParametersResources.EndTime_DisplayName,
                ExtractionParametersResources.EndTime_ShortName, ReportValue.ValueType.Number,
                "\"min\"", "0.00", noParameters, HelpTopicId.RepVar_MsSigExtractionParams_endTime);
            AddVariableDescription(MassRangesId, ExtractionParametersResources.MassRanges_DisplayName,
                ExtractionParametersResources.MassRanges_ShortName, ReportValue.ValueType.String, "\"m/z\"",
                Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_MsSigExtractionParams_massRanges);
            AddVariableDescription(TraceTypeId, ExtractionParametersResources.TraceType_DisplayName,
                ExtractionParametersResources.TraceType_ShortName, ReportValue.ValueType.String, "\"\"",
                Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_MsSigExtractionParams_traceType);
            AddVariableDescription(SmoothingAlgorithmId, ExtractionParametersResources.SmoothingAlgorithm_DisplayName,
                ExtractionParametersResources.SmoothingAlgorithm_ShortName, ReportValue.ValueType.String, "\"\"",
                Constants.GeneralFormat, noParameters, HelpTopicId.RepVar_MsSigExtractionParams_smoothingAlgorithm);
            // The point count is a number with no unit and no decimals.
            AddVariableDescription(NumberOfSmoothingPointsId,
                ExtractionParametersResources.NumberOfSmoothingPoints_DisplayName,
                ExtractionParametersResources.NumberOfSmoothingPoints_ShortName, ReportValue.ValueType.Number, "\"\"",
                "0", noParameters, HelpTopicId.RepVar_MsSigExtractionParams_nSmoothingPoints);
            AddStringVariableDescription(EvaluationTypeId, ExtractionParametersResources.EvaluationType_DisplayName,
                ExtractionParametersResources.EvaluationType_ShortName,
                HelpTopicId.RepVar_MsSigExtractionParams_evaluationType);
        }
    }

    /// <summary>
    /// The report object representing the report variables for IMSSignalExtractionParameters.
    /// </summary>
    public class MsSignalReportObject : ReportObjectBase
    {
        /// <summary>
        /// The channel and injection are stored as given; either may be null, and each report value
        /// checks for that where it needs them.
        /// </summary>
        private readonly IChannel m_Channel;
        private readonly IInjection m_Injection;

        /// <summary>
        /// Initializes a new instance of the MsSignalReportObject class.
        /// </summary>
        /// <param name="channel">
        /// The channel of which the extraction parameters are used  for the report variables of this report object.
        /// </param>
        /// <param name="injection">
        /// The injection in which this channel is located.
        /// </param>
        public MsSignalReportObject(IChannel channel, IInjection injection)
        {
            m_Channel = channel;
            m_Injection = injection;
        }

        /// <summary>
        /// Gets the channel of which the extraction parameters are used  for the report variables of this report object.
        /// </summary>
        public IChannel Channel
        {
            get { return m_Channel; }
        }

        /// <summary>
        /// Gets the injection in which this channel is located.
        /// </summary>
        public IInjection Injection
        {
            get { return m_Injection; }
        }

        /// <summary>
        /// Returns the report category for this object.
        /// Please note that the returned category contains the value descriptions. No value is returned.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return MsSignalReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Gets the value which is represented by the given identifier in the given value description.
        /// </summary>
        /// <param name="identifier">The internal identifier representing the value.</param>
        /// <param name="arguments">Arguments for the report variable.</param>
        /// <returns>The value which is represented the the given identifier.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // These two checks run before the identifier is resolved, so every variable, including
            // an unknown one, reports the missing channel or missing parameters first. The Create
            // methods below rely on both being non-null.
            if (Channel == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoChannel);
            }

            if (Channel.MSSignalExtractionParameters == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            // The cast holds because NeutralInstance always creates an MsSignalReportCategory.
            var category = (MsSignalReportCategory)MsSignalReportCategory.NeutralInstance;
            // Identifiers are matched without regard to case and mapped back to the declared
            // constant, so the cases compare against the constants exactly.
            switch (category.GetIdCaseInsensitively(identifier))
            {
                case MsSignalReportCategory.AutoFilterId:
                    return CreateAutoFilterreportValue();
                case MsSignalReportCategory.StartTimeId:
                    return CreateStartTimeReportValue();
                case MsSignalReportCategory.EndTimeId:
                    return CreateEndTimeReportValue();
                case MsSignalReportCategory.MassRangesId:
                    return CreateMassRangesReportvalue();
                case MsSignalReportCategory.NumberOfSmoothingPointsId:
                    return CreateNumberOfSmoothingPointsReportValue();
                case MsSignalReportCategory.SmoothingAlgorithmId:
                    return CreateSmoothingAlgorithmReportValue();
                case MsSignalReportCategory.TraceTypeId:
                    return CreateTraceTypeReportValue();
                case MsSignalReportCategory.EvaluationTypeId:
                    return CreateEvaluationTypeReportValue();
                // An identifier matching none of the declared variables is reported as unknown
                // under this category's name.
                default:
                    return UnknownVariableError(ExtractionParametersResources.Name_MsSigExtractionParamsReportCategory,
                        identifier);
            }
        }

        /// <summary>
        /// A null filter is an error, but an empty string is passed through as the value.
        /// </summary>
        private ReportValue CreateAutoFilterreportValue()
        {
            if (Channel.MSSignalExtractionParameters.AutoFilter == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoAutoFilter);
            }

            // The filter string is reported as it stands, without parsing.
            return new ReportValue(Channel.MSSignalExtractionParameters.AutoFilter);
        }

        private ReportValue CreateStartTimeReportValue()
        {
            double? extractionParametersStartTime = Channel.MSSignalExtractionParameters.StartTime;
            if (extractionParametersStartTime != null)
            {
                return new ReportValue(Channel.MSSignalExtractionParameters.StartTime.Value);
            }
            // Fallback when the extraction parameters leave the start open: the start time
            // recorded in the header of the first raw MS item. Only the first raw item is
            // consulted, even if an injection holds several.
            if (this.Injection != null && this.Injection.MSRawItems.Count > 0)
            {
                IMSRawItem msrawItem = this.Injection.MSRawItems[0];
                if (msrawItem != null)
                {
                    // FileHeader is dereferenced without a null check here, unlike in the mass
                    // range precision lookup.
                    return new ReportValue(msrawItem.FileHeader.StartTime);
                }
            }

            return ReportUtilities.Error(ExtractionParametersResources.ERR_NoStartTime);
        }

        private ReportValue CreateEndTimeReportValue()
        {
            double? extractionParametersEndTime = Channel.MSSignalExtractionParameters.EndTime;
            if (extractionParametersEndTime != null)
            {
                return new ReportValue(Channel.MSSignalExtractionParameters.EndTime.Value);
            }
            // Same fallback as for the start time: the end time comes from the first raw MS item's
            // header when the parameters leave it open.
            if (this.Injection != null && this.Injection.MSRawItems.Count > 0)
            {
                IMSRawItem msrawItem = this.Injection.MSRawItems[0];
                if (msrawItem != null)
                {
                    return new ReportValue(msrawItem.FileHeader.EndTime);
                }
            }

            return ReportUtilities.Error(ExtractionParametersResources.ERR_NoEndTime);
        }

        private ReportValue CreateMassRangesReportvalue()
        {
            // Default of two decimals applies when there is no injection or no raw MS item. With
            // raw items, the processing method's precision wins; only without one is the first
            // auto filter of the first raw item's header used, and if that header lists no filters
            // the default stays.
            int massPrecision = 2;
            if (this.Injection != null && this.Injection.MSRawItems.Count > 0)
            {
                IProcessingMethod pm = this.Injection.TryGetProcessingMethod();
                if (pm != null)
                {
                    massPrecision = pm.GetMassPrecision();
                }
                else
                {
                    if (this.Injection.MSRawItems[0].FileHeader != null &&
                        this.Injection.MSRawItems[0].FileHeader.AutoFilters != null &&
                        this.Injection.MSRawItems[0].FileHeader.AutoFilters.Count > 0)
                    {
                        massPrecision = Mivotor.Chromeleon.Data.Utilities.ProcessingMethodExtensions.GetMassPrecision(this.Injection.MSRawItems[0].FileHeader.AutoFilters[0]);
                    }
                }
            }

            var massRangeHelper = new MassRangeHelper(massPrecision);
            string localizedMassranges;
            // For a mass range trace the ranges come straight from the extraction parameters.
            // Every other trace type parses product mass ranges out of the auto filter string
            // instead, so a blank or unparsable filter reports "no mass ranges" even when
            // MassRanges is filled.
            if (Channel.MSSignalExtractionParameters.TraceType == MSTraceType.MultiMass)
            {
                if (Channel.MSSignalExtractionParameters.MassRanges == null ||
                    !Channel.MSSignalExtractionParameters.MassRanges.Any())
                {
                    return ReportUtilities.Error(ExtractionParametersResources.Err_NoMassRanges);
                }

                localizedMassranges = massRangeHelper.ToLocalizedString(Channel.MSSignalExtractionParameters.MassRanges);
            }
            else
            {
                string autoFilter = Channel.MSSignalExtractionParameters.AutoFilter;
                IEnumerable<IMsMassRange> massRanges;
                // The emptiness check comes first, so the parser is never handed a blank filter.
                if (string.IsNullOrWhiteSpace(autoFilter) || !autoFilter.TryGetProductMassRanges(out massRanges))
                {
                    return ReportUtilities.Error(ExtractionParametersResources.Err_NoMassRanges);
                }

                localizedMassranges = massRangeHelper.ToLocalizedString(massRanges);
            }
            
            return new ReportValue(localizedMassranges);
        }

        private ReportValue CreateNumberOfSmoothingPointsReportValue()
        {
            // A smoothing point count is only meaningful when smoothing is applied, so both a
            // missing parameter set and the no-smoothing algorithm report an error.
            if (Channel.SmoothingParameters == null || Channel.SmoothingParameters.SmoothingAlgorithm == SmoothingAlgorithm.NoSmoothing)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSmoothing);
            }

            return new ReportValue(Channel.SmoothingParameters.SmoothingPoints);
        }
        
        private ReportValue CreateSmoothingAlgorithmReportValue()
        {
            // Unlike the point count, missing smoothing parameters are not an error here; the
            // algorithm variable then reads as the "no smoothing" text.
            if (Channel.SmoothingParameters == null)
            {
                return new ReportValue(ExtractionParametersResources.NoSmoothing_EvaluationResult);
            }

            return new ReportValue(Channel.SmoothingParameters.SmoothingAlgorithm.ToLocalizedString());
        }

        private ReportValue CreateTraceTypeReportValue()
        {
            string value;
            switch (Channel.MSSignalExtractionParameters.TraceType)
            {
                case MSTraceType.BasePeak:
                    value = ExtractionParametersResources.EnumValue_BasePeak;
                    break;
                case MSTraceType.Fragment:
                    value = ExtractionParametersResources.EnumValue_Fragment;
                    break;
                case MSTraceType.MultiMass:
                    value = ExtractionParametersResources.EnumValue_MassRange;
                    break;
                case MSTraceType.TotalIon:
                    value = ExtractionParametersResources.EnumValue_TIC;
                    break;
                // Any trace type added to the enumeration without a case here is reported as an
                // unknown trace type rather than failing.
                default:
                    return ReportUtilities.Error(ExtractionParametersResources.ERR_UnknownTraceType);
            }

            return new ReportValue(value);
        }

        private ReportValue CreateEvaluationTypeReportValue()
        {
            // The evaluation type can only be determined in context of a component.
            if (Channel.ComponentCopiedId != null && Channel.TraceId != null)
            {
                // Search the component in the processing method to which this channel belongs.
                var componentsWithMatchingCopiedId = this.Injection.ProcessingMethod.Components.Where(c =>
                    c.CopiedId.Equals(this.Channel.ComponentCopiedId));
                // Only the first component with the matching copied id is used; further matches
                // are ignored. An empty or unmatched list yields null and falls through to the
                // cant-compute error.
                var component = componentsWithMatchingCopiedId.FirstOrDefault();

                if (component != null)
                {
                    // The evaluation type can be either 'Quantitation Peak', 'Confirming Peak X' or 'Unknown Peak'.
                    // 'Unknown Peak' means that the channel does not belong to the given component.
                    // If the channel belongs to a component, either the quantitation peak or one confirming peaks must
                    // match the channel.

                    if (component.MassTraceExtractionSettings.QuanPeak != null)
                    {
                        Guid quantitationPeakTraceId = component.MassTraceExtractionSettings.QuanPeak.Id;
                        bool matchesQuantitationPeak = quantitationPeakTraceId == Channel.TraceId;
                        if (matchesQuantitationPeak)
                        {
                            return new ReportValue(ExtractionParametersResources.EvaluationType_QuantitationPeak);
                        }
                    }

                    // The cast cannot fail here because the enclosing condition already required
                    // TraceId to be non-null. A trace found among the confirming peaks yields its
                    // number, which fills the placeholder of the localized text.
                    int? confirmingPeakNumber = MsHelper.TryGetTraceNumberByTraceId(component.MassTraceExtractionSettings,
                        (Guid) Channel.TraceId);
                    if (confirmingPeakNumber.HasValue)
                    {
                        return new ReportValue(String.Format(ExtractionParametersResources.EvaluationType_ConfirmingPeak,
                            confirmingPeakNumber.Value));
                    }
                }
            }

            // We might land here if the evaluation.type variable is used within an instrument method item formula. We
            // can't compute a value for this in such context, so it is reported as CantCompute.
            return ReportUtilities.CantComputeError(MsSignalReportCategory.EvaluationTypeId);
        }
    }
}
