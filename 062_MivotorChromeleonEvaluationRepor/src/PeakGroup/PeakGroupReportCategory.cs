/*
 * Describes the report variables a peak group offers: each variable's id, name and description,
 * value type, unit, format, parameters and help topic. The private constructor registers all of
 * them once. Names and descriptions come either from resource strings or from the globalized
 * attributes of properties on PeakGroup, Integration and CalibrationType. Text variables go
 * through AddStringVariableDescription, and the custom-variable entry is bound to IPeakGroup.
 * Callers reach the single instance through NeutralInstance or GetInstance, and the public Id
 * constants are the keys the variables are registered under.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;
using static Mivotor.Common.ReportFormula.ReportValue;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.PeakGroup
{
	/// <summary>
	/// Peak Group report category
	/// </summary>
	public class PeakGroupReportCategory : ReportCategory
	{
		/// <summary>
		/// Amount
		/// </summary>
		public const string AmountId = "amount";

		/// <summary>
		/// C0
		/// </summary>
		public const string C0ValueId = "C0";

		/// <summary>
		/// C1
		/// </summary>
		public const string C1ValueId = "C1";

		/// <summary>
		/// C2
		/// </summary>
		public const string C2ValueId = "C2";

		/// <summary>
		/// C3
		/// </summary>
		public const string C3ValueId = "C3";

		/// <summary>
		/// Calibration Type
		/// </summary>
		public const string CalibrationTypeId = "calibration_type";

		/// <summary>
		/// Channel
		/// </summary>
		public const string ChannelId = "channel";

		/// <summary>
		/// Comment
		/// </summary>
		public const string CommentId = "comment";

		/// <summary>
		/// Group
		/// </summary>
		public const string GroupId = "group";

        /// <summary>
        /// CustomVar
        /// </summary>
        public const string CustomVarId = "customVar";

		/// <summary>
		/// Evaluation Type
		/// </summary>
		public const string EvaluationTypeId = "evaluation_type";

		/// <summary>
		/// Name
		/// </summary>
		public const string NameId = "name";

		/// <summary>
		/// Number
		/// </summary>
		public const string NumberId = "number";

		/// <summary>
		/// Response Factor
		/// </summary>
		public const string ResponseFactorId = "response_factor";

		/// <summary>
		/// Start time
		/// </summary>
		public const string StartTimeId = "start_time";

		/// <summary>
		/// End Time
		/// </summary>
		public const string EndTimeId = "end_time";

        /// <summary>
        /// Group Type
        /// </summary>
        public const string GroupTypeId = "group_type";

        /// <summary>
        /// Group Evaluation
        /// </summary>
        public const string GroupEvaluationId = "group_evaluation";

        /// <summary>
        /// IncludeIdentifiedPeaks
        /// </summary>
        public const string IncludeIdentifiedPeaksId = "include_identified_peaks";

        /// <summary>
        /// StandardMethod
        /// </summary>
        public const string StandardMethodId = "standard_method";

		/// <summary>
		/// Holds the single instance; it stays null until NeutralInstance is first read.
		/// </summary>
		private static PeakGroupReportCategory s_NeutralInstance;

		////////////////////////////////////////////////////////////////////////
		private PeakGroupReportCategory() : base(PeakGroupVariableResources.NAME_PEAK_GROUP_CATEGORY,
                                                 HelpTopicIdFactory.ReportCategory.PeakGroup.TopicId)
		{
            // Shared description for variables that take no arguments, reused by every numeric
            // variable except Amount.
            IReportVariableParameterDescription noparam = NoParameters;

            // Attribute readers for three types; each property-based registration below takes its
            // display text from the named property on one of them.
            GlobalizedPropertyAttributeInfo descInfoipeakGroup = new GlobalizedPropertyAttributeInfo(typeof(Mivotor.Chromeleon.Data.PeakGroup));
            GlobalizedPropertyAttributeInfo descInfoIntegration = new GlobalizedPropertyAttributeInfo(typeof(Integration));
            GlobalizedPropertyAttributeInfo descInfoCalibrationType = new GlobalizedPropertyAttributeInfo(typeof(CalibrationType));

            // Amount is the only variable here with parameters; its name and header come from
            // ComponentVariableResources rather than the peak group resources.
            ReportVariableParameterDescription AmountParam = AmountParameters.CreateDescription();

            // The unit argument here is the text component.amount_unit, not a quoted literal like
            // the other numeric variables.
            AddVariableDescription(AmountId, ComponentVariableResources.AMOUNT, ComponentVariableResources.AMOUNT_HEADER,
                ValueType.Double, "component.amount_unit", "0.0000", AmountParam, HelpTopicIdFactory.ReportCategory.PeakGroup.Amount.TopicId);

            // C0 to C3 describe themselves through the ManualC0 to ManualC3 properties of
            // CalibrationType rather than of the peak group, with four decimals and no unit.
            AddVariableDescription(descInfoCalibrationType, "ManualC0", C0ValueId, ValueType.Double, "\"\"", "0.0000", noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.C0.TopicId);
            AddVariableDescription(descInfoCalibrationType, "ManualC1", C1ValueId, ValueType.Double, "\"\"", "0.0000", noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.C1.TopicId);
            AddVariableDescription(descInfoCalibrationType, "ManualC2", C2ValueId, ValueType.Double, "\"\"", "0.0000", noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.C2.TopicId);
            AddVariableDescription(descInfoCalibrationType, "ManualC3", C3ValueId, ValueType.Double, "\"\"", "0.0000", noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.C3.TopicId);

			// Text variables need only the attribute source, property name, id and help topic;
			// calibration type here reads the peak group's own property.
			AddStringVariableDescription(descInfoipeakGroup, "CalibrationType", CalibrationTypeId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.CalibrationType.TopicId);
			AddStringVariableDescription(descInfoipeakGroup, "Channel", ChannelId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.Channel.TopicId);
			AddStringVariableDescription(descInfoipeakGroup, "Comment", CommentId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.Comment.TopicId);
			// The group variable is described by the ReferencedPeakGroups property, so the id and
			// the property name differ.
			AddStringVariableDescription(descInfoipeakGroup, "ReferencedPeakGroups", GroupId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.Group.TopicId);
			// Evaluation type is the one text variable described by Integration's Type property
			// instead of the peak group type.
			AddStringVariableDescription(descInfoIntegration, "Type", EvaluationTypeId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.EvaluationType.TopicId);
			AddStringVariableDescription(descInfoipeakGroup, "Name", NameId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.Name.TopicId);

            // Number takes its name and header from resource strings, not property attributes;
            // format "0" shows it without decimals although it is typed as double.
            AddVariableDescription(NumberId, PeakGroupVariableResources.NUMBER,
                PeakGroupVariableResources.NUMBER_HEADER,
                ValueType.Double, "\"\"", "0",
                noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.Number.TopicId);
			AddVariableDescription(descInfoipeakGroup, "Factor", ResponseFactorId, ValueType.Double, "\"\"", "0.0000", noparam,
                HelpTopicIdFactory.ReportCategory.PeakGroup.ResponseFactor.TopicId);
			// Start and end times carry the unit min and three decimals, one fewer than the factor
			// and the coefficients.
			AddVariableDescription(descInfoipeakGroup, "StartTime", StartTimeId,
				ValueType.Double, "\"min\"", "0.000",
				noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.StartTime.TopicId);
			AddVariableDescription(descInfoipeakGroup, "EndTime", EndTimeId,
				ValueType.Double, "\"min\"", "0.000",
				noparam, HelpTopicIdFactory.ReportCategory.PeakGroup.EndTime.TopicId);

            AddStringVariableDescription(descInfoipeakGroup, "GroupType", GroupTypeId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.GroupType.TopicId);
			AddStringVariableDescription(descInfoipeakGroup, "GroupEvaluation", GroupEvaluationId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.GroupEvaluation.TopicId);
            AddStringVariableDescription(descInfoipeakGroup, "IncludeIdentifiedPeaks", IncludeIdentifiedPeaksId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.IncludeIdentifiedPeaks.TopicId);
            AddStringVariableDescription(descInfoipeakGroup, "StandardMethod", StandardMethodId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.StandardMethod.TopicId);

            // Registered generically over the IPeakGroup interface rather than through an
            // attribute reader like the entries above.
            AddCustomVarVariable<Mivotor.Chromeleon.Data.IPeakGroup>(CustomVarId,
                HelpTopicIdFactory.ReportCategory.PeakGroup.CustomVar.TopicId);
		}

		////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static IReportObjectDescription NeutralInstance
		{
			get
			{
				// The constructor runs on the first read, and every later read returns the same
				// object.
				if (s_NeutralInstance == null)
				{
					s_NeutralInstance = new PeakGroupReportCategory();
				}

				return s_NeutralInstance;
			}
		}

        /// <summary>
        /// Returns the same shared instance whatever custom field collection is passed, so all
        /// callers see one set of variable descriptions.
        /// </summary>
        public static IReportObjectDescription GetInstance(ICustomFieldCollection customFields)
        {
            return NeutralInstance;
        }
	}
}
