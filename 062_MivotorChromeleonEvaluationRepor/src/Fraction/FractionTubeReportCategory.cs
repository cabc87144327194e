/*
 * Builds the variable catalogue for the fraction tube report category and hands it out as one
 * shared instance. The first read of NeutralInstance runs the private constructor, which passes
 * the category name and help topic to ReportCategory, and then runs CreateVariables.
 * CreateVariables registers one known identifier, six scalar variables, and a peak variable. The
 * peak variable's object description is taken from PeakReportCategory's grouped descriptions, so
 * the fraction category depends on how the peak category builds its variables.
 */
using System;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls;
using ValueType = Mivotor.Common.ReportFormula.ReportValue.ValueType;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    /// <summary>
    /// <para>Defines the FractionTube report category.</para>
    /// </summary>
    public class FractionTubeReportCategory : ReportCategory
    {
        /// <summary>
        /// Specifies the id of the 'legacy' "position" variable.
        /// </summary>
        /// <remarks>
        /// The known variable id is listed in case the user needs to support
        /// this case in their evaluation methods.
        /// </remarks>
        public const string Cm6PositionId = ("position");

        /// <summary>
        /// This is the id registered below as a full text variable with a description;
        /// Cm6PositionId is only added as a known identifier through AddKnownVariableIdentifier.
        /// </summary>
        public const string PositionId = "trayPosition";

        /// <summary>
        /// Start and end time are registered as floating-point values with a "min" unit and the
        /// "0.000" format, so they show three decimal places.
        /// </summary>
        public const string StartTimeId = "start_time";
        public const string EndTimeId = "end_time";
        public const string VolumeId = "volume";
        public const string MaxVolumeId = "maxVolume";
        /// <summary>
        /// nPeaks is typed FloatingPoint but formatted "0", so it shows no decimals. Its parameters
        /// come from NPeaksParameters through CreateAutoParameterDescription(1, 1, ...).
        /// </summary>
        public const string NPeaksId = "nPeaks";
        public const string PeakId = "peak";

        //======================================================================
        //                      NEUTRAL INSTANCE
        //======================================================================
        private static FractionTubeReportCategory s_NeutralInstance;

        /// <summary>
        /// Private, so NeutralInstance is the only way to get an object. The constructor adds no
        /// variables; CreateVariables must run afterwards.
        /// </summary>
        private FractionTubeReportCategory()
            : base(FractionVariableResources.NAME_FRACTION_TUBE_CATEGORY,
                HelpTopicId.RepVar_FractionTube)
        {
        }
        //----------------------------------------------------------------------
        private void CreateVariables()
        {
            //------------------------------------------------------------------
            IReportVariableParameterDescription noParams = ReportVariableParameterDescription.NoParameters;
            //------------------------------------------------------------------
            AddKnownVariableIdentifier(Cm6PositionId);

            // Position is registered as Text with the general format, unlike the numeric time and
            // volume variables that follow.
            AddVariableDescription(PositionId,
                FractionVariableResources.POSITION,
                FractionVariableResources.POSITION_HEADER,
                ValueType.Text,
                "\"\"", Constants.GeneralFormat,
                noParams,
                HelpTopicId.RepVar_FractionTube_position);

            //------------------------------------------------------------------
            AddVariableDescription(StartTimeId,
                FractionVariableResources.START_TIME,
                FractionVariableResources.START_TIME_HEADER,
                ValueType.FloatingPoint,
                "\"min\"", "0.000",
                noParams,
                HelpTopicId.RepVar_FractionTube_startTime);
            //------------------------------------------------------------------
            AddVariableDescription(EndTimeId,
                FractionVariableResources.END_TIME,
                FractionVariableResources.END_TIME_HEADER,
                ValueType.FloatingPoint,
                "\"min\"", "0.000",
                noParams,
                HelpTopicId.RepVar_FractionTube_endTime);
            //------------------------------------------------------------------
            AddVariableDescription(VolumeId,
                FractionVariableResources.TUBEVOLUME,
                FractionVariableResources.TUBEVOLUME_HEADER,
                ValueType.FloatingPoint,
                "\"\u03bcL\"", "0.000",
                noParams,
                HelpTopicId.RepVar_FractionTube_volume);
            //------------------------------------------------------------------
            AddVariableDescription(MaxVolumeId,
                FractionVariableResources.MAXVOLUME,
                FractionVariableResources.MAXVOLUME_HEADER,
                ValueType.FloatingPoint,
                "\"\u03bcL\"", "0.000",
                noParams,
                HelpTopicId.RepVar_FractionTube_maxVolume);
            //------------------------------------------------------------------
            AddVariableDescription(NPeaksId,
                FractionVariableResources.NPEAKS,
                FractionVariableResources.NPEAKS_HEADER,
                ValueType.FloatingPoint,
                "\"\"", "0",
                CreateAutoParameterDescription(1, 1, typeof(NPeaksParameters)),
                HelpTopicId.RepVar_FractionTube_nPeaks);
            //------------------------------------------------------------------
            IReportObjectDescription peakObjDescr = null;

            // Searches the peak category's grouped descriptions for the one tied to the
            // RepVar_Peak_Results help topic. Its return object description becomes the object
            // type of this category's peak variable. If nothing matches, peakObjDescr stays null
            // and is passed on as null.
            var groupedVarDescrs = PeakReportCategory.CreateGroupedVariableDescriptions(PeakId);
            foreach (var descr in groupedVarDescrs)
            {
                // HelpTopic is compared as an int, so the enum value is cast.
                if (descr.HelpTopic ==
                    (int)HelpTopicId.RepVar_Peak_Results)
                {
                    peakObjDescr = descr.ReturnObjectDescription;
                    // Stops at the first match, so only one description is taken even if several
                    // share that help topic.
                    break;
                }
            }

            {
                // Built by hand, unlike the auto description used for nPeaks, so that a custom
                // editor control can be set beside the parameter container type.
                ReportVariableParameterDescription peakParamDescr = new ReportVariableParameterDescription(1, 2);
                {
                    peakParamDescr.ParameterContainerType = typeof(PeakParameters);
                    peakParamDescr.EditorControlType = typeof(TubePeakSelectionControl);

                }

                // Unlike the scalar variables, this overload takes an object description, so the
                // peak variable returns an object rather than a plain value.
                AddVariableDescription(PeakId,
                    FractionVariableResources.PEAK,
                    FractionVariableResources.PEAK_HEADER,
                    peakObjDescr,
                    "\"\"", Constants.GeneralFormat,
                    peakParamDescr,
                    HelpTopicId.RepVar_FractionTube_peak);

            }
        }
        //----------------------------------------------------------------------
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The null check means CreateVariables runs only on the first read; every later
                // read returns the same filled instance.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new FractionTubeReportCategory();
                    // The instance is stored in the field before its variables are added, and this
                    // call fills it.
                    s_NeutralInstance.CreateVariables();
                }
                return s_NeutralInstance;
            }
        }
    }
}
