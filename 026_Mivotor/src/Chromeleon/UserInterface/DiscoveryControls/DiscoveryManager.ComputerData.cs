/*
 * Turns flat discovery ServiceInfo records into grid rows: per-computer summaries, updater and
 * print-server detail rows, and the setup of a grid bound to them. Convert groups services by host
 * with a shared comparer, and ConvertGroup folds each group into one ComputerData, counting
 * consoles, vaults and instruments, recording status, version, org unit and last-updated stamps
 * per service type, then deriving publish ages. UpdaterData and PrintServerData call the base
 * Convert first and then fill their own display properties from the record and its XML service
 * data. The DiscoveryGridInfo constructor hooks grid events, binds either the computer list or the
 * service list depending on the view, subscribes to discovery changes and starts a background
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.EventsHelper;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class DiscoveryManager : UserControl
    {
        internal partial class ComputerData
        {
            /// <summary>
            /// Placeholder {0} is the field separator, which ToString passes as ';'; the other
            /// placeholders use fixed alignment so rows line up in logs, e.g. {1,-20} left-pads a
            /// 9-character host name with 11 spaces and {5,3} right-aligns an instrument count of 4
            /// as "  4".
            /// </summary>
            static readonly string s_ComputerDataFormat =
                "Computer:{1,-20}{0}Version:{2,6}{0}InstrumentControllerStatus:{3,-6}{0}InstrumentControllerAge:{4,15}{0}" +
                "InstrumentCount:{5,3}{0}DataServiceStatus:{6,-6}{0}DataServiceAge:{7,15}{0}VaultCount:{8,3}{0}DataProcessingServiceStatus:{9,-6}{0}" +
                "ConsoleInstances:{10,4}{0}MaintenanceWindowStart:{11}{0}MaintenanceWindowEnd:{12}{0}UpdaterStatus:{13}{0}UpdaterServing:{14}";

            /// <summary>
            /// One shared comparer decides which services belong to the same computer when Convert
            /// groups them, so its equality rules set how many ComputerData rows are produced.
            /// </summary>
            static readonly HostComparer s_HostComparer = new HostComparer();
            /// <summary>
            /// Keyed by the resource-type text from Resources; ConvertGroup fills it, and a later
            /// service of the same type overwrites the earlier entry.
            /// </summary>
            Dictionary<string, string> m_OrgUnits = new Dictionary<string, string>();

            /// <summary>
            /// Recomputed by UpdatePublishAge from PrintServerLastUpdated; null when the group had
            /// no print service.
            /// </summary>
            [Bindable(false)]
            public TimeSpan? PrintServerPublishAge { get; private set; }

            /// <summary>
            /// Each LastUpdated stamp is taken from the last service of that type seen in the
            /// group, whether registered or not, and feeds UpdatePublishAge.
            /// </summary>
            [Bindable(false)]
            public DateTimeOffset? InstrumentsLastUpdated { get; private set; }

            [Bindable(false)]
            public DateTimeOffset? DataLastUpdated { get; private set; }

            [Bindable(false)]
            public DateTimeOffset? UpdaterLastUpdated { get; private set; }

            [Bindable(false)]
            public DateTimeOffset? PrintServerLastUpdated { get; private set; }

            /// <summary>
            /// Copied from the grouping key in ConvertGroup.
            /// </summary>
            [Bindable(false)]
            public bool IsHostCanonical { get; private set; }

            /// <summary>
            /// Returns Guid.Empty both when no service of this type was recorded and when LogonData
            /// cannot resolve the stored org unit name.
            /// </summary>
            public Guid GetOrgUnitId(string resourceType)
            {
                if (resourceType == null)
                {
                    throw new ArgumentNullException("resourceType");
                }

                Guid? orgUnitId = null;
                if (m_OrgUnits.ContainsKey(resourceType))
                {
                    orgUnitId = LogonData.TryGetOrgUnitId(m_OrgUnits[resourceType]);
                }

                return orgUnitId ?? Guid.Empty;
            }

            /// <summary>
            /// Tries the resource types in a fixed order (updater, data vault service, instrument
            /// controller, print service) and stops at the first one recorded, even if its name
            /// resolves to null; in that case the result is Guid.Empty and later types are not
            /// tried.
            /// </summary>
            public Guid GetOrgUnitId()
            {
                Guid? orgUnitId = null;
                string[] resources = new[]
                {
                    Resources.ServiceDetailUpdater,
                    Resources.ServiceDetailDataVaultService,
                    Resources.ServiceDetailInstrumentController,
                    Resources.ServiceDetailPrintService
                };
                foreach (var resource in resources)
                {
                    if (m_OrgUnits.ContainsKey(resource))
                    {
                        orgUnitId = LogonData.TryGetOrgUnitId(m_OrgUnits[resource]);
                        break;
                    }
                }

                return orgUnitId ?? Guid.Empty;
            }

            /// <summary>
            /// Reads from UpdaterInfo, which starts as an empty instance and is replaced in
            /// ConvertGroup, so it is never null after construction.
            /// </summary>
            public string UpdaterServerHostName => UpdaterInfo.ServerHostName;

            /// <summary>
            /// Starts with default settings; ConvertGroup swaps in settings parsed from the
            /// matching computer entry, or a fresh default when parsing yields null.
            /// </summary>
            public MaintenanceWindowSettings MaintenanceWindow = new MaintenanceWindowSettings();

            public UpdaterInfo UpdaterInfo = new UpdaterInfo();

            /// <summary>
            /// The first registered service sets Version; a later registered service with a
            /// different version replaces it with the VersionConflict text. Example: 7.3 then 7.3
            /// keeps 7.3, while 7.3 then 7.2 gives the conflict text, which any later differing
            /// version leaves in place.
            /// </summary>
            void UpdateVersion(ServiceInfo serviceInfo)
            {
                if (Version == null)
                {
                    Version = serviceInfo.Version;
                }
                else if (Version != serviceInfo.Version)
                {
                    Version = Resources.VersionConflict;
                }
            }

            public void UpdatePublishAge()
            {
                // One captured instant is used for all four ages so they are consistent; e.g. a
                // last update at 10:00:00 and now at 10:00:30 gives a 30-second age, and a missing
                // stamp gives null.
                DateTimeOffset now = DateTimeOffset.Now;
                InstrumentPublishAge = InstrumentsLastUpdated.HasValue ? now - InstrumentsLastUpdated.Value : null;
                DisplayedInstrumentPublishAge = ServiceInfoData.FormatPublishAge(InstrumentPublishAge);
                DataPublishAge = DataLastUpdated.HasValue ? now - DataLastUpdated.Value : null;
                DisplayedDataPublishAge = ServiceInfoData.FormatPublishAge(DataPublishAge);
                UpdaterPublishAge = UpdaterLastUpdated.HasValue ? now - UpdaterLastUpdated.Value : null;
                DisplayedUpdaterPublishAge = ServiceInfoData.FormatPublishAge(UpdaterPublishAge);
                PrintServerPublishAge = PrintServerLastUpdated.HasValue ? now - PrintServerLastUpdated.Value : null;
                DisplayedPrintServerPublishAge = ServiceInfoData.FormatPublishAge(PrintServerPublishAge);
            }

            /// <summary>
            /// Folds all services of one host into a single row by dispatching on the resource type
            /// that ServiceInfoAllData reports for each record; types not matched below are
            /// ignored.
            /// </summary>
            static ComputerData ConvertGroup(IGrouping<HostInfo, ServiceInfo> group)
            {
                // Statuses start as NotAvailable so a service type absent from the group shows
                // that text; RequiresEnhancedSecurity starts true and is cleared by any data vault
                // service, instrument, controller, updater or print service that lists V1
                // certificates.
                var computer = new ComputerData
                {
                    Name = group.Key.Host,
                    IsHostCanonical = group.Key.IsHostCanonical,
                    DataServiceStatus = Resources.NotAvailable,
                    InstrumentControllerStatus = Resources.NotAvailable,
                    UpdaterServiceStatus = Resources.NotAvailable,
                    PrintServerStatus = Resources.NotAvailable,
                    RequiresEnhancedSecurity = true, //default
                    DataProcessingServiceStatus = Resources.NotAvailable
                };
                // Holds the version of an unregistered data vault service, used only as a fallback
                // after the loop.
                string offlineVersionNumber = null;
                foreach (ServiceInfo serviceInfo in group)
                {
                    string resourceType = ServiceInfoAllData.GetResourceType(serviceInfo);
                    // Every console entry is counted, but only registered consoles take part in
                    // the version check.
                    if (resourceType == Resources.ServiceDetailConsole)
                    {
                        ++computer.Consoles;
                        if (serviceInfo.Registered)
                        {
                            computer.UpdateVersion(serviceInfo);
                        }
                    }
                    else if (resourceType == Resources.ServiceDetailDataVault)
                    {
                        ++computer.Vaults;
                    }
                    else if (resourceType == Resources.ServiceDetailDataVaultService)
                    {
                        // The stamp is recorded before the registration check, so an offline
                        // service still gets a publish age.
                        computer.DataLastUpdated = serviceInfo.LastUpdated;
                        if (serviceInfo.Registered)
                        {
                            computer.UpdateVersion(serviceInfo);
                            computer.DataServiceStatus = Resources.ServiceDetailOnline;
                        }
                        else
                        {
                            offlineVersionNumber = serviceInfo.Version;
                            computer.DataServiceStatus = Resources.ServiceDetailOffline;
                        }
                        // Org units are stored per resource type so GetOrgUnitId can look them up
                        // later.
                        computer.m_OrgUnits[resourceType] = serviceInfo.OrgUnit;
                        if (serviceInfo.CertificateVersions.HasFlag(CertificateVersions.V1))
                        {
                            computer.RequiresEnhancedSecurity = false;
                        }

                        // Status text is set from the data vault service only; a computer without
                        // one keeps NotAvailable.
                        computer.DataProcessingServiceStatus = DataAccessDiscoveryHelper.DataProcessingEnabled(serviceInfo)
                            ? Resources.Enabled
                            : Resources.Disabled;
                    }
                    else if (resourceType == Resources.ServiceDetailInstrument)
                    {
                        computer.Instruments += 1;
                        if (serviceInfo.CertificateVersions.HasFlag(CertificateVersions.V1))
                        {
                            computer.RequiresEnhancedSecurity = false;
                        }
                    }
                    else if (resourceType == Resources.ServiceDetailInstrumentController)
                    {
                        computer.InstrumentsLastUpdated = serviceInfo.LastUpdated;
                        if (serviceInfo.Registered)
                        {
                            computer.UpdateVersion(serviceInfo);
                            computer.InstrumentControllerStatus = Resources.ServiceDetailOnline;
                        }
                        else
                        {
                            computer.InstrumentControllerStatus = Resources.ServiceDetailOffline;
                        }
                        computer.m_OrgUnits[resourceType] = serviceInfo.OrgUnit;
                        if (serviceInfo.CertificateVersions.HasFlag(CertificateVersions.V1))
                        {
                            computer.RequiresEnhancedSecurity = false;
                        }
                    }
                    else if (resourceType == Resources.ServiceDetailComputers) // get stopWindow here. 
                    {
                        // Only the computer entry whose name matches this group's host supplies
                        // the maintenance window, so entries for other hosts cannot overwrite it.
                        if (UriHelper.IsHostMatch(computer.Name, serviceInfo.Name))
                        {
                            var element = serviceInfo.ServiceData;
                            computer.MaintenanceWindow = MaintenanceWindowSettings.FromXml(element) ?? new MaintenanceWindowSettings();
                        }
                    }
                    // ignore cluster updaters
                    else if (resourceType == Resources.ServiceDetailUpdater && serviceInfo.Name.IndexOf(':') == -1)
                    {
                        computer.UpdaterLastUpdated = serviceInfo.LastUpdated;
                        if (serviceInfo.Registered)
                        {
                            computer.UpdateVersion(serviceInfo);
                            computer.UpdaterServiceStatus = Resources.ServiceDetailOnline;
                        }
                        else
                        {
                            computer.UpdaterServiceStatus = Resources.ServiceDetailOffline;
                        }
                        computer.m_OrgUnits[resourceType] = serviceInfo.OrgUnit;
                        if (serviceInfo.CertificateVersions.HasFlag(CertificateVersions.V1))
                        {
                            computer.RequiresEnhancedSecurity = false;
                        }

                        // A null parse result falls back to an empty UpdaterInfo so
                        // UpdaterServerHostName can always read it.
                        computer.UpdaterInfo = UpdaterInfo.FromXml(serviceInfo.ServiceData) ?? new UpdaterInfo();
                    }
                    else if (resourceType == Resources.ServiceDetailPrintService)
                    {
                        computer.PrintServerLastUpdated = serviceInfo.LastUpdated;
                        if (serviceInfo.Registered)
                        {
                            computer.UpdateVersion(serviceInfo);
                            computer.PrintServerStatus = Resources.ServiceDetailOnline;
                        }
                        else
                        {
                            computer.PrintServerStatus = Resources.ServiceDetailOffline;
                        }
                        computer.m_OrgUnits[resourceType] = serviceInfo.OrgUnit;
                        if (serviceInfo.CertificateVersions.HasFlag(CertificateVersions.V1))
                        {
                            computer.RequiresEnhancedSecurity = false;
                        }
                    }
                }

                // Ages are derived only after the loop has set every LastUpdated stamp.
                computer.UpdatePublishAge();
                // When no registered service supplied a version, the offline data vault version is
                // used; with neither, Version stays null or empty.
                if (string.IsNullOrEmpty(computer.Version))
                {
                    computer.Version = offlineVersionNumber;
                }

                return computer;
            }

            /// <summary>
            /// Produces one ComputerData per distinct host; ToList fixes the result as a snapshot,
            /// and an empty input gives an empty list.
            /// </summary>
            public static IList<ComputerData> Convert(IEnumerable<ServiceInfo> services)
            {
                var computerGroups = services.GroupBy(service => ServiceInfoData.GetHostInfo(service), s_HostComparer);

                var computerDatas = computerGroups.Select(ConvertGroup).ToList();

                return computerDatas;
            }

            public override string ToString()
            {
                // Passes ';' as the separator for placeholder {0} of s_ComputerDataFormat,
                // followed by the fields in placeholder order.
                return string.Format(CultureInfo.CurrentCulture, s_ComputerDataFormat, ';', Name, Version, InstrumentControllerStatus,
                    DisplayedInstrumentPublishAge, InstrumentCount,
                    DataServiceStatus, DisplayedDataPublishAge, VaultCount, DataProcessingServiceStatus, ConsoleInstances,
                    MaintenanceWindowStart, MaintenanceWindowEnd, UpdaterDownloadStatus, UpdaterServingStatus);
            }
        }

        /// <summary>
        /// Detail row for an updater service; the attributes give the property-grid order (10 to
        /// 13) and localized display names from the shared Resources.
        /// </summary>
        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        [GlobalizedType(BaseName = "Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources")]
        class UpdaterData : ServiceInfoData
        {
            static readonly string s_UpdaterDataFormat = "Updater: {1,-6}{0}Status:{2}{0}Serving:{3}{0}Version:{4}";

            [PropertyOrder(10)]
            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterStatus")]
            public string Status { get; protected set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailUpdaterServing")]
            [Bindable(true)]
            [PropertyOrder(11)]
            public string Serving { get; protected set; }

            [Bindable(true)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(12)]
            public string Version { get; private set; }

            [GlobalizedProperty(DisplayNameId = "ComputerType")]
            [Bindable(true)]
            [PropertyOrder(13)]
            public string ComputerType { get; private set; }

            /// <summary>
            /// Status, Serving and ComputerType are set only when the service data parses as
            /// UpdaterInfo; otherwise they keep their previous values.
            /// </summary>
            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                var updaterInfo = UpdaterInfo.FromXml(serviceInfo.ServiceData);
                if (updaterInfo != null)
                {
                    // Status defaults to empty for a never-updated service and to Idle otherwise;
                    // Installing then takes precedence over Downloading when both flags are set.
                    Status = serviceInfo.LastUpdated == null ? string.Empty : Resources.UpdaterIdle;
                    if ((updaterInfo.Status & UpdaterStatus.Installing) != 0)
                    {
                        Status = Resources.UpdaterInstalling;
                    }
                    else if ((updaterInfo.Status & UpdaterStatus.Downloading) != 0)
                    {
                        // Progress is treated as a fraction and scaled to a percentage, e.g. 0.42
                        // is passed to the format as 42.
                        Status = string.Format(Resources.UpdaterDownloading, updaterInfo.Progress * 100d);
                    }

                    // Serving takes the first set flag in the order ServerActive, Server, Mirror,
                    // Caching; with none set it is left unchanged.
                    if ((updaterInfo.Status & UpdaterStatus.ServerActive) != 0)
                    {
                        Serving = Resources.UpdaterServingActive;
                    }
                    else if ((updaterInfo.Status & UpdaterStatus.Server) != 0)
                    {
                        Serving = Resources.UpdaterServingServer;
                    }
                    else if ((updaterInfo.Status & UpdaterStatus.Mirror) != 0)
                    {
                        Serving = Resources.UpdaterServingMirror;
                    }
                    else if ((updaterInfo.Status & UpdaterStatus.Caching) != 0)
                    {
                        Serving = Resources.UpdaterServingCaching;
                    }

                    // Only TwoFourSeven gets its own label; every other host type shows
                    // UnknownType.
                    switch (updaterInfo.HostType)
                    {
                        case HostType.TwoFourSeven:
                            ComputerType = Resources.TwoFourSeven;
                            break;
                        default:
                            ComputerType = Resources.UnknownType;
                            break;
                    }
                }
            }

            public override string ToString()
            {
                // s_Delimiter and the base text come from ServiceInfoData, so this row prefixes
                // its fields with the common service text.
                return string.Format(CultureInfo.CurrentCulture, s_UpdaterDataFormat,
                    s_Delimiter, base.ToString(), Status, Serving, Version);
            }
        }

        [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
        [GlobalizedType(BaseName = "Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources")]
        class PrintServerData : ServiceInfoData
        {
            static readonly string s_PrintServerDataFormat = "PrintServer: {1,-6}{0}Status:{2}{0}Version:{3}";

            [Bindable(true)]
            [PropertyOrder(14)]
            [GlobalizedProperty(DisplayNameId = "ServiceDetailPrintServerStatus")]
            public string Status { get; protected set; }

            [GlobalizedProperty(DisplayNameId = "ServiceDetailVersion")]
            [PropertyOrder(15)]
            [Bindable(true)]
            public string Version { get; private set; }

            public override void Convert(ServiceInfo serviceInfo)
            {
                base.Convert(serviceInfo);
                Version = serviceInfo.Version;
                // The Idle label is reused as the online status when a last-updated stamp exists;
                // a null stamp gives an empty status.
                Status = serviceInfo.LastUpdated == null ? string.Empty : Resources.UpdaterIdle;
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.CurrentCulture, s_PrintServerDataFormat,
                    s_Delimiter, base.ToString(), Status, Version);
            }
        }

        partial class DiscoveryGridInfo : IDisposable
        {
            List<string> m_ExpandedGroupIds = new List<string>();
            string m_OrgUnitFilter;
            /// <summary>
            /// Created and started once by the constructor.
            /// </summary>
            Thread m_Worker;
            /// <summary>
            /// Both events start unsignaled.
            /// </summary>
            readonly ManualResetEvent m_WorkerFinished = new ManualResetEvent(false);
            readonly AutoResetEvent m_WorkerWaken = new AutoResetEvent(false);

            public event EventHandler<EventArgs> GridLoaded;
            bool m_Disposed;

            /// <summary>
            /// Convenience overload that starts the grid with an empty service list.
            /// </summary>
            public DiscoveryGridInfo(IDiscoveryAccess discoveryAccess, TabVisibilities view,
                GridGroupingControl grid, Action<bool> notifyOffline)
                : this (discoveryAccess, view, grid, notifyOffline, new List<ServiceInfo>())
            { }

            /// <summary>
            /// Grid event handlers are attached before the data source is assigned, so changes
            /// raised during binding already reach this instance.
            /// </summary>
            public DiscoveryGridInfo(IDiscoveryAccess discoveryAccess, TabVisibilities view,
                GridGroupingControl grid, Action<bool> notifyOffline, IEnumerable<ServiceInfo> services)
            {
                DiscoveryAccess = discoveryAccess;
                View = view;
                NotifyOffline = notifyOffline;
                RemovedServices = new List<ServiceInfoData>();
                ModifiedComputers = new List<ComputerData>();
                Grid = grid;
                Grid.TableControlResizingColumns += OnResizingColumns;
                Grid.GroupExpanded += OnGroupExpanded;
                Grid.GroupCollapsed += OnGroupCollapsed;
                Grid.TableDescriptor.SortedColumns.Changing += OnSortedColumnsChanging;
                Grid.VisibleChanged += OnGridVisibleChanged;
                Grid.SelectedRecordsChanged += OnGridSelectedRecordsChanged;
                Grid.TableControl.CurrentCellStartEditing += OnCurrentCellStartEditing;

                // Tooltip delays are in milliseconds: 5 seconds before a cell tooltip appears and
                // 10 seconds before it hides.
                Grid.TableControl.CellToolTip.AutomaticDelay = 5000;
                Grid.TableControl.CellToolTip.AutoPopDelay = 10000;

                // The check prevents a second registration under the same name when the grid's
                // table model already has this cell model.
                if (!Grid.TableModel.CellModels.ContainsKey(s_CellModelName))
                {
                    Grid.TableModel.CellModels.Add(s_CellModelName, new DiscoveryCellModel(Grid.TableModel));
                }

                // The Computers view binds ComputerList and subscribes to workstation changes; any
                // other view binds ServiceList converted from the services and subscribes to this
                // instance's ServiceType. The list that is not bound is still created empty, not
                // null.
                if (TabVisibilities.Computers == View)
                {
                    ServiceList = new SortableBindingList<ServiceInfoData>();
                    ComputerList = new SortableBindingList<ComputerData>(ComputerData.Convert(services));
                    Grid.DataSource = ComputerList;
                    DiscoveryAccess.SubscribeAsync(ServiceType.Workstation, OnComputersServiceChanged, CheckAsyncResult);
                }
                else
                {
                    ServiceList = new SortableBindingList<ServiceInfoData>(services.Select(Convert).ToList());
                    ComputerList = new SortableBindingList<ComputerData>();
                    Grid.DataSource = ServiceList;
                    DiscoveryAccess.SubscribeAsync(ServiceType, OnServicesChanged, CheckAsyncResult);
                }
                UserProfiles.PropertyChanged += OnUserProfilesPropertyChanged;

                // m_Worker is always null at this point in a new instance; the background flag
                // keeps the worker from holding the process open at shutdown.
                if (null == m_Worker)
                {
                    m_Worker = new Thread(DoWork);
                    m_Worker.IsBackground = true;
                    m_Worker.Name = "GridUpdateWorker";
                    m_Worker.Start();
                }
            }
        }
    }
}
