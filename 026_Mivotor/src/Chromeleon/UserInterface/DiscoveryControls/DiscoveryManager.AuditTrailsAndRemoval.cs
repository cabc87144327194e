/*
 * Part of the Discovery Manager control that writes admin audit trail records for removed
 * resources and maintenance changes, opens filtered audit trail views, and removes services from
 * the grids. Each audit view method picks the first selected service and checks its version with
 * IsAuditTrailSupported. It then reuses an open form with the same tab name or opens a new one
 * filtered to that host and org unit. RemoveServices first checks the Offline flag and
 * RemoveAllowed, then removes the items from their own grid, their dependent grid and the 'All'
 * grid. The data vault helpers build a lookup URI, then reload the vault and show its properties.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Principal;

using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Grouping;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Chromeleon.UserInterface.UpdaterControls;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	public partial class DiscoveryManager : UserControl
	{
		/// <summary>
		/// Writes one record per service, batched per org unit. For example, two services in unit A
		/// and one in unit B give two AddRecords calls. A unit name that TryGetOrgUnitId cannot
		/// resolve falls back to Guid.Empty, so those records share that slot.
		/// </summary>
		private static void AuditResourceRemoval(ServiceConnectionInfo removeInfo, string userComment)
		{
			var orgUnitGroups = removeInfo.Services.GroupBy(item => item.OrgUnit);
			foreach (var services in orgUnitGroups) {
				var groupOrgUnitId = LogonData.TryGetOrgUnitId(services.Key) ?? Guid.Empty;
				var records = services.Select(item => new AdminAuditTrailRecord(initialize: true) {
					Operation = "Removed",
					AffectedObject = removeInfo.ServiceType.ToString(),
					ServerHostName = item.Host,
					OldValue = item.Name
				}).ToList();
				// The same user comment is stamped on every record of the group after the records
				// are built.
				foreach (var record in records) {
					record.UserComment = userComment;
				}

				var auditTrailSlot = new AdminAuditTrailSlot("Discovery Manager", groupOrgUnitId);
				AdminAuditTrail.AddRecords(auditTrailSlot, records, null, true, true);
			}
		}

		private void ShowStationAuditTrail()
		{
			// Only one of the selected services is expected to be non-null; the first non-null one
			// in argument order wins.
			var serviceInfo = FirstUsableServiceInfo(SingleSelectedConsole, SingleSelectedDataServer, SingleSelectedDataVault, SingleSelectedInstrument, SingleSelectedInstrumentController, SingleSelectedPrintService, SingleSelectedPrinter);
			if (serviceInfo != null && IsAuditTrailSupported(serviceInfo, string.Format(CultureInfo.CurrentCulture, Resources.CannotShowStationAuditTrail, serviceInfo.Name)))
			{
				var orgUnitGuid = serviceInfo.OrgUnitId;
				var hostName = UriHelper.NonQualifiedName(serviceInfo.ComputerName);
				var tabName = Resources.ServiceDetailHost + " " + hostName;
				// An already open view with this tab name is brought forward instead of opening a
				// second one.
				var form = null != tabName ? AuditTrailFormManager.FindAuditTrailForm(tabName) : null;
				if (form != null)
				{
					form.BringToFront();
				}
				else
				{
					// Filters the Station slot of the service's org unit to records whose
					// "Computer" field equals the short host name, ignoring case.
					var context = new FilteredAuditTrailViewContext(new AdminAuditTrailCustomFieldCondition("Computer", false, AdminAuditTrailCustomFieldCondition.Operator.EqualIgnoreCase, hostName), AuditTrailViewContext.ViewerContextType.Station)
					{
						Name = tabName,
						Slots = new[] { new AdminAuditTrailSlot("Station", orgUnitGuid) }
					};
					AuditTrailFormManager.OpenAuditTrailForm(tabName, context, ParentForm);
				}
			}
		}

		private void ShowDataVaultManagerAuditTrail()
		{
			// Same pattern as the station view, but filters on the "Server" field in the Data
			// Vault Management slot.
			var serviceInfo = FirstUsableServiceInfo(SingleSelectedDataServer, SingleSelectedDataVault);
			if (serviceInfo != null && IsAuditTrailSupported(serviceInfo, string.Format(CultureInfo.CurrentCulture, Resources.CannotShowDataVaultManagementAuditTrail, serviceInfo.Name)))
			{
				var orgUnitGuid = serviceInfo.OrgUnitId;
				var hostName = UriHelper.NonQualifiedName(serviceInfo.ComputerName);
				var tabName = Resources.ServiceDetailDataStatus + " " + hostName;
				var form = null != tabName ? AuditTrailFormManager.FindAuditTrailForm(tabName) : null;
				if (form != null)
				{
					form.BringToFront();
				}
				else
				{
					var context = new FilteredAuditTrailViewContext(new AdminAuditTrailCustomFieldCondition("Server", false, AdminAuditTrailCustomFieldCondition.Operator.EqualIgnoreCase, hostName), AuditTrailViewContext.ViewerContextType.DataVaultManagement)
					{
						Name = tabName,
						Slots = new[] { new AdminAuditTrailSlot("Data Vault Management", orgUnitGuid) }
					};
					AuditTrailFormManager.OpenAuditTrailForm(tabName, context, ParentForm);
				}
			}
		}

		private void ManageUpdaterRepository()
		{
			var selectedService = SingleSelectedUpdaterService;
			// The dialog is modal and disposed when it closes; SingleSelectedUpdaterService must
			// be non-null here.
			using (var dialog = new RepositoryContentDialog(selectedService.Name))
			{
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.ShowDialog(this);
			}
		}

		private void CreateImportUpdaterPackage()
		{
			var wizard = new PackageCreationWizard { StartPosition = FormStartPosition.CenterParent };
			wizard.ShowWizard(this);
		}

		private ServiceInfoData FirstUsableServiceInfo(params ServiceInfoData[] services)
		{
			// OfType drops null arguments, so this yields the first non-null service, or null when
			// nothing is selected.
			return services.OfType<ServiceInfoData>().FirstOrDefault();
		}

		private bool IsAuditTrailSupported(ServiceInfoData data, string message)
		{
			// Services whose type has no version string, or whose version does not parse, are
			// treated as supported.
			var serviceVersion = GetVersionString(data);

			Version version;
			if (serviceVersion != null && Version.TryParse(serviceVersion, out version))
			{
				// Only Minor and Build are compared. For example, "7.2.4" gives Minor 2 and Build
				// 4 < 5, so it warns and returns false; "7.3.0" passes.
				if (version.Minor < 2 || (version.Minor == 2 && version.Build < 5))
				{
					// alert the user to upgrade
					MessageBox.Show(this, message, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Only these four types carry a version; any other service type yields null.
		/// </summary>
		private static string GetVersionString(ServiceInfoData data)
		{
			if (data is ServiceInfoAllData)
			{
				return (data as ServiceInfoAllData).Version;
			}
			if (data is DataServerData)
			{
				return (data as DataServerData).Version;
			}
			if (data is InstrumentControllerData)
			{
				return (data as InstrumentControllerData).Version;
			}
			if (data is InstrumentData)
			{
				return (data as InstrumentData).Version;
			}
			return null;
		}

		private void ShowInstrumentConfigurationAuditTrail()
		{
			var serviceInfo = FirstUsableServiceInfo(SingleSelectedInstrumentController, SingleSelectedInstrument);
			if (serviceInfo != null && IsAuditTrailSupported(serviceInfo, string.Format(CultureInfo.CurrentCulture, Resources.CannotShowInstrumentControllerAuditTrail, serviceInfo.Name)))
			{
				var orgUnitGuid = serviceInfo.OrgUnitId;
				var hostName = UriHelper.NonQualifiedName(serviceInfo.ComputerName);
				var tabName = Resources.ServiceDetailControllerStatus + " " + hostName;
				var form = null != tabName ? AuditTrailFormManager.FindAuditTrailForm(tabName) : null;
				if (form != null)
				{
					form.BringToFront();
				}
				else
				{
					// Filters the Instrument Configuration Manager slot on the "Server" field for
					// the controller's short host name.
					var context = new FilteredAuditTrailViewContext(new AdminAuditTrailCustomFieldCondition("Server", false, AdminAuditTrailCustomFieldCondition.Operator.EqualIgnoreCase, hostName), AuditTrailViewContext.ViewerContextType.InstrumentConfiguration)
					{
						Name = tabName,
						Slots = new[] { new AdminAuditTrailSlot("Instrument Configuration Manager", orgUnitGuid) }
					};
					AuditTrailFormManager.OpenAuditTrailForm(tabName, context, ParentForm);
				}
			}
		}

		private void ShowDiscoveryAuditTrail()
		{
			var tabName = Resources.ReportTitleDomainResources;
			var form = null != tabName ? AuditTrailFormManager.FindAuditTrailForm(tabName) : null;
			if (form != null)
			{
				form.BringToFront();
			}
			else
			{
				// Unlike the per-host views, this one is unfiltered and has one Discovery Manager
				// slot for each org unit the user may see.
				var context = new AuditTrailViewContext(AuditTrailViewContext.ViewerContextType.Discovery)
				              {
					              Name = tabName,
					              Slots =
									  LogonData.OrgUnits
									  .Where(IsVisibleOrgUnit)
									  .Select(item => new AdminAuditTrailSlot("Discovery Manager", item.Id))
									  .ToArray()
				              };
				form = AuditTrailFormManager.OpenAuditTrailForm(tabName, context, ParentForm);

				// Link to Admin Audit Trail help topic.
				form.HelpRequested += delegate(object sender, HelpEventArgs args)
				                      {
					                      HelpManager hm = new HelpManager();
										  hm.DisplayTopicId(this, HelpTopicId.AdministratorAndSecurity_View_the_Admin_Audit_Trail);
										  return;
				                      };
			}
		}

		private bool IsVisibleOrgUnit(OrgUnit orgUnit)
		{
			// Holders of ModifyGlobalSecuritySettings for the unit see it. Otherwise, in user mode
			// a logged-on user sees only their own unit and the Guid.Empty unit.
			return LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", orgUnit.Id)
				   || (LogonData.IsUserModeEnabled && LogonData.IsLoggedOn
						// Normal user can see their own Org Unit
				       && (orgUnit.Id == LogonData.LoggedOnUser.OrgUnit || orgUnit.Id == Guid.Empty));
		}


		/// <summary>
		/// Each published service gets its own AddRecords call in the Station slot of its org unit.
		/// The "Computer" custom field is set so the station audit view's filter can find the
		/// record.
		/// </summary>
		private void AuditMaintenanceSettingModified(List<ServiceInfo> publishedServices)
		{
			foreach (var service in publishedServices)
			{
				var orgUnit = LogonData.TryGetOrgUnitId(service.OrgUnit) ?? Guid.Empty;
				var records = new[] { service }.Select(item =>
				{
					var record = new AdminAuditTrailRecord(initialize: true)
					{
						Operation = "MaintenanceChange",
						AffectedObject = item.Name
					};
					// Produces "<resource text> (NAME)" with the service name upper-cased.
					record.AdditionalInformation = string.Format("{0} ({1})"
						, Resources.MaintenanceSettingModified
						, item.Name.ToUpper());
					record.SetOrRemoveCustomField("Computer", item.Name);
					return record;
				}).ToList();

				var auditTrailSlot = new AdminAuditTrailSlot("Station", orgUnit);
				AdminAuditTrail.AddRecords(auditTrailSlot, records, null, true, true);
			}
		}


		/// <summary>
		/// The exception is not inspected. The error box appears only on the transition to Offline,
		/// so repeated failures show one message, and later removals are blocked by the Offline
		/// check.
		/// </summary>
		private void SynchronousPublishFailHandler(Exception exception)
		{
			if (!this.Offline)
			{
				this.Offline = true;
				MessageBox.Show(Resources.UpdateFailedMessage, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private static List<T> SelectedItems<T>(GridGroupingControl grid)
		{
			// Maps each selected grid record to its source list entry. Positions outside the
			// source list are skipped, and OfType drops entries not of type T.
			var items = grid.Table.SelectedRecords.Cast<SelectedRecord>()
				.Select(item => item.GetSourcePosition())
				.Where(index => index >= 0 && index < grid.Table.SourceList.Count)
				.Select(index => grid.Table.SourceList[index])
				.OfType<T>();

			return new List<T>(items);
		}

		private static List<ServiceInfoData> SelectedServices(GridGroupingControl grid)
		{
			return SelectedItems<ServiceInfoData>(grid);
		}

		private static List<ComputerData> SelectedComputers(GridGroupingControl grid)
		{
			return SelectedItems<ComputerData>(grid);
		}

		private static List<PrintData> SelectedPrinters(GridGroupingControl grid)
		{
			return SelectedItems<PrintData>(grid);
		}

		private bool RemoveAllowed(ServiceType type, IEnumerable<ServiceInfoData> services)
		{
			// This global privilege allows removal of any type, because the selection may span org
			// units.
			if (LogonData.LogonUserData.HasPrivilege("ModifyGlobalSecuritySettings"))
			{
				return true; // Selected items may be in a different OrgUnit
			}

			switch (type) {
				case ServiceType.InstrumentServer:
				case ServiceType.Instrument:
					return LogonData.LogonUserData.HasPrivilege("ModifyInstrumentConfiguration");
				case ServiceType.DataVault:
				case ServiceType.DataServer:
					return LogonData.LogonUserData.HasPrivilege("MountDismountDataVault");
				case ServiceType.Workstation:
					return LogonData.LogonUserData.HasPrivilege("ManageMaintenanceWindow");
				case ServiceType.Client:
					return LogonData.LogonUserData.HasPrivilege("DeletePanel");
				// Removing from the 'All' grid needs all four per-type privileges together.
				case ServiceType.All:
					return LogonData.LogonUserData.HasPrivilege("MountDismountDataVault")
						&& LogonData.LogonUserData.HasPrivilege("ModifyInstrumentConfiguration")
						&& LogonData.LogonUserData.HasPrivilege("DeletePanel")
						&& LogonData.LogonUserData.HasPrivilege("ManageMaintenanceWindow");
				// Types not listed, such as PrintServer, are refused unless the global privilege
				// above is held.
				default:
					return false;
			}
		}

		// Remove the specified services
		private void RemoveServices(ServiceType type, IEnumerable<ServiceInfoData> services)
		{
			// Refusal for lack of privilege returns silently, while the offline case shows a
			// message.
			if (Offline) {
				MessageBox.Show(Resources.CannotEditWhileOffline, Resources.Offline, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (!RemoveAllowed(type, services))
			{
				return;
			}
			
			var grid = GridInfo(type);

			if (grid != null)
			{
				// Removes the services from their own grid, then any dependents whose server
				// matches a removed service. Instruments follow controllers, data vaults follow
				// data servers, and printers follow print servers.
				grid.Remove(services);

				if (type == ServiceType.InstrumentServer)
				{
					var instrumentGrid = GridInfo(ServiceType.Instrument);
					if (instrumentGrid != null)
					{
						var matcher = new ServerMatcher(services);
						instrumentGrid.Remove(instrumentGrid.ServiceList.Where(matcher.Match));
					}
				}
				
				if (type == ServiceType.DataServer) {
					var dataVaultGrid = GridInfo(ServiceType.DataVault);
					if (dataVaultGrid != null)
					{
						var matcher = new ServerMatcher(services);
						dataVaultGrid.Remove(dataVaultGrid.ServiceList.Where(matcher.Match));
					}
				}

				if (type == ServiceType.PrintServer)
				{
					var printerGrid = GridInfo(ServiceType.Printer);
					if (printerGrid != null)
					{
						var matcher = new ServerMatcher(services);
						printerGrid.Remove(printerGrid.ServiceList.Where(matcher.Match));
					}
				}
			}

			// The 'All' grid is updated even when the type has no grid of its own.
			var allGrid = GridInfo(ServiceType.All);
			if (allGrid != null)
			{
				allGrid.Remove(services);

				// Remove from 'All' grid instruments in a removed instrument controller
				if (type == ServiceType.InstrumentServer)
				{
					var matcher = new ServerMatcher(services);
					// In the 'All' grid, dependents are recognized by their ResourceType text, so
					// only rows of the dependent kind are matched against the removed servers.
					allGrid.Remove(allGrid.ServiceList.OfType<ServiceInfoAllData>().Where(item => item.ResourceType == Resources.ServiceDetailInstrument && matcher.Match(item)));
				}
				
				// Remove from 'All' grid data vaults in a removed data server
				if (type == ServiceType.DataServer) {
					var matcher = new ServerMatcher(services);
					allGrid.Remove(allGrid.ServiceList.OfType<ServiceInfoAllData>().Where(item => item.ResourceType == Resources.ServiceDetailDataVault && matcher.Match(item)));
				}

				if (type == ServiceType.PrintServer)
				{
					var matcher = new ServerMatcher(services);
					allGrid.Remove(allGrid.ServiceList.OfType<ServiceInfoAllData>().Where(item => item.ResourceType == Resources.ServiceDetailPrinter && matcher.Match(item)));
				}
			}
		}

		private bool TryGetDataVault(string host, string name, out Mivotor.Chromeleon.Data.IDataSource dataSource)
		{
			using (new WaitCursor()) {
				// Builds a URI with the "chrom" scheme, the host as authority and the vault name
				// as path. The wait cursor lasts only for the cache lookup.
				var uriBuilder = new UriBuilder("chrom", host) {
					Path = name
				};

				return Mivotor.Chromeleon.Data.ItemCache.TryGetItem<Mivotor.Chromeleon.Data.IDataSource>(uriBuilder.Uri, out dataSource);
			}
		}

		private bool TryGetDataVault(ServiceInfoData service, out Mivotor.Chromeleon.Data.IDataSource dataSource)
		{
			// The output is cleared first so it is null whenever the service is neither a
			// DataVaultData nor a ServiceInfoAllData.
			dataSource = null;

			var dataVault = service as DataVaultData;
			if (dataVault != null)
			{
				// A DataVaultData supplies its Server as the host, while an 'All' grid row
				// supplies its Host.
				return TryGetDataVault(dataVault.Server, dataVault.Name, out dataSource);
			}

			var info = service as ServiceInfoAllData;
			return info != null && TryGetDataVault(info.Host, info.Name, out dataSource);
		}

		// Show Properties for the selected Data Vault
		private void ShowVaultProperties()
		{
			var serviceInfo = SingleSelectedDataVault;
			if (null != serviceInfo)
			{
				ShowVaultProperties(serviceInfo);
			}
		}

		// Show Properties for the specified Data Vault
		private void ShowVaultProperties(ServiceInfoData serviceInfo)
		{
			try {
				Mivotor.Chromeleon.Data.IDataSource dataSource;
				// A lookup failure, a missing privilege and any thrown exception all lead to the
				// same error message.
				if (TryGetDataVault(serviceInfo, out dataSource) && HasDataVaultPrivilege(dataSource, serviceInfo.OrgUnit)) {
					ShowVaultProperties(dataSource);
				} else {
					MessageBox.Show(this, Resources.CannotShowVaultProperties, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			} catch (Exception) {
				// Generate a more meaningful error message
				MessageBox.Show(this, Resources.CannotShowVaultProperties, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		// Show Properties for the specified Data Vault type IDataItem
		private void ShowVaultProperties(Mivotor.Chromeleon.Data.IDataItem dataVault)
		{
			if (dataVault != null)
			{
				// The vault is reloaded before its properties are shown. The display runs through
				// MethodWrapper with GeneralExceptionHandler as the handler.
				dataVault.Reload();
				MethodWrapper.Invoke<Mivotor.Chromeleon.Data.IDataItem>(DoShowProperties, dataVault, GeneralExceptionHandler);
			}
		}
	}
}
