/*
 * Carries out the discovery manager's actions on what the user has picked in its grids, and
 * answers the events of the grids, context menu and timer. Most actions first ask a
 * single-selection property, and these go through SingleSelected. On the computers tab it builds a
 * row from the published service of the wanted kind on the one selected computer; elsewhere it
 * needs exactly one selected row of a matching kind. Menu items, double-clicks and click handlers
 * all end in ExecuteAction, gated by IsActionVisible and IsActionEnabled. Actions start local
 * programs, open a print service channel or call discovery helpers, and they log a failure before
 * showing it in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.PrintServer;
using Mivotor.Chromeleon.Common.Updater;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// The discovery manager's actions (the ones <see cref="ExecuteAction"/> names), the single
    /// selected resource of each kind they act on, and the handlers of its grids, menu and timer.
    /// </summary>
    public partial class DiscoveryManager : UserControl
    {
        /// <summary>
        /// These program names go to ApplicationLaunchHelper. LaunchConfigurationProgram strips the
        /// extension to look for an already running process of the same name.
        /// </summary>
        private static readonly string s_InstrumentConfigurationProgram = "InstrumentConfigurationManager.exe";
        private static readonly string s_DataVaultManagerProgram = "DataVaultManager.exe";

        #region Selection

        /// <summary>
        /// Finds the bookkeeping entry of the grid shown now by reference match; it is null when no
        /// grid is current or the grid has no entry.
        /// </summary>
        private DiscoveryGridInfo CurrentGridInfo
        {
            get
            {
                GridGroupingControl grid = CurrentGrid;
                return grid == null ? null : GridInfoList.FirstOrDefault(info => info.Grid == grid);
            }
        }

        /// <summary>
        /// The one resource selected on the current tab when it is of the given kind: a row of the
        /// kind's own tab, a row of that kind on the all resources tab, or, on the computers tab,
        /// the service of that kind on the one selected computer.
        /// </summary>
        private ServiceInfoData SingleSelected(TabVisibilities view, string resourceType)
        {
            DiscoveryGridInfo info = CurrentGridInfo;
            if (info == null)
            {
                return null;
            }

            // On the computers tab the selection holds computers, not services. The row is
            // therefore built from discovery for the one selected computer, and zero or several
            // selected computers give null.
            if (info.View == TabVisibilities.Computers)
            {
                ComputerData computer = SingleSelectedComputer;
                return computer == null ? null : ServiceOfComputer(computer, view);
            }

            List<ServiceInfoData> selected = SelectedServices(info.Grid);
            // Zero or several selected rows give null, so actions that work on one resource find
            // nothing while several rows are selected.
            if (selected.Count != 1)
            {
                return null;
            }

            // On the kind's own tab every row is already of that kind, so no further check is
            // needed.
            if (info.View == view)
            {
                return selected[0];
            }

            // On any other tab only all-resources rows carry a resource type text. The row counts
            // only when that text equals the kind's string; for example, an instrument row on the
            // all resources tab satisfies SingleSelectedInstrument. A row of some other kind's tab
            // gives null.
            var allData = selected[0] as ServiceInfoAllData;
            return allData != null && allData.ResourceType == resourceType ? allData : null;
        }

        /// <summary>The service of the kind shown on <paramref name="view"/> that runs on the computer; null when it runs none.</summary>
        private ServiceInfoData ServiceOfComputer(ComputerData computer, TabVisibilities view)
        {
            ServiceType type = ServiceTypeOf(view);
            // Takes the first published service of the tab's kind whose host matches the computer
            // name by UriHelper.IsHostMatch. When one computer runs several such services, only
            // the first in discovery's order is used.
            ServiceInfo service = DiscoveryAccess.GetServices(type).FirstOrDefault(item => UriHelper.IsHostMatch(item.Host, computer.Name));
            if (service == null)
            {
                return null;
            }

            // Creates a fresh row of the tab's row type from s_Types, allowing a non-public
            // constructor, and fills it from the service. The result looks like a row of that tab
            // although no grid holds it.
            var row = (ServiceInfoData)Activator.CreateInstance(s_Types[view], true);
            row.Convert(service);
            return row;
        }

        /// <summary>
        /// Maps a tab to the service type discovery publishes its resources under. The console tab
        /// maps to Client, the instrument controller tab to InstrumentServer and the computers tab
        /// to Workstation. Any tab not listed gives Null.
        /// </summary>
        private static ServiceType ServiceTypeOf(TabVisibilities view)
        {
            switch (view)
            {
                case TabVisibilities.Instrument:
                    return ServiceType.Instrument;
                case TabVisibilities.InstrumentController:
                    return ServiceType.InstrumentServer;
                case TabVisibilities.DataVault:
                    return ServiceType.DataVault;
                case TabVisibilities.DataServer:
                    return ServiceType.DataServer;
                case TabVisibilities.Console:
                    return ServiceType.Client;
                case TabVisibilities.Updater:
                    return ServiceType.Updater;
                case TabVisibilities.PrintServer:
                    return ServiceType.PrintServer;
                case TabVisibilities.Printer:
                    return ServiceType.Printer;
                case TabVisibilities.Computers:
                    return ServiceType.Workstation;
                case TabVisibilities.AllResources:
                    return ServiceType.All;
                default:
                    return ServiceType.Null;
            }
        }

        /// <summary>
        /// Each of these properties pairs a tab with the resource type text shown on the all
        /// resources tab. The data server tab pairs with ServiceDetailDataVaultService, which
        /// ServiceTypeOfResource maps back to DataServer.
        /// </summary>
        private ServiceInfoData SingleSelectedInstrument
        {
            get { return SingleSelected(TabVisibilities.Instrument, Resources.ServiceDetailInstrument); }
        }

        private ServiceInfoData SingleSelectedInstrumentController
        {
            get { return SingleSelected(TabVisibilities.InstrumentController, Resources.ServiceDetailInstrumentController); }
        }

        private ServiceInfoData SingleSelectedDataServer
        {
            get { return SingleSelected(TabVisibilities.DataServer, Resources.ServiceDetailDataVaultService); }
        }

        private ServiceInfoData SingleSelectedDataVault
        {
            get { return SingleSelected(TabVisibilities.DataVault, Resources.ServiceDetailDataVault); }
        }

        private ServiceInfoData SingleSelectedConsole
        {
            get { return SingleSelected(TabVisibilities.Console, Resources.ServiceDetailConsole); }
        }

        private ServiceInfoData SingleSelectedUpdaterService
        {
            get { return SingleSelected(TabVisibilities.Updater, Resources.ServiceDetailUpdater); }
        }

        private ServiceInfoData SingleSelectedPrintService
        {
            get { return SingleSelected(TabVisibilities.PrintServer, Resources.ServiceDetailPrintService); }
        }

        private ServiceInfoData SingleSelectedPrinter
        {
            get { return SingleSelected(TabVisibilities.Printer, Resources.ServiceDetailPrinter); }
        }

        /// <summary>The one selected row of a services tab, whatever its kind.</summary>
        private ServiceInfoData SingleSelectedResource
        {
            get
            {
                // Unlike SingleSelected, this does not check the tab or the kind; it takes
                // whatever service rows the current grid has selected. No current grid counts as
                // no selection.
                GridGroupingControl grid = CurrentGrid;
                List<ServiceInfoData> selected = grid == null ? new List<ServiceInfoData>() : SelectedServices(grid);
                return selected.Count == 1 ? selected[0] : null;
            }
        }

        private ComputerData SingleSelectedComputer
        {
            get
            {
                // A computer counts only while the computers tab is shown, so a selection left on
                // a hidden computers grid does not drive actions.
                if (CurrentGrid != m_GridComputers)
                {
                    return null;
                }

                List<ComputerData> selected = SelectedComputers(m_GridComputers);
                return selected.Count == 1 ? selected[0] : null;
            }
        }

        /// <summary>
        /// The kind of the given rows of <paramref name="grid"/>: its tab's kind, or on the all
        /// resources tab the kind the rows share (<see cref="ServiceType.All"/> when they differ).
        /// </summary>
        private ServiceType GetServiceType(GridGroupingControl grid, IEnumerable<ServiceInfoData> services)
        {
            // Rows of a grid with no bookkeeping entry give Null.
            DiscoveryGridInfo info = GridInfoList.FirstOrDefault(item => item.Grid == grid);
            if (info == null)
            {
                return ServiceType.Null;
            }

            if (info.View != TabVisibilities.AllResources)
            {
                return info.ServiceType;
            }

            // Only all-resources rows are counted. Two instrument rows give Instrument, while an
            // instrument row and a printer row give All. Rows with no resource type give an empty
            // list and therefore All.
            List<string> resourceTypes = services.OfType<ServiceInfoAllData>().Select(item => item.ResourceType).Distinct().ToList();
            return resourceTypes.Count == 1 ? ServiceTypeOfResource(resourceTypes[0]) : ServiceType.All;
        }

        /// <summary>
        /// This is the inverse of the pairs used by the single-selection properties, compared as
        /// exact strings; an unknown text gives All.
        /// </summary>
        private static ServiceType ServiceTypeOfResource(string resourceType)
        {
            if (resourceType == Resources.ServiceDetailConsole)
                return ServiceType.Client;
            if (resourceType == Resources.ServiceDetailDataVaultService)
                return ServiceType.DataServer;
            if (resourceType == Resources.ServiceDetailDataVault)
                return ServiceType.DataVault;
            if (resourceType == Resources.ServiceDetailInstrument)
                return ServiceType.Instrument;
            if (resourceType == Resources.ServiceDetailInstrumentController)
                return ServiceType.InstrumentServer;
            if (resourceType == Resources.ServiceDetailUpdater)
                return ServiceType.Updater;
            if (resourceType == Resources.ServiceDetailPrintService)
                return ServiceType.PrintServer;
            if (resourceType == Resources.ServiceDetailPrinter)
                return ServiceType.Printer;
            return ServiceType.All;
        }

        /// <summary>The published services the rows stand for (rows whose service is gone are left out).</summary>
        private List<ServiceInfo> PublishedServices(ServiceType type, IEnumerable<ServiceInfoData> rows)
        {
            // Each row is turned back into a ServiceInfo, and discovery's published services of
            // the type are kept when s_Comparer finds them among these. The result therefore holds
            // discovery's own objects in discovery's order, and rows whose service is no longer
            // published drop out.
            List<ServiceInfo> rowServices = rows.Select(ToServiceInfo).ToList();
            return DiscoveryAccess.GetServices(type).Where(service => rowServices.Contains(service, s_Comparer)).ToList();
        }

        #endregion

        #region Actions

        private void ConfigureInstrument()
        {
            // Nothing happens unless exactly one instrument is selected in the sense of
            // SingleSelected; the program is started for the computer the instrument runs on.
            ServiceInfoData instrument = SingleSelectedInstrument;
            if (instrument != null)
            {
                LaunchConfigurationProgram(s_InstrumentConfigurationProgram, instrument.ComputerName, Resources.FailedToConfigureInstrument);
            }
        }

        private void ConfigureInstrumentController()
        {
            ServiceInfoData controller = SingleSelectedInstrumentController;
            if (controller != null)
            {
                LaunchConfigurationProgram(s_InstrumentConfigurationProgram, controller.ComputerName, Resources.FailedToConfigureInstrumentController);
            }
        }

        /// <summary>
        /// Data vaults are managed through the data server that hosts them, so the selected data
        /// server's computer name is passed to the data vault manager.
        /// </summary>
        private void ManageDataVaults()
        {
            ServiceInfoData server = SingleSelectedDataServer;
            if (server != null)
            {
                LaunchConfigurationProgram(s_DataVaultManagerProgram, server.ComputerName, Resources.FailedToManageDataVaults);
            }
        }

        /// <summary>
        /// Starts a configuration program of the installation for the given computer; one that
        /// already runs is not started a second time.
        /// </summary>
        private void LaunchConfigurationProgram(string program, string computerName, string failureMessage)
        {
            // The check goes by process name on the local machine only, whatever computer the
            // running copy was started for. For example, InstrumentConfigurationManager.exe is
            // looked up as InstrumentConfigurationManager, so configuring a controller is refused
            // while the program is open for an instrument.
            string processName = Path.GetFileNameWithoutExtension(program);
            if (Process.GetProcessesByName(processName).Any())
            {
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.InstrumentConfigurationAlreadyRunning, processName),
                    Resources.Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                // The wait cursor lasts only as long as the launch call. It is disposed before the
                // catch block runs, so the error box shows without it.
                using (new Mivotor.Common.Controls.WaitCursor())
                {
                    ApplicationLaunchHelper.LaunchApplication(program, false, computerName);
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(failureMessage, exception);
                // The failure text is logged as it is, and it also serves as the format of the
                // box, taking the computer name and the exception message as its two arguments.
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, failureMessage, computerName, exception.Message),
                    Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>Edits the maintenance window of the selected computers; the change is saved with the others.</summary>
        private void ManageMaintenanceWindow()
        {
            // The computers grid's selection is read whichever tab is shown. Nothing happens when
            // no computer is selected or there is no grid info for workstations.
            List<ComputerData> computers = SelectedComputers(m_GridComputers);
            DiscoveryGridInfo info = GridInfo(ServiceType.Workstation);
            if (!computers.Any() || info == null)
            {
                return;
            }

            // Collects the update packages of all selected computers, one per package Id, with the
            // first one seen kept. For example, two computers that both have package A, one of
            // which also has B, give A and B. Computers without updater info or packages are
            // skipped.
            List<PackageInfo> packages = computers
                .Where(computer => computer.UpdaterInfo != null && computer.UpdaterInfo.Packages != null)
                .SelectMany(computer => computer.UpdaterInfo.Packages)
                .GroupBy(package => package.Id)
                .Select(group => group.First())
                .ToList();

            using (var form = new MaintenanceWindowSettingsForm(computers, packages, OrgUnitFilter != null))
            {
                if (DialogResult.OK == form.ShowDialog(this))
                {
                    // Only on OK are the edited computers passed to the computers grid's Modify
                    // and the selection changed event raised; cancelling leaves both untouched.
                    info.Modify(computers);
                    m_SelectionChanged.RaiseEvent(this);
                }
            }
        }

        private void ConvertToControllerVault()
        {
            ServiceInfoData vault = SingleSelectedDataVault;
            if (vault != null)
            {
                // The conversion gets the published service rather than the row itself, so a vault
                // that has left discovery is passed on as an empty list.
                DiscoveryExtensions.ChangeToControllerVaults(this, PublishedServices(ServiceType.DataVault, new[] { vault }));
            }
        }

        private void ConvertToDataVault()
        {
            ServiceInfoData vault = SingleSelectedDataVault;
            if (vault != null)
            {
                DiscoveryExtensions.ChangeToDataVaults(this, PublishedServices(ServiceType.DataVault, new[] { vault }));
            }
        }

        private void AddPrinter()
        {
            ServiceInfoData printService = SingleSelectedPrintService;
            if (printService == null)
            {
                return;
            }

            try
            {
                // Opens a channel to the print service on the selected computer. Both printer
                // lists are fetched under the wait cursor before the dialog opens, so the dialog
                // works on what was fetched then.
                IPrintServiceServer server = PrintServiceHelper.CreatePrintServiceChannel(PrintServiceHelper.CreateAddress(printService.ComputerName));
                IEnumerable<PrinterInfo> installedPrinters;
                Dictionary<string, PrinterInfo> sharedPrinters;
                using (new Mivotor.Common.Controls.WaitCursor())
                {
                    // ToList runs the enumeration now, inside the wait cursor, rather than later
                    // while the dialog reads the list.
                    installedPrinters = server.GetInstalledPrinters().ToList();
                    sharedPrinters = server.GetSharedPrinters();
                }

                using (var dialog = new AddPrinterDialog(installedPrinters, sharedPrinters, printService.ComputerName, printService.OrgUnit))
                {
                    // The alias is written only after OK; because of &&, a cancelled dialog never
                    // calls the server. A false reply shows the cannot-add box, while a thrown
                    // error goes to the catch below with the more general message.
                    if (DialogResult.OK == dialog.ShowDialog(this) && !server.AddEditPrinterAlias(dialog.Alias, dialog.Printer))
                    {
                        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.CannotAddPrinter, dialog.Alias, printService.ComputerName),
                            Resources.CannotAddPrinterHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(exception.Message, exception);
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.CannotAddPrinters, printService.ComputerName, exception.Message),
                    Resources.CannotAddPrintersHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void EditPrinter()
        {
            // Only rows of type PrintData can be edited; any other row, or no single selected
            // printer, ends the method here.
            var printer = SingleSelectedPrinter as PrintData;
            if (printer == null)
            {
                return;
            }

            try
            {
                IPrintServiceServer server = PrintServiceHelper.CreatePrintServiceChannel(PrintServiceHelper.CreateAddress(printer.ComputerName));
                IEnumerable<PrinterInfo> installedPrinters;
                using (new Mivotor.Common.Controls.WaitCursor())
                {
                    installedPrinters = server.GetInstalledPrinters().ToList();
                }

                // The edit dialog starts from the row's printer name and alias name and is given
                // no list of shared printers.
                using (var dialog = new AddPrinterDialog(installedPrinters, printer.PrinterName, printer.Name, printer.ComputerName, printer.OrgUnit))
                {
                    if (DialogResult.OK == dialog.ShowDialog(this) && !server.AddEditPrinterAlias(dialog.Alias, dialog.Printer))
                    {
                        MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.CannotEditPrinter, dialog.Alias, printer.ComputerName),
                            Resources.CannotEditPrinterHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(exception.Message, exception);
                MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Resources.CannotEditPrinters, printer.ComputerName, exception.Message),
                    Resources.CannotEditPrintersHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>True when the logged-on user may see the vault's properties: access to the vault and to its organizational unit.</summary>
        private static bool HasDataVaultPrivilege(Mivotor.Chromeleon.Data.IDataSource dataSource, string orgUnit)
        {
            // A missing data source or no logged-on user gives false before the organizational
            // unit is checked.
            return dataSource != null && LogonData.IsLoggedOn && LogonData.LogonUserData.CanSeeDataOfOrgUnit(orgUnit);
        }

        private void DoShowProperties(Mivotor.Chromeleon.Data.IDataItem dataItem)
        {
            // The console proxy is looked up on every call. Without it the properties cannot be
            // shown, so the failure is thrown for the caller to handle.
            var console = ServiceLocator.GetService<IConsoleProxy>();
            if (console == null)
            {
                throw new InvalidOperationException(Resources.FailedToShowProperties);
            }

            console.ShowItemProperties(dataItem, this);
        }

        /// <summary>
        /// The exception's message is both logged and shown to the user in an error box.
        /// </summary>
        private void GeneralExceptionHandler(Exception exception)
        {
            LogHelper.Log.Error(exception.Message, exception);
            MessageBox.Show(this, exception.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>Copies the selected rows of the grid to the clipboard, a row a line; false when none is selected.</summary>
        private bool HandleClipboardCopy(GridGroupingControl grid)
        {
            if (grid == null)
            {
                return false;
            }

            // Each selected row's ToString becomes one line, so the copied text is whatever the
            // row types print.
            var rows = SelectedItems<object>(grid);
            if (!rows.Any())
            {
                return false;
            }

            var text = new StringBuilder();
            rows.ForEach(row => text.AppendLine(row.ToString()));
            Clipboard.SetText(text.ToString());
            return true;
        }

        #endregion

        #region Event handlers

        private void OnLicenseClientLicenseChanged(object sender, LicenseChangedEventArgs e)
        {
            CheckLicense();
        }

        private void OnGridLoaded(object sender, EventArgs e)
        {
            // A grid that has finished loading is reported to listeners as a data update.
            m_DataUpdated.RaiseEvent(this);
        }

        private void OnGridSelectedRecordsChanged(object sender, EventArgs e)
        {
            m_SelectionChanged.RaiseEvent(this);
        }

        /// <summary>While the manager is offline its selection stays as it is.</summary>
        private void OnSelectedRecordsChanging(object sender, SelectedRecordsChangedEventArgs e)
        {
            if (Offline)
            {
                e.Cancel = true;
            }
        }

        /// <summary>A double-click on a row runs the action of the row's kind.</summary>
        private void OnCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // The order sets the priority: the first action enabled for the current selection
            // runs, and at most one does. For example, with one computer selected that runs an
            // instrument service, ConfigureInstrument wins over ManageComputerActivity if it is
            // enabled. When no listed action is enabled, a double-click does nothing.
            var actions = new[]
            {
                SupportedAction.ShowVaultProperties, SupportedAction.ConfigureInstrument, SupportedAction.ConfigureInstrumentController,
                SupportedAction.ManageDataVaults, SupportedAction.ManageComputerActivity, SupportedAction.EditPrinter
            };
            foreach (SupportedAction action in actions)
            {
                if (IsActionEnabled(action))
                {
                    ExecuteAction(action);
                    return;
                }
            }
        }

        /// <summary>The menu shows the actions of the current tab, enabled as the selection allows; it does not open where it would be empty.</summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            // Pairs each menu item with its action, so the menu uses the same IsActionVisible and
            // IsActionEnabled checks as the other entry points.
            var items = new[]
            {
                new { Item = m_MenuItemManageDataVaults, Action = SupportedAction.ManageDataVaults },
                new { Item = m_MenuItemDataVaultProperties, Action = SupportedAction.ShowVaultProperties },
                new { Item = m_MenuItemShowDataVaultManagerAuditTrail, Action = SupportedAction.ShowDataVaultManagerAuditTrail },
                new { Item = m_MenuItemConvertToDataVaults, Action = SupportedAction.ConvertToDataVault },
                new { Item = m_MenuItemConvertToXvaults, Action = SupportedAction.ConvertToControllerVault },
                new { Item = m_MenuItemConfigureInstrument, Action = SupportedAction.ConfigureInstrument },
                new { Item = m_MenuItemConfigureInstrumentController, Action = SupportedAction.ConfigureInstrumentController },
                new { Item = m_MenuItemShowInstrumentConfigurationAuditTrail, Action = SupportedAction.ShowInstrumentConfigurationAuditTrail },
                new { Item = m_MenuItemManageMaintenanceWindow, Action = SupportedAction.ManageComputerActivity },
                new { Item = m_MenuItemUpdaterRepository, Action = SupportedAction.ManageUpdaterRepository },
                new { Item = m_MenuItemShowStationAuditTrail, Action = SupportedAction.ShowStationAuditTrail },
                new { Item = m_MenuItemShowRawServiceData, Action = SupportedAction.ShowRawResourceData },
                new { Item = m_MenuItemAddPrinter, Action = SupportedAction.AddPrinter },
                new { Item = m_MenuItemEditPrinter, Action = SupportedAction.EditPrinter },
                new { Item = m_MenuItemRemove, Action = SupportedAction.RemoveResource },
            };

            foreach (var entry in items)
            {
                entry.Item.Visible = IsActionVisible(entry.Action);
                // A hidden item is never enabled, and IsActionEnabled is not asked for it.
                entry.Item.Enabled = entry.Item.Visible && IsActionEnabled(entry.Action);
            }

            // Cancelling stops an empty menu from opening; a menu whose items are visible but all
            // disabled still opens.
            e.Cancel = !items.Any(entry => entry.Item.Visible);
        }

        /// <summary>
        /// Each menu handler only names its action, so the checks and the work stay in
        /// ExecuteAction.
        /// </summary>
        private void OnManageDataVaults(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ManageDataVaults);
        }

        private void OnShowVaultProperties(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ShowVaultProperties);
        }

        private void OnShowDataVaultManagerAuditTrail(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ShowDataVaultManagerAuditTrail);
        }

        private void OnConvertToDataVaults(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ConvertToDataVault);
        }

        private void OnConvertToXVaults(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ConvertToControllerVault);
        }

        private void OnConfigureInstrument(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ConfigureInstrument);
        }

        private void OnConfigureInstrumentController(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ConfigureInstrumentController);
        }

        private void OnShowInstrumentConfigurationAuditTrail(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ShowInstrumentConfigurationAuditTrail);
        }

        private void OnManageComputerActivity(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ManageComputerActivity);
        }

        private void OnManageUpdaterRepository(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ManageUpdaterRepository);
        }

        private void OnShowStationAuditTrail(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ShowStationAuditTrail);
        }

        private void OnShowRawResourceData(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.ShowRawResourceData);
        }

        private void OnAddPrinter(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.AddPrinter);
        }

        private void OnEditPrinter(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.EditPrinter);
        }

        private void OnRemove(object sender, EventArgs e)
        {
            ExecuteAction(SupportedAction.RemoveResource);
        }

        /// <summary>Shows the publish ages of the current tab's rows anew.</summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // The publish ages of the computers on every grid are recalculated, not only those of
            // the current grid, so a tab shows fresh ages when the user switches to it. Only the
            // current grid is repainted.
            foreach (ComputerData computer in GridInfoList.SelectMany(info => info.ComputerList))
            {
                computer.UpdatePublishAge();
            }

            GridGroupingControl grid = CurrentGrid;
            if (grid != null)
            {
                grid.Refresh();
            }
        }

        #endregion

        /// <summary>Disposes the grids' workers with the components.</summary>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are released only when disposing: first the grid infos with their
            // workers and subscriptions, then the license client is cleared, then the designer
            // components.
            if (disposing)
            {
                if (m_GridInfo != null)
                {
                    m_GridInfo.ForEach(info => info.Dispose());
                }

                LicenseClient = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private partial class DiscoveryGridInfo : IDisposable
        {
            private EventHandler<EventArgs> m_GridSelectedRecordsChanged;

            /// <summary>Stops the worker and leaves discovery, the user's profile and the grid.</summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Signals the worker to finish before the subscriptions are dropped, so a
                    // worker waiting on this event can end.
                    m_WorkerFinished.Set();
                    // The computers grid subscribed for Workstation with its own handler and every
                    // other grid for its own service type, so the unsubscribe must use the same
                    // pair. The unsubscribe runs asynchronously, and its outcome goes to the
                    // silent callback.
                    if (TabVisibilities.Computers == View)
                    {
                        DiscoveryAccess.UnsubscribeAsync(ServiceType.Workstation, OnComputersServiceChanged, DiscoveryAccess.SilentAsyncCallback);
                    }
                    else
                    {
                        DiscoveryAccess.UnsubscribeAsync(ServiceType, OnServicesChanged, DiscoveryAccess.SilentAsyncCallback);
                    }

                    // Every handler attached to the profiles, the grid and its table is removed,
                    // so the disposed info gets no more events and is not kept alive by those
                    // sources.
                    UserProfiles.PropertyChanged -= OnUserProfilesPropertyChanged;
                    Grid.TableControlResizingColumns -= OnResizingColumns;
                    Grid.GroupExpanded -= OnGroupExpanded;
                    Grid.GroupCollapsed -= OnGroupCollapsed;
                    Grid.TableDescriptor.SortedColumns.Changing -= OnSortedColumnsChanging;
                    Grid.VisibleChanged -= OnGridVisibleChanged;
                    Grid.SelectedRecordsChanged -= OnGridSelectedRecordsChanged;
                    Grid.TableControl.CurrentCellStartEditing -= OnCurrentCellStartEditing;
                }
            }
        }
    }
}
