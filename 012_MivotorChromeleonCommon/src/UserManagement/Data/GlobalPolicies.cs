using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    using Utilities = global::Mivotor.Common.Utilities;

    /// <summary>
    /// Global policies can only be edited by administrators at the common domain and are
    /// replicated to orgunit domains
    /// </summary>
    public class GlobalPolicies : PoliciesBase, ICmFormattedSerializable
    {

        #region Policy ids

        /// <summary>
        /// If true, UserMode is enabled for this domain
        /// </summary>
        public const string USER_MODE_ENABLED = "UserMode/Enabled";

        /// <summary>
        /// If true, orgunits are enabled for this domain
        /// </summary>
        public const string USER_MODE_ORG_UNITS_ENABLED = "UserMode/OrgUnits/Enabled";

        /// <summary>
        /// If true, the same user account can be logged on at multiple clients
        /// </summary>
        public const string MULTI_USER_LOGON_ENABLED = "MultiUserLogon/Enabled";

        /// <summary>
        /// If true, other sessions of the same user are locked
        /// </summary>
        public const string MULTI_USER_LOGON_LOCK_OTHER_SESSIONS = "MultiUserLogon/LockOtherSessions";

        /// <summary>
        /// Can the multi-user logon settings be over-ridden in the orgUnit domain
        /// </summary>
        public const string MULTI_USER_LOGON_OVERRIDE = "MultiUserLogon/OrgUnitOverride";

        /// <summary>
        /// Should the locking of injection functionality be enabled
        /// </summary>
        public const string LOCK_INJECTIONS_ENABLED = "LockInjections/Enabled";

        /// <summary>
        /// Can the locking of injection functionality be over-ridden in the orgUnit domain
        /// </summary>
        public const string LOCK_INJECTIONS_OVERRIDE = "LockInjections/Override";

        /// <summary>
        /// If true, audit trails are archived.
        /// </summary>
        public const string INSTRUMENTS_AUDIT_TRAILS_ARCHIVE = "Instrument/AuditTrails/Archive";

        /// <summary>
        /// If audit trails are archived this procity specifies where t should be stored.
        /// </summary>
        public const string INSTRUMENTS_AUDIT_TRAILS_ARCHIVE_LOCATION = "Instrument/AuditTrails/ArchiveLocation";

        /// <summary>
        /// If audit trails are archived, this policy says how long they should be kept.
        /// </summary>
        public const string INSTRUMENTS_AUDIT_TRAILS_PERSIST_TIME = "Instrument/AuditTrails/PersistTime";

        /// <summary>
        /// Can the archive functionality of the audit trails be over-ridden in the orgUnit domain
        /// </summary>
        public const string INSTRUMENTS_OVERRIDE_AUDIT_TRAILS_ARCHIVE = "Instrument/AuditTrails/Override";

        /// <summary>
        /// Should the chromatogram be printed with a watermark
        /// </summary>
        public const string REPORTING_PRINT_WITH_WATERMARK = "Reporting/WaterMark/Enabled";

        /// <summary>
        /// Can the print watermark functionality can be over-ridden in the orgUnit domain
        /// </summary>
        public const string REPORTING_OVERRIDE_PRINT_WITH_WATERMARK = "Reporting/WaterMark/Override";

        /// <summary>
        /// Location of user templates accessible on the common data share
        /// </summary>
        public const string REPORTING_USER_TEMPLATES_LOCATION = "Reporting/UserTemplates/Location";

        /// <summary>
        /// Location of report tables accessible on the common data share
        /// </summary>
        public const string REPORTING_REPORT_TABLES_LOCATION = "Reporting/ReportTables/Location";

        /// <summary>
        /// Location of user plots accessible on the common data share
        /// </summary>
        public const string REPORTING_USER_PLOTS_LOCATION = "Reporting/UserPlots/Location";

        /// <summary>
        /// Location of result charts accessible on the common data share
        /// </summary>
        public const string REPORTING_RESULT_CHARTS_LOCATION = "Reporting/ResultCharts/Location";

        /// <summary>
        /// Can the template locations be over-ridden in the orgUnit domain
        /// </summary>
        public const string REPORTING_OVERRIDE_TEMPLATES_LOCATIONS = "Reporting/Templates/Override";

        /// <summary>
        /// true if assign of sequence via eWorkflow should upgrade the processing method,
        /// false if the upgrade should be optional and the checkbox should be displayed in the wizard
        /// </summary>
        public const string DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW = "Detection/AlgorithmVersion/CreateSequenceViaEworkflow";

        /// <summary>
        /// true if assigning to sequence via wizard should upgrade the processing method,
        /// false if the upgrade should be optional and the checkbox should be displayed in the wizard
        /// </summary>
        public const string DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD = "Detection/AlgorithmVersion/CreateSequenceViaWizard";

        /// <summary>
        /// true if saving sequence via SaveAs should upgrade the processing method,
        /// false if the upgrade should be optional and the checkbox should be displayed in the wizard
        /// </summary>
        public const string DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS = "Detection/AlgorithmVersion/CreateSequenceViaSaveAs";

        /// <summary>
        /// true if opening sample set via wizard should upgrade the processing method associated with the samples,
        /// false if the upgrade should be optional and the checkbox should be displayed in the wizard
        /// </summary>
        public const string DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST = "Detection/AlgorithmVersion/CreateSequenceFromWorklist";

        /// <summary>
        /// true all processing method nodes associated with a sequence should be upgraded when a sequence is opened,
        /// false no processing method nodes associated with a sequence should upgraded sequence is opened
        /// </summary>
        public const string DETECTION_ALGORITHM_OFFER_UPGRADE_FOR_EXISTING = "Detection/AlgorithmVersion/OfferUpgradeForExisting";

        /// <summary>
        /// true if orgunits can override detection algorhythm policies;
        /// false if orgunits can't override these policies
        /// </summary>
        public const string DETECTION_ALGORITHM_OVERRIDE = "Detection/AlgorithmVersion/Override";

        /// <summary>
        /// This specifies how computer names are to be presented throughout Chromeleon
        /// </summary>
        public const string NETWORK_HOST_NAME_RESOLUTION = "Network/NamePolicy";

        /// <summary>
        /// Orgunits can override the host name resolution policy
        /// </summary>
        public const string NETWORK_HOST_NAME_RESOLUTION_OVERRIDE = "Network/NamePolicy/Override";

        /// <summary>
        /// If true, Chromeleon will show local data vaults of radmins in the organization
        /// </summary>
        public const string DATAVAULTS_SHOW_REMOTE_LOCAL = "DataVaults/RemoteSystemLocals/Show";

        /// <summary>
        /// If true, orgUnit domain radmins can override the SHOW_REMOTE_LOCAL policy
        /// </summary>
        public const string DATAVAULTS_OVERRIDE_SHOW_REMOTE_LOCAL = "DataVaults/RemoteSystemLocals/Override";

        /// <summary>
        /// parent node for UI Customizations
        /// </summary>
        private const string m_UICustomizations = "UICustomizations";

        /// <summary>
        /// If true, orgUnit domain radmins can override the UI customization policies
        /// </summary>
        public const string UICUSTOMIZATIONS_OVERRIDE = "UICustomizations/Override";

        /// <summary>
        /// If true, QC Sample(s) are displayed in the Injection Results Tree
        /// </summary>
        public const string UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE = "UICustomizations/QCSample/Display";

        /// <summary>
        /// If true, Mass Detection is enabled in the injection page of the instrument
        /// </summary>
        public const string UICUSTOMIZATIONS_SHOW_INJECTION_MASSDETECTION_COLUMNS = "UICustomizations/Injection/ShowMassDetectionColumns";

        /// <summary>
        /// If true, NonTargeted MS Processing is visible in sample ribbon
        /// </summary>
        public const string UICUSTOMIZATIONS_SHOW_NONTARGETED_MS_PROCESSING = "UICustomizations/ShowNonTargetedMSProcessing";

        /// <summary>
        /// If true, Intact Protein Deconvolution is visible in sample ribbon
        /// </summary>
        public const string UICUSTOMIZATIONS_SHOW_INTACT_PROTEIN_DECONVOLUTION = "UICustomizations/ShowIntactProteinDeconvolution";

        /// <summary>
        /// The user email address to which to notify hardware, device, standard instrument daemon messages
        /// </summary>
        public const string EMAIL_CONFIG_RECIPIENT_EMAIL_ADDRESS = "EmailConfiguration/Recipient/Email";
        /// <summary>
        /// The sent by user email address to be prefixed to hardware, device, standard and instrument daemon messages
        /// </summary>
        public const string EMAIL_CONFIG_SENDER_EMAIL_ADDRESS = "EmailConfiguration/Sender/Email";

        /// <summary>
        /// The authentication user email address to which to be used while sending mail
        /// </summary>
        public const string EMAIL_CONFIG_AUTH_USER = "EmailConfiguration/Authenticate/Email";

        /// <summary>
        /// The authentication password to be used while sending mail
        /// </summary>
        public const string EMAIL_CONFIG_AUTH_USER_PASSWORD = "EmailConfiguration/Authenticate/Email_Password";

        /// <summary>
        /// The mail server used to notify hardware, device, standard instrument emails and instrument daemon emails
        /// </summary>
        public const string EMAIL_CONFIG_RECIPIENT_MAIL_SERVER = "EmailConfiguration/MailServer";

        /// <summary>
        /// The port number used for mail server 
        /// </summary>
        public const string EMAIL_CONFIG_MAIL_SERVER_PORT = "EmailConfiguration/MailServer/Port";

        /// <summary>
        /// Set true if server requires SSL communication 
        /// </summary>
        public const string EMAIL_CONFIG_MAIL_SERVER_USESSL = "EmailConfiguration/MailServer/UseSSL";

        /// <summary>
        /// Should the credentials of the current user or the authenticated user used while connecting to the SMTP server
        /// </summary>
        public const string EMAIL_CONFIG_MAIL_SERVER_DEFAULT_CREDENTIALS = "EmailConfiguration/MailServer/UseDefaultCredentials";

        /// <summary>
        /// If true, the email configuration Policies can be overridden locally by the organization.
        /// </summary>
        public const string EMAIL_CONFIG_OVERRIDE = "EmailConfiguration/Override";

        /// <summary>
        /// Enables Station Audit Logging
        /// </summary>
        public const string STATION_AUDIT_ENABLE_LOGGING = "StationAudit/Enabled";

        /// <summary>
        /// Can the Station Audit functionality be over-ridden in the orgUnit domain
        /// </summary>
        public const string STATION_AUDIT_OVERRIDE = "StationAudit/Override";

        /// <summary>
        /// Should send e-mail notification on achieving grace period warning time
        /// </summary>
        public const string LICENSE_GRACE_PERIOD_NOTIFICATION_ENABLE = "License/GracePeriod/NotificationEnabled";

        /// <summary>
        /// the email address of the notifications recipient 
        /// </summary>
        public const string LICENSE_GRACE_PERIOD_NOTIFICATION_RECIPIENT = "License/GracePeriod/NotificationRecipient";

        /// <summary>
        /// the notice period in days 
        /// </summary>
        public const string LICENSE_GRACE_PERIOD_NOTICE_PERIOD = "License/GracePeriod/NoticePeriod";

        /// <summary>
        /// the resend interval time m hours 
        /// </summary>
        public const string LICENSE_GRACE_PERIOD_RESEND_INTERVAL = "License/GracePeriod/ResendInterval";

        /// <summary>
        /// can the license policies be over-ridden in the orgUnit domain
        /// </summary>
        public const string LICENSE_OVERRIDE = "License/Override";

        /// <summary>
        /// Raw data verification enabled; 
        /// </summary>
        public const string RAW_DATA_ENABLE_VERIFICATION = "RawData/Enabled";

        /// <summary>
        /// Can the updater functionality be over-ridden in the orgUnit domain
        /// </summary>
        public const string UPDATER_OVERRIDE = "Updater/OrgUnitOverride";

        /// <summary>
        /// True enables the simulation of distributed file reading.
        /// </summary>
        public const string UPDATER_SIMULATEFILES = "Updater/SimulateFiles";

        /// <summary>
        /// The maximum mbit per second for a particular request. 0 is unlimited.
        /// </summary>
        public const string UPDATER_MAXMBITPERSECOND = "Updater/MaxMbitPerSecond";

        /// <summary>
        /// The maximum mbit per second for all requests of the server. 0 is unlimited.
        /// </summary>
        public const string UPDATER_MAXTOTALMBITPERSECOND = "Updater/MaxTotalMbitPerSecond";

        /// <summary>
        /// Number of maximum server connections allowed.
        /// </summary>
        public const string UPDATER_MAXSERVERCONNECTIONS = "Updater/MaxServerConnections";

        /// <summary>
        /// Number of maximum different clients that can request data.
        /// </summary>
        public const string UPDATER_MAXACTIVECLIENTS = "Updater/MaxActiveClients";

        /// <summary>
        /// Number of maximum requests each clients is able to make.
        /// </summary>
        public const string UPDATER_MAXNUMBERREQUESTSPERCLIENT = "Updater/MaxNumberRequestsPerClient";

        /// <summary>
        /// True enables distributed caching on the cache computers to prevent bottlenecks.
        /// </summary>
        public const string UPDATER_DISTRIBUTEDCACHING = "Updater/DistributedCaching";

        /// <summary>
        /// Indicate whether attempts to restrict download by one client should temporarily boost the allocation for this client
        /// </summary>
        public const string UPDATER_BOOSTSINGLE = "Updater/BoostSingle";

        /// <summary>
        /// The drive letter for the data mount
        /// </summary>
        public const string UPDATER_DRIVELETTER = "Updater/DriveLetter";

        /// <summary>
        /// The name of the update server
        /// </summary>
        public const string UPDATER_SERVERNAME = "Updater/ServerName";

        #endregion Policy ids

        #region ctor(s)

        /// <summary>
        /// C'tor
        /// </summary>
        public GlobalPolicies()
        {
        }

        /// <summary>
        /// C*Tor. Constructs a global policies around an existing PoliciesSet.
        /// </summary>
        public GlobalPolicies(PoliciesSet policiesSet) : base(policiesSet) { }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="other"></param>
        public GlobalPolicies(GlobalPolicies other)
            : base(other)
        {
        }

        #endregion ctor(s)

        #region public methods

        /// <summary>
        /// Constructs the effective policies from the common policies, taking over the
        /// orgunit values of all policy groups that both levels allow to be overridden.
        /// </summary>
        public GlobalPolicies(GlobalPolicies commonPolicies, GlobalPolicies orgUnitPolicies)
        {
            // A null orgunit set is allowed and yields a plain copy, but the common set must be
            // given, because every value falls back to it.
            if (commonPolicies == null)
                throw new ArgumentNullException("commonPolicies");
            // The result always starts as a copy of the common set. The orgunit set only adds
            // values on top of that copy, group by group, so any policy outside an overridable
            // group keeps its common value.
            PoliciesSet = new PoliciesSet(commonPolicies.PoliciesSet);
            // source == null is used to create a copy at common level
            if (orgUnitPolicies == null || orgUnitPolicies == commonPolicies)
                return;

            //MULTI_USER_LOGON_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideAllowMultiUserLogon &&
                orgUnitPolicies.OrgUnitsCanOverrideAllowMultiUserLogon)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, MULTI_USER_LOGON_ENABLED, MULTI_USER_LOGON_LOCK_OTHER_SESSIONS);

            //LOCK_INJECTIONS_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideEnableLockInjections &&
                orgUnitPolicies.OrgUnitsCanOverrideEnableLockInjections)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, LOCK_INJECTIONS_ENABLED);

            //REPORTING_OVERRIDE_PRINT_WITH_WATERMARK
            if (commonPolicies.OrgUnitsCanOverridePrintWithWaterMark &&
                orgUnitPolicies.OrgUnitsCanOverridePrintWithWaterMark)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, REPORTING_PRINT_WITH_WATERMARK);

            //TEMPLATE_LOCATIONS_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideTemplateLocations &&
                orgUnitPolicies.OrgUnitsCanOverrideTemplateLocations)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, REPORTING_USER_TEMPLATES_LOCATION, REPORTING_REPORT_TABLES_LOCATION, REPORTING_USER_PLOTS_LOCATION, REPORTING_RESULT_CHARTS_LOCATION);

            //DETECTION_ALGORITHM_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideDetectionAlgorithm &&
                orgUnitPolicies.OrgUnitsCanOverrideDetectionAlgorithm)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW,
                    DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD,
                    DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS,
                    DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST,
                    DETECTION_ALGORITHM_OFFER_UPGRADE_FOR_EXISTING);

            //NETWORK_HOST_NAME_RESOLUTION_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideNetworkNamePolicy &&
                orgUnitPolicies.OrgUnitsCanOverrideNetworkNamePolicy)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, NETWORK_HOST_NAME_RESOLUTION);

            //DATAVAULTS_OVERRIDE_SHOW_REMOTE_LOCAL
            if (commonPolicies.OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems &&
                orgUnitPolicies.OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, DATAVAULTS_SHOW_REMOTE_LOCAL);

            //INSTRUMENT_OVERRIDE_AUDIT_TRAILS_ARCHIVE
            if (commonPolicies.OrgUnitsCanOverrideArchiveAuditTrails &&
                orgUnitPolicies.OrgUnitsCanOverrideArchiveAuditTrails)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    INSTRUMENTS_AUDIT_TRAILS_ARCHIVE,
                    INSTRUMENTS_AUDIT_TRAILS_ARCHIVE_LOCATION,
                    INSTRUMENTS_AUDIT_TRAILS_PERSIST_TIME
                    );

            // A UI customization group is taken over only when both levels allow it. The common
            // flag grants the right, and the orgunit flag shows that the orgunit uses it. If
            // either flag is false, the common values stay. The flag itself is not copied, so the
            // merged result keeps the common value of UICUSTOMIZATIONS_OVERRIDE.
            if (commonPolicies.OrgUnitsCanOverrideUICustomizations &&
                orgUnitPolicies.OrgUnitsCanOverrideUICustomizations)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE,
                    UICUSTOMIZATIONS_SHOW_INJECTION_MASSDETECTION_COLUMNS,
                    UICUSTOMIZATIONS_SHOW_NONTARGETED_MS_PROCESSING,
                    UICUSTOMIZATIONS_SHOW_INTACT_PROTEIN_DECONVOLUTION
                    );

            // All eight email values move as one group. Copying only the server without the port,
            // SSL flag or credentials could pair a server with settings meant for another one.
            // EMAIL_CONFIG_OVERRIDE itself stays at its common value.
            if (commonPolicies.OrgUnitsCanOverrideEmailConfig &&
                orgUnitPolicies.OrgUnitsCanOverrideEmailConfig)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    EMAIL_CONFIG_RECIPIENT_EMAIL_ADDRESS,
                    EMAIL_CONFIG_RECIPIENT_MAIL_SERVER,
                    EMAIL_CONFIG_SENDER_EMAIL_ADDRESS,
                    EMAIL_CONFIG_MAIL_SERVER_PORT,
                    EMAIL_CONFIG_MAIL_SERVER_USESSL,
                    EMAIL_CONFIG_MAIL_SERVER_DEFAULT_CREDENTIALS,
                    EMAIL_CONFIG_AUTH_USER,
                    EMAIL_CONFIG_AUTH_USER_PASSWORD
                    );

            //STATION_AUDIT_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideStationAudit &&
                orgUnitPolicies.OrgUnitsCanOverrideStationAudit)
                PoliciesSet.CopyPolicyFrom(orgUnitPolicies.PoliciesSet, STATION_AUDIT_ENABLE_LOGGING);

            //LICENSE_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideLicense &&
                orgUnitPolicies.OrgUnitsCanOverrideLicense)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    LICENSE_GRACE_PERIOD_NOTIFICATION_ENABLE,
                    LICENSE_GRACE_PERIOD_NOTIFICATION_RECIPIENT,
                    LICENSE_GRACE_PERIOD_NOTICE_PERIOD,
                    LICENSE_GRACE_PERIOD_RESEND_INTERVAL
                    );

            //UPDATER_OVERRIDE
            if (commonPolicies.OrgUnitsCanOverrideUpdater &&
                orgUnitPolicies.OrgUnitsCanOverrideUpdater)
                PoliciesSet.CopyPolicyFrom(
                    orgUnitPolicies.PoliciesSet,
                    UPDATER_SIMULATEFILES,
                    UPDATER_MAXMBITPERSECOND,
                    UPDATER_MAXTOTALMBITPERSECOND,
                    UPDATER_MAXSERVERCONNECTIONS,
                    UPDATER_MAXACTIVECLIENTS,
                    UPDATER_MAXNUMBERREQUESTSPERCLIENT,
                    UPDATER_DISTRIBUTEDCACHING,
                    UPDATER_BOOSTSINGLE,
                    UPDATER_DRIVELETTER,
                    UPDATER_SERVERNAME
                    );
        }

        /// <summary>
        /// If the values changed, this returns the policy names.
        /// The IList is empty if nothing was changed.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public IEnumerable<string> GetChangedPoliciesList(GlobalPolicies other)
        {
            // The other set is compared member by member, so it must exist. An empty result means
            // no listed group differs.
            if (other == null)
                throw new ArgumentNullException("other");
            // Each entry is a localized group name, not a policy id. It appears at most once,
            // however many members of its group differ, and entries keep the fixed order of the
            // checks below.
            List<string> result = new List<string>();
            // A change in either the user mode or the orgunit switch is reported as one user mode
            // change.
            if (UserModeEnabled != other.UserModeEnabled ||
                OrgUnitsEnabled != other.OrgUnitsEnabled)
                result.Add(UserManagementResources.GLOBAL_POLICY_USER_MODE);
            // The override flag counts as part of its group, so a change to it alone is still
            // reported. The same rule holds for every group below.
            if (NetworkNamePolicy != other.NetworkNamePolicy ||
                OrgUnitsCanOverrideNetworkNamePolicy != other.OrgUnitsCanOverrideNetworkNamePolicy)
                result.Add(UserManagementResources.GLOBAL_POLICY_NETWORK_NAME);
            if (AllowMultiUserLogon != other.AllowMultiUserLogon ||
                LockOtherSessions != other.LockOtherSessions ||
                OrgUnitsCanOverrideAllowMultiUserLogon != other.OrgUnitsCanOverrideAllowMultiUserLogon)
                result.Add(UserManagementResources.GLOBAL_POLICY_MULTI_USER_LOGON);
            if (EnableLockInjections != other.EnableLockInjections ||
                OrgUnitsCanOverrideEnableLockInjections != other.OrgUnitsCanOverrideEnableLockInjections)
                result.Add(UserManagementResources.GLOBAL_POLICY_INJECTION_LOCKING);
            if (ShowLocalDataVaultsOfRemoteSystems != other.ShowLocalDataVaultsOfRemoteSystems ||
                OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems != other.OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems)
                result.Add(UserManagementResources.GLOBAL_POLICY_REMOTE_DATA_VAULTS);
            // Every comparison here goes through the property getters, so their defaults apply. A
            // set that stores no persist time and one that stores an unlimited time both read as
            // Unlimited and compare equal. DeleteAuditTrails is derived from the persist time, so
            // it only shows up together with it.
            if (ArchiveAuditTrails != other.ArchiveAuditTrails ||
                ArchiveAuditTrailsLocation != other.ArchiveAuditTrailsLocation ||
                DeleteAuditTrails != other.DeleteAuditTrails ||
                !AuditTrailPersistTime.Equals(other.AuditTrailPersistTime) ||
                OrgUnitsCanOverrideArchiveAuditTrails != other.OrgUnitsCanOverrideArchiveAuditTrails)
                result.Add(UserManagementResources.GLOBAL_POLICY_INSTRUMENT_AUDIT_TRAILS);
            
            // Only the four per-action versions and the offer flag are compared.
            // AlgorithmVersionHandling and the UpdateProcessingMethodLatest_ members are derived
            // from the same values.
            if ((OfferUpgradeForExistingProcessingMethods != other.OfferUpgradeForExistingProcessingMethods) ||
                (AlgorithmVersion_CreateSequenceViaEworkflow != other.AlgorithmVersion_CreateSequenceViaEworkflow) ||
                (AlgorithmVersion_CreateSequenceViaWizard != other.AlgorithmVersion_CreateSequenceViaWizard) ||
                (AlgorithmVersion_CreateSequenceViaSaveAs != other.AlgorithmVersion_CreateSequenceViaSaveAs) ||
                (AlgorithmVersion_CreateSequenceFromWorklist != other.AlgorithmVersion_CreateSequenceFromWorklist) ||
                (OrgUnitsCanOverrideDetectionAlgorithm != other.OrgUnitsCanOverrideDetectionAlgorithm))
                result.Add(UserManagementResources.GLOBAL_POLICY_DETECTION_ALGORITHM_VERSION);
            if (PrintWithWaterMark != other.PrintWithWaterMark ||
                OrgUnitsCanOverridePrintWithWaterMark != other.OrgUnitsCanOverridePrintWithWaterMark)
                result.Add(UserManagementResources.GLOBAL_POLICY_WATERMARK);
            // Uri values are compared with the Uri equality operator, which handles null on either
            // side. Two unset locations compare equal.
            if ((UserReportTemplatesLocation != other.UserReportTemplatesLocation) ||
                (UserReportTablesLocation != other.UserReportTablesLocation) ||
                (UserPlotsLocation != other.UserPlotsLocation) ||
                (UserResultChartsLocation != other.UserResultChartsLocation) ||
                OrgUnitsCanOverrideTemplateLocations != other.OrgUnitsCanOverrideTemplateLocations)
                result.Add(UserManagementResources.GLOBAL_POLICY_USER_TEMPLATES_LOCATION);
            if (DisplayQCSample != other.DisplayQCSample ||
                OrgUnitsCanOverrideUICustomizations != other.OrgUnitsCanOverrideUICustomizations ||
                ShowInjectionMassDetectionColumns != other.ShowInjectionMassDetectionColumns ||
                ShowNonTargetedMSProcessing != other.ShowNonTargetedMSProcessing ||
                ShowIntactProteinDeconvolution != other.ShowIntactProteinDeconvolution)
                result.Add(UserManagementResources.GLOBAL_POLICY_UI_CUSTOMIZATIONS);

            // The password is compared as text here, even though it is written out only as a hash.
            if (ObsoleteEmailConfigRecipientEmailAddress != other.ObsoleteEmailConfigRecipientEmailAddress ||
                EmailConfigSenderEmailAddress != other.EmailConfigSenderEmailAddress ||
                EmailConfigMailServer != other.EmailConfigMailServer ||
                EmailConfigMailServerUseSSL != other.EmailConfigMailServerUseSSL ||
                EmailConfigMailServerPortNumber != other.EmailConfigMailServerPortNumber ||
                EmailConfigMailServerUseDefaultCredentials != other.EmailConfigMailServerUseDefaultCredentials ||
                EmailConfigAuthenticateUser != other.EmailConfigAuthenticateUser ||
                EmailConfigAuthenticateUserPassword != other.EmailConfigAuthenticateUserPassword ||
                OrgUnitsCanOverrideEmailConfig != other.OrgUnitsCanOverrideEmailConfig)
                result.Add(UserManagementResources.GLOBAL_POLICY_EMAIL_CONFIGURATION);

            if (StationAuditEnableLogging != other.StationAuditEnableLogging ||
                OrgUnitsCanOverrideStationAudit != other.OrgUnitsCanOverrideStationAudit)
                result.Add(UserManagementResources.GLOBAL_POLICY_STATION_AUDIT);
            // Raw data verification has no override flag, so only its value is compared. The merge
            // constructor never copies it from an orgunit.
            if (RawDataEnableVerification != other.RawDataEnableVerification)
                result.Add(UserManagementResources.GLOBAL_POLICY_RAW_DATA);
            // Every updater value is compared, including the server name and drive letter, because
            // the merge copies them all as one group.
            if (UpdaterBoostSingle != other.UpdaterBoostSingle ||
                UpdaterDistributedCaching != other.UpdaterDistributedCaching ||
                UpdaterSimulateFiles != other.UpdaterSimulateFiles ||
                UpdaterDriveLetter != other.UpdaterDriveLetter ||
                UpdaterMaxActiveClients != other.UpdaterMaxActiveClients ||
                UpdaterMaxMbitPerSecond != other.UpdaterMaxMbitPerSecond ||
                UpdaterMaxNumberRequestsPerClient != other.UpdaterMaxNumberRequestsPerClient ||
                UpdaterMaxServerConnections != other.UpdaterMaxServerConnections ||
                UpdaterMaxTotalMbitPerSecond != other.UpdaterMaxTotalMbitPerSecond ||
                UpdaterServerName != other.UpdaterServerName ||
                OrgUnitsCanOverrideUpdater != other.OrgUnitsCanOverrideUpdater)
                result.Add(UserManagementResources.GLOBAL_POLICY_UPDATER);
            // The list is returned as built and is never null, so callers can test for emptiness
            // directly.
            return result;
        }
        #endregion public methods

        #region public properties

        #region User Mode
        /// <summary>
        /// Enables user mode as a global Policy. (Policy: <code>USER_MODE_ENABLED</code>)
        /// </summary>
        public bool UserModeEnabled
        {
            get => PoliciesSet.GetBoolValue(USER_MODE_ENABLED, false);
            // Every setter stores its value in the shared PoliciesSet under the policy id. The
            // getter's default applies only while no value is stored.
            set => PoliciesSet.AddBoolValue(USER_MODE_ENABLED, value);
        }

        /// <summary>
        /// Enables orgunits as a global policy. (Policy: <code>USER_MODE_ORG_UNITS_ENABLED</code>)
        /// </summary>
        public bool OrgUnitsEnabled
        {
            get => PoliciesSet.GetBoolValue(USER_MODE_ORG_UNITS_ENABLED, false);
            set => PoliciesSet.AddBoolValue(USER_MODE_ORG_UNITS_ENABLED, value);
        }
        #endregion


        #region Multi user logon

        /// <summary>
        /// Indicates if multiple clients can be logged on to the same user account
        /// at the same time. (Policy: <code>MULTI_USER_LOGON_ENABLED</code>)
        /// </summary>
        public bool AllowMultiUserLogon
        {
            get => PoliciesSet.GetBoolValue(MULTI_USER_LOGON_ENABLED, false);
            set => PoliciesSet.AddBoolValue(MULTI_USER_LOGON_ENABLED, value);
        }

        /// <summary>
        /// Indicates if a client should be logged out if the same user logs in on 
        /// an other client. This policy has only an effect when <see cref="AllowMultiUserLogon"/>
        /// is true. (Policy: <code>MULTI_USER_LOGON_LOCK_OTHER_SESSIONS</code>)
        /// </summary>
        public bool LockOtherSessions
        {
            get => PoliciesSet.GetBoolValue(MULTI_USER_LOGON_LOCK_OTHER_SESSIONS, false);
            set => PoliciesSet.AddBoolValue(MULTI_USER_LOGON_LOCK_OTHER_SESSIONS, value);
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override the following policies:
        /// <list type="bullet">
        /// <item><description><see cref="AllowMultiUserLogon"/></description></item>
        /// <item><description><see cref="LockOtherSessions"/></description></item>
        /// </list>
        /// (Policy: <code>MULTI_USER_LOGON_OVERRIDE</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideAllowMultiUserLogon
        {
            get => PoliciesSet.GetBoolValue(MULTI_USER_LOGON_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(MULTI_USER_LOGON_OVERRIDE, value);
        }
        #endregion Multi user logon

        #region Lock injections

        /// <summary>
        /// Indicates if injecting is possible via the instrument panel even if the user is not logged on. 
        /// (Policy: <code>LOCK_INJECTIONS_ENABLED</code>)
        /// </summary>
        public bool EnableLockInjections
        {
            // Unlike most flags here, injection locking defaults to true when no value is stored.
            get => PoliciesSet.GetBoolValue(LOCK_INJECTIONS_ENABLED, true);
            set => PoliciesSet.AddBoolValue(LOCK_INJECTIONS_ENABLED, value);
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override the locking of injections.
        /// (Policy: <code>LOCK_INJECTIONS_OVERRIDE</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideEnableLockInjections
        {
            get => PoliciesSet.GetBoolValue(LOCK_INJECTIONS_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(LOCK_INJECTIONS_OVERRIDE, value);
        }
        #endregion Lock injections

        #region audit trail of instruments

        /// <summary>
        /// Indicates if instrument audit trails should be archived on each change.
        /// (Policy: <see cref="INSTRUMENTS_AUDIT_TRAILS_ARCHIVE"/>)
        /// </summary>
        public bool ArchiveAuditTrails
        {
            get => PoliciesSet.GetBoolValue(INSTRUMENTS_AUDIT_TRAILS_ARCHIVE, false);
            set => PoliciesSet.AddBoolValue(INSTRUMENTS_AUDIT_TRAILS_ARCHIVE, value);
        }

        /// <summary>
        /// The path where instrument audit trails should be archived.
        /// (Policy: <see cref="INSTRUMENTS_AUDIT_TRAILS_ARCHIVE_LOCATION"/>).
        /// </summary>
        public Uri ArchiveAuditTrailsLocation
        {
            // The default is null, so callers and the report must handle an unset archive
            // location. GetUserTemplatesLocationDisplayString turns null into an empty string.
            get => PoliciesSet.GetUriValue(INSTRUMENTS_AUDIT_TRAILS_ARCHIVE_LOCATION, null);
            set => PoliciesSet.AddUriValue(INSTRUMENTS_AUDIT_TRAILS_ARCHIVE_LOCATION, value);
        }

        /// <summary>
        /// Specifies the time a archived audit trail should be persisted
        /// (Policy: <see cref="INSTRUMENTS_AUDIT_TRAILS_PERSIST_TIME"/>).
        /// </summary>
        public TimeRange AuditTrailPersistTime
        {
            get
            {
                // A missing persist time reads as Unlimited rather than null. Callers such as
                // DeleteAuditTrails and the change check can then use the result without a null
                // test.
                TimeRange result = PoliciesSet.GetTimeRangeValue(INSTRUMENTS_AUDIT_TRAILS_PERSIST_TIME, null);
                if (result == null)
                    result = new TimeRange(TimeRangeType.Unlimited);
                return result;
            }
            set => PoliciesSet.AddTimeRangeValue(INSTRUMENTS_AUDIT_TRAILS_PERSIST_TIME, value);
        }

        /// <summary>
        /// Indicates if instrument audit trails should be deleted based on the current
        /// settings for  <see cref="AuditTrailPersistTime"/>.
        /// </summary>
        public bool DeleteAuditTrails
        {
            get
            {
                TimeRange value = AuditTrailPersistTime;
                // UnknownEnumValue is treated like Unlimited, so a value that cannot be read never
                // turns deletion on. Every other range type means audit trails are deleted after
                // that time.
                if (value.Type == TimeRangeType.Unlimited || value.Type == TimeRangeType.UnknownEnumValue)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override audit trail
        /// archiving.
        /// (Policy: <see cref="INSTRUMENTS_OVERRIDE_AUDIT_TRAILS_ARCHIVE"/>).
        /// </summary>
        public bool OrgUnitsCanOverrideArchiveAuditTrails
        {
            get => PoliciesSet.GetBoolValue(INSTRUMENTS_OVERRIDE_AUDIT_TRAILS_ARCHIVE, false);
            set => PoliciesSet.AddBoolValue(INSTRUMENTS_OVERRIDE_AUDIT_TRAILS_ARCHIVE, value);
        }
        #endregion audit trail of instruments

        #region Print with Watermark

        /// <summary>
        /// Indicates if printouts should carry a watermark.
        /// (Policy: <code>REPORTING_PRINT_WITH_WATERMARK</code>)
        /// </summary>
        public bool PrintWithWaterMark
        {
            // Watermarking defaults to true, so printouts carry a watermark unless it is turned
            // off.
            get => PoliciesSet.GetBoolValue(REPORTING_PRINT_WITH_WATERMARK, true);
            set => PoliciesSet.AddBoolValue(REPORTING_PRINT_WITH_WATERMARK, value);
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override the print with watermark policy.
        /// (Policy: <code>REPORTING_OVERRIDE_PRINT_WITH_WATERMARK</code>)
        /// </summary>
        public bool OrgUnitsCanOverridePrintWithWaterMark
        {
            get => PoliciesSet.GetBoolValue(REPORTING_OVERRIDE_PRINT_WITH_WATERMARK, false);
            set => PoliciesSet.AddBoolValue(REPORTING_OVERRIDE_PRINT_WITH_WATERMARK, value);
        }
        #endregion Print with Watermark

        #region Reporting

        /// <summary>
        /// Location of user templates accessible on the common data share.
        /// Not an official policy value as it is managed by the ComponentsLogic.
        /// </summary>
        public Uri UserReportTemplatesLocation
        {
            get => PoliciesSet.GetUriValue(REPORTING_USER_TEMPLATES_LOCATION, null);
            set => PoliciesSet.AddUriValue(REPORTING_USER_TEMPLATES_LOCATION, value);
        }

        /// <summary>
        /// Location of report tables accessible on the common data share.
        /// (Policy: <code>REPORTING_REPORT_TABLES_LOCATION</code>)
        /// </summary>
        public Uri UserReportTablesLocation
        {
            get => PoliciesSet.GetUriValue(REPORTING_REPORT_TABLES_LOCATION, null);
            set => PoliciesSet.AddUriValue(REPORTING_REPORT_TABLES_LOCATION, value);
        }

        /// <summary>
        /// Location of user plots accessible on the common data share.
        /// (Policy: <code>REPORTING_USER_PLOTS_LOCATION</code>)
        /// </summary>
        public Uri UserPlotsLocation
        {
            get => PoliciesSet.GetUriValue(REPORTING_USER_PLOTS_LOCATION, null);
            set => PoliciesSet.AddUriValue(REPORTING_USER_PLOTS_LOCATION, value);
        }

        /// <summary>
        /// Location of result charts accessible on the common data share.
        /// Not an official policy value as it is managed by ComponentLogic.
        /// </summary>
        public Uri UserResultChartsLocation
        {
            get => PoliciesSet.GetUriValue(REPORTING_RESULT_CHARTS_LOCATION, null);
            set => PoliciesSet.AddUriValue(REPORTING_RESULT_CHARTS_LOCATION, value);
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override the template locations,
        /// else it can't be done.
        /// (Policy: <code>REPORTING_OVERRIDE_TEMPLATES_LOCATIONS</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideTemplateLocations
        {
            get => PoliciesSet.GetBoolValue(REPORTING_OVERRIDE_TEMPLATES_LOCATIONS, false);
            set => PoliciesSet.AddBoolValue(REPORTING_OVERRIDE_TEMPLATES_LOCATIONS, value);
        }

        /// <summary>
        /// Returns a human readable template location string.
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public static string GetUserTemplatesLocationDisplayString(Uri location)
        {
            // An unset location is shown as an empty string rather than throwing, so reports can
            // list unset locations.
            if (location == null)
                return String.Empty;
            return Uri.UnescapeDataString(location.AbsoluteUri);
        }

        #endregion Reporting

        #region Detection Algorithm Import

        /// <summary>
        /// Dictionary mapping processing actions to the corresponding algorithm version handling.
        /// </summary>
        public IDictionary<ProcessingAction, AlgorithmVersionResult> AlgorithmVersionHandling
        {
            get
            {
                // A new dictionary is built on every read, so changes a caller makes to it never
                // reach the policies. The offer flag is not included because it is a bool, not a
                // per-action version.
                return new Dictionary<ProcessingAction, AlgorithmVersionResult>()
                {
                    { ProcessingAction.CreateSequenceFromWorklist, AlgorithmVersion_CreateSequenceFromWorklist },
                    { ProcessingAction.CreateSequenceViaEworkflow, AlgorithmVersion_CreateSequenceViaEworkflow },
                    { ProcessingAction.CreateSequenceViaSaveAs, AlgorithmVersion_CreateSequenceViaSaveAs },
                    { ProcessingAction.CreateSequenceViaWizard, AlgorithmVersion_CreateSequenceViaWizard }
                };
            }
        }

        /// <summary>
        /// Should the <see cref="ProcessingPolicies.UpdateAlgorithm"/> flag of an eWorkflow processing method be ignored
        /// because policies having mandatory upgradees. Checks <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW /UseLatest</code> 
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW</code>).
        /// </summary>
        public bool UpdateProcessingMethodLatest_CreateSequenceViaEworkflow =>
            this.PoliciesSet.HasStringValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW,
                AlgorithmVersionResult.UseLatest.ToString());

        /// <summary>
        /// What should be done when a sequence is created via eWorkflow.
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW</code>)
        /// </summary>
        public AlgorithmVersionResult AlgorithmVersion_CreateSequenceViaEworkflow
        {
            // A missing value falls back to StayOnCurrent, so a processing method is not upgraded
            // unless the policy says so. The same default holds for the other three actions.
            get => PoliciesSet.GetEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW, AlgorithmVersionResult.StayOnCurrent);
            set => PoliciesSet.AddEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAEWORKFLOW, value);
        }

        /// <summary>
        /// Should the <see cref="ProcessingPolicies.UpdateAlgorithm"/> flag of an eWorkflow processing method be ignored
        /// because policies having mandatory upgradees. Checks <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD /UseLatest</code> 
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD</code>).
        /// </summary>
        public bool UpdateProcessingMethodLatest_CreateSequenceViaWizard =>
            PoliciesSet.HasStringValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD,
                AlgorithmVersionResult.UseLatest.ToString());

        /// <summary>
        /// What should be done when a sequence is created within by the Add Sample Wizard.
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD</code>)
        /// </summary>
        public AlgorithmVersionResult AlgorithmVersion_CreateSequenceViaWizard
        {
            get => PoliciesSet.GetEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD, AlgorithmVersionResult.StayOnCurrent);
            set => PoliciesSet.AddEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIAWIZARD, value);
        }

        /// <summary>
        /// Should the <see cref="ProcessingPolicies.UpdateAlgorithm"/> flag of an eWorkflow processing method be ignored
        /// because policies having mandatory upgradees. Checks <code>DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS/UseLatest</code> 
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS</code>).
        /// </summary>
        public bool UpdateProcessingMethodLatest_CreateSequenceViaSaveAs =>
            PoliciesSet.HasStringValue(DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS,
                AlgorithmVersionResult.UseLatest.ToString());

        /// <summary>
        /// What should be done when a sequence is created with SaveAs.
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS</code>)
        /// </summary>
        public AlgorithmVersionResult AlgorithmVersion_CreateSequenceViaSaveAs
        {
            get => PoliciesSet.GetEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS, AlgorithmVersionResult.StayOnCurrent);
            set => PoliciesSet.AddEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEVIASAVEAS, value);
        }

        /// <summary>
        /// Should the <see cref="ProcessingPolicies.UpdateAlgorithm"/> flag of an eWorkflow processing method be ignored
        /// because policies having mandatory upgradees. Checks <code>DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST /UseLatest</code> 
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST</code>).
        /// </summary>
        public bool UpdateProcessingMethodLatest_CreateSequenceFromWorklist =>
            this.PoliciesSet.HasStringValue(DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST,
                AlgorithmVersionResult.UseLatest.ToString());

        /// <summary>
        /// What should be done when a sequence is created by opening a sample worklist.
        /// (Policy: <code>DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST</code>)
        /// </summary>
        public AlgorithmVersionResult AlgorithmVersion_CreateSequenceFromWorklist
        {
            get => PoliciesSet.GetEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST, AlgorithmVersionResult.StayOnCurrent);
            set => PoliciesSet.AddEnumValue(DETECTION_ALGORITHM_CREATESEQUENCEFROMWORKLIST, value);
        }

        /// <summary>
        /// What should be done with processing methods associated with existing sequences
        /// Ccheck policy <code>DETECTION_ALGORITHM_OFFER_UPGRADE_FOR_EXISTING</code>.
        /// </summary>
        public bool OfferUpgradeForExistingProcessingMethods
        {
            get => PoliciesSet.GetBoolValue(DETECTION_ALGORITHM_OFFER_UPGRADE_FOR_EXISTING, false);
            set => PoliciesSet.AddBoolValue(DETECTION_ALGORITHM_OFFER_UPGRADE_FOR_EXISTING, value);
        }

        /// <summary>
        /// If this policy is true, orgUnit domain radmins can override the Detection Algorithm policies as a formerly included by upwise in common policy
        /// else it can't be done.
        /// (Policy: <code>DETECTION_ALGORITHM_OVERRIDE</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideDetectionAlgorithm
        {
            get => PoliciesSet.GetBoolValue(DETECTION_ALGORITHM_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(DETECTION_ALGORITHM_OVERRIDE, value);
        }

        /// <summary>
        /// Returns a human readable string for enum value <see cref="AlgorithmVersionResult"/>.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetAlgorithmVersionDisplayName(AlgorithmVersionResult value)
        {
            return value.ToLocalizedString();
        }

        #endregion Detection Algorithm Import

        #region Hostname resolution

        /// <summary>
        /// Controls if NetBios names should be used everywhere throughout Chromeleon
        /// (Policy: <code>NETWORK_HOST_NAME_RESOLUTION</code>)
        /// </summary>
        public bool UseNetBiosNames => NetworkNamePolicy == Utilities.NetworkNamePolicy.NETBIOS;

        /// <summary>
        /// Controls if fully qualified host names should be used everywhere throughout Chromeleon
        /// (Policy: <code>NETWORK_HOST_NAME_RESOLUTION</code>)
        /// </summary>
        public bool UseFullyQualifiedNames => NetworkNamePolicy == Utilities.NetworkNamePolicy.FQDN;

        /// <summary>
        /// Controls how host names are to be presented to the user.
        /// (Policy: <code>NETWORK_HOST_NAME_RESOLUTION</code>)
        /// </summary>
        public Utilities.NetworkNamePolicy NetworkNamePolicy
        {
            // A missing value means WORKSTATIONS. UseNetBiosNames and UseFullyQualifiedNames are
            // then both false.
            get => PoliciesSet.GetEnumValue(NETWORK_HOST_NAME_RESOLUTION, Utilities.NetworkNamePolicy.WORKSTATIONS);
            set => PoliciesSet.AddEnumValue(NETWORK_HOST_NAME_RESOLUTION, value);
        }

        /// <summary>
        /// Returns the display name for a given <see cref="Utilities.NetworkNamePolicy"/> enum value .
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetNetworkNamePolicyDisplayName(Utilities.NetworkNamePolicy value)
        {
            // The default case is listed first but still only catches values without a case of
            // their own. Such a value is shown by its enum name instead of a localized text, so a
            // new enum member still produces a readable report.
            switch (value)
            {
                default:
                    return value.ToString();

                case Utilities.NetworkNamePolicy.WORKSTATIONS:
                    return UserManagementResources.HOST_NAME_RESOLUTION_WORKSTATIONS;

                case Utilities.NetworkNamePolicy.NETBIOS:
                    return UserManagementResources.HOST_NAME_RESOLUTION_NETBIOS;

                case Utilities.NetworkNamePolicy.FQDN:
                    return UserManagementResources.HOST_NAME_RESOLUTION_FQDN;
            }
        }

        /// <summary>
        /// If this policy is true, the <see cref="NetworkNamePolicy"/> can be over-written in orgUnits.
        /// (Policy: <code>NETWORK_HOST_NAME_RESOLUTION_OVERRIDE</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideNetworkNamePolicy
        {
            get => PoliciesSet.GetBoolValue(NETWORK_HOST_NAME_RESOLUTION_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(NETWORK_HOST_NAME_RESOLUTION_OVERRIDE, value);
        }
        #endregion Hostname resolution

        #region Show Local Data Vaults of Remote Systems

        /// <summary>
        /// If true, radmins should be able to see the local data vaults of all
        /// systems included in the domain. (Policy: <code>ShowLocalDataVaultsOfRemoteSystems</code>)
        /// </summary>
        public bool ShowLocalDataVaultsOfRemoteSystems
        {
            // Defaults to true, so remote local data vaults are shown unless the policy turns them
            // off.
            get => PoliciesSet.GetBoolValue(DATAVAULTS_SHOW_REMOTE_LOCAL, true);
            set => PoliciesSet.AddBoolValue(DATAVAULTS_SHOW_REMOTE_LOCAL, value);
        }

        /// <summary>
        /// If true, orgunit domain radmins are able to override the
        /// <see cref="ShowLocalDataVaultsOfRemoteSystems"/> policy.
        /// (Policy: <code>DataVaults/RemoteSystemLocals/Override</code>).
        /// </summary>
        public bool OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems
        {
            get => PoliciesSet.GetBoolValue(DATAVAULTS_OVERRIDE_SHOW_REMOTE_LOCAL, false);
            set => PoliciesSet.AddBoolValue(DATAVAULTS_OVERRIDE_SHOW_REMOTE_LOCAL, value);

        }
        #endregion Show Local Data Vaults of Remote Systems

        #region UI Customization

        /// <summary>
        /// If true, orgUnit domain radmins can override the UI customization policies.
        /// (Policy: <code>UICUSTOMIZATIONS_OVERRIDE</code>)
        /// </summary>
        public bool OrgUnitsCanOverrideUICustomizations
        {
            get => PoliciesSet.GetBoolValue(UICUSTOMIZATIONS_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(UICUSTOMIZATIONS_OVERRIDE, value);
        }

        /// <summary>
        /// Indicates If true, QC Sample(s) are displayed in the Injection Results Tree.
        /// (Policy: <code>UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE</code>).
        /// </summary>
        public bool DisplayQCSample
        {
            get => PoliciesSet.GetBoolValue(UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE, false);
            set => PoliciesSet.AddBoolValue(UICUSTOMIZATIONS_DISPLAY_QC_SAMPLE, value);
        }


        /// <summary>
        /// If true, mass detection columns are shown on the injection page of the instrument.
        /// Defaults to false when no value is stored.
        /// </summary>
        public bool ShowInjectionMassDetectionColumns
        {
            get => PoliciesSet.GetBoolValue(UICUSTOMIZATIONS_SHOW_INJECTION_MASSDETECTION_COLUMNS, false);
            set => PoliciesSet.AddBoolValue(UICUSTOMIZATIONS_SHOW_INJECTION_MASSDETECTION_COLUMNS, value);
        }

        /// <summary>
        /// If true, shows the NonTargeted MS Processing visible in sample ribbon.
        /// Default value is true.
        /// (Policy: <code>UICUSTOMIZATIONS_SHOW_NONTARGETED_MS_PROCESSING</code>).
        /// </summary>
        public bool ShowNonTargetedMSProcessing
        {
            // Defaults to true, as the summary above says. The QC sample and mass detection flags
            // default to false.
            get => PoliciesSet.GetBoolValue(UICUSTOMIZATIONS_SHOW_NONTARGETED_MS_PROCESSING, true);
            set => PoliciesSet.AddBoolValue(UICUSTOMIZATIONS_SHOW_NONTARGETED_MS_PROCESSING, value);
        }

        /// <summary>
        /// If true, shows the Intact Protein Deconvolution visible in sample ribbon.
        /// Default value is true.
        /// (Policy: <code>UICUSTOMIZATIONS_SHOW_INTACT_PROTEIN_DECONVOLUTION</code>).
        /// </summary>
        public bool ShowIntactProteinDeconvolution
        {
            get => PoliciesSet.GetBoolValue(UICUSTOMIZATIONS_SHOW_INTACT_PROTEIN_DECONVOLUTION, true);
            set => PoliciesSet.AddBoolValue(UICUSTOMIZATIONS_SHOW_INTACT_PROTEIN_DECONVOLUTION, value);
        }

        #endregion UI Customization


        #region Email configuration

        /// <summary>
        /// The recipient email address used while notifying Daemon observers
        /// (Policy: <code>EMAIL_CONFIG_RECIPIENT_EMAIL_ADDRESS</code>)
        /// </summary>
        public string ObsoleteEmailConfigRecipientEmailAddress
        {
            // A missing value reads as an empty string, as do the other email strings. The change
            // check therefore treats unset and empty as the same.
            get => PoliciesSet.GetStringValue(EMAIL_CONFIG_RECIPIENT_EMAIL_ADDRESS, String.Empty);
            set => PoliciesSet.AddStringValue(EMAIL_CONFIG_RECIPIENT_EMAIL_ADDRESS, value);
        }


        /// <summary>
        /// The recipient mailserver uri used while notifying Daemon observers
        /// (Policy: <code>EMAIL_CONFIG_RECIPIENT_MAIL_SERVER</code>)
        /// </summary>
        public string EmailConfigMailServer
        {
            get => PoliciesSet.GetStringValue(EMAIL_CONFIG_RECIPIENT_MAIL_SERVER, String.Empty);
            set => PoliciesSet.AddStringValue(EMAIL_CONFIG_RECIPIENT_MAIL_SERVER, value);
        }

        /// <summary>
        /// The sender email address user
        /// (Policy: <code>EMAIL_CONFIG_SENDER_EMAIL_ADDRESS</code>)
        /// </summary>
        public string EmailConfigSenderEmailAddress
        {
            get => PoliciesSet.GetStringValue(EMAIL_CONFIG_SENDER_EMAIL_ADDRESS, String.Empty);
            set => PoliciesSet.AddStringValue(EMAIL_CONFIG_SENDER_EMAIL_ADDRESS, value);
        }


        /// <summary>
        /// The sender authenticate user while sending emails
        /// (Policy: (<code>EMAIL_CONFIG_AUTH_USER</code>)
        /// </summary>
        public string EmailConfigAuthenticateUser
        {
            get => PoliciesSet.GetStringValue(EMAIL_CONFIG_AUTH_USER, String.Empty);
            set => PoliciesSet.AddStringValue(EMAIL_CONFIG_AUTH_USER, value);
        }

        /// <summary>
        /// The password of the sender authenticate user while sending emails
        /// (Policy: <code>EMAIL_CONFIG_AUTH_USER_PASSWORD</code>)
        /// </summary>
        public string EmailConfigAuthenticateUserPassword
        {
            get => PoliciesSet.GetStringValue(EMAIL_CONFIG_AUTH_USER_PASSWORD, String.Empty);
            set => PoliciesSet.AddStringValue(EMAIL_CONFIG_AUTH_USER_PASSWORD, value);
        }

        /// <summary>
        /// The Email Mail Server use SSL while sending emails
        /// (Policy: <code>EMAIL_CONFIG_MAIL_SERVER_USESSL</code>)
        /// </summary>
        public bool EmailConfigMailServerUseSSL
        {
            get => PoliciesSet.GetBoolValue(EMAIL_CONFIG_MAIL_SERVER_USESSL, false);
            set => PoliciesSet.AddBoolValue(EMAIL_CONFIG_MAIL_SERVER_USESSL, value);
        }

        /// <summary>
        /// The Email Mail Server use Current User Credentials while sending emails
        /// (Policy: <code>EMAIL_CONFIG_MAIL_SERVER_DEFAULT_CREDENTIALS</code>)
        /// </summary>
        public bool EmailConfigMailServerUseDefaultCredentials
        {
            get => PoliciesSet.GetBoolValue(EMAIL_CONFIG_MAIL_SERVER_DEFAULT_CREDENTIALS, false);
            set => PoliciesSet.AddBoolValue(EMAIL_CONFIG_MAIL_SERVER_DEFAULT_CREDENTIALS, value);
        }

        /// <summary>
        /// The recipient Mail Server Port Number used while notifying Daemon observers
        /// (Policy: <code>EMAIL_CONFIG_MAIL_SERVER_PORT</code>)
        /// </summary>
        public int EmailConfigMailServerPortNumber
        {
            // A missing port reads as 25, the standard SMTP port.
            get => PoliciesSet.GetIntValue(EMAIL_CONFIG_MAIL_SERVER_PORT, 25);
            set => PoliciesSet.AddIntValue(EMAIL_CONFIG_MAIL_SERVER_PORT, value);
        }

        /// <summary>
        /// If true, orgUnit domain radmins can override the email configuration.
        /// (Policy: <code>EMAIL_CONFIG_OVERRIDE</code>
        /// </summary>
        public bool OrgUnitsCanOverrideEmailConfig
        {
            get => PoliciesSet.GetBoolValue(EMAIL_CONFIG_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(EMAIL_CONFIG_OVERRIDE, value);
        }
        #endregion Email configuration

        #region Station Audit Logging

        /// <summary>
        /// If true, Station Audit Logging is enable in all orgunits.
        /// (Policy: <code>STATION_AUDIT_ENABLE_LOGGING</code>)
        /// </summary>
        public bool StationAuditEnableLogging
        {
            get => PoliciesSet.GetBoolValue(STATION_AUDIT_ENABLE_LOGGING, false);
            set => PoliciesSet.AddBoolValue(STATION_AUDIT_ENABLE_LOGGING, value);
        }

        /// <summary>
        /// If true, orgUnit domain radmins can override the station audit policies.
        /// (Policy: <code>STATION_AUDIT_OVERRIDE</code>
        /// </summary>
        public bool OrgUnitsCanOverrideStationAudit
        {
            get => PoliciesSet.GetBoolValue(STATION_AUDIT_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(STATION_AUDIT_OVERRIDE, value);
        }
        #endregion Station Audit

        #region License

        /// <summary>
        /// If true, send e-mail notification on achieving grace period warning time.
        /// (Policy: <code>LICENSE_GRACE_PERIOD_NOTIFICATION_ENABLE</code>
        /// </summary>
        public bool LicenseGracePeriodNotificationEnabled
        {
            get => PoliciesSet.GetBoolValue(LICENSE_GRACE_PERIOD_NOTIFICATION_ENABLE, false);
            set => PoliciesSet.AddBoolValue(LICENSE_GRACE_PERIOD_NOTIFICATION_ENABLE, value);
        }

        /// <summary>
        /// The email address of the notifications recipient. (Policy: <code>LICENSE_GRACE_PERIOD_NOTIFICATION_RECIPIENT</code>
        /// </summary>
        public string LicenseGracePeriodNotificationRecipient
        {
            get => PoliciesSet.GetStringValue(LICENSE_GRACE_PERIOD_NOTIFICATION_RECIPIENT, String.Empty);
            set => PoliciesSet.AddStringValue(LICENSE_GRACE_PERIOD_NOTIFICATION_RECIPIENT, value);
        }

        /// <summary>
        /// The notice period in days. (Policy: <code>LICENSE_GRACE_PERIOD_NOTICE_PERIOD</code>)
        /// </summary>
        public int LicenseGracePeriodNoticePeriod
        {
            // A missing notice period reads as 14 days.
            get => PoliciesSet.GetIntValue(LICENSE_GRACE_PERIOD_NOTICE_PERIOD, 14);
            set => PoliciesSet.AddIntValue(LICENSE_GRACE_PERIOD_NOTICE_PERIOD, value);
        }

        /// <summary>
        /// The resend interval time m hours
        /// </summary>
        public int LicenseGracePeriodResendInterval
        {
            // A missing resend interval reads as 24 hours.
            get => PoliciesSet.GetIntValue(LICENSE_GRACE_PERIOD_RESEND_INTERVAL, 24);
            set => PoliciesSet.AddIntValue(LICENSE_GRACE_PERIOD_RESEND_INTERVAL, value);
        }

        /// <summary>
        /// If true, orgUnit domain radmins can override the license policies
        /// </summary>
        public bool OrgUnitsCanOverrideLicense
        {
            get => PoliciesSet.GetBoolValue(LICENSE_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(LICENSE_OVERRIDE, value);
        }
        #endregion License

        #region Raw Data

        /// <summary>
        /// If true, verifies the signed RAW data file.
        /// (Policy: <code>RAW_DATA_ENABLE_VERIFICATION</code>)
        /// </summary>
        public bool RawDataEnableVerification
        {
            get => PoliciesSet.GetBoolValue(RAW_DATA_ENABLE_VERIFICATION, false);
            set => PoliciesSet.AddBoolValue(RAW_DATA_ENABLE_VERIFICATION, value);
        }
        #endregion Raw Data

        #region Updater

        /// <summary>
        /// Specifies if updater should be allowed to overwrite orgunit level policies.
        /// </summary>
        public bool OrgUnitsCanOverrideUpdater
        {
            get => PoliciesSet.GetBoolValue(UPDATER_OVERRIDE, false);
            set => PoliciesSet.AddBoolValue(UPDATER_OVERRIDE, value);
        }

        /// <summary>
        /// True enables the simulation of distributed file reading.
        /// (Policy: <code>UPDATER_SIMULATEFILES</code>)
        /// </summary>
        public bool UpdaterSimulateFiles
        {
            get => PoliciesSet.GetBoolValue(UPDATER_SIMULATEFILES, false);
            set => PoliciesSet.AddBoolValue(UPDATER_SIMULATEFILES, value);
        }

        /// <summary>
        /// The maximum mbit per second for a particular request. 0 is unlimited.
        /// (Policy: <code>UPDATER_MAXMBITPERSECOND</code>)
        /// </summary>
        public int UpdaterMaxMbitPerSecond
        {
            // A missing value reads as 8 Mbit per second for each request. A stored value of 0
            // means no limit.
            get => PoliciesSet.GetIntValue(UPDATER_MAXMBITPERSECOND, 8);
            set => PoliciesSet.AddIntValue(UPDATER_MAXMBITPERSECOND, value);
        }

        /// <summary>
        /// The maximum mbit per second for all requests of the server. 0 is unlimited.
        /// (Policy: <code>UPDATER_MAXTOTALMBITPERSECOND</code>)
        /// </summary>
        public int UpdaterMaxTotalMbitPerSecond
        {
            // A missing value reads as 120 Mbit per second for the whole server. A stored value of
            // 0 means no limit.
            get => PoliciesSet.GetIntValue(UPDATER_MAXTOTALMBITPERSECOND, 120);
            set => PoliciesSet.AddIntValue(UPDATER_MAXTOTALMBITPERSECOND, value);
        }

        /// <summary>
        /// Number of maximum server connections allowed.
        /// (Policy: <code>UPDATER_MAXSERVERCONNECTIONS</code>)
        /// </summary>
        public int UpdaterMaxServerConnections
        {
            // A missing value reads as 5 server connections.
            get => PoliciesSet.GetIntValue(UPDATER_MAXSERVERCONNECTIONS, 5);
            set => PoliciesSet.AddIntValue(UPDATER_MAXSERVERCONNECTIONS, value);
        }

        /// <summary>
        /// Number of maximum different clients that can request data.
        /// (Policy: <code>UPDATER_MAXACTIVECLIENTS</code>)
        /// </summary>
        public int UpdaterMaxActiveClients
        {
            // A missing value reads as 3 active clients.
            get => PoliciesSet.GetIntValue(UPDATER_MAXACTIVECLIENTS, 3);
            set => PoliciesSet.AddIntValue(UPDATER_MAXACTIVECLIENTS, value);
        }

        /// <summary>
        /// Number of maximum requests each clients is able to make.
        /// (Policy: <code>UPDATER_MAXNUMBERREQUESTSPERCLIENT</code>)
        /// </summary>
        public int UpdaterMaxNumberRequestsPerClient
        {
            // A missing value reads as 3 requests per client.
            get => PoliciesSet.GetIntValue(UPDATER_MAXNUMBERREQUESTSPERCLIENT, 3);
            set => PoliciesSet.AddIntValue(UPDATER_MAXNUMBERREQUESTSPERCLIENT, value);
        }

        /// <summary>
        /// True enables distributed caching on the cache computers to prevent bottlenecks.
        /// (Policy: <code>UPDATER_DISTRIBUTEDCACHING</code>)
        /// </summary>
        public bool UpdaterDistributedCaching
        {
            get => PoliciesSet.GetBoolValue(UPDATER_DISTRIBUTEDCACHING, false);
            set => PoliciesSet.AddBoolValue(UPDATER_DISTRIBUTEDCACHING, value);
        }

        /// <summary>
        /// Indicate whether attempts to restrict download by one client should temporarily boost the allocation for this client
        /// (Updater/BoostSingle) (True or False)
        /// </summary>
        public bool UpdaterBoostSingle
        {
            // Defaults to true when no value is stored.
            get => PoliciesSet.GetBoolValue(UPDATER_BOOSTSINGLE, true);
            set => PoliciesSet.AddBoolValue(UPDATER_BOOSTSINGLE, value);
        }

        /// <summary>
        /// The drive letter for the data mount (Edit text)
        /// (Updater/DriveLetter) (Y:)
        /// </summary>
        public string UpdaterDriveLetter
        {
            // A missing value reads as "Y:". Whatever text is stored is returned unchanged.
            get => PoliciesSet.GetStringValue(UPDATER_DRIVELETTER, "Y:");
            set => PoliciesSet.AddStringValue(UPDATER_DRIVELETTER, value);
        }

        /// <summary>
        /// The name of the update server
        /// (Updater/ServerName) 
        /// </summary>
        public string UpdaterServerName
        {
            // A missing server name reads as an empty string rather than null.
            get => PoliciesSet.GetStringValue(UPDATER_SERVERNAME, "");
            set => PoliciesSet.AddStringValue(UPDATER_SERVERNAME, value);
        }
        #endregion Updater


        #endregion public properties

        #region ICmFormattedSerializableImplementation

        /// <summary>
        /// Serializes all properties to the given target member by member.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Each group is written as a sub-object tagged with this runtime type name, so a
            // derived type writes its own name.
            string className = this.GetType().Name;

            // User Mode
            ICmFormattedSerializationTarget userTarget = target.AddSubObject("UserMode", className);
            userTarget.WriteYesNo("UserModeEnabled", UserModeEnabled);
            userTarget.WriteYesNo("OrgUnitsEnabled", OrgUnitsEnabled);

            // Hosnamepolicy
            ICmFormattedSerializationTarget hostTarget = target.AddSubObject("HostNameResolution", className);
            // The localized display name is written, not the enum name, so the report text depends
            // on the UI language.
            hostTarget.WriteProperty("NetworkNameMode", GetNetworkNamePolicyDisplayName(NetworkNamePolicy));
            hostTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideNetworkNamePolicy);

            // Multi user logon
            ICmFormattedSerializationTarget multiTarget = target.AddSubObject("MultiUserLogon", className);
            multiTarget.WriteYesNo("MultiUserLogonEnabled", AllowMultiUserLogon);
            multiTarget.WriteYesNo("LockOtherSessions", LockOtherSessions);
            multiTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideAllowMultiUserLogon);

            // Injections
            ICmFormattedSerializationTarget lockInjectionTarget = target.AddSubObject("LockInjections", className);
            lockInjectionTarget.WriteYesNo("LockInjectionsEnabled", EnableLockInjections);
            lockInjectionTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideEnableLockInjections);

            // remote data
            ICmFormattedSerializationTarget remoteDataTarget = target.AddSubObject("RemoteDataVaults", className);
            remoteDataTarget.WriteYesNo("ShowLocalDataVaultsOfRemoteSystems", ShowLocalDataVaultsOfRemoteSystems);
            remoteDataTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideShowLocalDataVaultsOfRemoteSystems);

            // instrument audit trails
            ICmFormattedSerializationTarget instAudTarget = target.AddSubObject("InstrumentAuditTrails", className);
            // WriteValueOrNo pairs the flag with its detail value. The location or persist time is
            // meant to stand in for a plain yes when the flag is set.
            instAudTarget.WriteValueOrNo("ArchiveInstrumentAuditTrails", ArchiveAuditTrails, ArchiveAuditTrailsLocation);
            // The persist time from the getter is never null, because a missing value reads as
            // Unlimited.
            instAudTarget.WriteValueOrNo("DeleteInstrumentAuditTrails", DeleteAuditTrails, AuditTrailPersistTime);
            instAudTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideArchiveAuditTrails);

            // detection algorithm version
            ICmFormattedSerializationTarget algVersionTarget = target.AddSubObject("DetectionAlgorithmVersion", className);
            algVersionTarget.WriteYesNo("OfferUpgradeForExistingProcessingMethods", OfferUpgradeForExistingProcessingMethods);
            // Localized display names are written here too, rather than the stored enum text.
            algVersionTarget.WriteProperty("AlgorithmVersionCreateSequenceViaEworkflow", GetAlgorithmVersionDisplayName(AlgorithmVersion_CreateSequenceViaEworkflow));
            algVersionTarget.WriteProperty("AlgorithmVersionCreateSequenceViaWizard", GetAlgorithmVersionDisplayName(AlgorithmVersion_CreateSequenceViaWizard));
            algVersionTarget.WriteProperty("AlgorithmVersionCreateSequenceViaSaveAs", GetAlgorithmVersionDisplayName(AlgorithmVersion_CreateSequenceViaSaveAs));
            algVersionTarget.WriteProperty("AlgorithmVersionCreateSequenceFromWorklist", GetAlgorithmVersionDisplayName(AlgorithmVersion_CreateSequenceFromWorklist));
            algVersionTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideDetectionAlgorithm);

            // watermark
            ICmFormattedSerializationTarget watermarkTarget = target.AddSubObject("PrintWithWatermark", className);
            watermarkTarget.WriteYesNo("PrintWithWatermarkEnabled", PrintWithWaterMark);
            watermarkTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverridePrintWithWaterMark);

            // User Templates
            ICmFormattedSerializationTarget templateTarget = target.AddSubObject("UserTemplates", className);
            templateTarget.WriteProperty("UserReportTemplates", GetUserTemplatesLocationDisplayString(UserReportTemplatesLocation));
            templateTarget.WriteProperty("UserReportTables", GetUserTemplatesLocationDisplayString(UserReportTablesLocation));
            templateTarget.WriteProperty("UserPlots", GetUserTemplatesLocationDisplayString(UserPlotsLocation));
            templateTarget.WriteProperty("UserResultCharts", GetUserTemplatesLocationDisplayString(UserResultChartsLocation));
            templateTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideTemplateLocations);

            // UI Customization
            ICmFormattedSerializationTarget uITarget = target.AddSubObject(m_UICustomizations, className);
            uITarget.WriteYesNo("DisplayQCSample", DisplayQCSample);
            uITarget.WriteYesNo("ShowInjectionMassDetectionColumns", ShowInjectionMassDetectionColumns);
            uITarget.WriteYesNo("ShowNonTargetedMSProcessing", ShowNonTargetedMSProcessing);
            uITarget.WriteYesNo("ShowIntactProteinDeconvolution", ShowIntactProteinDeconvolution);
            uITarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideUICustomizations);

            // Email configuration
            ICmFormattedSerializationTarget emailTarget = target.AddSubObject("EmailConfiguration", className);
            // The property name in the report stays "EmailRecipents" as written, so existing
            // reports keep matching.
            emailTarget.WriteProperty("EmailRecipents", ObsoleteEmailConfigRecipientEmailAddress);
            emailTarget.WriteProperty("EmailSender", EmailConfigSenderEmailAddress);
            emailTarget.WriteProperty("EmailMailServer", EmailConfigMailServer);
            // The property name says TLS, but the value is the SSL flag.
            emailTarget.WriteYesNo("EmailEnableTLS", EmailConfigMailServerUseSSL);
            // Numbers are written with the invariant culture, so the report does not change with
            // the machine's number format. The same holds for the license and updater numbers
            // below.
            emailTarget.WriteProperty("EmailPortNumber", EmailConfigMailServerPortNumber.ToString(CultureInfo.InvariantCulture));
            emailTarget.WriteYesNo("EmailUseCurrentUserCredentials", EmailConfigMailServerUseDefaultCredentials);
            emailTarget.WriteProperty("EmailAuthenticationUser", EmailConfigAuthenticateUser);
            // Only a hash code of the password is written, not its text, so two reports can show
            // whether the password changed without showing it. A null password is written as 0,
            // and so is any string whose hash code happens to be 0.
            emailTarget.WriteHashValue("EmailAuthenticationPassword", EmailConfigAuthenticateUserPassword?.GetHashCode() ?? 0);
            emailTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideEmailConfig);

            // Station audit logging
            ICmFormattedSerializationTarget stationAuditTarget = target.AddSubObject("StationAuditLogging", className);
            stationAuditTarget.WriteYesNo("StationAuditLoggingEnabled", StationAuditEnableLogging);
            stationAuditTarget.WriteYesNo("OrgUnitOverride", OrgUnitsCanOverrideStationAudit);

            // License
            ICmFormattedSerializationTarget licenseTarget = target.AddSubObject("License", className);
            // The license group writes no OrgUnitOverride entry.
            licenseTarget.WriteYesNo("LicenseGracePeriodNotificationEnabled", LicenseGracePeriodNotificationEnabled);
            licenseTarget.WriteProperty("LicenseGracePeriodNotificationRecipient", LicenseGracePeriodNotificationRecipient);
            licenseTarget.WriteProperty("LicenseGracePeriodNoticePeriod", LicenseGracePeriodNoticePeriod.ToString(CultureInfo.InvariantCulture));
            licenseTarget.WriteProperty("LicenseGracePeriodResendInterval", LicenseGracePeriodResendInterval.ToString(CultureInfo.InvariantCulture));

            // Raw Data
            ICmFormattedSerializationTarget rawDataTarget = target.AddSubObject("RawData", className);
            // The raw data group has a single entry and no override flag.
            rawDataTarget.WriteYesNo("RawDataVerificationEnabled", RawDataEnableVerification);

            // Updater
            ICmFormattedSerializationTarget updaterTarget = target.AddSubObject("Updater", className);
            updaterTarget.WriteProperty("UpdaterServerName", UpdaterServerName);
            updaterTarget.WriteYesNo("UpdaterBoostSingle", UpdaterBoostSingle);
            updaterTarget.WriteYesNo("UpdaterDistributedCaching", UpdaterDistributedCaching);
            updaterTarget.WriteProperty("UpdaterDriveLetter", UpdaterDriveLetter);
            updaterTarget.WriteProperty("UpdaterMaxActiveClients", UpdaterMaxActiveClients.ToString(CultureInfo.InvariantCulture));
            updaterTarget.WriteProperty("UpdaterMaxMbitPerSecond", UpdaterMaxMbitPerSecond.ToString(CultureInfo.InvariantCulture));
            updaterTarget.WriteProperty("UpdaterMaxNumberRequestsPerClient", UpdaterMaxNumberRequestsPerClient.ToString(CultureInfo.InvariantCulture));
            updaterTarget.WriteProperty("UpdaterMaxServerConnections", UpdaterMaxServerConnections.ToString(CultureInfo.InvariantCulture));
            updaterTarget.WriteProperty("UpdaterMaxTotalMbitPerSecond", UpdaterMaxTotalMbitPerSecond.ToString(CultureInfo.InvariantCulture));
            updaterTarget.WriteYesNo("UpdaterSimulateFiles", UpdaterSimulateFiles);
        }

        #endregion ICmFormattedSerializableImplementation

    }

}
