/*
 * Describes the report variables of the report-definition category "rdf": each variable's
 * identifier, display texts, value type, default value and help topic. The constructor is private,
 * and a single shared instance is created lazily through NeutralInstance. The identifier constants
 * are the same strings ReportDefinitionReportObject switches on to compute values, so renaming one
 * means changing both places. Name, directory, data vault, creation, update and URL variables are
 * registered through base-class helpers. The sheet and version variables are built here directly.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportCategory
{
    using System;

    using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;

    public sealed class ReportDefinitionReportCategory : DataItemReportCategory
    {
        /// <summary>
        /// Category identifier; the constants below identify individual variables within it.
        /// </summary>
        public const string ReportDefinitionCategoryId = "rdf";
        public const string NumberOfSheetsId = "sheets";
        public const string CurrentSheetNumberId = "curSheetNo";
        public const string CurrentSheetNameId = "curSheetName";
        public const string VersionId = "version";

        private static ReportDefinitionReportCategory s_NeutralInstance;

        private ReportDefinitionReportCategory()
            : base(Resources.ReportDefinition_Category, HelpTopicId.RepVar_ReportDefinition)
        {
            // None of the variables in this category take parameters.
            var noParams = ReportVariableParameterDescription.NoParameters;

            AddNameVariableDescription(HelpTopicId.RepVar_ReportDefinition_name);
            AddDirectoryVariableDescription(HelpTopicId.RepVar_ReportDefinition_directory);
            AddDataVaultVariableDescription(HelpTopicId.RepVar_ReportDefinition_dataVault);

            // Sheet count and current sheet number are numbers with the default "0".
            AddVariableDescription(new ReportVariableDescription(NumberOfSheetsId, ReportCategoryResources.NUM_SHEETS, ReportCategoryResources.NUM_SHEETS_HEADER, ReportValue.ValueType.Number, string.Empty, "0", noParams, (int)HelpTopicId.RepVar_ReportDefinition_numofsheets));
            AddVariableDescription(new ReportVariableDescription(CurrentSheetNumberId, ReportCategoryResources.CUR_SHEETNUMBER, ReportCategoryResources.CUR_SHEETNUMBER_HEADER, ReportValue.ValueType.Number, string.Empty, "0", noParams, (int)HelpTopicId.RepVar_ReportDefinition_cursheetno));
            // The current sheet name is text with the default "General".
            AddVariableDescription(new ReportVariableDescription(CurrentSheetNameId, ReportCategoryResources.CUR_SHEET, ReportCategoryResources.CUR_SHEET_HEADER, ReportValue.ValueType.Text, string.Empty, "General", noParams, (int)HelpTopicId.RepVar_ReportDefinition_cursheetname));

            AddCreationDateTimeVariableDescription(HelpTopicId.RepVar_ReportDefinition_creation_time);
            AddCreationOperatorVariableDescription(HelpTopicId.RepVar_ReportDefinition_creation_operator);
            AddLastUpdateDateTimeVariableDescription(HelpTopicId.RepVar_ReportDefinition_update_time);
            AddLastUpdateOperatorVariableDescription(HelpTopicId.RepVar_ReportDefinition_update_operator);
            AddUrlVariableDescription();
            // Unlike the variables above, the version variable's type is the version-info
            // category's shared instance rather than a plain value type;
            // ReportDefinitionReportObject.ComputeVersion returns an object of that category for
            // it.
            AddVariableDescription(new ReportVariableDescription(VersionId, ReportCategoryResources.VERSION, ReportCategoryResources.VERSION_HEADER, VersionInfoReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParams, (int)HelpTopicId.RepVar_ReportDefinition_version));
        }

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // Built on first access and reused for every later request.
                if (null == s_NeutralInstance)
                {
                    s_NeutralInstance = new ReportDefinitionReportCategory();
                }

                return s_NeutralInstance;
            }
        }
    }
}
