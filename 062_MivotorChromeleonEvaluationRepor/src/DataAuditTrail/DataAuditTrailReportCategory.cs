/*
 * Defines the variables of the data audit trail report category and exposes the category as a
 * lazily created single instance through NeutralInstance. The private constructor registers all
 * eight identifiers, each with a localized display name, a header and a help topic. Time and
 * operator are registered against the time and user data categories rather than as plain strings.
 * DataAuditTrailReportObject resolves incoming identifiers through this instance and switches on
 * these constants, so every identifier here needs a matching case there.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Help;
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
    /// <summary>
    /// Represents the reports category that is used to
    /// provide report object for an affected IDataItem in a AuditTrail.
    /// </summary>
    public class DataAuditTrailReportCategory : ReportCategory
    {
        /// <summary>
        /// The values are lowercase, and the report object's switch compares against them exactly
        /// after resolving the identifier through this category, so renaming a value changes which
        /// formula names are recognized.
        /// </summary>
        public const string NameId = "name";
        public const string TypeId = "type";
        public const string VersionId = "version";

        public const string TimeId = "time";
        public const string OperatorId = "operator";

        public const string OperationId = "operation";
        public const string CommentId = "comment";

        public const string AdditionalInfoId = "additionalinfo";

        private static DataAuditTrailReportCategory s_NeutralInstance;

        #region ### Constructor ###

        /// <summary>
        /// The standard constructor of the DataAuditTrailReportCategory.
        /// </summary>
        private DataAuditTrailReportCategory()
            : base(DataAuditTrailVariableResources.NAME_DATAAUDITTRAIL_CATEGORY, HelpTopicId.RepVar_DataAuditTrail)
        {
            // Plain text variables go through AddStringVariableDescription with NoParameters,
            // pairing the identifier with its display name and header resources and the help topic
            // shown for it.
            AddStringVariableDescription(NameId, DataAuditTrailVariableResources.Name_DisplayName, DataAuditTrailVariableResources.Name_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_name);

            AddStringVariableDescription(VersionId, DataAuditTrailVariableResources.Version_DisplayName, DataAuditTrailVariableResources.Version_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_version);

            AddStringVariableDescription(TypeId, DataAuditTrailVariableResources.Type_DisplayName, DataAuditTrailVariableResources.Type_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_version);

            // Time and operator use AddVariableDescription with another category's neutral
            // instance and a format constant, matching the report object, which returns a
            // TimeReportObject or UserDataReportObject for these two identifiers instead of a
            // string.
            AddVariableDescription(TimeId, DataAuditTrailVariableResources.Time_DisplayName, DataAuditTrailVariableResources.Time_Header,
                TimeReportCategory.NeutralInstance, "\"\"", Constants.DateTimeFormat, NoParameters, HelpTopicId.RepVar_DataAuditTrail_time);

            AddVariableDescription(OperatorId, DataAuditTrailVariableResources.Operator_DisplayName, DataAuditTrailVariableResources.Operator_Header,
                UserDataReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_DataAuditTrail_operator);

            AddStringVariableDescription(OperationId, DataAuditTrailVariableResources.Operation_DisplayName, DataAuditTrailVariableResources.Operation_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_operation);

            AddStringVariableDescription(CommentId, DataAuditTrailVariableResources.Comment_DisplayName, DataAuditTrailVariableResources.Comment_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_comment);

            AddStringVariableDescription(AdditionalInfoId, DataAuditTrailVariableResources.AdditionalInfo_DisplayName, DataAuditTrailVariableResources.AdditionalInfo_Header,
                NoParameters, HelpTopicId.RepVar_DataAuditTrail_additional_information);
        }

        #endregion // Constructor

        #region ### Public Properties ###

        /// <summary>
        /// Returns the singleton instance of the report category.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The instance is built on first access and reused afterwards, so the variable
                // registrations in the constructor run only when the category is first needed.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new DataAuditTrailReportCategory();
                }
                return s_NeutralInstance;
            }
        }
        #endregion // Public Properties
    }
}
