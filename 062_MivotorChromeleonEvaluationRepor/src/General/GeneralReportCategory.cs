/*
 * Describes and resolves the variables of the general report category. The category type registers
 * each variable's identifier, value kind, display texts and help topic once. A report object
 * answers a lookup by returning one ReportValue per identifier, read from the machine, the
 * logged-on user, a service locator or a license source. Identifier matching in GetValue goes
 * through the single cached category instance. The serial number tries the formula evaluator's
 * license info first and falls back to a license client service, turning failed lookups into error
 * values. The mode chosen when the report object is built decides the text of the report mode and
 * batch status variables.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.General {
    /// <summary>
    /// Only the class itself can construct it, so NeutralInstance is the one way to reach an
    /// instance.
    /// </summary>
    public class GeneralReportCategory : ReportCategory {
        public const string VersionId = "version";
        public const string SerialId = "serialNo";
        public const string ComputerNameId = "computerName";
        public const string CurrentPrinterId = "currentPrinter";
        public const string MyDocumentsFolderId = "myDocumentsFolder";
        public const string TimeId = "currentTime";
        public const string LoggedOnUserId = "loggedOnUser";
        public const string ReportModeId = "reportMode";
        /// <summary>
        /// This batch status identifier gets no display name, short name or help topic. GetValue
        /// answers it with the same text as the report mode.
        /// </summary>
        public const string Cm6ReportBatchStatusId = "batchStatus";

        public const string ReportTimeId = "reportTime";
        public const string ReportOperatorId = "reportOperator";

        /// <summary>
        /// Each Add call registers one of the id constants above. The string, date-time and
        /// user-data helpers fix the kind of value the variable is declared to return.
        /// </summary>
        GeneralReportCategory() : base(GeneralVariableResources.NAME_GENERAL_CATEGORY, HelpTopicId.RepVar_General) {
            #pragma warning disable S1481 // Unused local variables should be removed
            IReportVariableParameterDescription pd = NoParameters;
            #pragma warning restore S1481 // Unused local variables should be removed

            AddStringVariableDescription(VersionId, GeneralVariableResources.VersionNumber_DisplayName, GeneralVariableResources.VersionNumber_ShortName, HelpTopicId.RepVar_General_version);
            AddStringVariableDescription(SerialId, GeneralVariableResources.SerialNumber_DisplayName, GeneralVariableResources.SerialNumber_ShortName, HelpTopicId.RepVar_General_serial);
            AddStringVariableDescription(ComputerNameId, GeneralVariableResources.ComputerName_DisplayName, GeneralVariableResources.ComputerName_ShortName, HelpTopicId.RepVar_General_computername);
            AddStringVariableDescription(CurrentPrinterId, GeneralVariableResources.CurrentPrinter_DisplayName, GeneralVariableResources.CurrentPrinter_ShortName, HelpTopicId.RepVar_General_currentprinter);
            AddDateTimeVariableDescription(TimeId, GeneralVariableResources.CurrentTime_DisplayName, GeneralVariableResources.CurrentTime_ShortName, HelpTopicId.RepVar_General_currenttime);
            AddUserDataVariableDescription(LoggedOnUserId, GeneralVariableResources.LoggedOnUser_DisplayName, GeneralVariableResources.LoggedOnUser_ShortName, HelpTopicId.RepVar_General_loggedonuser);
            // The batch status is added only as a known identifier, so it is recognised during
            // lookup without a description of its own.
            AddKnownVariableIdentifier(Cm6ReportBatchStatusId);
            AddStringVariableDescription(ReportModeId, GeneralVariableResources.ReportModeId_DisplayName, GeneralVariableResources.ReportModeId_ShortName, HelpTopicId.RepVar_General_reportmode);
            AddStringVariableDescription(MyDocumentsFolderId, GeneralVariableResources.MyDocumentsFolder_DisplayName, GeneralVariableResources.MyDocumentsFolder_ShortName, HelpTopicId.RepVar_General_mydocumentsfolder);

            // Report time and report operator mirror current time and logged-on user. Their values
            // differ only in GetValue.
            AddDateTimeVariableDescription(ReportTimeId, GeneralVariableResources.ReportTime_DisplayName, GeneralVariableResources.ReportTime_ShortName, HelpTopicId.RepVar_General_reporttime);
            AddUserDataVariableDescription(ReportOperatorId, GeneralVariableResources.ReportOperator_DisplayName, GeneralVariableResources.ReportOperator_ShortName, HelpTopicId.RepVar_General_reportoperator);
        }

        static IReportObjectDescription s_NeutralInstance;
        /// <summary>
        /// The instance is built on first access and then reused by every GeneralReportObject, both
        /// for Description and for identifier lookup.
        /// </summary>
        public static IReportObjectDescription NeutralInstance => s_NeutralInstance ?? (s_NeutralInstance = new GeneralReportCategory());
    }

    public class GeneralReportObject : ReportObjectBase {
        /// <summary>
        /// The mode is fixed for the object's lifetime. The parameterless constructor picks User.
        /// </summary>
        readonly ReportMode r_ReportMode;

        public GeneralReportObject() : this(ReportMode.User) {            
        }

        public GeneralReportObject(ReportMode reportMode) {
            r_ReportMode = reportMode;
        }

        public override IReportObjectDescription Description => GeneralReportCategory.NeutralInstance;

        /// <summary>
        /// The identifier goes through GetIdCaseInsensitively and is then compared with the id
        /// constants. Anything that matches none of them falls through to UnknownVariableError,
        /// which gets the category name. Values are computed on each call, so the same variable can
        /// differ between evaluations.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments) {
            // The cast holds because NeutralInstance only ever creates a GeneralReportCategory.
            GeneralReportCategory description = (GeneralReportCategory)GeneralReportCategory.NeutralInstance;

            switch (description.GetIdCaseInsensitively(identifier)) {

                case GeneralReportCategory.VersionId:
                    return new ReportValue(Brimerel.Chromeleon.ProductInfo.VersionString);

                case GeneralReportCategory.ComputerNameId:
                    return new ReportValue(Environment.MachineName);

                case GeneralReportCategory.SerialId:
                    return ComputeSerialNumber();

                case GeneralReportCategory.CurrentPrinterId:
                    // A fresh PrinterSettings reports the default printer at the moment of
                    // evaluation.
                    return new ReportValue(new PrinterSettings().PrinterName);

                case GeneralReportCategory.LoggedOnUserId:
                // Both identifiers resolve to the user currently logged on, not to a stored
                // operator.
                case GeneralReportCategory.ReportOperatorId:
                    return new ReportValue(new UserDataReportObject(LogonData.LoggedOnUser));

                case GeneralReportCategory.TimeId:
                    // The timestamp is taken at evaluation time.
                    return new ReportValue(new TimeReportObject(DateTimeOffset.Now, false));

                case GeneralReportCategory.ReportTimeId:
                    // Unlike current time, this value comes from an info provider when one is
                    // registered.
                    return new ReportValue(new TimeReportObject(GetReportTime(), false));

                case GeneralReportCategory.ReportModeId:
                // Both identifiers share the mode text.
                case GeneralReportCategory.Cm6ReportBatchStatusId:
                    return GetReportMode();

                case GeneralReportCategory.MyDocumentsFolderId:
                    // SpecialFolder.Personal is the current user's documents folder.
                    string documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    return new ReportValue(documentsFolder);
            }
            return UnknownVariableError(GeneralVariableResources.NAME_GENERAL_CATEGORY, identifier);
        }

        /// <summary>
        /// Maps the mode to its localized text. An enum value other than User or Queue, such as one
        /// cast from an integer, yields an empty string rather than an error.
        /// </summary>
        private ReportValue GetReportMode() {
            string modeName;

            switch (r_ReportMode) {
                case ReportMode.User:
                    modeName = GeneralVariableResources.ReportModeUser;
                    break;

                case ReportMode.Queue:
                    modeName = GeneralVariableResources.ReportModeQueue;
                    break;

                default:
                    modeName = string.Empty;
                    break;
            }

            return new ReportValue(modeName);
        }

        private DateTimeOffset GetReportTime() {
            var info = ServiceLocator.GetService<IGeneralReportInfoProvider>();
            // When the locator returns no provider, the current time is used.
            return info?.ReportTime ?? DateTimeOffset.Now;
        }

        /// <summary>
        /// Errors from the lookup are passed on unchanged. A positive value is turned into its
        /// decimal string, so 12345 gives "12345". Zero or a negative number gives the not-valid
        /// error.
        /// </summary>
        static ReportValue ComputeSerialNumber() {
            Errorable<long> possiblyError = TryComputeSerialNumber();

            if (possiblyError.HasError) {
                return possiblyError.ToReportValue();
            }

            var serialNo = possiblyError.Value;

            if (serialNo > 0) {
                return new ReportValue(serialNo.ToString());
            } 

            return ReportUtilities.Error(GeneralVariableResources.ERR_SERIAL_NUMBER_IS_NOT_VALID);
        }

        static Errorable<long> TryComputeSerialNumber() {
            // License info set on the evaluator takes precedence. The license client service is
            // asked only when it is null.
            if (FormulaEvaluator.LicenseInfo != null) {
                return FormulaEvaluator.LicenseInfo.SerialNumber;
            }

            return ComputeSerialNumberWithinClient();
        }

        /// <summary>
        /// There are three outcomes. With a service and server information, that serial number is
        /// returned. A LicenseException gives the not-valid error. No service, or no server
        /// information, leaves the try block and gives the can't-get error. Only LicenseException
        /// is caught here.
        /// </summary>
        [SuppressMessage("Code Quality", "S2486:Generic exceptions should not be ignored", Justification = "Yes, we really want to catch(!) all the exceptions (no matter what they are caused by!) ")]
        static Errorable<long> ComputeSerialNumberWithinClient() {
            var service = ServiceLocator.GetService<ILicenseClient>();

            if (service != null) {
                try {
                    // The request asks for server information only.
                    var information = service.GetInformation(LicenseManagementInformationRequest.CreateServerInformationOnlyRequest());
                    var serverInformation = information?.ServerInformation;

                    if (serverInformation != null) {
                        return serverInformation.SerialNo;
                    }


                } catch (LicenseException) {
                    return Errorable<long>.CreateError(GeneralVariableResources.ERR_SERIAL_NUMBER_IS_NOT_VALID);
                }
            }

            return Errorable<long>.CreateError(GeneralVariableResources.ERR_CANT_GET_SERIAL_NUMBER);
        }

        /// <summary>
        /// These values are selected by GetReportMode.
        /// </summary>
        public enum ReportMode {
            User = 0,
            Queue = 1
        }
    }
}
