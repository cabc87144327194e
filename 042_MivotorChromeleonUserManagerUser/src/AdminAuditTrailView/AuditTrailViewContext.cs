/*
 * Describes how the administrator audit trail viewer is set up for each area it can be opened
 * from. It holds the display name, the ordered grid columns, the help topic, the image, the user
 * profile key and the slot list. The constructor that takes a context type first runs the default
 * constructor, which sets everything up as Custom. It then runs one context-specific initializer
 * that fills the columns, name and help topic, and finally recomputes the profile key from the
 * chosen type. The report type is not stored but mapped from the current context type each time it
 * is read. The virtual hooks for control setup, the initial time range and filter changes let
 * derived contexts change the viewer's behaviour, while the base versions do little or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.UserManager;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Reflects Administrator Audit Viewer to what context the viewer is shown.
    /// </summary>
    public class AuditTrailViewContext
    {
        /// <summary>
        /// The viewer context type.
        /// </summary>
        public enum ViewerContextType
        {
            /// <summary>
            /// The administrator audit trail viewer shows in org unit summary context
            /// </summary>
            OrgUnitSummary,
            /// <summary>
            /// The administrator audit trail viewer shows in user management context
            /// </summary>
            UserManagement,
            /// <summary>
            /// The administrator audit trail viewer shows in global polices context
            /// </summary>
            GlobalPolicies,
            /// <summary>
            /// The administrator audit trail viewer shows in e-workflow tags context
            /// </summary>
            EWorkflowTags,

            /// <summary>
            /// The administrator audit trail viewer shows in instrument configuration context
            /// </summary>
            InstrumentConfiguration,

            /// <summary>
            /// The administrator audit trail viewer shows in discovery configuration context
            /// </summary>
            Discovery,

            /// <summary>
            /// The administrator audit trail viewer shows in Data vault management context
            /// </summary>
            DataVaultManagement,

            /// <summary>
            /// The administrator audit trail viewer shows in admin audit trail plugin context
            /// </summary>
            Custom,

            /// <summary>
            /// The administrator audit trail viewer shows in Station management context
            /// </summary>
            Station,
        }
        /// <summary>
        /// Selects which initializer the constructor runs, sets the default profile key and drives
        /// the ReportType mapping.
        /// </summary>
        private AuditTrailViewContext.ViewerContextType m_ContextType;
        /// <summary>
        /// Stays null until Columns is first read. The initializers add through that property, so
        /// their first Add creates the list, and the order of their Add calls is the column order.
        /// </summary>
        private List<AuditTrailColumnInfo> m_Columns;
        /// <summary>
        /// Null until Slots is read or assigned a non-null sequence. Assigning null resets it, so
        /// the next read creates an empty list.
        /// </summary>
        private List<AdminAuditTrailSlot> m_Slots;
        private string m_Name;
        /// <summary>
        /// Has no initial value, so it stays null unless a caller sets it through the property.
        /// </summary>
        private string m_ComputerNameForLocalAuditTrail;
        /// <summary>
        /// Derived from the context type name, for example "UserManagement", unless a caller
        /// assigns another key.
        /// </summary>
        private string m_UserProfileKeyName;
        private Image m_Image;
        private HelpTopicId m_HelpTopic;

        /// <summary>
        /// Constructs an AuditTrailViewContext object
        /// </summary>
        public AuditTrailViewContext()
        {
            // A context built with this constructor alone has no columns, a null name,
            // HelpTopicId.None and, through GetReportType, the generic ReportType.AuditTrail.
            m_ContextType = ViewerContextType.Custom;
            m_Name = null;
            // Every context starts with this same 16x16 image, and none of the initializers
            // replaces it.
            m_Image = UserManagementImages.AuditTrailImage_16x16;
            // At this point this always yields "Custom". The typed constructor overwrites it after
            // its own initialization.
            m_UserProfileKeyName = m_ContextType.ToString();
            m_HelpTopic = HelpTopicId.None;
        }

        /// <summary>
        /// Constructs an AuditTrailViewContext object for given context
        /// </summary>
        public AuditTrailViewContext(AuditTrailViewContext.ViewerContextType context)
            : this()
        {
            // This must be assigned before the switch, because the switch and the later profile
            // key computation both read the field rather than the parameter.
            m_ContextType = context;
            // Custom, and any value that no case lists, falls through without initialization and
            // keeps the empty column list, null name and HelpTopicId.None set by this().
            switch (m_ContextType)
            {
                case ViewerContextType.OrgUnitSummary:
                    InitOrgUnitSummaryContext();
                    break;
                case ViewerContextType.UserManagement:
                    InitUserManagementContext();
                    break;
                case ViewerContextType.GlobalPolicies:
                    InitGlobalPoliciesContext();
                    break;
                case ViewerContextType.EWorkflowTags:
                    InitEWorkflowTagsContext();
                    break;
                case ViewerContextType.InstrumentConfiguration:
                    InitInstrumentConfigurationContext();
                    break;
                case ViewerContextType.Discovery:
                    InitDiscoveryConfigurationContext();
                    break;
                case ViewerContextType.DataVaultManagement:
                    InitDataVaultManagementContext();
                    break;
                case ViewerContextType.Station:
                    InitStationContext();
                    break;
            }
            // Needed because this() computed the key while the type was still Custom. Without this
            // line every context would share the "Custom" key. For example, passing Station gives
            // "Station".
            m_UserProfileKeyName = m_ContextType.ToString();
        }

        /// <summary>
        /// This is the widest column set, 13 columns, and the only one that starts with category.
        /// Because the constructor calls exactly one initializer, Columns is empty when this runs.
        /// </summary>
        private void InitOrgUnitSummaryContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_ORGUNIT_SUMMARY;
            // Columns and HelpTopic are virtual, so during construction these calls already reach
            // any override in a derived class.
            Columns.Add(new AuditTrailColumnInfo("category"));
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("server_host"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            Columns.Add(new AuditTrailColumnInfo("old_value"));
            Columns.Add(new AuditTrailColumnInfo("new_value"));
            HelpTopic = HelpTopicId.OrgUnit_AuditTrail;
        }

        /// <summary>
        /// Uses the org unit summary columns in the same order but without category and
        /// server_host, which leaves 11 columns, including old_value and new_value.
        /// </summary>
        private void InitUserManagementContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_USER_MANAGEMENT;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            Columns.Add(new AuditTrailColumnInfo("old_value"));
            Columns.Add(new AuditTrailColumnInfo("new_value"));
            HelpTopic = HelpTopicId.UserMgr_AuditTrail;
        }

        /// <summary>
        /// Has 9 columns with operation placed before affected_object, and no server_host,
        /// old_value or new_value.
        /// </summary>
        private void InitEWorkflowTagsContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_EWORKFLOW_TAGS;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.UserMgr_Tags_AuditTrail;
        }

        /// <summary>
        /// Has 9 columns: the user management set without old_value and new_value.
        /// </summary>
        private void InitGlobalPoliciesContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_GLOBAL_POLICIES;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.GlobalPol_AuditTrail;
        }

        /// <summary>
        /// Has 9 columns, with server_host in place of affected_object and no old_value or
        /// new_value.
        /// </summary>
        private void InitInstrumentConfigurationContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_INSTRUMENT_CONFIGURATION;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("server_host"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.DiscoveryServices_InstrumentConfigAuditTrailView;
        }

        /// <summary>
        /// Has 10 columns, with user_comment placed before affected_object and server_host,
        /// followed by old_value.
        /// </summary>
        private void InitDiscoveryConfigurationContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_INSTRUMENT_CONFIGURATION;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("server_host"));
            Columns.Add(new AuditTrailColumnInfo("old_value"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.AdminAuditViewerDiscoveryTopic;
        }

        /// <summary>
        /// The only context with an object_type column. Its 12 columns put old_value and new_value
        /// before user_comment.
        /// </summary>
        private void InitDataVaultManagementContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_DATA_VAULT_MANAGEMENT;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("user_name"));
            Columns.Add(new AuditTrailColumnInfo("object_type"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("old_value"));
            Columns.Add(new AuditTrailColumnInfo("new_value"));
            Columns.Add(new AuditTrailColumnInfo("user_comment"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("computer_name"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.DiscoveryServices_DataVaultManagerAuditTrailView;
        }

        /// <summary>
        /// The narrowest set, with 6 columns and no user_name, user_comment or computer_name.
        /// </summary>
        private void InitStationContext()
        {
            m_Name = Resources.AUDIT_CONTEXT_STATION;
            Columns.Add(new AuditTrailColumnInfo("time_stamp"));
            Columns.Add(new AuditTrailColumnInfo("operation"));
            Columns.Add(new AuditTrailColumnInfo("affected_object"));
            Columns.Add(new AuditTrailColumnInfo("additional_info"));
            Columns.Add(new AuditTrailColumnInfo("app_name"));
            Columns.Add(new AuditTrailColumnInfo("app_version"));
            HelpTopic = HelpTopicId.DiscoveryServices_StationAuditTrailView;
        }

        /// <summary>
        /// Gets or sets the context type
        /// </summary>
        public virtual AuditTrailViewContext.ViewerContextType ContextType
        {
            get { return m_ContextType; }
            // Only the type changes here. Columns, Name, HelpTopic and UserProfileKeyName keep
            // their values from construction, while ReportType follows the new value because it is
            // computed on each read.
            set { m_ContextType = value; }
        }

        /// <summary>
        /// Gets the column of AuditTrailGrid
        /// </summary>
        public virtual IList<AuditTrailColumnInfo> Columns
        {
            get
            {
                if (m_Columns == null)
                {
                    m_Columns = new List<AuditTrailColumnInfo>();
                }
                return m_Columns;
            }
        }

        /// <summary>
        /// Gets or sets the slot
        /// </summary>
        public virtual IEnumerable<AdminAuditTrailSlot> Slots
        {

            // Never returns null, so callers can enumerate it without a check.
            get
            {
                if (m_Slots == null)
                {
                    m_Slots = new List<AdminAuditTrailSlot>();
                }
                return m_Slots;
            }

            set
            {
                // Assigning null clears the slots. The getter then hands out a fresh empty list
                // instead of null.
                if (value == null)
                {
                    m_Slots = null;
                }
                else
                {
                    // Copies the given sequence into a new list, so a lazy source is enumerated
                    // once here and later changes to the caller's collection are not seen.
                    m_Slots = new List<AdminAuditTrailSlot>(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the viewer context name
        /// </summary>
        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Gets or sets the viewer context image
        /// </summary>
        public virtual Image Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        /// <summary>
        /// Gets or sets the computer name that the Administrator Audit Trail Viewer shows the audit trail of.
        /// </summary>
        public virtual string ComputerNameForLocalAuditTrail
        {
            get { return m_ComputerNameForLocalAuditTrail; }
            set { m_ComputerNameForLocalAuditTrail = value; }
        }

        /// <summary>
        /// Not cached, so changing ContextType after construction changes the report type at once.
        /// </summary>
        internal ReportType ReportType
        {
            get { return GetReportType(ContextType); }
        }
             
        /// <summary>
        /// Gets help topic link
        /// </summary>
        public virtual HelpTopicId HelpTopic
        {
            get { return m_HelpTopic; }
            set { m_HelpTopic = value; }
        }

        /// <summary>
        /// Gets or sets the user profile key name
        /// </summary>
        public virtual string UserProfileKeyName
        {
            get
            {
                return m_UserProfileKeyName;
            }
            set
            {
                m_UserProfileKeyName = value;
            }
        }

        /// <summary>
        /// Cuts the time of day to midnight and then adds one day. For example, 14:30 on the last
        /// day of a month becomes 00:00 on the first day of the next month, because DateTime
        /// addition rolls over months and years.
        /// </summary>
        private static DateTime BeginOfNextDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0) + new TimeSpan(1, 0, 0, 0);
        }

        /// <summary>
        /// Initializes right part of the Administrator Audit Trail Viewer, e.g. adding
        /// toolbar buttons.
        /// </summary>
        /// <param name="control">The Administrator Audit Trail control object</param>
        public virtual void InitializeAuditTrailControl(AuditTrailControl control)
        {
        }

        /// <summary>
        /// Computes the initial date range of the Administrator Audit Trail Viewer
        /// </summary>
        public virtual void ComputeInitialTimeRange(out DateTime timeFrom, out DateTime timeTo)
        {
            // Local time, so both bounds are local calendar dates.
            DateTime now = DateTime.Now;
            //The range starts on the first day of the previous month.
            int year = now.Year;
            int month = now.Month;
            // Steps back one month. January (1) becomes 0, and the loop then turns it into 12 and
            // the previous year. Because month is never below 0 here, the loop body runs at most
            // once.
            month--;
            while (month < 1) { month += 12; year--; }
            // Midnight is the start. For example, if today is the 10th of month 5, the range runs
            // from the 1st of month 4 to midnight starting the 11th of month 5.
            timeFrom = new DateTime(year, month, 1);
            //Making sure the end time includes all events of today.
            timeTo = BeginOfNextDay(now);
        }

        /// <summary>
        /// Modifies the Administrator Audit Trail Filter from the Administrator Audit Trail Viewer.
        /// </summary>
        /// <param name="filter">an instance of AdminAuditTrailFilter class</param>
        public virtual void ModifyAdminAuditTrailFilter(AdminAuditTrailFilter filter)
        {
            // In the base class, validation is all that happens, so a non-null filter is left
            // unchanged. Derived contexts override this to adjust it.
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
        }

        /// <summary>
        /// Maps each context type with its own initializer to its own report type.
        /// </summary>
        static private Mivotor.DiffModule.UI.Report.ReportType GetReportType(AuditTrailViewContext.ViewerContextType contextType)
        {
            switch (contextType)
            {
                case ViewerContextType.DataVaultManagement:
                    return ReportType.AuditTrailDataVaultManagement;
                case ViewerContextType.Discovery:
                    return ReportType.AuditTrailDiscovery;
                case ViewerContextType.EWorkflowTags:
                    return ReportType.AuditTrailEWorkflowTags;
                case ViewerContextType.GlobalPolicies:
                    return ReportType.AuditTrailGlobalPolicies;
                case ViewerContextType.InstrumentConfiguration:
                    return ReportType.AuditTrailInstrumentConfiguration;
                case ViewerContextType.OrgUnitSummary:
                    return ReportType.AuditTrailOrgUnitSummary;
                case ViewerContextType.UserManagement:
                    return ReportType.AuditTrailUserManagement;
                case ViewerContextType.Station:
                    return ReportType.AuditTrailStation;
                default:
                    // Custom, and any unlisted enum value, gets the generic audit trail report.
                    return ReportType.AuditTrail;
            }
        }
    }
}
