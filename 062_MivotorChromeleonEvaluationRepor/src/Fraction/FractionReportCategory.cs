/*
 * Describes the variables report formulas can read for a collected fraction, such as its number,
 * times, tubes, volume, detection channel and peaks. Like the detection-parameter category, it is
 * built once on first access and shared. Some variables return objects rather than plain values:
 * tube uses the fraction tube category's description, channel uses the detection-parameter
 * category's description, and peak uses the peak-results description taken from the peak category.
 * A formula can therefore go on to read those objects' variables. Variables that take arguments
 * name a parameter container type and, mostly, an editor control.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using ID = Mivotor.Chromeleon.Help.HelpTopicId;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    public class FractionReportCategory : ReportCategory
    {
        /// <summary>
        /// TubeListId has the value "tubePositions", while the alternative Cm6TubeListId has the
        /// value "tubeList".
        /// </summary>
        public const string NumberId = "number", 
                            StartTimeId = "start_time",
                            EndTimeId = "end_time",
                            NTubesId = "nTubes",
                            TubeId = "tube",
                            Cm6TubeListId = "tubeList",
                            TubeListId = "tubePositions",
                            VolumeId = "volume",
                            ChannelId = "channel",
                            NPeaksId = "nPeaks",
                            PeakId = "peak",
                            TubePositionRangeId = "tubePositionRange";

        /// <summary>
        /// Null until NeutralInstance is first read, then the single shared fraction category.
        /// </summary>
        private static FractionReportCategory s_NeutralInstance = null;

        private FractionReportCategory() : base(FractionVariableResources.NAME_FRACTION_CATEGORY, ID.RepVar_Fraction)
        {
        }

        /// <summary>
        /// Registers every fraction variable. Reading the other categories' NeutralInstance
        /// properties here also builds those categories the first time this method runs.
        /// </summary>
        private void CreateVariables()
        {
            IReportVariableParameterDescription _noParams = ReportVariableParameterDescription.NoParameters;

            this.AddVariableDescription(NumberId, FractionVariableResources.NUMBER, FractionVariableResources.NUMBER_HEADER,
                ReportValue.ValueType.Number, "\"\"", "0", _noParams,
                ID.RepVar_Fraction_number
            );
            this.AddVariableDescription(StartTimeId, FractionVariableResources.START_TIME, FractionVariableResources.START_TIME_HEADER,
                ReportValue.ValueType.Number, "\"min\"", "0.000", _noParams,
                ID.RepVar_Fraction_startTime
            );
            this.AddVariableDescription(EndTimeId, FractionVariableResources.END_TIME, FractionVariableResources.END_TIME_HEADER,
                ReportValue.ValueType.Number, "\"min\"", "0.000", _noParams,
                ID.RepVar_Fraction_endTime
            );
            this.AddVariableDescription(NTubesId, FractionVariableResources.NTUBES, FractionVariableResources.NTUBES_HEADER,
                ReportValue.ValueType.Number, "\"\"", "0", _noParams,
                ID.RepVar_Fraction_nTubes
            );
            // The tube variable's arguments are described by TubeParameters and edited with
            // TubeSelectionControl; it is built with counts (1, 1), where channel uses (0, 1) and
            // peak uses (1, 2).
            ReportVariableParameterDescription tubeParameter = new ReportVariableParameterDescription(1, 1);
            tubeParameter.ParameterContainerType = typeof(TubeParameters);
            tubeParameter.EditorControlType = typeof(TubeSelectionControl);

            // Passes an object description in place of a value type, so a tube result is itself an
            // object whose variables come from the fraction tube category.
            this.AddVariableDescription(TubeId, FractionVariableResources.TUBE, FractionVariableResources.TUBE_HEADER, FractionTubeReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, tubeParameter,
                ID.RepVar_Fraction_tube
            );
            // The alternative identifier "tubeList" is registered as known next to the
            // tubePositions variable.
            this.AddKnownVariableIdentifier(Cm6TubeListId);
            ReportVariableParameterDescription tubeListParameter = new ReportVariableParameterDescription(1, 1);
            tubeListParameter.ParameterContainerType = typeof(TubeListParameters);
            tubeListParameter.EditorControlType = typeof(TubeListSettingsControl);

            this.AddVariableDescription(TubeListId, FractionVariableResources.TUBELIST, FractionVariableResources.TUBELIST_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, tubeListParameter,
                ID.RepVar_Fraction_tubeList
            );
            // Volume is numeric in μL with two decimals, so 12.5 is shown as 12.50.
            this.AddVariableDescription(VolumeId, FractionVariableResources.VOLUME, FractionVariableResources.VOLUME_HEADER,
                ReportValue.ValueType.Number, "\"μL\"", "0.00", _noParams,
                ID.RepVar_Fraction_volume
            );
            ReportVariableParameterDescription channelParameter = new ReportVariableParameterDescription(0, 1);
            channelParameter.ParameterContainerType = typeof(ChannelParameters);
            channelParameter.EditorControlType = typeof(ChannelSelectionControl);

            // The channel result is described by the detection-parameter category, so a formula
            // can go on to read that channel's slopes, thresholds and times.
            this.AddVariableDescription(ChannelId, FractionVariableResources.CHANNEL, FractionVariableResources.CHANNEL_HEADER, FractionDetectionParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, channelParameter,
                ID.RepVar_Fraction_channel
            );
            // nPeaks builds its parameter description from NPeaksParameters through
            // CreateAutoParameterDescription, and no editor control is set here, unlike tube, tube
            // list, channel and peak.
            this.AddVariableDescription(NPeaksId, FractionVariableResources.NPEAKS, FractionVariableResources.NPEAKS_HEADER,
                ReportValue.ValueType.Number, "\"\"", "0", ReportCategory.CreateAutoParameterDescription(1, 1, typeof(NPeaksParameters)),
                ID.RepVar_Fraction_nPeaks
            );

            // Searches the grouped peak variable descriptions for the one whose help topic is peak
            // results and borrows its return object description. The loop stops at the first
            // match; if none matches, null is passed on as the peak variable's object description.
            IReportObjectDescription peakReportObjectDesc = null;
            IEnumerable<IReportVariableDescription> peakVariablesDescription = PeakReportCategory.CreateGroupedVariableDescriptions(PeakId);
            foreach (var variableDescription in peakVariablesDescription)
            {
                if (variableDescription.HelpTopic == (int)ID.RepVar_Peak_Results)
                {
                    peakReportObjectDesc = variableDescription.ReturnObjectDescription;
                    break;
                }
            }

            // The peak variable's arguments are described by PeakParameters and edited with
            // PeakSelectionControl.
            ReportVariableParameterDescription peakParameter = new ReportVariableParameterDescription(1, 2);
            peakParameter.ParameterContainerType = typeof(PeakParameters);
            peakParameter.EditorControlType = typeof(PeakSelectionControl);

            this.AddVariableDescription(PeakId, FractionVariableResources.PEAK, FractionVariableResources.PEAK_HEADER, peakReportObjectDesc,
                "\"\"", Constants.GeneralFormat, peakParameter,                
                ID.RepVar_Fraction_peak
            );
            this.AddVariableDescription(TubePositionRangeId, FractionVariableResources.TUBEPOSITIONRANGE, FractionVariableResources.TUBEPOSITIONRANGE_HEADER,
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, _noParams,
                ID.RepVar_Fraction_tubePositionRange
            );

        }

        /// <summary>
        /// Builds and fills the category on the first read and returns the same object afterwards.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new FractionReportCategory();
                    s_NeutralInstance.CreateVariables();
                }

                return s_NeutralInstance;
            }
        }
    }
}
