/*
 * Binds one tab of a discovery grid, chosen by View, to the matching discovered services and keeps
 * it current. UnfilteredServices asks DiscoveryAccess for the services of that tab,
 * CurrentServices narrows them by OrgUnitFilter, and Load turns them into rows of ServiceList or
 * ComputerList while keeping sort order, selection and current record. The user's removals and
 * maintenance-window edits stay in RemovedServices and ModifiedComputers, and every reload applies
 * them again until Reset or SuccessfulPublishHandler clears them. SetupGrid and SetupGridColumns
 * prepare the control before any data is loaded, and AutoSizeColumns sets column widths from the
 * text they show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;

using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Common;
using Mivotor.Common.Utilities;
using Mivotor.EventsHelper;
using Mivotor.Common.GridExtensions.Syncfusion;

using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class DiscoveryManager : UserControl
    {
        private partial class DiscoveryGridInfo : IDisposable
        {
            /// <summary>
            /// The tab this grid shows; it picks the service query in UnfilteredServices, the
            /// column set in SetupGridColumns and whether Load fills ComputerList or ServiceList.
            /// </summary>
            public DiscoveryManager.TabVisibilities View { get; private set; }

            /// <summary>
            /// Maps the tab to the service type it lists; some names differ, so Console maps to
            /// Client, Computers to Workstation and InstrumentController to InstrumentServer.
            /// </summary>
            public ServiceType ServiceType
            {
                get
                {
                    switch (View)
                    {
                        case DiscoveryManager.TabVisibilities.AllResources:
                            return ServiceType.All;

                        case DiscoveryManager.TabVisibilities.Console:
                            return ServiceType.Client;

                        case DiscoveryManager.TabVisibilities.DataServer:
                            return ServiceType.DataServer;

                        case DiscoveryManager.TabVisibilities.DataVault:
                            return ServiceType.DataVault;

                        case DiscoveryManager.TabVisibilities.Instrument:
                            return ServiceType.Instrument;

                        case DiscoveryManager.TabVisibilities.InstrumentController:
                            return ServiceType.InstrumentServer;

                        case DiscoveryManager.TabVisibilities.Computers:
                            return ServiceType.Workstation;

                        case DiscoveryManager.TabVisibilities.Updater:
                            return ServiceType.Updater;

                        case DiscoveryManager.TabVisibilities.PrintServer:
                            return ServiceType.PrintServer;

                        case DiscoveryManager.TabVisibilities.Printer:
                            return ServiceType.Printer;

                        // Any tab without a case maps to ServiceType.Null here, whereas
                        // UnfilteredServices throws for the same tab.
                        default:
                            return ServiceType.Null;
                    }
                }
            }

            /// <summary>
            /// The grid control that every setup, load and sizing method of this class works on.
            /// </summary>
            public GridGroupingControl Grid { get; private set; }

            /// <summary>
            /// Rows for every tab except Computers; Load clears and refills it on each reload.
            /// </summary>
            public SortableBindingList<ServiceInfoData> ServiceList
            {
                get;
                private set;
            }

            /// <summary>
            /// Rows for the Computers tab only; Load rebuilds it from the services and then
            /// reapplies ModifiedComputers.
            /// </summary>
            public SortableBindingList<ComputerData> ComputerList
            {
                get;
                private set;
            }

            /// <summary>
            /// Services the user removed; Load leaves out every service that s_ServiceComparer
            /// matches against this list, until Reset or SuccessfulPublishHandler clears it.
            /// </summary>
            public List<ServiceInfoData> RemovedServices
            {
                get;
                private set;
            }

            /// <summary>
            /// Maintenance-window edits kept by computer name; Modify adds or overwrites entries,
            /// and each Computers reload copies them onto the new rows.
            /// </summary>
            public List<ComputerData> ModifiedComputers
            {
                get;
                private set;
            }

            /// <summary>
            /// Becomes true only at the end of a Load that ran its body, just before GridLoaded is
            /// raised.
            /// </summary>
            public bool IsGridLoaded
            {
                get;
                private set;
            }

            /// <summary>
            /// Set by Remove and Modify when they take at least one item, and cleared by Reset and
            /// SuccessfulPublishHandler.
            /// </summary>
            public bool HasPendingUserModifications
            {
                get;
                internal set;
            }

            public IDiscoveryAccess DiscoveryAccess
            {
                get;
                private set;
            }

            /// <summary>
            /// While true, Load skips AutoSizeColumns so widths the user set are kept.
            /// </summary>
            public bool ColumnsManuallyResized
            {
                get;
                private set;
            }

            public Action<bool> NotifyOffline
            {
                get;
                private set;
            }

            public ImageList ImageList
            {
                get;
                set;
            }

            /// <summary>
            /// The result is deferred: the Where filters run only when the caller enumerates it,
            /// which Load does at once with ToList.
            /// </summary>
            public IEnumerable<ServiceInfo> CurrentServices
            {
                get
                {
                    // A null filter means no filtering at all; it also keeps the OrgUnit column in
                    // the grid.
                    if (this.OrgUnitFilter == null)
                    {
                        return this.UnfilteredServices;
                    }
                    else if (string.IsNullOrWhiteSpace(this.OrgUnitFilter) ||
                        this.OrgUnitFilter == OrgUnit.CommonOrgUnit.Name)
                    {
                        // An empty, whitespace or common unit filter selects services with no unit
                        // or with the common unit; a service in unit "Lab" is left out.
                        return this.UnfilteredServices.Where(item =>
                            string.IsNullOrWhiteSpace(item.OrgUnit) ||
                            item.OrgUnit == OrgUnit.CommonOrgUnit.Name);
                    }
                    else
                    {
                        // Any other filter needs an exact match, so filter "Lab" keeps only items
                        // whose OrgUnit is "Lab" and drops those with a blank OrgUnit.
                        return this.UnfilteredServices.Where(item =>
                            item.OrgUnit == OrgUnitFilter);
                    }
                }
            }

            /// <summary>
            /// Each read queries DiscoveryAccess again, so two reads can give different results.
            /// </summary>
            public IEnumerable<ServiceInfo> UnfilteredServices
            {
                get
                {
                    var result = default(IEnumerable<ServiceInfo>);

                    switch (this.View)
                    {
                        case DiscoveryManager.TabVisibilities.InstrumentController:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.InstrumentServer);
                            break;

                        case DiscoveryManager.TabVisibilities.Instrument:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.Instrument);
                            break;

                        case DiscoveryManager.TabVisibilities.DataServer:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.DataServer);
                            break;

                        case DiscoveryManager.TabVisibilities.Console:
                            {
                                // The Client result is copied into a new list rather than handed
                                // on directly.
                                result = new List<ServiceInfo>(this.DiscoveryAccess.GetServices(
                                    ServiceType.Client));
                                break;
                            }

                        case DiscoveryManager.TabVisibilities.DataVault:
                            {
                                // Note: we need to create a copy of the DataVaults() result before adding
                                // new items to it. Otherwise we would modify the cached result in DiscoveryClient.
                                var vaults = new List<ServiceInfo>(
                                    this.DiscoveryAccess.DataVaults());
                                // Controller vaults are added only when ServiceMode is on;
                                // otherwise the list holds just the data vaults.
                                if (UserProfiles.ServiceMode)
                                {
                                    vaults.AddRange(this.DiscoveryAccess.ControllerVaults());
                                }
                                result = vaults;
                                break;
                            }

                        case DiscoveryManager.TabVisibilities.Computers:
                            {
                                // The Computers tab shows all resources plus workstation services;
                                // AddRange works on the list returned here, so the two parts are
                                // joined into one list.
                                var computers = GetListOfServicesForAllResources();
                                computers.AddRange(GetTypedServices(ServiceType.Workstation));
                                result = computers;
                                break;
                            }

                        case DiscoveryManager.TabVisibilities.Updater:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.Updater);
                            break;

                        case DiscoveryManager.TabVisibilities.PrintServer:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.PrintServer);
                            break;

                        case DiscoveryManager.TabVisibilities.Printer:
                            result = this.DiscoveryAccess.GetServices(
                                ServiceType.Printer);
                            break;

                        case DiscoveryManager.TabVisibilities.AllResources:
                            result = GetListOfServicesForAllResources();
                            break;

                        // A tab without a case here throws, so every tab the grid may show needs a
                        // case.
                        default:
                            throw new InvalidOperationException();
                    }

                    return result;
                }
            }

            /// <summary>
            /// Setting the same value again does nothing; a change rebuilds columns and starts a
            /// refresh.
            /// </summary>
            public string OrgUnitFilter
            {
                get
                {
                    return this.m_OrgUnitFilter;
                }
                set
                {
                    if (value != this.m_OrgUnitFilter)
                    {
                        this.m_OrgUnitFilter = value;
                        // The field is set first because SetupGridColumns reads OrgUnitFilter to
                        // decide whether the OrgUnit column is shown.
                        SetupGridColumns();
                        // The grid is marked stale and m_WorkerWaken is signalled, so the reload
                        // with the new filter runs later and not inside this setter.
                        this.IsGridUpToDate = false;
                        this.m_WorkerWaken.Set();
                    }
                }
            }

            /// <summary>
            /// Call once before Load; offline disables the whole grid, and a designer-hosted
            /// control gets only the appearance settings below.
            /// </summary>
            public void SetupGrid(bool isDesignerHosted, bool offline)
            {
                // In the designer, cell types, columns and the two event handlers are not set up,
                // so the designer shows no data columns.
                if (!isDesignerHosted)
                {
                    SetupGridCellTypes(this.Grid);
                    SetupGridColumns();

                    // The following statement prevents grid from clearing columns when setting DataSource to null 
                    this.Grid.AllowResetTableDescriptorWhenDataSourceSetNull = false;

                    // Specify table name. 
                    this.Grid.TableDescriptor.Name = string.Empty;

                    // Generate QueryCellInfo event when the grid requires information about the cell.
                    this.Grid.QueryCellStyleInfo += new GridTableCellStyleInfoEventHandler(this.OnGridQueryCellStyleInfo);

                    // Generate DrawCellDisplayText event when the grid converts cellvalue to displaytext.
                    this.Grid.TableControlDrawCellDisplayText += new GridTableControlDrawCellDisplayTextEventHandler(this.OnGridTableControlDrawCellDisplayText);
                }

                // The drop-area hint and the group caption text come from resources; the caption
                // template adds the localized word after the record count.
                this.Grid.GridGroupDropArea.DragColumnHeaderText = Resources.DragColumnHeader;
                this.Grid.ChildGroupOptions.CaptionText = "{CategoryCaption}: {Category} {RecordCount} " + Resources.GridGroupItemsText;

                this.Grid.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.InvertSelectionColor;
                this.Grid.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;

                this.Grid.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
                // Syncfusion's own cell selection is off, so only the list-box style record
                // selection set above applies.
                this.Grid.TableOptions.AllowSelection = GridSelectionFlags.None;

                // Record values are not cached, so the grid reads values from the bound objects
                // each time it needs them.
                this.Grid.CacheRecordValues = false;

                this.Grid.ShowNestedPropertiesFields = false;
                this.Grid.TopLevelGroupOptions.ShowFilterBar = true;
                this.Grid.ShowGroupDropArea = true;

                this.Grid.TopLevelGroupOptions.CaptionText = string.Empty;

                // An offline grid is still configured in full but stays disabled.
                this.Grid.Enabled = !offline;
            }

            /// <summary>
            /// Rebuilds the columns from the property descriptors of the current view, and takes
            /// the current OrgUnitFilter into account.
            /// </summary>
            public void SetupGridColumns()
            {
                SetupGridColumns(this.Grid, DiscoveryManager.Properties(this.View));
            }

            /// <summary>
            /// Set up the DiscoveryGrid cell types.
            /// </summary>
            /// <param name="grid">Grid to use</param>
            private static void SetupGridCellTypes(GridGroupingControl grid)
            {
                // The cell models are cleared first, so after this only the two models added below
                // are registered.
                grid.TableModel.CellModels.Clear();

                grid.TableModel.CellModels.Add("GridRowHeader", new GridRowHeaderCellModel(grid.TableModel));
                grid.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Right;
                grid.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = GridVerticalAlignment.Middle;
                // The CellType names must be the same strings used as keys when the models are
                // registered above, or the grid cannot find the models.
                grid.TableDescriptor.Appearance.RowHeaderCell.CellType = "GridRowHeader";

                grid.TableModel.CellModels.Add("GridMultiSelectFilter", new GridMultiSelectFilterCellModel(grid.TableModel));
                grid.TableDescriptor.Appearance.FilterBarCell.CellType = "GridMultiSelectFilter";
            }

            /// <summary>
            /// Set up the DiscoveryGrid columns.
            /// </summary>
            /// <param name="grid">Grid to use</param>
            /// <param name="descriptors">Properties to look up</param>
            private void SetupGridColumns(GridGroupingControl grid, PropertyDescriptorCollection descriptors)
            {
                // All columns are rebuilt from scratch, so a call after a filter change fully
                // replaces the previous set.
                grid.TableDescriptor.Columns.Clear();

                foreach (PropertyDescriptor descriptor in descriptors)
                {
                    // The OrgUnit column appears only when no filter is set; with a filter every
                    // row shares one unit, so the column is left out.
                    if (this.OrgUnitFilter == null || descriptor.Name != "OrgUnit")
                    {
                        var tableDescriptor = new GridColumnDescriptor();
                        tableDescriptor.Name = descriptor.Name;
                        tableDescriptor.MappingName = descriptor.Name;
                        tableDescriptor.HeaderText = descriptor.DisplayName;
                        tableDescriptor.AllowFilter = true;
                        tableDescriptor.Appearance.AnyRecordFieldCell.CellValueType = descriptor.PropertyType;
                        tableDescriptor.Appearance.AnyRecordFieldCell.CellType = "Static";

                        // The privileged-actions header depends on whether the user management
                        // server supports the "Privileged Actions" feature; otherwise the
                        // comment-required text is used.
                        if (tableDescriptor.Name == s_ColumnNamePrivilegedActions)
                        {
                            if (LogonData.IsFeatureSupportedByUserManagementServer(
                                "Privileged Actions"))
                            {
                                tableDescriptor.HeaderText = Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.ServiceDetailPrivilegedActions;
                            }
                            else
                            {
                                tableDescriptor.HeaderText = Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.ServiceDetailCommentRequired;
                            }
                        }

                        grid.TableDescriptor.Columns.Add(tableDescriptor);
                    }
                }

                // Widths are first fitted to the headers; Load may resize them again later with
                // AutoSizeColumns.
                grid.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table());
            }

            /// <summary>
            /// Replaces the rows with the given services and keeps sort order, current record and
            /// selection where s_ComputerComparer or s_ServiceComparer still finds a match.
            /// </summary>
            public void Load(IEnumerable<ServiceInfo> services)
            {
                if (!this.IsGridValid)
                {
                    return;
                }

                // The services are turned into a list here, before the delegate runs, so a
                // deferred query such as CurrentServices is run on the calling thread.
                var serviceList = services.ToList();

                this.Grid.SafeInvoke(() =>
                {
                    // IsGridValid is checked again inside the delegate, so the grid is tested when
                    // the body runs and not only when Load was called.
                    if (this.IsGridValid)
                    {
                        this.Grid.SuspendRedraw();

                        // The sorted and grouped columns are cloned before the rebind and restored
                        // from this copy afterwards.
                        var cachedGroups = this.Grid.Table.TableDescriptor.SortedColumns.Clone();

                        var computers = default(List<ComputerData>);
                        var selectedServices = default(List<ServiceInfoData>);
                        var computer = default(ComputerData);
                        var service = default(ServiceInfoData);

                        // Selection and current record are taken from the old row objects before
                        // the list is cleared, because the rows are then replaced by new objects.
                        if (TabVisibilities.Computers == View)
                        {
                            this.ComputerList.RaiseListChangedEvents = false;

                            computers = DiscoveryManager.SelectedComputers(this.Grid);
                            if (this.Grid.Table.CurrentRecord != null)
                            {
                                computer = this.Grid.Table.CurrentRecord.GetData() as ComputerData;
                            }

                            this.ComputerList.Clear();
                            // Computer rows are built from the whole service list, with no filter
                            // for RemovedServices, unlike the service branch.
                            this.ComputerList.AddMany(ComputerData.Convert(serviceList));
                            // The new rows come fresh from discovery, so pending
                            // maintenance-window edits must be copied onto them before binding.
                            ReapplyUserModificationsToComputerList();
                            // List events stay off while the list is refilled, and ResetBindings
                            // then tells the grid about all changes at once.
                            this.ComputerList.RaiseListChangedEvents = true;
                            this.ComputerList.ResetBindings();
                        }
                        else
                        {
                            this.ServiceList.RaiseListChangedEvents = false;

                            selectedServices = DiscoveryManager.SelectedServices(this.Grid);
                            if (this.Grid.Table.CurrentRecord != null)
                            {
                                service = this.Grid.Table.CurrentRecord.GetData() as ServiceInfoData;
                            }

                            this.ServiceList.Clear();
                            // Removed services are dropped by comparer and not by reference,
                            // because Convert makes new objects on each load.
                            this.ServiceList.AddMany(serviceList.Select(Convert).Where(item => !this.RemovedServices.Contains(item, s_ServiceComparer)));
                            this.ServiceList.RaiseListChangedEvents = true;
                            this.ServiceList.ResetBindings();
                        }

                        UpdateVisibleColumns();
                        // Columns are sized to the content only while the user has not resized
                        // them.
                        if (!this.ColumnsManuallyResized)
                        {
                            AutoSizeColumns();
                        }
                        this.Grid.Refresh();

                        RestoreGroupExpansions();

                        // The old sort and grouping come back from the cloned copy, in the same
                        // column order.
                        this.Grid.Table.TableDescriptor.SortedColumns.Clear();
                        this.Grid.Table.TableDescriptor.SortedColumns.AddRange(cachedGroups.ToArray());

                        // Current record and selection are cleared before the match, so records no
                        // longer present end up unselected.
                        this.Grid.Table.CurrentRecord = null;
                        this.Grid.Table.SelectedRecords.Clear();
                        if (TabVisibilities.Computers == View)
                        {
                            // Matching uses the comparer: if A and C were selected and the reload
                            // brings new objects for A, B and C, the records for A and C are
                            // selected again and B is not.
                            foreach (Record record in this.Grid.Table.Records)
                            {
                                var tagetNode = record.GetData() as ComputerData;
                                if (tagetNode != null)
                                {
                                    if (s_ComputerComparer.Equals(tagetNode, computer))
                                    {
                                        this.Grid.Table.CurrentRecord = record;
                                    }
                                    if (computers.Contains(tagetNode, s_ComputerComparer))
                                    {
                                        this.Grid.Table.SelectedRecords.Add(record);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (Record record in this.Grid.Table.Records)
                            {
                                var tagetNode = record.GetData() as ServiceInfoData;
                                if (tagetNode != null)
                                {
                                    if (s_ServiceComparer.Equals(tagetNode, service))
                                    {
                                        this.Grid.Table.CurrentRecord = record;
                                    }
                                    if (selectedServices.Contains(tagetNode, s_ServiceComparer))
                                    {
                                        this.Grid.Table.SelectedRecords.Add(record);
                                    }
                                }
                            }
                        }

                        // Redraw resumes only after selection is restored, and IsGridLoaded and
                        // GridLoaded follow after that, so handlers see the restored state.
                        this.Grid.ResumeRedraw();

                        this.IsGridLoaded = true;
                        this.GridLoaded.Fire(this, EventArgs.Empty);
                    }
                });
            }

            /// <summary>
            /// Pairs every row with every pending edit and keeps the pairs with the same Name; with
            /// 3 rows and 2 edits that is 6 pairs, and each matching row gets the edit's
            /// MaintenanceWindow.
            /// </summary>
            private void ReapplyUserModificationsToComputerList()
            {
                // Go through all computers, find their modifying counterpart and
                // apply the modification.
                foreach (var item in this.ComputerList.SelectMany(c => this.ModifiedComputers,
                    (c, m) => new { Computer = c, Modification = m }).Where(c => c.Computer.Name == c.Modification.Name))
                {
                    item.Computer.MaintenanceWindow = item.Modification.MaintenanceWindow;
                }
            }

            /// <summary>
            /// Clears pending changes after they are published, without reloading, because the
            /// published state is already what the grid shows.
            /// </summary>
            public void SuccessfulPublishHandler()
            {
                this.RemovedServices.Clear();
                this.ModifiedComputers.Clear();
                this.HasPendingUserModifications = false;
            }

            /// <summary>
            /// Adds each service not yet in RemovedServices by s_ServiceComparer, then reloads so
            /// the removed rows disappear.
            /// </summary>
            public void Remove(IEnumerable<ServiceInfoData> services)
            {
                CheckDisposed();

                // Empty input changes nothing: the flag stays as it was and there is no reload.
                if (services.Any())
                {
                    foreach (ServiceInfoData data in services)
                    {
                        if (!this.RemovedServices.Contains(data, s_ServiceComparer))
                        {
                            this.RemovedServices.Add(data);
                        }
                    }
                    this.HasPendingUserModifications = true;

                    // The reload reads CurrentServices, so the active org-unit filter still
                    // applies.
                    Load(this.CurrentServices);
                }
            }

            /// <summary>
            /// Records maintenance-window edits by computer name, with at most one entry per name,
            /// then reloads so the rows show them.
            /// </summary>
            public void Modify(IEnumerable<ComputerData> computers)
            {
                CheckDisposed();

                if (computers.Any())
                {
                    foreach (ComputerData computer in computers)
                    {
                        // Check whether the changes are already in the modified list. If yes, overwrite it.
                        var candidate = this.ModifiedComputers.FirstOrDefault(c => c.Name == computer.Name);

                        // For an existing name only the stored entry's MaintenanceWindow is
                        // overwritten; the incoming object is not kept.
                        if (candidate != null)
                        {
                            candidate.MaintenanceWindow = computer.MaintenanceWindow;
                        }
                        else
                        {
                            this.ModifiedComputers.Add(computer);
                        }
                    }
                    this.HasPendingUserModifications = true;

                    // Load reapplies ModifiedComputers to the new rows, so the edit shows even
                    // though the rows are rebuilt.
                    Load(this.CurrentServices);
                }
            }

            /// <summary>
            /// Drops all pending removals and edits and reloads, so removed services reappear and
            /// maintenance windows show discovery values again.
            /// </summary>
            public void Reset()
            {
                this.RemovedServices.Clear();
                this.ModifiedComputers.Clear();
                this.HasPendingUserModifications = false;

                Load(this.CurrentServices);
            }

            /// <summary>
            /// Sets each column to the widest measured text in it, including header and filter
            /// rows, plus s_AutosizeMargin.
            /// </summary>
            public void AutoSizeColumns()
            {
                if (!this.IsGridValid)
                {
                    return;
                }

                // Without a graphics provider there is nothing to measure with, so the widths stay
                // as they are.
                var gdip = this.Grid.TableModel.GetGraphicsProvider();
                if (gdip == null)
                {
                    return;
                }

                Graphics graphics = gdip.Graphics;
                GridRangeInfo range = GridRangeInfo.Table();
                Dictionary<int, int> widths = new Dictionary<int, int>();

                // The range covers row 0 to RowCount and column 0 to ColCount, so header rows and
                // columns are measured too.
                range = range.ExpandRange(0, 0, this.Grid.TableModel.RowCount, this.Grid.TableModel.ColCount);

                for (int col = range.Left; col <= range.Right; col++)
                {
                    widths[col] = 0;
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        GridStyleInfo style;
                        if (this.Grid.TableModel.ActiveGridView != null)
                        {
                            style = this.Grid.TableModel.ActiveGridView.GetViewStyleInfo(row, col);
                        }
                        else
                        {
                            style = this.Grid.TableModel[row, col];
                        }

                        var text = style.Text;
                        float width;

                        // Widths are cached in m_StringWidths by text alone, so a text measured
                        // once is reused for any later cell with that text, whatever its font or
                        // image.
                        if (!m_StringWidths.TryGetValue(text, out width))
                        {
                            // Compute the real string size.
                            SizeF size = graphics.MeasureString(text, style.GdipFont);
                            width = size.Width;
                            float imageWidth = 0;

                            // If item has an image, add a margin
                            if (style.ImageList != null)
                            {
                                // A cell with an image gets the image width plus 4 pixels added to
                                // its text width.
                                imageWidth = style.ImageList.Images[style.ImageIndex].Width + 4;
                            }

                            width += imageWidth;
                            m_StringWidths.Add(text, width);
                        }

                        // The float width is truncated before the max: cells of 40.7 and 85.2 give
                        // 85, and the column then gets 85 plus s_AutosizeMargin.
                        widths[col] = Math.Max(widths[col], (int)width);
                    }
                }

                // Widths are written inside BeginUpdate and EndUpdate so the grid repaints once at
                // most.
                this.Grid.BeginUpdate();

                bool changed = false;
                var gridColWidth = this.Grid.TableModel.ColWidths;
                foreach (KeyValuePair<int, int> pair in widths)
                {
                    // Only widths that differ are written, and changed tells EndUpdate whether
                    // anything needs repainting.
                    if (gridColWidth[pair.Key] != pair.Value + s_AutosizeMargin)
                    {
                        gridColWidth[pair.Key] = pair.Value + s_AutosizeMargin;
                        changed = true;
                    }
                }

                this.Grid.EndUpdate(changed);
            }

            /// <summary>
            /// Accessors written out by hand that keep the delegate field up to date without a
            /// lock.
            /// </summary>
            public event EventHandler<EventArgs> GridSelectedRecordsChanged
            {
                add
                {
                    EventHandler<EventArgs> gridSelectedRecordsChanged = this.m_GridSelectedRecordsChanged;
                    EventHandler<EventArgs> eventHandler;
                    do
                    {
                        eventHandler = gridSelectedRecordsChanged;
                        // CompareExchange stores the combined delegate only if the field still
                        // holds the value read; if another thread changed it meanwhile, the loop
                        // retries with the new value.
                        gridSelectedRecordsChanged = System.Threading.Interlocked.CompareExchange(ref this.m_GridSelectedRecordsChanged, (EventHandler<EventArgs>)System.Delegate.Combine(eventHandler, value), eventHandler);
                    } while (gridSelectedRecordsChanged != eventHandler);
                }
                remove
                {
                    EventHandler<EventArgs> gridSelectedRecordsChanged = this.m_GridSelectedRecordsChanged;
                    EventHandler<EventArgs> eventHandler;
                    do
                    {
                        eventHandler = gridSelectedRecordsChanged;
                        // Removal uses the same retry loop, so a concurrent add or remove is not
                        // lost.
                        gridSelectedRecordsChanged = System.Threading.Interlocked.CompareExchange(ref this.m_GridSelectedRecordsChanged, (EventHandler<EventArgs>)System.Delegate.Remove(eventHandler, value), eventHandler);
                    } while (gridSelectedRecordsChanged != eventHandler);
                }
            }
        }
    }
}
