/*
 * Describes the variables a report formula can read from one data audit trail event. A private
 * constructor registers name, event type, time, operator and description under fixed ids, each
 * with a display name, header and help topic, and NeutralInstance hands out one lazily built
 * shared instance. Report objects for audit trail events return that instance as their description
 * and resolve identifiers against these ids.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
	public class DataAuditTrailEventReportCategory : ReportCategory
	{
		/// <summary>
		/// Variable ids used both to register the variables here and as the case labels in the
		/// event report object's GetValue switch, so the two sides must change together.
		/// </summary>
		public const string NameId = "name";
		public const string EventTypeId = "eventType";
		public const string TimeId = "time";
		public const string OperatorId = "operator";
		public const string DescriptionId = "description";

		private static DataAuditTrailEventReportCategory s_NeutralInstance;

		private DataAuditTrailEventReportCategory()
			: base(DataAuditTrailVariableResources.NAME_AUDITTRAILEVENT_CATEGORY, HelpTopicId.ReportFormula_AuditTrail_Event_Category)
		{
			AddStringVariableDescription(NameId,
										 DataAuditTrailVariableResources.Name_DisplayName, DataAuditTrailVariableResources.Name_Header,  NoParameters,
										 HelpTopicId.ReportFormula_AuditTrail_Event_Name);

			AddStringVariableDescription(EventTypeId,
										 DataAuditTrailVariableResources.EventType_DisplayName, DataAuditTrailVariableResources.EventType_Header, NoParameters,
										 HelpTopicId.ReportFormula_AuditTrail_Event_EventType);

			// Time is registered as an object of the time category, formatted with
			// Constants.DateTimeFormat, rather than as a plain string.
			AddVariableDescription(TimeId,
								   DataAuditTrailVariableResources.Time_DisplayName, DataAuditTrailVariableResources.Time_Header,
								   TimeReportCategory.NeutralInstance, @"""""", Constants.DateTimeFormat, NoParameters,
								   HelpTopicId.ReportFormula_AuditTrail_Event_Time);

			// Operator is registered as a user data variable, matching the user data report object
			// the event report object returns for it.
			AddUserDataVariableDescription(OperatorId,
										   DataAuditTrailVariableResources.Operator_DisplayName, DataAuditTrailVariableResources.Operator_Header,
										   HelpTopicId.ReportFormula_AuditTrail_Event_Operator);

			AddStringVariableDescription(DescriptionId,
										 DataAuditTrailVariableResources.Description_DisplayName, DataAuditTrailVariableResources.Description_Header, NoParameters,
										 HelpTopicId.ReportFormula_AuditTrail_Event_Description);
		}


		public static IReportObjectDescription NeutralInstance
		{
			get
			{
				if (s_NeutralInstance == null)
				{
					s_NeutralInstance = new DataAuditTrailEventReportCategory();
				}

				return s_NeutralInstance;
			}
		}
	}
}
