/*
 * Describes the report variables of the version information category: number, computer name, data
 * vault, time, operator and comment. The private constructor registers each variable with its
 * display name, column header, value type and help topic, and the static NeutralInstance property
 * creates one instance on first access and returns that same instance afterwards.
 */
using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo
{
    public class VersionInfoReportCategory : ReportCategory
    {
        /// <summary>
        /// These identifier strings are the variable names used when the category registers its
        /// variables.
        /// </summary>
        public const string NumberId = "number";
        public const string ComputerNameId = "computerName";
        public const string DataVaultId = "dataVault";
        public const string TimeId = "time";
        public const string OperatorId = "operator";
        public const string CommentId = "comment";

        private static VersionInfoReportCategory s_NeutralInstance;

        private VersionInfoReportCategory()
            : base(VersionInfoVariableResources.NAME_VERSION_INFO_CATEGORY, HelpTopicId.RepVar_VersionInfo)
        {
            // The number is the only variable registered with an explicit type, unit and format:
            // numeric, an empty quoted unit, format "0", and no parameters.
            AddVariableDescription(
               NumberId,
              VersionInfoVariableResources.NUMBER,
              VersionInfoVariableResources.NUMBER_HEADER,
              ReportValue.ValueType.Numeric,
              "\"\"", "0", ReportCategory.NoParameters, HelpTopicId.RepVar_VersionInfo_number);

            AddStringVariableDescription(
              ComputerNameId,
              VersionInfoVariableResources.COMPUTER_NAME,
              VersionInfoVariableResources.COMPUTER_NAME_HEADER, HelpTopicId.RepVar_VersionInfo_computerName);

            AddStringVariableDescription(
              DataVaultId, 
              VersionInfoVariableResources.DATA_VAULT, 
              VersionInfoVariableResources.DATA_VAULT_HEADER, HelpTopicId.RepVar_VersionInfo_dataVault);

            AddDateTimeVariableDescription(
              TimeId,
              VersionInfoVariableResources.TIME,
              VersionInfoVariableResources.TIME_HEADER, HelpTopicId.RepVar_VersionInfo_time);

            // The operator is registered as user data, not as a plain string.
            AddUserDataVariableDescription(
              OperatorId,
              VersionInfoVariableResources.OPERATOR,
              VersionInfoVariableResources.OPERATOR_HEADER, HelpTopicId.RepVar_VersionInfo_operator);

            AddStringVariableDescription(
              CommentId,
              VersionInfoVariableResources.COMMENT,
              VersionInfoVariableResources.COMMENT_HEADER, HelpTopicId.RepVar_VersionInfo_comment);
        }

        /// <summary>
        /// Built on the first access and returned unchanged afterwards.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new VersionInfoReportCategory();
                }

                return s_NeutralInstance;
            }
        }
    }
}
