/*
 * Turns one discovered network service into flat display properties, and describes computers with
 * ordered, localized properties for a property grid. ServiceInfoAllData.Convert reads the service
 * type from the ServiceData XML. For each known type it copies fields from a type-specific data
 * object such as ConsoleData or DataVaultData, fills the unused ones with the Not Available text,
 * and ToString joins the result into one delimited line. GetDowntimeShortDesc reduces an
 * unavailability-schedule XML string to a short label. ComputerData exposes counts, updater state
 * and maintenance-window times as bindable strings, several of them computed on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Common;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Common.MaintenanceWindow;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class DiscoveryManager : UserControl
    {
        private partial class ServiceInfoAllData : ServiceInfoData
        {
            /// <summary>
            /// Name of the direct child element of ServiceInfo.ServiceData whose text
            /// GetResourceType returns as the resource type.
            /// </summary>
            public static readonly string ServiceTypeTag = "ServiceType";

            /// <summary>
            /// Runs the base conversion first, so Name and the other base fields are set before the
            /// trailing Name trim reads Name. The type string then chooses one branch. Each branch
            /// assigns the fields it covers, taking them from serviceInfo or from a per-type helper
            /// built from the same ServiceInfo, and sets the rest of its list to
            /// Resources.NotAvailable. When ResourceType matches no branch, none of these fields is
            /// touched and they keep whatever value they already had.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Host = GetHost(serviceInfo);
                // ResourceType has to be assigned here, before the chain of comparisons below
                // reads it.
                ResourceType = GetResourceType(serviceInfo);

                //Initialize all not-used properties to -- NA --
                if (ResourceType == Resources.ServiceDetailConsole)
                {
                    UserName = serviceInfo.User;
                    Version = serviceInfo.Version;
                    RunningSequence = Resources.NotAvailable;
                    Acl = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    CommentRequired = Resources.NotAvailable;
                    IsXvault = Resources.NotAvailable;
                    Guid = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;

                    // A console's lock state and session id come from a ConsoleData converted from
                    // the same ServiceInfo. The user name and version are read straight from
                    // serviceInfo above.
                    ConsoleData cd = new ConsoleData();
                    cd.Convert(serviceInfo);
                    LockState = cd.LockState;
                    SessionId = cd.SessionId;
                    PrinterStatus = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailDataVaultService)
                {
                    UserName = Resources.NotAvailable;
                    Version = serviceInfo.Version;
                    RunningSequence = Resources.NotAvailable;
                    Acl = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    CommentRequired = Resources.NotAvailable;
                    IsXvault = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;

                    // DataServerData supplies the load-balancing, data-processing and Guid values
                    // for a data vault service; its other fields are marked not available above.
                    DataServerData ds = new DataServerData();
                    ds.Convert(serviceInfo);
                    LoadBalancingEnabled = ds.LoadBalancingEnabled;
                    DataProcessingEnabled = ds.DataProcessingEnabled;
                    Guid = ds.Guid;
                    PrinterStatus = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailDataVault)
                {
                    UserName = Resources.NotAvailable;
                    Version = serviceInfo.Version;
                    RunningSequence = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;

                    // DataVaultData supplies the vault settings. Acl, IsMultiUserVault and
                    // IsXvault are converted to text with the current culture, so they display in
                    // the user's locale.
                    DataVaultData dv = new DataVaultData();
                    dv.Convert(serviceInfo);
                    Schema = dv.Schema;
                    Acl = dv.Acl.ToString(CultureInfo.CurrentCulture);
                    IsMultiUserVault = dv.IsMultiUserVault.ToString(CultureInfo.CurrentCulture);
                    VersioningEnabled = dv.VersioningEnabled;
                    CommentRequired = dv.CommentRequired;
                    // The schedule is stored as given, not shortened; ToString prints this raw
                    // value as its DownTime field.
                    UnavailabilitySchedule = dv.UnavailabilitySchedule;
                    IsXvault = dv.IsXvault.ToString(CultureInfo.CurrentCulture);
                    Guid = dv.Guid;
                    PrinterStatus = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailInstrument)
                {
                    UserName = serviceInfo.User;
                    Version = serviceInfo.Version;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    CommentRequired = Resources.NotAvailable;
                    IsXvault = Resources.NotAvailable;
                    Guid = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;

                    // InstrumentData supplies the running sequence and ACL, while the user name
                    // comes straight from serviceInfo as in the console branch.
                    InstrumentData id = new InstrumentData();
                    id.Convert(serviceInfo);
                    RunningSequence = id.RunningSequence;
                    Acl = id.Acl.ToString(CultureInfo.CurrentCulture);
                    PrinterStatus = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailInstrumentController)
                {
                    UserName = Resources.NotAvailable;
                    Version = serviceInfo.Version;
                    RunningSequence = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    CommentRequired = Resources.NotAvailable;
                    IsXvault = Resources.NotAvailable;
                    Guid = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;

                    // For an instrument controller only the ACL comes from
                    // InstrumentControllerData; Version is the one other field read from
                    // serviceInfo.
                    InstrumentControllerData ic = new InstrumentControllerData();
                    ic.Convert(serviceInfo);
                    Acl = ic.Acl.ToString(CultureInfo.CurrentCulture);
                    PrinterStatus = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailUpdater)
                {
                    // An updater has no per-type helper: Version is taken from serviceInfo and the
                    // fields listed here are marked not available.
                    Version = serviceInfo.Version;
                    PrinterStatus = Resources.NotAvailable;
                    UserName = Resources.NotAvailable;
                    Acl = Resources.NotAvailable;
                    RunningSequence = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    CommentRequired = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailPrintService)
                {
                    // The print service branch reads only Version from serviceInfo and sets its
                    // PrinterStatus to not available; only the printer branch below reads a
                    // status.
                    UserName = Resources.NotAvailable;
                    Acl = Resources.NotAvailable;
                    RunningSequence = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    Version = serviceInfo.Version;
                    CommentRequired = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;
                    PrinterStatus = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;
                }
                else if (ResourceType == Resources.ServiceDetailPrinter)
                {
                    UserName = Resources.NotAvailable;
                    Acl = Resources.NotAvailable;
                    RunningSequence = Resources.NotAvailable;
                    Schema = Resources.NotAvailable;
                    IsMultiUserVault = Resources.NotAvailable;
                    VersioningEnabled = Resources.NotAvailable;
                    Version = serviceInfo.Version;
                    CommentRequired = Resources.NotAvailable;
                    LoadBalancingEnabled = Resources.NotAvailable;
                    LockState = Resources.NotAvailable;
                    UnavailabilitySchedule = Resources.NotAvailable;
                    SessionId = Resources.NotAvailable;
                    DataProcessingEnabled = Resources.NotAvailable;

                    // Descendants searches the whole subtree, so the first Status element at any
                    // depth under ServiceData is used, not only a direct child.
                    List<XElement> elements = serviceInfo.ServiceData.Descendants("Status").ToList();
                    // A printer's status has two outcomes. When no Status element exists, the
                    // Unknown text is used. Otherwise the first Status element's first attribute
                    // value is used, or Unknown when it has no attributes; for example a Status
                    // element with one attribute whose value is Ready yields "Ready".
                    if (elements.Any())
                    {
                        XElement element = elements.First();
                        if (element != null)
                        {
                            // FirstAttribute is null when the Status element has no attributes,
                            // and the Unknown text is then used.
                            string status = element.FirstAttribute != null ? element.FirstAttribute.Value : Resources.Unknown;
                            // The first attribute is taken whatever its name, so attribute order
                            // in the XML decides which value is shown.
                            PrinterStatus = status;
                        }
                        else
                        {
                            PrinterStatus = string.Empty;
                        }
                    }
                    else
                    {
                        PrinterStatus = Resources.Unknown;
                    }
                }

                // If the vault was imported the Name will have the form <UNC-Path>/<Schema>
                // We need only the Schema
                int index = Name.LastIndexOf('/');
                // LastIndexOf returns -1 when there is no slash, leaving Name unchanged. With a
                // slash only the text after the last one is kept, e.g. \\srv\share/Lab1 gives
                // index 11 and Name "Lab1", and a/b/c gives "c". A trailing slash leaves an empty
                // Name. Name must not be null here, since LastIndexOf is called on it directly.
                if (index > -1)
                {
                    Name = Name.Substring(index + 1);
                }
            }

            /// <summary>
            /// Report a human-readable, short description of the unavailability schedule provided.
            /// </summary>
            public static string GetDowntimeShortDesc(string unavailabilitySchedule)
            {
                // Starts from the always-up label. That label is returned unchanged for null or
                // empty input, for XML without the CmData/Unavailability/Days path, and for a Days
                // element with no Item descendants.
                string downtimeShortDesc = Resources.DowntimeAlwaysUp;

                if (String.IsNullOrEmpty(unavailabilitySchedule))
                {
                    return downtimeShortDesc;
                }

                XmlDocument xmlDocument = new XmlDocument();
                // With XmlResolver set to null, the parser does not resolve external DTDs or
                // entities referenced by the schedule string.
                xmlDocument.XmlResolver = null;
                // A parse failure is ignored here, and the path check below then decides which
                // label is returned.
                try
                {
                    xmlDocument.LoadXml(unavailabilitySchedule);
                }
                catch (Exception)
                {
                    // XML document is malformed but we do not want the application to crash on this so we ignore it.
                }
                // Each level is checked for null before the next indexer is used, because the
                // XmlNode string indexer returns null for a missing child element. The indexer
                // matches only direct child elements by name.
                if (xmlDocument["CmData"] != null &&
                    xmlDocument["CmData"]["Unavailability"] != null &&
                    xmlDocument["CmData"]["Unavailability"]["Days"] != null)
                {
                    XmlElement daysElement = xmlDocument["CmData"]["Unavailability"]["Days"];
                    // GetElementsByTagName finds Item elements at any depth under Days, not only
                    // direct children.
                    XmlNodeList daysItemNodes = daysElement.GetElementsByTagName("Item");
                    // More than one Item gives the daily label, exactly one gives the weekly
                    // label, and zero keeps always-up. For example, three Item elements count 3
                    // and report daily.
                    if (daysItemNodes.Count > 1)
                    {
                        downtimeShortDesc = Resources.DowntimeDaily;
                    }
                    else if (daysItemNodes.Count == 1)
                    {
                        downtimeShortDesc = Resources.DowntimeWeekly;
                    }
                }
                return downtimeShortDesc;
            }

            /// <summary>
            /// Returns the text of the direct ServiceType child of ServiceData, or an empty string
            /// when that child is missing; Element does not search deeper. ServiceData must not be
            /// null.
            /// </summary>
            public static string GetResourceType(ServiceInfo serviceInfo)
            {
                XElement serviceType = serviceInfo.ServiceData.Element(ServiceTypeTag);
                if (serviceType != null)
                {
                    return serviceType.Value;
                }
                else
                {
                    return String.Empty;
                }
            }

            /// <summary>
            /// Placeholder 0 is the delimiter written between fields. A negative alignment such as
            /// {1,-14} left-aligns and pads to 14 characters, and a positive one such as {5,6}
            /// right-aligns, so a Version of "7.2" prints as three spaces then 7.2. Longer values
            /// are not cut. Index 3 carries the base class's ToString text.
            /// </summary>
            private static readonly string s_AllResourcesDataFormat = "Type:{1,-14}{0}Host:{2,-20}{0}{3}{0}User:{4,-14}{0}Version:{5,6}{0}Acl:{6,-6}{0}Sequence:{7,-14}{0}Schema:{8,6}{0}MultiUser:{9,-6}{0}VersioningEnabled:{10,-6}{0}CommentRequired: {11,-6}{0}LoadBalancing:{12,-6}{0}DataProcessing:{13,-6}{0}DownTime:{14,-6}{0}LockState:{15,-6}{0}SessionId:{16}";
            /// <summary>
            /// The argument order must match the placeholder indices in the format string. Index 14
            /// is the raw UnavailabilitySchedule, not the short label from GetDowntimeShortDesc.
            /// </summary>
            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_AllResourcesDataFormat,
                    s_Delimiter, ResourceType, Host, base.ToString(), UserName, Version, Acl, RunningSequence, Schema,
                    IsMultiUserVault, VersioningEnabled, CommentRequired, LoadBalancingEnabled, DataProcessingEnabled,
                    UnavailabilitySchedule, LockState, SessionId);
            }
        }

        [GlobalizedType(BaseName = "Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources")]
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        internal partial class ComputerData
        {
            /// <summary>
            /// Static delegate from ServiceInfo to HostInfo, shared by every ComputerData instance.
            /// </summary>
            private static Func<ServiceInfo, HostInfo> getHost;

            /// <summary>
            /// PropertyOrder fixes the display position, from 0 to 19 across this class.
            /// DisplayNameId names the Resources key used for the caption, and Bindable(true) marks
            /// the property for data binding. The same pattern repeats on each displayed property
            /// below.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "ServiceDetailName")]
            [PropertyOrder(0)]
            [Bindable(true)]
            public string Name { get; protected set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(1)]
            [Bindable(true)]
            public string Version { get; protected set; }

            [PropertyOrder(2)]
            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailControllerStatus")]
            public string InstrumentControllerStatus { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailInstrumentPublishAge")]
            [PropertyOrder(3)]
            [Bindable(true)]
            public string DisplayedInstrumentPublishAge { get; private set; }

            [PropertyOrder(4)]
            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailInstrumentCount")]
            public string InstrumentCount
            {
                // The counts are held as private ints and formatted with the current culture on
                // every read, so the grid always gets a string.
                get { return Instruments.ToString(CultureInfo.CurrentCulture); }
            }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDataStatus")]
            [PropertyOrder(5)]
            [Bindable(true)]
            public string DataServiceStatus { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailDataPublishAge")]
            [PropertyOrder(6)]
            [Bindable(true)]
            public string DisplayedDataPublishAge { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVaultCount")]
            [Bindable(true)]
            [PropertyOrder(7)]
            public string VaultCount
            {
                get { return Vaults.ToString(CultureInfo.CurrentCulture); }
            }

            [PropertyOrder(8)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailDataProcessingEnabled")]
            [Bindable(true)]
            public string DataProcessingServiceStatus { get; private set; }

            [Bindable(true)]
            [PropertyOrder(9)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailConsoleInstances")]
            public string ConsoleInstances
            {
                get { return Consoles.ToString(CultureInfo.CurrentCulture); }
            }


            [PropertyOrder(10)]
            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailMaintenanceWindowStart")]
            public string MaintenanceWindowStart
            {
                get
                {
                    // Empty text when no maintenance window exists or it is not defined. Otherwise
                    // Start is formatted with the current culture's default date and time pattern.
                    if (MaintenanceWindow == null || !MaintenanceWindow.IsDefined)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return MaintenanceWindow.Start.ToString();
                    }
                }
            }

            [Bindable(true)]
            [PropertyOrder(11)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailMaintenanceWindowEnd")]
            public string MaintenanceWindowEnd
            {
                get
                {
                    // The null and undefined checks come first, so End is never read on a missing
                    // window. An End equal to DateTimeOffset.MaxValue is shown as the Unspecified
                    // text instead of that maximum date.
                    if (MaintenanceWindow == null || !MaintenanceWindow.IsDefined)
                    {
                        return string.Empty;
                    }
                    else if (MaintenanceWindow.End == DateTimeOffset.MaxValue)
                    {
                        return Resources.Unspecified;
                    }
                    else
                    {
                        return MaintenanceWindow.End.ToString();
                    }
                }
            }

            [PropertyOrder(12)]
            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailRequiresEnhancedSecurity")]
            public bool RequiresEnhancedSecurity { get; private set; }


            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterService")]
            [Bindable(true)]
            [PropertyOrder(13)]
            public string UpdaterServiceStatus { get; private set; }

            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterPublishAge")]
            [PropertyOrder(14)]
            public string DisplayedUpdaterPublishAge { get; private set; }


            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterStatus")]
            [PropertyOrder(15)]
            [Bindable(true)]
            public string UpdaterDownloadStatus
            {
                get
                {
                    // Starts as Idle only when UpdaterLastUpdated has a value, else empty. Status
                    // is tested as flags, so several can be set at once. The if-chain gives
                    // precedence to Installing, then InstallSuccessful, InstallFailed, Downloading
                    // and finally a scheduled update, and the first match wins. UpdaterInfo must
                    // not be null here.
                    string LocalResource = UpdaterLastUpdated.HasValue ? Resources.UpdaterIdle : String.Empty;
                    if (UpdaterInfo.Status.HasFlag(UpdaterStatus.Installing))
                    {
                        LocalResource = Resources.UpdaterInstalling;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.InstallSuccessful))
                    {
                        LocalResource = Resources.UpdaterInstalledSuccess;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.InstallFailed))
                    {
                        LocalResource = Resources.UpdaterInstalledFailure;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.Downloading))
                    {
                        // Progress is scaled by 100 before it is formatted into the Downloading
                        // text, e.g. 0.5 becomes 50. This string.Format passes no culture, so the
                        // current culture applies.
                        LocalResource = string.Format(Resources.UpdaterDownloading, UpdaterInfo.Progress * 100);
                    }
                    else if (MaintenanceWindow != null && MaintenanceWindow.IsDefined && MaintenanceWindow.SoftwareUpdate != Guid.Empty)
                    {
                        // Reached only when no install or download flag is set and the maintenance
                        // window names a software update Guid. The update counts as ready when a
                        // package with that Id has a Status within 0.00001 of 1.0, so 0.999995
                        // counts but 0.99 does not. Otherwise, including when no package has that
                        // Id, the pending text is shown.
                        var packagesToBeInstalled = UpdaterInfo.Packages;
                        if (packagesToBeInstalled.Any(p => p.Id == MaintenanceWindow.SoftwareUpdate && Math.Abs(p.Status - 1.0) < 0.00001))
                        {
                            LocalResource = Resources.UpdaterReadytoInstall;
                        }
                        else
                        {
                            LocalResource = Resources.UpdaterDownloadPending;
                        }
                    }
                    return LocalResource;
                }
            }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterServing")]
            [Bindable(true)]
            [PropertyOrder(16)]
            public string UpdaterServingStatus
            {
                get
                {
                    // Flags are checked with precedence ServerActive, Server, Mirror, then
                    // Caching. The result is empty text when none of them is set.
                    string resource = string.Empty;
                    if (UpdaterInfo.Status.HasFlag(UpdaterStatus.ServerActive))
                    {
                        resource = Resources.UpdaterServingActive;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.Server))
                    {
                        resource = Resources.UpdaterServingServer;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.Mirror))
                    {
                        resource = Resources.UpdaterServingMirror;
                    }
                    else if (UpdaterInfo.Status.HasFlag(UpdaterStatus.Caching))
                    {
                        resource = Resources.UpdaterServingCaching;
                    }

                    return resource;
                }
            }

            [Bindable(true)]
            [PropertyOrder(17)]
            [GlobalizedProperty(DisplayNameId = "ComputerType")]
            public string ComputerType
            {
                get
                {
                    string resource;
                    // Only HostType.TwoFourSeven has its own label; every other value maps to the
                    // unknown-type text.
                    HostType hostType = UpdaterInfo.HostType;
                    if (hostType == HostType.TwoFourSeven)
                    {
                        resource = Resources.TwoFourSeven;
                    }
                    else
                    {
                        resource = Resources.UnknownType;
                    }
                    return resource;
                }
            }

            [PropertyOrder(18)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrintService")]
            [Bindable(true)]
            public string PrintServerStatus { get; private set; }

            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrintServerPublishAge")]
            [PropertyOrder(19)]
            public string DisplayedPrintServerPublishAge { get; private set; }

            /// <summary>
            /// The raw ages are nullable, so an age can be absent. They are marked Bindable(false),
            /// so binding skips them.
            /// </summary>
            [Bindable(false)]
            public TimeSpan? InstrumentPublishAge { get; private set; }

            [Bindable(false)]
            public TimeSpan? DataPublishAge { get; private set; }

            [Bindable(false)]
            public TimeSpan? UpdaterPublishAge { get; private set; }

            /// <summary>
            /// The private counts are read by InstrumentCount, VaultCount and ConsoleInstances.
            /// Being private, they can only be set and read by this class's own code.
            /// </summary>
            private int Vaults { get; set; }
            private int Instruments { get; set; }
            private int Consoles { get; set; }
        }
    }
}
