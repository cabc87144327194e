/*
 * Turns discovery's ServiceInfo records into grid rows, one row class per tab, and supplies the
 * comparers and matchers the discovery manager's grids use to sort, merge and filter those rows.
 * Each row's Convert copies the shared fields in ServiceInfoData first, then reads the fields of
 * its kind from the ServiceInfo and its ServiceData XML, so the base must run before the subclass.
 * Bindable properties become the grid columns, ordered by PropertyOrder, and ToString builds the
 * delimited text of a row by nesting the base text inside each subclass's format. Host and row
 * comparers decide when two rows or computer names count as the same, and ConfirmationPrompter
 * asks once before removals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// The rows the discovery manager's grids show (one class a tab), the comparers its grids
    /// sort and match rows with, and the names of the columns it styles.
    /// </summary>
    public partial class DiscoveryManager : UserControl
    {
        #region Columns and settings

        /// <summary>
        /// Handed to every GlobalizedType attribute below, so all row types take their display
        /// names from one resource set.
        /// </summary>
        private const string ResourcesBaseName = "Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources";

        /// <summary>The section of the user's settings that holds each grid's layout.</summary>
        private static readonly string s_SectionName = "DiscoveryManager";

        /// <summary>
        /// One shared, stateless instance kept for the whole control rather than created per
        /// comparison.
        /// </summary>
        private static readonly ServiceInfoComparer s_Comparer = new ServiceInfoComparer();

        /// <summary>The row type of each tab; the grid's columns are its bindable properties.</summary>
        private static readonly Dictionary<TabVisibilities, Type> s_Types = new Dictionary<TabVisibilities, Type>
        {
            { TabVisibilities.Instrument, typeof(InstrumentData) },
            { TabVisibilities.InstrumentController, typeof(InstrumentControllerData) },
            { TabVisibilities.DataVault, typeof(DataVaultData) },
            { TabVisibilities.DataServer, typeof(DataServerData) },
            { TabVisibilities.Console, typeof(ConsoleData) },
            { TabVisibilities.AllResources, typeof(ServiceInfoAllData) },
            { TabVisibilities.Computers, typeof(ComputerData) },
            { TabVisibilities.Updater, typeof(UpdaterData) },
            { TabVisibilities.PrintServer, typeof(PrintServerData) },
            { TabVisibilities.Printer, typeof(PrintData) },
        };

        /// <summary>A service that has not published for longer than these is shown as stale (bold), really stale and getting moldy (with a warning).</summary>
        private static readonly TimeSpan s_StaleTimeout = TimeSpan.FromMinutes(5);
        /// <summary>
        /// The three limits rise in order (5 minutes, 15 minutes, 1 hour), so an age of 20 minutes
        /// is past the first two but not the third.
        /// </summary>
        private static readonly TimeSpan s_ReallyStaleTimeout = TimeSpan.FromMinutes(15);
        private static readonly TimeSpan s_GettingMoldyTimeout = TimeSpan.FromHours(1);

        /// <summary>
        /// Each column name must equal a bindable property name exactly, as the columns are the
        /// properties; DisplayedPublishAge is the text property of ServiceInfoData, not its
        /// TimeSpan PublishAge.
        /// </summary>
        private static readonly string s_ColumnNamePublishAge = "DisplayedPublishAge";
        private static readonly string s_ColumnNameUserName = "UserName";
        private static readonly string s_ColumnNameVersion = "Version";
        private static readonly string s_ColumnNameAcl = "Acl";
        private static readonly string s_ColumnNameRunningSequence = "RunningSequence";
        private static readonly string s_ColumnNameSchema = "Schema";
        private static readonly string s_ColumnNameIsMultiUserVault = "IsMultiUserVault";
        private static readonly string s_ColumnNameVersioningEnabled = "VersioningEnabled";
        /// <summary>
        /// The constant's name differs from its value: the column it names is the CommentRequired
        /// property of the vault rows.
        /// </summary>
        private static readonly string s_ColumnNamePrivilegedActions = "CommentRequired";
        private static readonly string s_ColumnNameIsXvault = "IsXvault";
        private static readonly string s_ColumnNameGuid = "Guid";
        private static readonly string s_ColumnNameLoadBalancingEnabled = "LoadBalancingEnabled";
        private static readonly string s_ColumnNameDataProcessingEnabled = "DataProcessingEnabled";
        private static readonly string s_ColumnNameUnavailabilitySchedule = "UnavailabilitySchedule";
        private static readonly string s_ColumnNameLockState = "LockState";
        private static readonly string s_ColumnNameSessionId = "SessionId";
        private static readonly string s_ColumnNamePrinterStatus = "PrinterStatus";
        private static readonly string s_ColumnNameVaultCount = "VaultCount";
        private static readonly string s_ColumnNameInstrumentCount = "InstrumentCount";
        private static readonly string s_ColumnNameConsoleInstances = "ConsoleInstances";
        /// <summary>
        /// Each of these four names a publish-age column of its own, beside DisplayedPublishAge.
        /// </summary>
        private static readonly string s_ColumnNameInstrumentPublishAge = "DisplayedInstrumentPublishAge";
        private static readonly string s_ColumnNameDataPublishAge = "DisplayedDataPublishAge";
        private static readonly string s_ColumnNameUpdaterPublishAge = "DisplayedUpdaterPublishAge";
        private static readonly string s_ColumnNamePrintServerPublishAge = "DisplayedPrintServerPublishAge";
        private static readonly string s_ColumnNameMaintenanceWindowStart = "MaintenanceWindowStart";
        private static readonly string s_ColumnNameMaintenanceWindowEnd = "MaintenanceWindowEnd";
        private static readonly string s_ColumnNameUpdaterServingStatus = "UpdaterServingStatus";

        #endregion

        #region Rows

        /// <summary>
        /// A service published in discovery as a row: its name, organizational unit and how long
        /// ago it last published.
        /// </summary>
        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class ServiceInfoData
        {
            /// <summary>Separates the fields of a row's text (its ToString, copied to the clipboard).</summary>
            protected static readonly char s_Delimiter = ';';

            /// <summary>
            /// Index 0 is the delimiter; the name is left-aligned and padded to 20 characters and
            /// the status to 8, so "Lab1" is written as "Lab1" followed by 16 spaces.
            /// </summary>
            private static readonly string s_ServiceInfoDataFormat = "Name:{1,-20}{0}Status:{2,-8}{0}OrgUnit:{3}{0}PublishAge:{4}";

            /// <summary>
            /// Orders 0 to 2 put these three columns first; the subclasses number their own columns
            /// from 10.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "ServiceDetailName")]
            [PropertyOrder(0)]
            [Bindable(true)]
            public string Name { get; protected set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailOrgUnit")]
            [PropertyOrder(1)]
            [Bindable(true)]
            public string OrgUnit { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailPublishAge")]
            [PropertyOrder(2)]
            [Bindable(true)]
            public string DisplayedPublishAge { get; private set; }

            /// <summary>
            /// Not a column, but ServiceInfoDataComparer uses it with Name to tell two services
            /// apart.
            /// </summary>
            [Bindable(false)]
            public string Address { get; private set; }

            /// <summary>True while the service is registered (running).</summary>
            [Bindable(false)]
            public bool Online { get; private set; }

            /// <summary>
            /// Null when the service never published; kept beside the text so the age can be
            /// compared as a span.
            /// </summary>
            [Bindable(false)]
            public TimeSpan? PublishAge { get; private set; }

            /// <summary>The computer the service runs on: the host of its address.</summary>
            [Bindable(false)]
            public string ComputerName { get; private set; }

            /// <summary>
            /// Falls back to Guid.Empty when the lookup of the organizational unit text gives null.
            /// </summary>
            [Bindable(false)]
            public Guid OrgUnitId
            {
                get { return LogonData.TryGetOrgUnitId(OrgUnit) ?? Guid.Empty; }
            }

            /// <summary>
            /// Must run before a subclass's own Convert, which reads ComputerName and other base
            /// fields. The age is a snapshot taken against the local clock at conversion time and
            /// does not advance afterwards until Convert runs again.
            /// </summary>
            public virtual void Convert(ServiceInfo serviceInfo)
            {
                Name = serviceInfo.Name;
                Address = serviceInfo.Address;
                OrgUnit = serviceInfo.OrgUnit;
                ComputerName = serviceInfo.Host;
                Online = serviceInfo.Registered;
                // Subtracting from DateTimeOffset.Now gives a negative span when LastUpdated lies
                // in the future; FormatPublishAge writes such a span as zero.
                PublishAge = serviceInfo.LastUpdated.HasValue ? DateTimeOffset.Now - serviceInfo.LastUpdated.Value : null;
                DisplayedPublishAge = FormatPublishAge(PublishAge);
            }

            /// <summary>How long ago a service published (days.hours:minutes:seconds); empty when it never did.</summary>
            public static string FormatPublishAge(TimeSpan? publishAge)
            {
                // Null means no publication, and the cell stays empty.
                if (!publishAge.HasValue)
                {
                    return string.Empty;
                }

                // Negative ages are clamped to zero, then the fractional seconds are dropped: an
                // age of 1 day, 2 hours, 3 minutes and 4.7 seconds becomes a TimeSpan of
                // 1.02:03:04 before formatting.
                TimeSpan age = publishAge.Value < TimeSpan.Zero ? TimeSpan.Zero : publishAge.Value;
                return string.Format(CultureInfo.CurrentCulture, Resources.PublishAgeFormat, new TimeSpan(age.Days, age.Hours, age.Minutes, age.Seconds));
            }

            /// <summary>The computer a service runs on, as the computers tab groups services.</summary>
            public static HostInfo GetHostInfo(ServiceInfo serviceInfo)
            {
                // IsHostCanonical travels with the name so the computers tab can treat a fully
                // qualified name differently from a short one.
                return new HostInfo(serviceInfo.Host, serviceInfo.IsHostCanonical);
            }

            /// <summary>
            /// Builds the row's text from the base format; the subclasses place this whole text as
            /// field 1 of their own formats.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_ServiceInfoDataFormat, s_Delimiter, Name,
                    Online ? Resources.ServiceDetailOnline : Resources.ServiceDetailOffline, OrgUnit, DisplayedPublishAge);
            }

            /// <summary>The text of an element of the service's data; null where it has none.</summary>
            protected static string Value(ServiceInfo serviceInfo, string name)
            {
                // Element looks only at direct children of ServiceData, so a field nested deeper
                // is not found and yields null.
                XElement element = serviceInfo.ServiceData.Element(name);
                return element == null ? null : element.Value;
            }

            /// <summary>
            /// Turns a flag into the localized Enabled or Disabled text for a string column.
            /// </summary>
            protected static string EnabledText(bool enabled)
            {
                return enabled ? Resources.Enabled : Resources.Disabled;
            }
        }

        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class DataServerData : ServiceInfoData
        {
            /// <summary>
            /// Field 1 is the base row's text, so the result begins "DataServer:Name:" followed by
            /// the padded name and the other base fields.
            /// </summary>
            private static readonly string s_DataServerDataFormat = "DataServer:{1}{0}Version:{2}{0}LoadBalancing:{3}{0}DataProcessing:{4}{0}VaultCount:{5}{0}Id:{6}";

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailLoadBalancingEnabled")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string LoadBalancingEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDataProcessingEnabled")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public string DataProcessingEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVaultCount")]
            [PropertyOrder(13)]
            [Bindable(true)]
            public string VaultCount { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailGuid")]
            [PropertyOrder(14)]
            [Bindable(true)]
            public string Guid { get; private set; }

            /// <summary>
            /// A missing VaultCount element gives an empty cell, not null; the enabled flags always
            /// become one of the two localized texts.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                LoadBalancingEnabled = EnabledText(serviceInfo.LoadBalancingEnabled());
                DataProcessingEnabled = EnabledText(serviceInfo.DataProcessingEnabled());
                VaultCount = Value(serviceInfo, "VaultCount") ?? string.Empty;
                Guid = serviceInfo.Id().ToString();
            }

            /// <summary>
            /// The delimiter is passed again as field 0, so the nested base text and these fields
            /// share one separator.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_DataServerDataFormat, s_Delimiter, base.ToString(),
                    Version, LoadBalancingEnabled, DataProcessingEnabled, VaultCount, Guid);
            }
        }

        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class DataVaultData : ServiceInfoData
        {
            /// <summary>
            /// The two bool fields are written by string.Format as True or False, not localized.
            /// </summary>
            private static readonly string s_DataVaultDataFormat = "DataVault:{1}{0}Server:{2}{0}Schema:{3}{0}Acl:{4}{0}MultiUser:{5}{0}VersioningEnabled:{6}{0}CommentRequired:{7}{0}DownTime:{8}{0}Xvault:{9}{0}Id:{10}";

            /// <summary>The computer of the data vault server that holds the vault.</summary>
            [Bindable(false)]
            public string Server { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSchema")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string Schema { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailAcl")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string Acl { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailIsMultiUserVault")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public bool IsMultiUserVault { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersioning")]
            [PropertyOrder(13)]
            [Bindable(true)]
            public string VersioningEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailCommentRequired")]
            [PropertyOrder(14)]
            [Bindable(true)]
            public string CommentRequired { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDownTimeSchedule")]
            [PropertyOrder(15)]
            [Bindable(true)]
            public string UnavailabilitySchedule { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailIsXvault")]
            [PropertyOrder(16)]
            [Bindable(true)]
            public bool IsXvault { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailGuid")]
            [PropertyOrder(17)]
            [Bindable(true)]
            public string Guid { get; private set; }

            /// <summary>
            /// Server is copied from the ComputerName the base Convert just set, which is why the
            /// base call comes first.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Server = ComputerName;
                Schema = serviceInfo.SchemaName();
                // The Acl property of the ServiceInfo wins; only when it is null is the Acl
                // element of the service data read, and when both are missing the cell is empty.
                Acl = serviceInfo.Acl ?? Value(serviceInfo, "Acl") ?? string.Empty;
                // A vault whose connection names a database server is shared by many users.
                IsMultiUserVault = !string.IsNullOrEmpty(serviceInfo.ConnectionString());
                // These fields are shown as the raw element text, untranslated; a missing element
                // gives an empty cell.
                VersioningEnabled = Value(serviceInfo, "VersioningEnabled") ?? string.Empty;
                CommentRequired = Value(serviceInfo, "CommentRequired") ?? string.Empty;
                // The raw Unavailability text, or null when absent, is passed on to be shortened
                // for the grid.
                UnavailabilitySchedule = ServiceInfoAllData.GetDowntimeShortDesc(Value(serviceInfo, "Unavailability"));
                IsXvault = serviceInfo.IsControllerVault();
                Guid = serviceInfo.Id().ToString();
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_DataVaultDataFormat, s_Delimiter, base.ToString(), Server, Schema, Acl,
                    IsMultiUserVault, VersioningEnabled, CommentRequired, UnavailabilitySchedule, IsXvault, Guid);
            }
        }

        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class InstrumentData : ServiceInfoData
        {
            /// <summary>
            /// Field 4 holds the running sequences already joined with commas.
            /// </summary>
            private static readonly string s_InstrumentDataFormat = "Instrument:{1}{0}Version:{2}{0}User:{3}{0}Sequence:{4}{0}Acl:{5}";

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailUserName")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string UserName { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSequence")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public string RunningSequence { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailAcl")]
            [PropertyOrder(13)]
            [Bindable(true)]
            public string Acl { get; private set; }

            /// <summary>
            /// Version and user are copied as given; only the sequence list and the ACL are
            /// derived.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                UserName = serviceInfo.User;
                // Each running sequence URI becomes text and the texts are joined with ", "; no
                // running sequence gives an empty string.
                RunningSequence = string.Join(", ", serviceInfo.RunningSequenceCollection().Select(uri => uri.ToString()));
                // Same order as the vault rows: the ServiceInfo's Acl, then the Acl element, then
                // empty.
                Acl = serviceInfo.Acl ?? Value(serviceInfo, "Acl") ?? string.Empty;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_InstrumentDataFormat, s_Delimiter, base.ToString(), Version, UserName, RunningSequence, Acl);
            }
        }

        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class InstrumentControllerData : ServiceInfoData
        {
            /// <summary>
            /// The shortest of the formats: only version and ACL follow the nested base text.
            /// </summary>
            private static readonly string s_InstrumentControllerDataFormat = "InstrumentController:{1}{0}Version:{2}{0}Acl:{3}";

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailAcl")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string Acl { get; private set; }

            /// <summary>
            /// Adds only version and ACL to the base fields.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                Acl = serviceInfo.Acl ?? Value(serviceInfo, "Acl") ?? string.Empty;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_InstrumentControllerDataFormat, s_Delimiter, base.ToString(), Version, Acl);
            }
        }

        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class ConsoleData : ServiceInfoData
        {
            /// <summary>
            /// The lock state is written as the localized text, not as a bool.
            /// </summary>
            private static readonly string s_ConsoleDataFormat = "Console:{1}{0}User:{2}{0}Version:{3}{0}LockState:{4}{0}SessionId:{5}";

            [GlobalizedProperty(DisplayNameId = "ServiceDetailUserName")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string UserName { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailLockState")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public string LockState { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSessionId")]
            [PropertyOrder(13)]
            [Bindable(true)]
            public string SessionId { get; private set; }

            /// <summary>
            /// Only the lock state and session id come from the service data; user and version come
            /// from the ServiceInfo itself.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                UserName = serviceInfo.User;
                Version = serviceInfo.Version;
                bool locked;
                // A console counts as locked only when the Locked element parses as a bool and is
                // true; bool.TryParse ignores case, so "True" and "true" both lock, while a
                // missing or unparsable value shows Unlocked.
                LockState = bool.TryParse(Value(serviceInfo, "Locked"), out locked) && locked ? Resources.Locked : Resources.Unlocked;
                SessionId = Value(serviceInfo, "SessionId") ?? string.Empty;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_ConsoleDataFormat, s_Delimiter, base.ToString(), UserName, Version, LockState, SessionId);
            }
        }

        /// <summary>A printer a print service offers under an alias (the row's name).</summary>
        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private class PrintData : ServiceInfoData
        {
            /// <summary>
            /// Field 1 is the base text, whose Name is the printer's alias; field 2 is the
            /// printer's own name.
            /// </summary>
            private static readonly string s_PrintDataFormat = "Printer:{1}{0}PrinterName:{2}{0}Status:{3}{0}Version:{4}";

            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrinterName")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string PrinterName { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrinterStatus")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string PrinterStatus { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public string Version { get; private set; }

            /// <summary>
            /// A missing printer name gives an empty cell, while a missing status shows the
            /// localized Unknown text instead.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                PrinterName = FirstAttributeValue(serviceInfo, "PrinterInfo") ?? string.Empty;
                PrinterStatus = FirstAttributeValue(serviceInfo, "Status") ?? Resources.Unknown;
            }

            /// <summary>
            /// Unlike Value, Descendants searches at any depth and takes the first match in
            /// document order. The first attribute of that element is preferred; an element without
            /// attributes yields its text, and no element yields null.
            /// </summary>
            private static string FirstAttributeValue(ServiceInfo serviceInfo, string name)
            {
                XElement element = serviceInfo.ServiceData.Descendants(name).FirstOrDefault();
                // With <Status ready="x">y</Status> this returns "x", the first attribute's value,
                // not "y".
                return element == null ? null : element.FirstAttribute == null ? element.Value : element.FirstAttribute.Value;
            }

            /// <summary>
            /// Printer name and status come before the version, unlike the other kinds' formats.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_PrintDataFormat, s_Delimiter, base.ToString(), PrinterName, PrinterStatus, Version);
            }
        }

        /// <summary>
        /// A resource of any kind on the all resources tab; the columns that do not apply to its
        /// kind show the not-available text.
        /// </summary>
        [GlobalizedType(BaseName = ResourcesBaseName)]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        private partial class ServiceInfoAllData
        {
            /// <summary>
            /// Orders 3 and 4 place Host and ResourceType just after any columns ordered 0 to 2 and
            /// before the kind-specific columns from 10 on.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "ServiceDetailHost")]
            [PropertyOrder(3)]
            [Bindable(true)]
            public string Host { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailResourceType")]
            [PropertyOrder(4)]
            [Bindable(true)]
            public string ResourceType { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailUserName")]
            [PropertyOrder(10)]
            [Bindable(true)]
            public string UserName { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(11)]
            [Bindable(true)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailAcl")]
            [PropertyOrder(12)]
            [Bindable(true)]
            public string Acl { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSequence")]
            [PropertyOrder(13)]
            [Bindable(true)]
            public string RunningSequence { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSchema")]
            [PropertyOrder(14)]
            [Bindable(true)]
            public string Schema { get; private set; }

            /// <summary>
            /// Held as text here, unlike the bool of the vault rows, so a resource of another kind
            /// can show the not-available text.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "ServiceDetailIsMultiUserVault")]
            [PropertyOrder(15)]
            [Bindable(true)]
            public string IsMultiUserVault { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersioning")]
            [PropertyOrder(16)]
            [Bindable(true)]
            public string VersioningEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailCommentRequired")]
            [PropertyOrder(17)]
            [Bindable(true)]
            public string CommentRequired { get; private set; }

            /// <summary>
            /// Text for the same reason as IsMultiUserVault.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "ServiceDetailIsXvault")]
            [PropertyOrder(18)]
            [Bindable(true)]
            public string IsXvault { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailGuid")]
            [PropertyOrder(19)]
            [Bindable(true)]
            public string Guid { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailLoadBalancingEnabled")]
            [PropertyOrder(20)]
            [Bindable(true)]
            public string LoadBalancingEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDataProcessingEnabled")]
            [PropertyOrder(21)]
            [Bindable(true)]
            public string DataProcessingEnabled { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDownTimeSchedule")]
            [PropertyOrder(22)]
            [Bindable(true)]
            public string UnavailabilitySchedule { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailLockState")]
            [PropertyOrder(23)]
            [Bindable(true)]
            public string LockState { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailSessionId")]
            [PropertyOrder(24)]
            [Bindable(true)]
            public string SessionId { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrinterStatus")]
            [PropertyOrder(25)]
            [Bindable(true)]
            public string PrinterStatus { get; private set; }

            /// <summary>The computer the resource runs on.</summary>
            public static string GetHost(ServiceInfo serviceInfo)
            {
                // The host is returned as it was published, without qualifying or shortening it.
                return serviceInfo.Host;
            }
        }

        #endregion

        #region Computers

        /// <summary>A computer as the computers tab groups the services on it.</summary>
        internal sealed class HostInfo
        {
            /// <summary>
            /// Both values are fixed at construction; HostComparer reads only Host.
            /// </summary>
            public HostInfo(string host, bool isHostCanonical)
            {
                Host = host;
                IsHostCanonical = isHostCanonical;
            }

            public string Host { get; private set; }

            public bool IsHostCanonical { get; private set; }
        }

        /// <summary>Two names of one computer are equal: the same name, or a short name and its fully qualified form.</summary>
        private sealed class HostComparer : IEqualityComparer<HostInfo>
        {
            /// <summary>
            /// Equal when the names match ignoring case, or when UriHelper.IsHostMatch pairs them,
            /// as with a short name and its qualified form. Two nulls are equal by the reference
            /// check; one null is not equal to anything.
            /// </summary>
            public bool Equals(HostInfo x, HostInfo y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;
                return string.Equals(x.Host, y.Host, StringComparison.OrdinalIgnoreCase) || UriHelper.IsHostMatch(x.Host, y.Host);
            }

            /// <summary>
            /// Equal hosts must hash alike, so the hash uses only what a short and a long form
            /// share: "LAB01" and "lab01.corp.example" both hash "lab01".
            /// </summary>
            public int GetHashCode(HostInfo obj)
            {
                // A short name and its qualified form hash alike: only the first label counts.
                System.Net.IPAddress address;
                if (obj == null || string.IsNullOrEmpty(obj.Host))
                    return 0;
                // An IP address is hashed whole, since cutting it at the first dot would keep only
                // its first number; a host name keeps only its first label.
                string host = System.Net.IPAddress.TryParse(obj.Host, out address) ? obj.Host : obj.Host.Split('.')[0];
                return StringComparer.OrdinalIgnoreCase.GetHashCode(host);
            }
        }

        #endregion

        #region Comparers and matchers

        /// <summary>Rows of the same service: the same name at the same address.</summary>
        private sealed class ServiceInfoDataComparer : IEqualityComparer<ServiceInfoData>
        {
            /// <summary>
            /// Name and Address both have to match, ignoring case; two services of one name at
            /// different addresses remain separate rows.
            /// </summary>
            public bool Equals(ServiceInfoData x, ServiceInfoData y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;
                return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.Address, y.Address, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Hashes the name alone, which stays consistent with Equals because equal rows always
            /// share a name; rows with a null name all hash to 0.
            /// </summary>
            public int GetHashCode(ServiceInfoData obj)
            {
                return obj == null || obj.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }

        /// <summary>Rows of the same computer: the same name.</summary>
        private sealed class ComputerDataComparer : IEqualityComparer<ComputerData>
        {
            /// <summary>
            /// Computers are matched by name only, ignoring case.
            /// </summary>
            public bool Equals(ComputerData x, ComputerData y)
            {
                if (ReferenceEquals(x, y))
                    return true;
                if (x == null || y == null)
                    return false;
                return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(ComputerData obj)
            {
                return obj == null || obj.Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
            }
        }

        /// <summary>Sorts version texts by version; a text that is no version sorts before the versions, by text.</summary>
        private sealed class VersionComparer : IComparer
        {
            /// <summary>
            /// Compares parsed versions, not text: "10.2" sorts after "9.1", though as text it
            /// would come first. When one side is no version, that side sorts first; when neither
            /// parses, the texts are compared ignoring case, and a non-string value counts as null
            /// text.
            /// </summary>
            public int Compare(object x, object y)
            {
                Version left, right;
                bool isLeft = Version.TryParse(x as string, out left);
                bool isRight = Version.TryParse(y as string, out right);
                if (isLeft && isRight)
                    return left.CompareTo(right);
                if (isLeft != isRight)
                    return isLeft ? 1 : -1;
                return string.Compare(x as string, y as string, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>Sorts publish ages (as <see cref="ServiceInfoData.FormatPublishAge"/> writes them) by their length; no age sorts first.</summary>
        private sealed class TimeSpanComparer : IComparer
        {
            /// <summary>
            /// Parses both values with the invariant culture; when both parse the spans are
            /// compared, so 1.02:00:00 sorts after 23:00:00. An empty cell does not parse and so
            /// sorts before every age; two unparsable values fall back to a text comparison
            /// ignoring case.
            /// </summary>
            public int Compare(object x, object y)
            {
                TimeSpan left, right;
                bool isLeft = TimeSpan.TryParse(x as string, CultureInfo.InvariantCulture, out left);
                bool isRight = TimeSpan.TryParse(y as string, CultureInfo.InvariantCulture, out right);
                if (isLeft && isRight)
                    return left.CompareTo(right);
                if (isLeft != isRight)
                    return isLeft ? 1 : -1;
                return string.Compare(x as string, y as string, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>Matches the resources that run on one of the given servers (an instrument of an instrument controller, a vault of a data server, a printer of a print service).</summary>
        private sealed class ServerMatcher
        {
            /// <summary>
            /// Holds the computer names of the given servers, without null or empty ones; no
            /// servers means nothing matches.
            /// </summary>
            private readonly List<string> m_Hosts;

            public ServerMatcher(IEnumerable<ServiceInfoData> servers)
            {
                m_Hosts = servers.Select(server => server.ComputerName).Where(host => !string.IsNullOrEmpty(host)).ToList();
            }

            /// <summary>
            /// True when the item's computer matches any server's computer by
            /// UriHelper.IsHostMatch; a null item never matches.
            /// </summary>
            public bool Match(ServiceInfoData item)
            {
                return item != null && m_Hosts.Any(host => UriHelper.IsHostMatch(host, item.ComputerName));
            }
        }

        /// <summary>
        /// Asks the user once whether the pending removals are to be made; without prompting every
        /// change counts as confirmed.
        /// </summary>
        private sealed class ConfirmationPrompter : IConfirmationPrompter
        {
            /// <summary>
            /// Fixed for the prompter's life; when false, ShowPrompt does nothing and
            /// ChangeConfirmed stays true.
            /// </summary>
            private readonly bool m_Prompt;
            /// <summary>
            /// Makes the dialog appear at most once, however many removals call ShowPrompt.
            /// </summary>
            private bool m_Asked;

            public ConfirmationPrompter(bool prompt)
            {
                m_Prompt = prompt;
                // Starts confirmed, so without prompting every change goes through.
                ChangeConfirmed = true;
            }

            public bool ChangeConfirmed { get; private set; }

            /// <summary>
            /// The first answer holds for all later calls: after No, every change stays unconfirmed
            /// until a new prompter is made.
            /// </summary>
            public void ShowPrompt()
            {
                if (m_Prompt && !m_Asked)
                {
                    m_Asked = true;
                    // Button2, the No button, is the default, so pressing Enter cancels; only an
                    // explicit Yes confirms.
                    ChangeConfirmed = DialogResult.Yes == MessageBox.Show(Resources.ConfirmDeletionMsg, Resources.ConfirmDeletionCaption,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                }
            }
        }

        #endregion
    }
}
