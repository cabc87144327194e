using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup
{
    /// <summary>
    /// A <see cref="IReportObjectDescription"/> describing an unidentified peak group in a report.
    /// 
    /// This class provides a neutral instance - a <see cref="IReportObjectDescription"/> 
    /// that describes the variables of this category independently of concrete objects. 
    /// </summary>
    public class UnidentifiedPeakGroupReportCategory : ReportCategory
    {
        /// <summary>
        /// Id of the C0 value.
        /// </summary>
        public const string C0ValueId = "C0";

        /// <summary>
        /// Id of the C1 value.
        /// </summary>
        public const string C1ValueId = "C1";

        /// <summary>
        /// Id of the C2 value.
        /// </summary>
        public const string C2ValueId = "C2";

        /// <summary>
        /// Id of the C3 value.
        /// </summary>
        public const string C3ValueId = "C3";

        /// <summary>
        /// Id of the calibration type.
        /// </summary>
        public const string CalibrationTypeId = "calibration_type";

        /// <summary>
        /// Id of the channel.
        /// </summary>
        public const string ChannelId = "channel";

        /// <summary>
        /// Id of the comment.
        /// </summary>
        public const string CommentId = "comment";

        /// <summary>
        /// Id of the group.
        /// </summary>
        public const string GroupId = "group";

        /// <summary>
        /// Id of the custom variable.
        /// </summary>
        public const string CustomVarId = "customVar";

        /// <summary>
        /// Id of the evaluation type.
        /// </summary>
        public const string EvaluationTypeId = "evaluation_type";

        /// <summary>
        /// Id of the name.
        /// </summary>
        public const string NameId = "name";

        /// <summary>
        /// Id of the number.
        /// </summary>
        public const string NumberId = "number";

        /// <summary>
        /// Id of the response factor.
        /// </summary>
        public const string ResponseFactorId = "response_factor";

        /// <summary>
        /// Id of the start time.
        /// </summary>
        public const string StartTimeId = "start_time";

        /// <summary>
        /// Id of the end time. 
        /// </summary>
        public const string EndTimeId = "end_time";

        private static UnidentifiedPeakGroupReportCategory s_NeutralInstance;

        /// <summary>
        /// The constructor is private, so NeutralInstance is the only way to get an instance.
        /// </summary>
        private UnidentifiedPeakGroupReportCategory() : base( UnidentifiedPeakGroupVariableResources.NAME_UI_PEAK_GROUP_CATEGORY,
            HelpTopicId.RepVar_UIPeakGroup )
        {
            var noParameter = NoParameters;
            // Display texts for most variables come from the globalized property attributes of
            // these types. The property name strings below must match a property on the type they
            // are paired with.
            var groupInfo = new GlobalizedPropertyAttributeInfo( typeof( Data.UnidentifiedPeakGroup ) );
            var typeInfo = new GlobalizedPropertyAttributeInfo( typeof( Data.Integration ) );
            var calibrationInfo = new GlobalizedPropertyAttributeInfo( typeof( Data.CalibrationType ) );

            // C0 to C3 are described through the ManualC0 to ManualC3 properties of
            // CalibrationType, the same properties the report object reads.
            AddVariableDescription( calibrationInfo, "ManualC0", C0ValueId, ReportValue.ValueType.Number, "\"\"", "0.0000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_C0 );

            AddVariableDescription( calibrationInfo, "ManualC1", C1ValueId, ReportValue.ValueType.Number, "\"\"", "0.0000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_C1 );

            AddVariableDescription( calibrationInfo, "ManualC2", C2ValueId, ReportValue.ValueType.Number, "\"\"", "0.0000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_C2 );

            AddVariableDescription( calibrationInfo, "ManualC3", C3ValueId, ReportValue.ValueType.Number, "\"\"", "0.0000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_C3 );

            AddStringVariableDescription( groupInfo, "CalibrationType", CalibrationTypeId, HelpTopicId.RepVar_UIPeakGroup_calibration_type );

            AddStringVariableDescription( groupInfo, "Channel", ChannelId, HelpTopicId.RepVar_UIPeakGroup_channel );

            AddStringVariableDescription( groupInfo, "Comment", CommentId, HelpTopicId.RepVar_UIPeakGroup_comment );

            AddStringVariableDescription( groupInfo, "Group", GroupId, HelpTopicId.RepVar_UIPeakGroup_group );

            // The evaluation type is described by the "Type" property of Integration. The report
            // object returns Integration.ToString() for it.
            AddStringVariableDescription( typeInfo, "Type", EvaluationTypeId, HelpTopicId.RepVar_UIPeakGroup_integration_type );

            AddStringVariableDescription( groupInfo, "Name", NameId, HelpTopicId.RepVar_UIPeakGroup_name );

            // Number has no matching data property, so its name and header come straight from the
            // resources. It uses format "0" because it is a whole position.
            AddVariableDescription( NumberId, UnidentifiedPeakGroupVariableResources.NUMBER, UnidentifiedPeakGroupVariableResources.NUMBER_HEADER, ReportValue.ValueType.Number, "\"\"", "0", noParameter, HelpTopicId.RepVar_UIPeakGroup_number );

            AddVariableDescription( groupInfo, "Factor", ResponseFactorId, ReportValue.ValueType.Number, "\"\"", "0.0000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_response_factor );

            // The start and end times pass "min" and three decimals, where the other numeric
            // variables pass an empty quoted string and four decimals.
            AddVariableDescription( groupInfo, "StartTime", StartTimeId, ReportValue.ValueType.Number, "\"min\"", "0.000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_start_time );

            AddVariableDescription( groupInfo, "EndTime", EndTimeId, ReportValue.ValueType.Number, "\"min\"", "0.000", noParameter,
                HelpTopicId.RepVar_UIPeakGroup_end_time );

            // customVar is the only variable registered without noParameter. The report object
            // handles it before the zero-argument check.
            AddCustomVarVariable<IUnidentifiedPeakGroup>( CustomVarId, HelpTopicId.RepVar_UIPeakGroup_customVar );
        }

        /// <summary>
        /// The <see cref="IReportObjectDescription"/> neutral to any object.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The instance is built on the first read and then reused for every later read.
                return s_NeutralInstance ?? ( s_NeutralInstance = new UnidentifiedPeakGroupReportCategory() );
            }
        }

        /// <summary>
        /// Gets the <see cref="IReportObjectDescription"/> for the given custom fields.
        /// </summary>
        /// <param name="customFields">The custom fields.</param>
        /// <returns>The neutral instance.</returns>
        public static IReportObjectDescription GetInstance( ICustomFieldCollection customFields )
        {
            // customFields is not used. Every caller gets the same neutral instance.
            return NeutralInstance;
        }
    }
}
