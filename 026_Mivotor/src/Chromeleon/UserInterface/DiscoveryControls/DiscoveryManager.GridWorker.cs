/*
 * Keeps a grouping grid of discovered services in step with discovery data and styles its cells. A
 * worker thread in DoWork waits on two events: m_WorkerFinished ends it, while m_WorkerWaken or a
 * 5-second timeout runs LoadCurrentServices, which reloads only when the grid is visible and
 * IsGridUpToDate is false. Profile, discovery and visibility handlers call SignalGridReload, which
 * clears that flag under a lock on m_WorkerFinished and, when asked, wakes the worker at once.
 * Other grid handlers track expanded group ids, set sort comparers and the column-resize flag, and
 * supply cell styles, tooltips and display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Utilities;
using Mivotor.EventsHelper;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class DiscoveryManager : UserControl
    {
        #region DiscoveryGridInfo

        /// <summary>
        /// Handles the background worker that repopulates the grid.
        /// </summary>
        private partial class DiscoveryGridInfo : IDisposable
        {
            /// <summary>
            /// Adds or removes the id column, and on some tabs the xVault column, to match
            /// UserProfiles.ServiceMode. Tabs other than DataVault, AllResources and DataServer
            /// keep their columns unchanged. It returns at once when the grid is hidden or invalid,
            /// so a disposed grid is never touched.
            /// </summary>
            private void UpdateVisibleColumns()
            {
                if (!IsGridVisible)
                {
                    return;
                }

                var profilesCheck = UserProfiles.ServiceMode;
                var visibleColumns = Grid.TableDescriptor.VisibleColumns;

                // Special case for DataVault and All tabs. The xVault and id columns are shown only in service mode.
                if (View == TabVisibilities.DataVault || View == TabVisibilities.AllResources)
                {
                    // Presence is read first so Add never puts a name in twice and Remove is only
                    // called for a name that is there.
                    var keyPresentForXVault = visibleColumns.Contains(s_XvaultColumnName);
                    var keyPresentForId = visibleColumns.Contains(s_IdColumnName);
                    if (profilesCheck)
                    {
                        if (!keyPresentForXVault)
                        {
                            visibleColumns.Add(s_XvaultColumnName);
                        }
                        if (!keyPresentForId)
                        {
                            visibleColumns.Add(s_IdColumnName);
                        }

                    }
                    else
                    {
                        if (keyPresentForXVault)
                        {
                            visibleColumns.Remove(s_XvaultColumnName);
                        }
                        if (keyPresentForId)
                        {
                            visibleColumns.Remove(s_IdColumnName);
                        }
                    }
                }
                else if (View == TabVisibilities.DataServer)
                {
                    // The DataServer tab toggles only the id column; it has no xVault column rule.
                    var keyPresentForId = visibleColumns.Contains(s_IdColumnName);
                    if (profilesCheck)
                    {
                        if (!keyPresentForId)
                        {
                            visibleColumns.Add(s_IdColumnName);
                        }
                    }
                    else
                    {
                        if (keyPresentForId)
                        {
                            visibleColumns.Remove(s_IdColumnName);
                        }
                    }
                }
            }

            /// <summary>
            /// The success callback does nothing; the failure callback marks the grid offline
            /// through NotifyOffline(true), whatever the exception is.
            /// </summary>
            private void CheckAsyncResult(IAsyncResult asyncResult)
            {
                AsyncResultHelper.CheckAsyncResult(
                    asyncResult,
                    () => { },
                    (exception) =>
                    {
                        NotifyOffline(true);
                    });
            }

            /// <summary>
            /// Builds the All Resources list in a fixed order: data servers, data vaults,
            /// controller vaults (service mode only), instrument servers, instruments, clients,
            /// updaters, print servers, printers. Each item is tagged with its type text by
            /// AddTypeInfo. Controller vaults are tagged as DataVault, so they show the same type
            /// text as ordinary vaults. Workstation services are not requested here.
            /// </summary>
            private List<ServiceInfo> GetListOfServicesForAllResources()
            {
                var serviceList = new List<ServiceInfo>();
                serviceList.AddRange(GetTypedServices(ServiceType.DataServer));
                serviceList.AddRange(DiscoveryAccess.DataVaults().Select(item => AddTypeInfo(item, ServiceType.DataVault)));
                if (UserProfiles.ServiceMode)
                {
                    // Only in service mode; outside it controller vaults are left out of the list
                    // entirely.
                    serviceList.AddRange(DiscoveryAccess.ControllerVaults().Select(item => AddTypeInfo(item, ServiceType.DataVault)));
                }
                serviceList.AddRange(GetTypedServices(ServiceType.InstrumentServer));
                serviceList.AddRange(GetTypedServices(ServiceType.Instrument));
                serviceList.AddRange(GetTypedServices(ServiceType.Client));
                serviceList.AddRange(GetTypedServices(ServiceType.Updater));
                serviceList.AddRange(GetTypedServices(ServiceType.PrintServer));
                serviceList.AddRange(GetTypedServices(ServiceType.Printer));

                return serviceList;
            }

            /// <summary>
            /// Select is deferred, so AddTypeInfo runs for each item only when AddRange enumerates
            /// the sequence.
            /// </summary>
            private IEnumerable<ServiceInfo> GetTypedServices(ServiceType type)
            {
                return DiscoveryAccess.GetServices(type).Select(item => AddTypeInfo(item, type));
            }

            /// <summary>
            /// Writes a display string for the service type into the ServiceInfo's ServiceData
            /// under ServiceInfoAllData.ServiceTypeTag and returns the same instance it was given.
            /// IsCellIrrelevant compares ResourceType against these same resource strings, so a
            /// change to this mapping changes which All Resources cells are grayed. For example,
            /// DataServer is labelled with ServiceDetailDataVaultService, and Client with
            /// ServiceDetailConsole.
            /// </summary>
            private ServiceInfo AddTypeInfo(ServiceInfo serviceInfo, ServiceType type)
            {
                string serviceTypeString;
                switch (type)
                {
                    case ServiceType.Client:
                        serviceTypeString = Resources.ServiceDetailConsole;
                        break;
                    case ServiceType.DataServer:
                        serviceTypeString = Resources.ServiceDetailDataVaultService;
                        break;
                    case ServiceType.DataVault:
                        serviceTypeString = Resources.ServiceDetailDataVault;
                        break;
                    case ServiceType.Instrument:
                        serviceTypeString = Resources.ServiceDetailInstrument;
                        break;
                    case ServiceType.InstrumentServer:
                        serviceTypeString = Resources.ServiceDetailInstrumentController;
                        break;
                    case ServiceType.Workstation:
                        serviceTypeString = Resources.ServiceDetailComputers;
                        break;
                    case ServiceType.Updater:
                        serviceTypeString = Resources.ServiceDetailUpdater;
                        break;
                    case ServiceType.PrintServer:
                        serviceTypeString = Resources.ServiceDetailPrintService;
                        break;
                    case ServiceType.Printer:
                        serviceTypeString = Resources.ServiceDetailPrinter;
                        break;
                    // Any type without a case, for example a new ServiceType value, is labelled
                    // with the FailedToRetrieve text rather than left blank.
                    default:
                        serviceTypeString = Resources.FailedToRetrieve;
                        break;
                }

                // SetElementValue creates the child element when it is missing and replaces its
                // value when it is present, so tagging an item twice leaves one element.
                serviceInfo.ServiceData.SetElementValue(ServiceInfoAllData.ServiceTypeTag, serviceTypeString);
                return serviceInfo;
            }

            /// <summary>
            /// Picks the row class that matches the current tab, then lets that object fill itself
            /// from serviceInfo. Any view without a case falls back to the base ServiceInfoData.
            /// The AllResources view gets ServiceInfoAllData, which is the only row type that
            /// OnGridQueryCellStyleInfo checks for irrelevant cells.
            /// </summary>
            private ServiceInfoData Convert(ServiceInfo serviceInfo)
            {
                ServiceInfoData returnValue;
                switch (View)
                {
                    case TabVisibilities.DataServer:
                        returnValue = new DataServerData();
                        break;
                    case TabVisibilities.DataVault:
                        returnValue = new DataVaultData();
                        break;
                    case TabVisibilities.Instrument:
                        returnValue = new InstrumentData();
                        break;
                    case TabVisibilities.InstrumentController:
                        returnValue = new InstrumentControllerData();
                        break;
                    case TabVisibilities.Console:
                        returnValue = new ConsoleData();
                        break;
                    case TabVisibilities.AllResources:
                        returnValue = new ServiceInfoAllData();
                        break;
                    case TabVisibilities.Updater:
                        returnValue = new UpdaterData();
                        break;
                    case TabVisibilities.PrintServer:
                        returnValue = new PrintServerData();
                        break;
                    case TabVisibilities.Printer:
                        returnValue = new PrintData();
                        break;
                    default:
                        returnValue = new ServiceInfoData();
                        break;
                }

                returnValue.Convert(serviceInfo);
                return returnValue;
            }

            #region Privates
            /// <summary>
            /// True only while the grid can be used: the object is not disposed, the grid and its
            /// table model exist, its window handle is live, and m_WorkerFinished is not yet
            /// signalled. WaitOne(0) tests that event without blocking. The checks short-circuit in
            /// order, so no member of a null Grid is read, and SafeWaitHandle is checked before
            /// WaitOne is called.
            /// </summary>
            private bool IsGridValid
            {
                get
                {
                    return !Disposed
                        && Grid != null
                        && Grid.TableModel != null
                        && Grid.IsHandleCreated
                        && !Grid.IsHandleDestroyed
                        && m_WorkerFinished.SafeWaitHandle != null
                        && !m_WorkerFinished.WaitOne(0);
                }
            }
            /// <summary>
            /// A grid hosted on a TabPageAdv counts as visible when its tab is visible, not by the
            /// grid's own Visible. Any other parent falls back to Grid.Visible, and an invalid grid
            /// is never visible.
            /// </summary>
            private bool IsGridVisible
            {
                get
                {
                    if (IsGridValid)
                    {
                        var parent = Grid.Parent as TabPageAdv;
                        if (parent == null)
                        {
                            return Grid.Visible;
                        }
                        else
                        {
                            return parent.TabVisible;
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Marks the grid stale so that the next worker pass reloads it. With immediate set, it
            /// also signals m_WorkerWaken so the pass runs now; without it, the reload waits for
            /// the worker's next 5-second timeout, and several changes in between lead to a single
            /// reload. The lock is the m_WorkerFinished object itself. The ref lockTaken pattern
            /// makes Exit run only when Enter really took the lock. An invalid grid is left alone,
            /// so nothing is queued for a grid being torn down.
            /// </summary>
            private void SignalGridReload(bool immediate)
            {
                var lockTaken = false;
                try
                {
                    Monitor.Enter(m_WorkerFinished, ref lockTaken);
                    if (IsGridValid)
                    {
                        IsGridUpToDate = false;

                        if (immediate)
                        {
                            m_WorkerWaken.Set();
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(m_WorkerFinished);
                }
            }

            /// <summary>
            /// False means a reload is pending. SignalGridReload clears it and LoadCurrentServices
            /// sets it; its default of false makes the first visible pass load the grid.
            /// </summary>
            private bool IsGridUpToDate { get; set; }
            /// <summary>
            /// Posts the work to the grid's UI thread with BeginInvoke, so it can be called from
            /// the worker thread. Validity is checked again inside the delegate because the grid
            /// may be disposed between posting and running. The finally block makes EndUpdate and
            /// Update run even if restoring throws, so the grid is not left in update mode.
            /// </summary>
            private void RestoreGroupExpansions()
            {
                Grid.BeginInvoke(new Action(() =>
                {
                    if (IsGridValid)
                    {
                        try
                        {
                            Grid.BeginUpdate();
                            RestoreGroupExpansions(Grid.Table.TopLevelGroup.Groups);
                        }
                        finally
                        {
                            Grid.EndUpdate(false);
                            Grid.Update();
                        }
                    }
                }));
            }
            /// <summary>
            /// Walks the group tree recursively and expands each group whose unique id string is in
            /// m_ExpandedGroupIds. Groups not in the list are not collapsed, so this only adds
            /// expansions. Child groups are visited even when their parent is not expanded.
            /// </summary>
            private void RestoreGroupExpansions(GroupsInDetailsCollection groups)
            {
                foreach (var group in groups)
                {
                    var uniqueIds = group.UniqueGroupIdsToString();
                    if (m_ExpandedGroupIds.Contains(uniqueIds))
                    {
                        if (!group.IsExpanded)
                            group.SetExpanded(true, true, true);
                    }

                    if (group.Groups.Count > 0)
                    {
                        RestoreGroupExpansions(group.Groups);
                    }

                }
            }

            /// <summary>
            /// This method is called on any thread.
            /// </summary>
            private void LoadCurrentServices()
            {
                // The flag is set before Load, not after. A SignalGridReload that arrives while
                // Load runs clears it again, so the next pass reloads instead of losing that
                // change. A hidden grid keeps the flag false and loads once it is visible again.
                if (IsGridVisible && !IsGridUpToDate)
                {
                    IsGridUpToDate = true;
                    Load(CurrentServices);
                }
            }

            /// <summary>
            /// This method is called on the worker thread.
            /// </summary>
            private void DoWork()
            {
                // Order matters. WaitAny returns the smallest index among signalled handles, so
                // m_WorkerFinished wins when both events are set at once.
                WaitHandle[] events = new WaitHandle[]
                {
                    m_WorkerFinished,
                    m_WorkerWaken,
                };

                // An ObjectDisposedException, raised when the wait handles are closed while the
                // loop runs, ends the worker quietly through the empty catch.
                try
                {
                    while (true)
                    {
                        // The 5-second timeout makes the worker check regularly even without a
                        // wake. For example, a discovery change signalled with immediate false at
                        // some moment is loaded at the end of the current wait, at most 5 seconds
                        // later.
                        switch (WaitHandle.WaitAny(events, TimeSpan.FromSeconds(5)))
                        {
                            case 0: // m_WorkerFinished
                                return;

                            case 1: // m_WorkerWaken
                                LoadCurrentServices();
                                break;

                            // A timeout is treated the same as a wake; LoadCurrentServices itself
                            // decides whether anything needs loading.
                            case WaitHandle.WaitTimeout:
                                LoadCurrentServices();
                                break;
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            }

            private void OnCurrentCellStartEditing(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // This prevents the worker from disposing of cell tips what user is trying to modify; and
                // obviates the limitation introduced in PID:50624.
                if (Grid.TableControl.CellToolTip.Active)
                {
                    Grid.TableControl.CellToolTip.RemoveAll();
                }
            }

            /// <summary>
            /// Event handler for column resizing.
            /// </summary>

            private void OnResizingColumns(object sender, GridTableControlResizingColumnsEventArgs e)
            {
                // The user autoresized columns.
                if (e.Inner.Reason == GridResizeCellsReason.AutoFitAllCells ||
                    e.Inner.Reason == GridResizeCellsReason.AutoFitCell ||
                    e.Inner.Reason == GridResizeCellsReason.AutoFitColumnByMouse ||
                    e.Inner.Reason == GridResizeCellsReason.AutoFitColumnByMenu)
                {
                    // Any of the four autofit reasons marks the columns as sized by the user.
                    // Resize reasons other than these and Reset leave the flag as it is.
                    ColumnsManuallyResized = true;
                }

                // The user restored the default sizes.
                else if (e.Inner.Reason == GridResizeCellsReason.Reset)
                {
                    // Reset clears the flag, returning column sizing to its default handling.
                    ColumnsManuallyResized = false;
                }
            }

            private void OnUserProfilesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Reloads immediately, since UpdateVisibleColumns and
                // GetListOfServicesForAllResources both read UserProfiles.ServiceMode.
                SignalGridReload(true);
            }

            private void OnServicesChanged(object sender, DiscoveryEventArgs args)
            {
                // Only marks the grid stale, so a burst of discovery changes is loaded together on
                // the worker's next timeout.
                SignalGridReload(false);
            }

            private void OnComputersServiceChanged(object sender, DiscoveryEventArgs args)
            {
                // Handled like OnServicesChanged: marked stale, reloaded on the next timeout.
                SignalGridReload(false);
            }

            private void OnGridVisibleChanged(object sender, EventArgs e)
            {
                // Reloads at once, so a grid that becomes visible shows current data without
                // waiting for the timeout. While hidden, LoadCurrentServices skips the load and
                // the flag stays false.
                SignalGridReload(true);
            }

            private void OnGridSelectedRecordsChanged(object sender, EventArgs e)
            {
                // Forwards the change to subscribers of m_GridSelectedRecordsChanged, with this
                // object as sender.
                m_GridSelectedRecordsChanged.Fire(this, EventArgs.Empty);
            }

            /// <summary>
            /// The group is collapsing. Remove the group unique id string from the list
            /// </summary>
            private void OnGroupCollapsed(object sender, GroupEventArgs e)
            {
                // Ids come from UniqueGroupIdsToString, the same key that RestoreGroupExpansions
                // looks up, so the two must keep using the same string form.
                var uniqueGroupIds = e.Group.UniqueGroupIdsToString();
                if (m_ExpandedGroupIds.Contains(uniqueGroupIds))
                {
                    m_ExpandedGroupIds.Remove(uniqueGroupIds);
                }
            }

            /// <summary>
            /// The group is expanding. Add the group unique id string to the list
            /// </summary>
            private void OnGroupExpanded(object sender, GroupEventArgs e)
            {
                var uniqueGroupIds = e.Group.UniqueGroupIdsToString();
                // The Contains check keeps each id in the list at most once, so the single Remove
                // in OnGroupCollapsed fully clears it.
                if (!m_ExpandedGroupIds.Contains(uniqueGroupIds))
                {
                    m_ExpandedGroupIds.Add(uniqueGroupIds);
                }
            }

            /// <summary>
            ///     Occurs before a new value is added to or removed from SortColumns
            /// </summary>
            private void OnSortedColumnsChanging(object sender, ListPropertyChangedEventArgs e)
            {
                // Only additions are handled, so the comparer is fixed when the column is added to
                // SortColumns. Removals and other actions change nothing. Columns not named below
                // keep the grid's default comparer.
                if (e.Action == ListPropertyChangedType.Add)
                {
                    var descriptor = e.Item as SortColumnDescriptor;
                    if (descriptor != null)
                    {
                        if (descriptor.Name == DiscoveryManager.s_ColumnNameInstrumentCount ||
                            descriptor.Name == DiscoveryManager.s_ColumnNameVaultCount ||
                            descriptor.Name == DiscoveryManager.s_ColumnNameConsoleInstances ||
                            descriptor.Name == DiscoveryManager.s_ColumnNamePrinterStatus)
                        {
                            // Count columns and printer status are sorted with s_StringComparer.
                            descriptor.Comparer = s_StringComparer;
                        }
                        else if (descriptor.Name == DiscoveryManager.s_ColumnNameVersion)
                        {
                            descriptor.Comparer = s_VersionComparer;
                        }
                        else if (descriptor.Name == DiscoveryManager.s_ColumnNamePublishAge ||
                            descriptor.Name == DiscoveryManager.s_ColumnNameDataPublishAge ||
                            descriptor.Name == DiscoveryManager.s_ColumnNameInstrumentPublishAge ||
                            descriptor.Name == DiscoveryManager.s_ColumnNameUpdaterPublishAge ||
                            descriptor.Name == DiscoveryManager.s_ColumnNamePrintServerPublishAge)
                        {
                            // Every publish-age column, on service and computer rows, shares
                            // s_TimeSpanComparer.
                            descriptor.Comparer = s_TimeSpanComparer;
                        }
                    }
                }
            }

            /// <summary>
            /// Supplies per-cell styling. Covered cells are first forced to the Static cell type.
            /// Data and summary cells are then styled by the row's data type and column: counts and
            /// publish ages are right-aligned, publish ages are emphasized by staleness, irrelevant
            /// All Resources cells are grayed, and computer rows get tooltips for maintenance
            /// windows and updater serving status.
            /// </summary>
            private void OnGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
            {
                var identity = e.TableCellIdentity;
                var style = e.Style;

                if (identity.TableCellType == GridTableCellType.CoveredCell)
                {
                    // Hack to prevent bogus Hidden in SerializingProvider.cs,
                    // hack to remove updown arrows in Formatter.cs
                    style.CellType = GridCellTypeName.Static;
                }

                if (identity.Column != null &&
                    identity.DisplayElement != null &&
                    (identity.TableCellType == GridTableCellType.Cell ||
                    identity.TableCellType == GridTableCellType.SummaryCell))
                {
                    // Cells whose display element has no record get no further styling.
                    var record = identity.DisplayElement.GetRecord();
                    if (record == null)
                    {
                        return;
                    }

                    var columnName = identity.Column.Name;
                    // The bound row object decides the branch. ServiceInfoAllData is assigned to a
                    // ServiceInfoData variable in Convert, so All Resources rows take the
                    // ServiceInfoData branch too.
                    var data = ((Element)record).GetData();

                    if (data is ServiceInfoData)
                    {
                        ServiceInfoData serviceData = data as ServiceInfoData;
                        if (columnName == s_ColumnNamePublishAge)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                            // Staleness is only emphasized for online services; offline rows keep
                            // the default font whatever their age.
                            if (serviceData.Online)
                            {
                                EmphasizeStaleItems(style, serviceData.PublishAge);
                            }
                        }
                        else if (columnName == s_ColumnNameVaultCount || columnName == s_ColumnNameInstrumentCount)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                        }

                        // Only ServiceInfoAllData rows can be grayed; for other service rows the
                        // cast yields null and the check is skipped.
                        var allData = data as ServiceInfoAllData;
                        if (allData != null && IsCellIrrelevant(columnName, allData))
                        {
                            style.BackColor = System.Drawing.Color.LightGray;
                        }
                    }
                    else if (data is ComputerData)
                    {
                        ComputerData computerData = data as ComputerData;
                        if (columnName == s_ColumnNameVaultCount ||
                            columnName == s_ColumnNameInstrumentCount ||
                            columnName == s_ColumnNameConsoleInstances)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                        }
                        else if (columnName == s_ColumnNameInstrumentPublishAge)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                            // Each computer publish-age column is emphasized only when its own
                            // service status equals the ServiceDetailOnline text. A status that is
                            // offline or missing leaves the cell plain.
                            if (computerData.InstrumentControllerStatus == Resources.ServiceDetailOnline)
                            {
                                EmphasizeStaleItems(style, computerData.InstrumentPublishAge);
                            }
                        }
                        else if (columnName == s_ColumnNameDataPublishAge)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                            if (computerData.DataServiceStatus == Resources.ServiceDetailOnline)
                            {
                                EmphasizeStaleItems(style, computerData.DataPublishAge);
                            }
                        }
                        else if (columnName == s_ColumnNameUpdaterPublishAge)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                            if (computerData.UpdaterServiceStatus == Resources.ServiceDetailOnline)
                            {
                                EmphasizeStaleItems(style, computerData.UpdaterPublishAge);
                            }
                        }
                        else if (columnName == s_ColumnNamePrintServerPublishAge)
                        {
                            style.HorizontalAlignment = GridHorizontalAlignment.Right;
                            if (computerData.PrintServerStatus == Resources.ServiceDetailOnline)
                            {
                                EmphasizeStaleItems(style, computerData.PrintServerPublishAge);
                            }
                        }
                        else if (columnName == s_ColumnNameMaintenanceWindowStart ||
                            columnName == s_ColumnNameMaintenanceWindowEnd)
                        {
                            // If the stored string does not parse as a DateTimeOffset, no tooltip
                            // is set. The MinValue start value is never shown.
                            DateTimeOffset offset = DateTimeOffset.MinValue;
                            if (DateTimeOffset.TryParse((string)record[columnName], out offset))
                            {
                                e.Style.CellTipText = offset.GetLocalTimeTooltip();
                            }
                        }
                        else if (computerData.UpdaterInfo != null && columnName == s_ColumnNameUpdaterServingStatus)
                        {
                            // The tooltip starts with the UpdaterRepositoryContains header, then
                            // has one line per package. If Packages is null, only the header
                            // remains. Status is multiplied by 100 before formatting; for example,
                            // a Status of 0.5 reaches the format as 50.
                            StringBuilder repositorySummary = new StringBuilder();
                            repositorySummary.AppendLine(Resources.UpdaterRepositoryContains);
                            if (computerData.UpdaterInfo.Packages != null)
                            {
                                foreach (var package in computerData.UpdaterInfo.Packages)
                                {
                                    repositorySummary.AppendFormat(Resources.UpdaterRepositoryItem, package.Name, package.Id, package.Status * 100);
                                    repositorySummary.AppendLine();
                                }
                            }

                            e.Style.CellTipText = repositorySummary.ToString();
                        }
                    }
                }
            }

            /// <summary>
            /// Returns true when a column does not apply to the row's resource type, which makes
            /// OnGridQueryCellStyleInfo gray the cell. Each branch lists the types for which its
            /// column applies. Columns without a branch, and Version, apply to every type. For
            /// example, a Schema cell on a row whose ResourceType is the ServiceDetailInstrument
            /// text returns true, while on a ServiceDetailDataVault row it returns false.
            /// </summary>
            private static bool IsCellIrrelevant(string columnName, ServiceInfoAllData data)
            {
                if (columnName == s_ColumnNameUserName)
                {
                    if (data.ResourceType != Resources.ServiceDetailConsole &&
                        data.ResourceType != Resources.ServiceDetailInstrument)
                        return true;
                }
                else if (columnName == s_ColumnNameVersion)
                {
                    // The version applies to every resource type.
                }
                else if (columnName == s_ColumnNameAcl)
                {
                    if (data.ResourceType != Resources.ServiceDetailInstrument &&
                        data.ResourceType != Resources.ServiceDetailInstrumentController &&
                        data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }

                else if (columnName == s_ColumnNameRunningSequence)
                {
                    if (data.ResourceType != Resources.ServiceDetailInstrument)
                        return true;
                }

                else if (columnName == s_ColumnNameSchema)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNameIsMultiUserVault)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNameVersioningEnabled)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNamePrivilegedActions)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNameIsXvault)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNameGuid)
                {
                    // The Guid column applies to both data vaults and their data vault services;
                    // every other type is grayed.
                    if (data.ResourceType != Resources.ServiceDetailDataVault &&
                        data.ResourceType != Resources.ServiceDetailDataVaultService)
                        return true;
                }
                else if (columnName == s_ColumnNameLoadBalancingEnabled)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVaultService)
                        return true;
                }
                else if (columnName == s_ColumnNameDataProcessingEnabled)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVaultService)
                        return true;
                }
                else if (columnName == s_ColumnNameUnavailabilitySchedule)
                {
                    if (data.ResourceType != Resources.ServiceDetailDataVault)
                        return true;
                }
                else if (columnName == s_ColumnNameLockState)
                {
                    if (data.ResourceType != Resources.ServiceDetailConsole)
                        return true;
                }
                else if (columnName == s_ColumnNameSessionId)
                {
                    if (data.ResourceType != Resources.ServiceDetailConsole)
                        return true;
                }
                else if (columnName == s_ColumnNamePrinterStatus)
                {
                    if (data.ResourceType != Resources.ServiceDetailPrinter)
                        return true;
                }
                // Reached by every relevant cell and by any column without a rule.
                return false;
            }
            #endregion

            #region Multi-Columns Highlight
            /// <summary>
            /// Thresholds are tested from s_GettingMoldyTimeout down to s_StaleTimeout, and the
            /// first one exceeded decides the style. So a lower band applies only when the higher
            /// ones are not exceeded. The two highest bands add image 1 or image 0 from ImageList
            /// beside the bold text. A null publishAge leaves the style untouched.
            /// </summary>
            private void EmphasizeStaleItems(GridTableCellStyleInfo style, TimeSpan? publishAge)
            {
                if (publishAge.HasValue)
                {
                    if (publishAge > s_GettingMoldyTimeout)
                    {
                        style.Font.Bold = true;
                        style.ImageList = ImageList;
                        style.ImageIndex = 1;
                    }
                    else if (publishAge > s_ReallyStaleTimeout)
                    {
                        style.Font.Bold = true;
                        style.ImageList = ImageList;
                        style.ImageIndex = 0;
                    }
                    else if (publishAge > s_StaleTimeout)
                    {
                        style.Font.Bold = true;
                    }
                    else
                    {
                        // An age within s_StaleTimeout sets bold off explicitly rather than
                        // leaving the font as it was.
                        style.Font.Bold = false;
                    }
                }
            }
            #endregion

            /// <summary>
            /// Specifies how a cell is drawn.
            /// 
            /// If you do not handle this event, a cell's string value is passed to its cell renderer.
            /// If you set a DisplayText, the DisplayText will be directly used for rendering without passing it through the IGridFormatter.
            /// </summary>
            private void OnGridTableControlDrawCellDisplayText(object sender, GridTableControlDrawCellDisplayTextEventArgs e)
            {
                // Only grouping-table cell styles are handled. A null or empty text leaves
                // DisplayText unset, so the cell keeps its normal formatted value.
                var styleInfo = e.Inner.Style as GridTableCellStyleInfo;
                if (styleInfo != null)
                {
                    var cellDiplayText = GetCellDisplayText(styleInfo);
                    if (!String.IsNullOrEmpty(cellDiplayText))
                    {
                        e.Inner.DisplayText = cellDiplayText;
                    }
                }
            }

            /// <summary>
            /// Returns the record's raw value for the column as text via ToString, or null when the
            /// value is null. It is public and static, so it needs no grid instance.
            /// </summary>
            public static string GetCellDisplayText(Record record, string columnName)
            {
                var rawValue = record.GetValue(columnName);

                if (rawValue == null)
                {
                    return null;
                }

                return rawValue.ToString();
            }

            /// <summary>
            /// Returns the text to display in a cell
            /// </summary>
            private static string GetCellDisplayText(GridTableCellStyleInfo styleInfo)
            {
                // Starts from String.Empty, so headers, covered cells and cells without a record
                // return empty text, which the draw handler ignores.
                var identity = styleInfo.TableCellIdentity;

                var cellDiplayText = String.Empty;

                if (identity != null &&
                    identity.Column != null &&
                    identity.DisplayElement != null)
                {
                    if (identity.TableCellType == GridTableCellType.Cell ||
                        identity.TableCellType == GridTableCellType.SummaryCell)
                    {
                        var record = identity.DisplayElement.GetRecord();

                        if (record != null)
                        {
                            cellDiplayText = GetCellDisplayText(record, identity.Column.Name);
                        }
                    }
                }

                return cellDiplayText;
            }

            #region Some general implementation.

            /// <summary>
            /// The read takes lock(this), so it waits while other code holds that lock on this
            /// instance. IsGridValid reads this value on both the UI and worker threads.
            /// </summary>
            protected bool Disposed
            {
                get
                {
                    lock (this) return m_Disposed;
                }
            }
            #endregion


        }
        #endregion
    }
}
