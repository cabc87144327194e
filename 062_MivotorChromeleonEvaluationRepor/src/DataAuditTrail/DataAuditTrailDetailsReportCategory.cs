/*
 * Defines the singleton report category for one audit trail detail row, with six string variables:
 * number, object path, operation, property, old value and new value. The public constants are the
 * registered identifiers, and the detail report object's switch uses these same constants. Adding
 * a variable therefore means registering it here and adding a case there. Here the variables are
 * registered inside the constructor, so the instance is complete by the time it is assigned.
 */
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
    /// <summary>
    /// Data Audit Trail report category implementation.
    /// </summary>
    internal class DataAuditTrailDetailsReportCategory : ReportCategory
    {
        #region Public Constants

        /// <summary>
        /// The identifier of the number report value.
        /// </summary>
        public const string NumberId = "number";

        /// <summary>
        /// The identifier of the object path report value.
        /// </summary>
        public const string ObjectPathId = "objectPath";

        /// <summary>
        /// The identifier of the operation report value.
        /// </summary>
        public const string OperationId = "operation";

        /// <summary>
        /// The identifier of the property report value.
        /// </summary>
        public const string PropertyId = "property";

        /// <summary>
        /// The identifier of the old value report value.
        /// </summary>
        public const string OldValueId = "oldValue";

        /// <summary>
        /// The identifier of the new value report value.
        /// </summary>
        public const string NewValueId = "newValue";

        #endregion // Public Constants

        #region Singleton

        /// <summary>
        /// Holds the single shared category; it stays null until NeutralInstance is first read.
        /// </summary>
        private static DataAuditTrailDetailsReportCategory s_NeutralInstance;

        /// <summary>
        /// The constructor is private, so NeutralInstance is the only way to get an instance; the
        /// base receives the category name resource and the help topic.
        /// </summary>
        private DataAuditTrailDetailsReportCategory()
            : base(DataAuditTrailVariableResources.NAME_AUDITTRAILEVENT_CATEGORY,
                Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailDetailsReport)
        {
            // Every variable, including the number, is registered as a string variable without
            // parameters, each with its own display name, header and help topic.
            AddStringVariableDescription(NumberId, DataAuditTrailVariableResources.DetailNr_DisplayName,
                                         DataAuditTrailVariableResources.DetailNr_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailNumber);
            AddStringVariableDescription(ObjectPathId, DataAuditTrailVariableResources.DetailObjectPath_DisplayName,
                                         DataAuditTrailVariableResources.DetailObjectPath_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailObjectPath);
            AddStringVariableDescription(OperationId, DataAuditTrailVariableResources.DetailOperation_DisplayName,
                                         DataAuditTrailVariableResources.DetailOperation_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailOperation);
            AddStringVariableDescription(PropertyId, DataAuditTrailVariableResources.DetailProperty_DisplayName,
                                         DataAuditTrailVariableResources.DetailProperty_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailProperty);
            AddStringVariableDescription(OldValueId, DataAuditTrailVariableResources.DetailOldValue_DisplayName,
                                         DataAuditTrailVariableResources.DetailOldValue_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailOldValue);
            AddStringVariableDescription(NewValueId, DataAuditTrailVariableResources.DetailNewValue_DisplayName,
                                         DataAuditTrailVariableResources.DetailNewValue_Header, Utilities.ReportCategory.NoParameters,
                                         Chromeleon.Help.HelpTopicId.ChromeleonDataAuditTrailNewValue);
        }

        /// <summary>
        /// Gets the neutral instance of the report category.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            [SuppressMessage("Microsoft.Design",
                             "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
                             Justification = "Rule requires no static exception handling")]
            get
            {
                // The first read constructs the category and registers all six variables; every
                // later read returns that same object.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new DataAuditTrailDetailsReportCategory();
                }

                return s_NeutralInstance;
            }
        }

        #endregion // Singleton
    }
}
