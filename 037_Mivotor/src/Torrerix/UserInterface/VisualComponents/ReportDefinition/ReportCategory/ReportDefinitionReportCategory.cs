namespace Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.ReportCategory
{
    using System;

    using Mivotor.Torrerix.Evaluation.ReportCategories.DataItem;
    using Mivotor.Torrerix.Help;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Torrerix.UserInterface.VisualComponents.ReportDefinition.Properties;
    using Mivotor.Torrerix.Evaluation.ReportCategories.Utilities;
    using Mivotor.Torrerix.Evaluation.ReportCategories.VersionInfo;

    /// <summary>
    /// Singleton category describing the report-definition variables that formulas can reference
    /// under the "rdf" category id.
    /// </summary>
    public sealed class ReportDefinitionReportCategory : DataItemReportCategory
    {
        /// <summary>
        /// These identifiers are matched in
        /// ReportDefinitionReportObject.GetSpecializedCategoryValue, so renaming one here without
        /// there leaves that variable returning an error.
        /// </summary>
        public const string ReportDefinitionCategoryId = "rdf";
        public const string NumberOfSheetsId = "sheets";
        public const string CurrentSheetNumberId = "curSheetNo";
        public const string CurrentSheetNameId = "curSheetName";
        public const string VersionId = "version";

        private static ReportDefinitionReportCategory s_NeutralInstance;

        private ReportDefinitionReportCategory()
            : base(Resources.ReportDefinition_Category, HelpTopicId._61_20_Templates_and_Templatesheets)
        {
            var noParams = ReportVariableParameterDescription.NoParameters;

            AddNameVariableDescription(HelpTopicId._61_19_1_Name);
            AddDirectoryVariableDescription(HelpTopicId._61_19_2_Directory);
            AddDataVaultVariableDescription(HelpTopicId._61_19_3_Datavault_Folder);

            // Sheet count and current sheet number are numbers with "0" as the example value; the
            // current sheet name is text with "General".
            AddVariableDescription(new ReportVariableDescription(NumberOfSheetsId, ReportCategoryResources.NUM_SHEETS, ReportCategoryResources.NUM_SHEETS_HEADER, ReportValue.ValueType.Number, string.Empty, "0", noParams, HelpTopicId._61_19_4_Number_of_pages));
            AddVariableDescription(new ReportVariableDescription(CurrentSheetNumberId, ReportCategoryResources.CUR_SHEETNUMBER, ReportCategoryResources.CUR_SHEETNUMBER_HEADER, ReportValue.ValueType.Number, string.Empty, "0", noParams, HelpTopicId._61_19_5_Current_page));
            AddVariableDescription(new ReportVariableDescription(CurrentSheetNameId, ReportCategoryResources.CUR_SHEET, ReportCategoryResources.CUR_SHEET_HEADER, ReportValue.ValueType.Text, string.Empty, "General", noParams, HelpTopicId._61_19_6_Current_page_name));

            AddCreationDateTimeVariableDescription(HelpTopicId._61_19_7_Creation_Date);
            AddCreationOperatorVariableDescription(HelpTopicId._61_19_8_Creation_Operator);
            AddLastUpdateDateTimeVariableDescription(HelpTopicId._61_19_9_Last_Modified_Date);
            AddLastUpdateOperatorVariableDescription(HelpTopicId._61_19_10_Last_Modified_Operator);
            AddUrlVariableDescription();
            // The version variable is described through the version info category, so its value is
            // an object rather than a plain number or text.
            AddVariableDescription(new ReportVariableDescription(VersionId, ReportCategoryResources.VERSION, ReportCategoryResources.VERSION_HEADER, VersionInfoReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, noParams, HelpTopicId._W6_DataSet_Category_continued));
        }

        /// <summary>
        /// Created lazily on first access without locking, so concurrent first calls may construct
        /// more than one instance.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (null == s_NeutralInstance)
                {
                    s_NeutralInstance = new ReportDefinitionReportCategory();
                }

                return s_NeutralInstance;
            }
        }
    }
}
