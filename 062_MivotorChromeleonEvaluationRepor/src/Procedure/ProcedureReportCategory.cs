/*
 * Defines the procedure report category, which publishes five string variables: name, description,
 * type, state and execution instrument. Each is registered under its identifier constant with a
 * help topic, and callers reach one shared instance through NeutralInstance.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure
{
	public class ProcedureReportCategory : ReportCategory
	{
		/// <summary>
		/// Identifiers under which the variables are registered in the constructor.
		/// </summary>
		public const string NameId = "name";
		public const string DescriptionId = "description";
		public const string TypeId = "type";
		public const string StateId = "state";
		public const string ExecutionInstrumentId = "execution_instrument";

		private static ProcedureReportCategory s_NeutralInstance;

		private ProcedureReportCategory()
			: base(ProcedureVariableResources.NAME_PROCEDURE_CATEGORY, HelpTopicId.RepVar_eWorkflow)
		{
			_ = ReportVariableParameterDescription.NoParameters;
			// Display texts for the first four variables come from the globalized property
			// attributes of DataItem and Procedure; the execution instrument takes explicit
			// resource strings.
			var dataItemInfo = new GlobalizedPropertyAttributeInfo(typeof(Mivotor.Chromeleon.Data.DataItem));
			var procedureInfo = new GlobalizedPropertyAttributeInfo(typeof(Chromeleon.Data.Procedure));

			AddStringVariableDescription(dataItemInfo, nameof(Mivotor.Chromeleon.Data.DataItem.Name), NameId, HelpTopicId.RepVar_eWorkflow_name);
			AddStringVariableDescription(procedureInfo, nameof(Data.Procedure.Description), DescriptionId, HelpTopicId.RepVar_eWorkflow_description);
			AddStringVariableDescription(procedureInfo, nameof(Data.Procedure.Type), TypeId, HelpTopicId.RepVar_eWorkflow_type);
			AddStringVariableDescription(procedureInfo, nameof(Data.Procedure.State), StateId, HelpTopicId.RepVar_eWorkflow_state);
			AddStringVariableDescription(ExecutionInstrumentId, ProcedureVariableResources.ExecutionInstrumentDisplayName, ProcedureVariableResources.ExecutionInstrumentHeaderText, HelpTopicId.RepVar_eWorkflow_execinstrument);
		}

		/// <summary>
		/// Creates the instance on first access and returns the same one afterwards.
		/// </summary>
		public static IReportObjectDescription NeutralInstance
		{
			get
			{
				if (s_NeutralInstance == null)
					s_NeutralInstance = new ProcedureReportCategory();
				return s_NeutralInstance;
			}
		}
	}
}
