/*
 * Applies and reverts pending edits in the discovery manager's resource grids, and handles their
 * profile settings, reports, clipboard copy and help topics. Apply first collects the privileged
 * actions that the removed rows need, per org unit, and asks for authorization and a comment. It
 * then commits each editable grid through one shared confirmation prompter, so a single answer
 * covers every grid. Commit sends workstation maintenance windows, or confirmed resource removals,
 * through a BlockingPublisher on DiscoveryAccess. Every public operation that changes data returns
 * early when Offline is set, and Offline is set during OnLoad when the connection dialog does not
 * return OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml.Linq;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.IO.Compression;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using static Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Progress;
using Mivotor.Common.Utilities;
using Mivotor.DiffModule.UI.Report;
using Mivotor.DiffModule.UI.Report.GridReporter;
using log4net;
using Syncfusion.Grouping;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    public partial class DiscoveryManager : UserControl
    {
        /// <summary>
        /// Returns true when nothing is left pending and false when offline, unauthorized or not
        /// confirmed. When offline, isChanged starts as true, so the result is false without
        /// touching any grid.
        /// </summary>
        public bool Apply(bool promptToConfirm)
        {
            bool isChanged = Offline;

            if (!Offline)
            {
                // Removed rows from every grid are gathered before any commit, so the user
                // authorizes all removals in a single dialog.
                var orgUnitIdsList = new OrgUnitPrivilegedActionIdsList();

                foreach (var info in GridInfoList)
                {
                    GetRemovedOrgUnitActionIdsList(orgUnitIdsList, info.ServiceType);
                }

                // Passing null as owner shows the authorization dialog without an owner window.
                PrivilegedActionResult result = AuthorizeAndComment(orgUnitIdsList, null);
                if (!result.IsAuthorized)
                {
                    return false; //unauthorized
                }

                // One prompter is shared by every Commit call below, so ChangeConfirmed after one
                // grid carries over to the next.
                ConfirmationPrompter confirmer = new ConfirmationPrompter(promptToConfirm);

                // Without a prompt isChanged stays false and Apply returns true. With a prompt,
                // once any commit leaves ChangeConfirmed false, isChanged becomes true and stays
                // true for the rest of the loop, so Apply returns false.
                bool needsConfirmation = promptToConfirm;
                foreach (DiscoveryGridInfo info in GridInfoList)
                {
                    // Server status is read-only, there's nothing to apply
                    if (info.ServiceType != ServiceType.All)
                    {
                        Commit(info.ServiceType, confirmer, result.Comment);
                        isChanged = needsConfirmation && (isChanged || !confirmer.ChangeConfirmed);
                    }
                }

                // The read-only all-resources grid is refreshed only after a confirmed change,
                // since it shows rows of the other grids.
                if (confirmer.ChangeConfirmed)
                    GridInfo(ServiceType.All).Reset();
            }

            return !isChanged;
        }

        /// <summary>
        /// Discards pending edits in every grid. It does nothing when offline.
        /// </summary>
        public void Reset()
        {
            if (!Offline)
            {
                GridInfoList.ForEach((DiscoveryGridInfo info) =>
                {
                    info.Reset();
                });
            }
        }

        /// <summary>
        /// Removes the selected rows of the current grid. A selection whose type comes back as All
        /// is split by the type of each single row, and each group is removed under its own type.
        /// </summary>
        public void RemoveSelectedItems()
        {
            GridGroupingControl grid = CurrentGrid;
            List<ServiceInfoData> selectedServices = SelectedServices(grid);
            ServiceType serviceType = GetServiceType(grid, selectedServices);

            if (ServiceType.All != serviceType)
            {
                RemoveServices(serviceType, selectedServices);
            }
            else
            {
                // OfType drops any null entries before grouping. Each row is classified on its own
                // by wrapping it in a one-element list.
                IEnumerable<IGrouping<ServiceType, ServiceInfoData>> resourcesGroupedByType = selectedServices.OfType<ServiceInfoData>().GroupBy(
                    (service) => GetServiceType(grid, new List<ServiceInfoData> { service }));

                foreach (IGrouping<ServiceType, ServiceInfoData> resource in resourcesGroupedByType)
                {
                    RemoveServices(resource.Key, resource);
                }
            }
        }

        /// <summary>
        /// Stores the current grid's table layout under a user setting whose key comes from the
        /// grid's view and the org unit filter. A failed write is only logged as a warning.
        /// </summary>
        public void SaveProfileSettings()
        {
            GridGroupingControl grid = CurrentGrid;
            if (null != grid)
            {
                DiscoveryGridInfo info = GridInfoList.FirstOrDefault(
                    (DiscoveryGridInfo item) => item.Grid == grid);

                if (null != info)
                {
                    String name = GetProfileSettingName(info);
                    // The using block disposes the settings whether or not the write succeeds.
                    using (ProfileSettings settings = new ProfileSettings(grid.TableDescriptor))
                    {
                        if (!CmConfiguration.TryWriteUserSetting(s_SectionName, name, settings))
                            LogHelper.Log.Warn($@"DiscoveryManager failed to save profile settings for {info.View}");
                    }
                }
            }
        }

        /// <summary>
        /// Restores a layout that SaveProfileSettings stored under the same key. It logs a warning
        /// when the setting is missing or cannot be applied to the table.
        /// </summary>
        public void LoadProfileSettings()
        {
            GridGroupingControl grid = CurrentGrid;
            if (null != grid)
            {
                DiscoveryGridInfo info = GridInfoList.FirstOrDefault(
                    (DiscoveryGridInfo item) => item.Grid == grid);

                if (null != info)
                {
                    bool results = false;
                    String name = GetProfileSettingName(info);
                    ProfileSettings settings;

                    if (CmConfiguration.TryReadUserSetting(s_SectionName, name, out settings))
                    {
                        // BeginUpdate and EndUpdate(true) batch the descriptor changes, so the
                        // grid redraws once after all settings are applied.
                        grid.BeginUpdate();
                        results = settings.TryWriteToTable(grid.TableDescriptor);
                        grid.EndUpdate(true);
                        settings.Dispose();
                    }

                    if (!results)
                        LogHelper.Log.Warn($@"DiscoveryManager failed to load profile settings for {info.View}");
                }
            }
        }

        /// <summary>
        /// Picks the help page for the visible grid. Any grid not matched below, including the data
        /// servers grid or no grid, gets the instrument controllers page.
        /// </summary>
        public HelpTopicId HelpTopic
        {
            get
            {
                if (CurrentGrid == m_GridAllResources)
                {
                    return HelpTopicId.DiscoveryServices_AllResources;
                }
                else if (CurrentGrid == m_GridConsoles)
                {
                    return HelpTopicId.DiscoveryServices_Consoles;
                }
                else if (CurrentGrid == m_GridDataVaults)
                {
                    return HelpTopicId.DiscoveryServices_DataVaults;
                }
                else if (CurrentGrid == m_GridInstruments)
                {
                    return HelpTopicId.DiscoveryServices_Instruments;
                }
                else if (CurrentGrid == m_GridComputers)
                {
                    return HelpTopicId.DiscoveryServices_Computers;
                }
                else if (CurrentGrid == m_GridPrinters)
                {
                    return HelpTopicId.Manager_DiscoveryPrintersPage;
                }
                else
                {
                    return HelpTopicId.Manager_DiscoveryInstrumentControllersPage;
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Ctrl+C copies from the current grid. If HandleClipboardCopy reports that it did not
        /// handle the key, normal key processing continues.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.C | Keys.Control))
                return HandleClipboardCopy(CurrentGrid) || base.ProcessCmdKey(ref msg, keyData);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Runtime setup runs only outside design mode, but every grid is set up in both cases,
        /// with the Offline state known by then.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                LicenseClient = ServiceLocator.GetService<ILicenseClient>();

                // The order of these two calls fixes the positions of the info and warning icons
                // in the image list.
                m_ImageList.Images.Add(Resources.Info_16x16);
                m_ImageList.Images.Add(Resources.WarningProvider_16x16);

                using (DiscoveryConnectionProgressDialog progressDialog = new DiscoveryConnectionProgressDialog())
                {
                    // Any result other than OK from the connection dialog, such as a cancel or a
                    // failed connection, switches the control to offline mode before the grids are
                    // set up.
                    if (DialogResult.OK != progressDialog.Connect(this))
                    {
                        Offline = true;
                    }

                    CheckLicense();
                }
            }
            GridInfoList.ForEach((DiscoveryGridInfo gridInfo) =>
            {
                gridInfo.SetupGrid(IsDesignerHosted, Offline);
            });
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Returns an authorized result with a null comment and a new LogonUserToken without
        /// showing any dialog when no action needs authorization. Otherwise the modal dialog
        /// decides the result.
        /// </summary>
        private static PrivilegedActionResult AuthorizeAndComment(OrgUnitPrivilegedActionIdsList orgUnitPrivilegedActionIdsList, IWin32Window owner = null)
        {
            IEnumerable<IPrivilegedAction> privilegedActions = PrivilegedActions.GetById(orgUnitPrivilegedActionIdsList);

            if (privilegedActions == null || !privilegedActions.Any())
            {
                return new PrivilegedActionResult(true, null, new LogonUserToken());
            }

            using (var authCommentDialog = new AuthorizationCommentDialog())
            {
                authCommentDialog.PrivilegedActions = privilegedActions;
                authCommentDialog.ShowDialog(owner);
                return authCommentDialog.PrivilegedActionResult;
            }
        }

        /// <summary>
        /// Adds one entry to the list for each removed service of the given type, pairing that
        /// service's org unit id with the removal action for that type. Types outside the switch,
        /// such as All, Workstation or PrintServer, add nothing.
        /// </summary>
        private void GetRemovedOrgUnitActionIdsList(OrgUnitPrivilegedActionIdsList orgUnitPrivilegedActionIdsList, ServiceType serviceType)
        {
            if (orgUnitPrivilegedActionIdsList == null)
            {
                throw new ArgumentNullException(nameof(orgUnitPrivilegedActionIdsList));
            }

            string privilegedActionId = null;

            switch (serviceType)
            {
                case ServiceType.Client:
                    privilegedActionId = PrivilegedActions.AdminDomainResources.ChromeleonConsoleRemove;
                    break;
                case ServiceType.DataServer:
                    privilegedActionId = PrivilegedActions.AdminDomainResources.DataVaultServiceRemove;
                    break;
                case ServiceType.DataVault:
                    privilegedActionId = PrivilegedActions.AdminDomainResources.DataVaultRemove;
                    break;
                case ServiceType.Instrument:
                    privilegedActionId = PrivilegedActions.AdminDomainResources.InstrumentRemove;
                    break;
                case ServiceType.InstrumentServer:
                    privilegedActionId = PrivilegedActions.AdminDomainResources.InstrumentControllerRemove;
                    break;
            }

            if (string.IsNullOrEmpty(privilegedActionId))
            {
                return;
            }

            IEnumerable<ServiceInfo> removedServices = RemovedServices(serviceType);

            if (removedServices == null || !removedServices.Any())
            {
                return;
            }

            foreach (ServiceInfo service in removedServices)
            {
                // A service whose org unit cannot be resolved is charged to the common org unit.
                Guid orgUnitId = LogonData.TryGetOrgUnitId(service.OrgUnit) ?? CommonOrgUnit.Id;
                orgUnitPrivilegedActionIdsList.Add(orgUnitId, privilegedActionId);
            }
        }

        /// <summary>
        /// Builds an RTF report of the visible grid, using DiscoveryGridInfo's cell text. A null
        /// grid or a grid outside this mapping produces no report.
        /// </summary>
        private void GenerateReport()
        {
            GridGroupingControl grid = CurrentGrid;
            if (grid == null)
                return;

            ReportType reportType;
            if (grid == m_GridAllResources)
            {
                reportType = ReportType.DiscoveryManagerAllResources;
            }
            else if (grid == m_GridConsoles)
            {
                reportType = ReportType.DiscoveryManagerConsoles;
            }
            else if (grid == m_GridDataServers)
            {
                reportType = ReportType.DiscoveryManagerDataServers;
            }
            else if (grid == m_GridDataVaults)
            {
                reportType = ReportType.DiscoveryManagerDataVaults;
            }
            else if (grid == m_GridInstrumentControllers)
            {
                reportType = ReportType.DiscoveryManagerInstrumentControllers;
            }
            else if (grid == m_GridInstruments)
            {
                reportType = ReportType.DiscoveryManagerInstruments;
            }
            else if (grid == m_GridComputers)
            {
                reportType = ReportType.DiscoveryManagerComputers;
            }
            else if (grid == m_GridPrinters)
            {
                reportType = ReportType.DiscoveryManagerPrinters;
            }
            else
            {
                return;
            }

            GridReporter gridReporter = new GridReporter();
            IList<ReportHeaderField> headerFields = gridReporter.CreateDefaultHeaderFields();
            gridReporter.GenerateReport(grid,
                new GridReportSettings(reportType, headerFields, ReportFormat.Rtf, true, DiffOption.UnreferencedEntities), DiscoveryGridInfo.GetCellDisplayText);
        }

        /// <summary>
        /// Looks up the row type for the tab and returns only its properties marked Bindable(true).
        /// </summary>
        private static PropertyDescriptorCollection Properties(TabVisibilities tabVisibility)
        {
            Type type = s_Types[tabVisibility];
            PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(type).GetProperties(
                null, type, new Attribute[] { new BindableAttribute(true) });
            return properties;
        }

        /// <summary>
        /// Linear search that returns the first descriptor whose name matches exactly, with case
        /// counted. Returns null when the collection is null or no name matches.
        /// </summary>
        private static PropertyDescriptor GetPropertyDescriptorByName(PropertyDescriptorCollection propertyDescriptors, string name)
        {
            if (propertyDescriptors == null)
            {
                return null;
            }

            PropertyDescriptor result = null;
            foreach (PropertyDescriptor descriptor in propertyDescriptors)
            {
                if (descriptor.Name == name)
                {
                    result = descriptor;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Expands every selected row range into single row indices and keeps only the first
        /// occurrence of each. For example, ranges 2..4 and 3..5 give 2, 3, 4, 5.
        /// </summary>
        private static IEnumerable<int> SelectedRowIndices(GridGroupingControl grid)
        {
            List<int> indices = new List<int>();
            IEnumerable<Syncfusion.Windows.Forms.Grid.GridRangeInfo> ranges =
                grid.TableControl.Selections.GetSelectedRows(false, true).Cast<Syncfusion.Windows.Forms.Grid.GridRangeInfo>();

            foreach (Syncfusion.Windows.Forms.Grid.GridRangeInfo range in ranges)
            {
                for (int row = range.Top; row <= range.Bottom; row++)
                {
                    if (!indices.Contains(row))
                    {
                        indices.Add(row);
                    }
                }
            }
            return indices;
        }

        /// <summary>
        /// For example, a view that prints as "Consoles" with the org unit filter "Lab A" gives
        /// "Consoles--Lab_20A": EscapeDataString yields "Lab%20A", and each '%' becomes '_'.
        /// </summary>
        private string GetProfileSettingName(DiscoveryGridInfo gridInfo)
        {
            string name = gridInfo.View.ToString();
            if (OrgUnitFilter != null)
            {
                name = name + "--" + Uri.EscapeDataString(OrgUnitFilter).Replace('%', '_');
            }
            return name;
        }

        private void CheckLicense()
        {
        }

        private void UpdateOffline(bool offline)
        {
            Offline = offline;
        }

        /// <summary>
        /// Shows raw discovery data for the single selected row, and only in service mode.
        /// </summary>
        private void ShowRawResourceData()
        {
            if (UserProfiles.ServiceMode)
            {
                ServiceInfoData resource = SingleSelectedResource;
                if (resource != null)
                {
                    var serviceType = GetServiceType(CurrentGrid, new List<ServiceInfoData>() { resource });
                    ShowRawResourceData(serviceType, resource);
                }
            }
        }

        /// <summary>
        /// The row is turned into a ServiceInfo so it can be matched with s_Comparer against the
        /// services that DiscoveryAccess reports now. If no service matches, no dialog is shown.
        /// </summary>
        private void ShowRawResourceData(ServiceType type, ServiceInfoData serviceInfoData)
        {
            ServiceInfo temp = ToServiceInfo(serviceInfoData);
            ServiceInfo info = DiscoveryAccess.GetServices(type).FirstOrDefault(
                (ServiceInfo item) => s_Comparer.Equals(item, temp));

            if (info != null)
            {
                using (DetailsForm dialog = new DetailsForm())
                {
                    dialog.Data = info.ServiceData;
                    dialog.ShowDialog(this);
                }
            }
        }

        /// <summary>
        /// Returns the removed rows of the grid for this type as ServiceInfo values, or an empty
        /// sequence when no grid has this type. Select is deferred, so each enumeration converts
        /// the rows again.
        /// </summary>
        private IEnumerable<ServiceInfo> RemovedServices(ServiceType type)
        {
            DiscoveryGridInfo info = GridInfo(type);
            if (info == null)
            {
                return Enumerable.Empty<ServiceInfo>();
            }
            return info.RemovedServices.Select<ServiceInfoData, ServiceInfo>(ToServiceInfo);
        }

        /// <summary>
        /// Returns the first grid info with this service type, or null when there is none.
        /// </summary>
        private DiscoveryGridInfo GridInfo(ServiceType type)
        {
            var gridInfo = GridInfoList.FirstOrDefault((DiscoveryGridInfo info) => info.ServiceType == type);
            return gridInfo;
        }

        /// <summary>
        /// Builds the key that is matched against live discovery entries in ShowRawResourceData and
        /// RemoveResources, and that is unpublished on removal.
        /// </summary>
        private ServiceInfo ToServiceInfo(ServiceInfoData data)
        {
            return new ServiceInfo(data.Name, data.Address, true, string.Empty, data.OrgUnit);
        }

        /// <summary>
        /// Does nothing when offline. The publisher is disposed when the method leaves, including
        /// after the early returns.
        /// </summary>
        private void Commit(ServiceType type, IConfirmationPrompter prompter, string userComment)
        {
            if (Offline)
                return;

            using (var publisher = new BlockingPublisher(DiscoveryAccess))
            {
                if (ServiceType.Workstation == type)
                {
                    SaveMaintenanceWindow(publisher);
                    return;
                }

                if (ServiceType.All == type)
                {
                    return;
                }

                IEnumerable<ServiceInfo> servicesToRemove = RemovedServices(type);
                RemoveResources(type, servicesToRemove, prompter, publisher, userComment);
            }
        }

        /// <summary>
        /// Splits the modified computers into two lists. Those with no defined maintenance window
        /// are unpublished; the others are published with their window as XML.
        /// </summary>
        private void SaveMaintenanceWindow(BlockingPublisher publisher)
        {
            var newAreDoNotModifyPeriodsSpecified = new List<ServiceInfo>();
            var areDoNotModifyPeriodsSpecifiedToRemove = new List<ServiceInfo>();

            DiscoveryGridInfo gridInfo = GridInfo(ServiceType.Workstation);
            if (gridInfo == null)
            {
                return;
            }

            foreach (ComputerData modified in gridInfo.ModifiedComputers)
            {
                if (modified.MaintenanceWindow == null || !modified.MaintenanceWindow.IsDefined)
                {
                    var serviceInfoToRemove = new ServiceInfo(modified.Name, $@"cm-workstation://{modified.Name.ToLower()}");

                    areDoNotModifyPeriodsSpecifiedToRemove.Add(serviceInfoToRemove);
                }
                else
                {
                    XElement maintenanceWindowElement = MaintenanceWindowSettings.ToXml(modified.MaintenanceWindow);

                    var updatedMaintenanceSettings = new ServiceInfo(modified.Name.ToUpper(),$@"cm-workstation://{modified.Name.ToLower()}", maintenanceWindowElement);

                    newAreDoNotModifyPeriodsSpecified.Add(updatedMaintenanceSettings);
                }
            }
            var publishConnectionInfo = new ServiceConnectionInfo(ServiceType.Workstation, newAreDoNotModifyPeriodsSpecified);

            // Publish and unpublish run even when their list is empty. Both report through the
            // grid's success handler and the synchronous failure handler.
            publisher.Publish(publishConnectionInfo, gridInfo.SuccessfulPublishHandler, SynchronousPublishFailHandler);

            var unpublishConnectionInfo = new ServiceConnectionInfo(ServiceType.Workstation, areDoNotModifyPeriodsSpecifiedToRemove);

            publisher.Unpublish(unpublishConnectionInfo, gridInfo.SuccessfulPublishHandler, SynchronousPublishFailHandler);
          
                // The audit records both the published and the removed entries as one list, and
                // subscribers of m_DataUpdated are told afterwards.
                var allTimes = new List<ServiceInfo>();
                allTimes.AddMany(newAreDoNotModifyPeriodsSpecified);
                allTimes.AddMany(areDoNotModifyPeriodsSpecifiedToRemove);
                AuditMaintenanceSettingModified(allTimes);

                m_DataUpdated.RaiseEvent(this);
            
        }

        /// <summary>
        /// Removes only the services that discovery still lists for this type, compared with
        /// s_Comparer. It prompts only when at least one remains, and it stops when the user
        /// declines, when offline, or when no grid has this type.
        /// </summary>
        private void RemoveResources(ServiceType type, IEnumerable<ServiceInfo> servicesToRemove, IConfirmationPrompter prompter, BlockingPublisher publisher, string userComment)
        {
            if (type == ServiceType.Null ||
                type == ServiceType.All ||
                !servicesToRemove.Any())
            {
                return;
            }

            IEnumerable<ServiceInfo> currentServices = DiscoveryAccess.GetServices(type);

            List<ServiceInfo> confirmedServices = servicesToRemove.Where(service => currentServices.Contains(service, s_Comparer)).ToList();

            if (!confirmedServices.Any())
            {
                return;
            }

            // The prompter is shared across Apply's loop, so what ShowPrompt does on later grids
            // depends on its state from earlier ones.
            prompter.ShowPrompt();

            if (!prompter.ChangeConfirmed)
            {
                return;
            }

            // Offline is checked again after the prompt.
            if (Offline)
            {
                return;
            }

            DiscoveryGridInfo gridInfo = GridInfo(type);
            if (gridInfo == null)
            {
                return;
            }

            using (new WaitCursor())
            {
                var info = new ServiceConnectionInfo(type, confirmedServices);
                // Printer aliases are also removed from each print server host. A failure or an
                // exception is logged for that printer only, and the loop and the unpublish below
                // still run.
                if (ServiceType.PrintServer == type)
                {
                    IList<ServiceInfo> services = info.Services;
                    foreach (ServiceInfo service in services)
                    {
                        try
                        {
                            Uri address = PrintServiceHelper.CreateAddress(service.Host);
                            IPrintServiceServer svc = PrintServiceHelper.CreatePrintServiceChannel(address);
                            bool result = svc.RemovePrinterAlias(service.Name);
                            if (!result)
                            {
                                LogHelper.Log.Error(String.Format(Resources.FailedToRemovePrinter, service.Name, service.Host));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log.Error(String.Format(Resources.FailedToRemovePrinter, service.Name, service.Host));
                            LogHelper.Log.Error(ex.Message, ex);
                        }
                    }
                }

                // Each removed entry is unpublished both locally and through the publisher, and
                // the removal is then audited with the user's authorization comment.
                BlockingPublisher.UnpublishLocal(info);
                publisher.Unpublish(info, gridInfo.SuccessfulPublishHandler, SynchronousPublishFailHandler);

                AuditResourceRemoval(info, userComment);
            }
        }

        #endregion Private Methods
    }
}
