/*
 * Opens a tabbed properties dialog for a data item after an access check, picking the pages from
 * the item's runtime type. ShowItemProperties checks privileges, builds a PropertiesForm and hands
 * it to one Init method, which sets the title, the default help topic and the pages. Pages for
 * locking, folder access, signatures, notifications, downtime and statistics are added only where
 * the data source, user mode or the user's privileges allow. The dialog is shown modally, and an
 * OK that changed no property is returned as Ignore.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Help;
using log4net;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using System.Drawing;
using ContentType = Mivotor.Chromeleon.Data.Configuration.DataSourceType;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
	public static class DataItemHelper
	{
		/// <summary>
		/// Shows a property window / folder view for <c>item</c>. <paramref name="args"/> are optional arguments
		/// depending on content of <paramref name="item"/>, e.g. if item is an Injection Query the optional
		/// argument is a list of all plot channels defined in the Instrument Method.
		/// </summary>
		public static DialogResult ShowItemProperties(this IDataItem item, Control owner, params object[] args)
		{
			// The owner parents the no-access message box and the modal dialog.
			if (owner == null)
				throw new ArgumentNullException("owner");

			// Items without a data source give a null org unit, which is then passed as is to the
			// global privilege check.
			var orgUnit = item.DataSource == null ? null : item.DataSource.OrgUnit;

			// Either the global security privilege for the org unit or access to the item itself
			// is enough. Only when both fail is the user told, and Cancel is returned before any
			// dialog is built.
			if (!LogonData.HasPrivilegeForOrgUnit(Privileges.ModifyGlobalSecuritySettings, orgUnit)
				&& !AccessCheck.HasAccess(item))
			{
				MessageBox.Show(owner, Resources.NoAccessRights, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Access denied
				return DialogResult.Cancel;
			}

			// The type tests below run in order and the first match picks the page set, so a data
			// source never gets folder pages and every IFolder gets folder pages rather than
			// general ones.
			var dlg = new PropertiesForm(item);

			// Are we Data Vault properties?
			if (item is IDataSource)
			{
				InitDataVaultProperties(dlg);
			}
			else if (item is IFolder) // Do it this way, since RawDataFile is also IFolder!
			{
				InitFolderProperties(dlg);
			}
			else if (item is ISequence)
			{
				InitSequenceProperties(dlg);
			}
			else if (item is IInjectionQueryDataItem)
			{
				// The first optional argument is used as the channel list only if it is an
				// IEnumerable<string>; with no arguments or any other type, channels is null.
				var channels = (args.Length > 0 ? args[0] : null) as IEnumerable<string>;
				InitQueryProperties(dlg, channels);
			}
			else
			{
				InitGeneralProperties(dlg);
			}

            // None stays the result when the second check fails, so the OK-to-Ignore mapping below
            // does not apply and None is returned.
            var dlgResult = DialogResult.None;
            
            // Repeats the check made at the top of the method; when it passes, the dialog is shown
            // modally and closed afterwards.
            if (LogonData.HasPrivilegeForOrgUnit(Privileges.ModifyGlobalSecuritySettings, orgUnit) || AccessCheck.HasAccess(item))
            {
                dlgResult = dlg.ShowDialog(owner);
                dlg.Close();

            }
            else
            {
                  MessageBox.Show(Resources.ItemAccessDenied, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
			// This could happen in a multi user system, when the database features eventually new records in the mean time
			if (dlgResult == DialogResult.OK && !dlg.PropertyModified)
				return DialogResult.Ignore;

			// Cancel and other results, and OK after a real change, pass through unchanged.
			return dlgResult;
		}
        /// <summary>
        /// Used only by InitializePageAndCheckDowntime, to record why the unavailability page was
        /// left out.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataItemHelper));

		/// <summary>
		/// Adds the general query page, which gets the channel list even when it is null, and a
		/// locking page only if the query's data source supports locking.
		/// </summary>
		private static void InitQueryProperties(PropertiesForm dlg, IEnumerable<string> channels)
		{
			var query = dlg.DataItem as IInjectionQueryDataItem;
			dlg.Text = Resources.QueryPropertiesTitle;
			dlg.DefaultHelpTopic = HelpTopicId.Console_Data_Query_Properties;

			// Always appears
			var generalPage = new QueryProperties(query, channels);
			dlg.AddPage(generalPage, Resources.GeneralPageTitle, HelpTopicId.Console_Data_Query_Properties);

			if (LockingComponent.SupportsLocking(query.DataSource))
			{
				var lockingPage = new LockingControl(query);
				dlg.AddPage(lockingPage, Resources.LockingPageTitle, HelpTopicId.LockingProperties);
			}
		}

		/// <summary>
		/// Adds pages in this order: general, optional locking, optional signatures, notifications
		/// (always), and optional raw data statistics.
		/// </summary>
		private static void InitSequenceProperties(PropertiesForm dlg)
		{
			var sequence = dlg.DataItem as ISequence;
			dlg.Text = Resources.SequencePropertiesTitle;
			dlg.DefaultHelpTopic = HelpTopicId.Console_Data_Sequence_Properties;

			// Always appears
			var generalPage = new SequenceProperties(sequence);
			dlg.AddPage(generalPage, Resources.GeneralPageTitle, HelpTopicId.Console_Data_Sequence_Properties);

			if (LockingComponent.SupportsLocking(sequence.DataSource))
			{
				var lockingPage = new LockingControl(sequence);
				dlg.AddPage(lockingPage, Resources.LockingPageTitle, HelpTopicId.LockingProperties);
			}

            var fileFormatVersionInformation = new Version(7, 1, 0, 657);
            if (sequence.DataSource.PresentSchemaVersion >= fileFormatVersionInformation || sequence.DataSource.Type == ContentType.Chromeleon6Legacy)
            {
                if (LogonData.IsUserModeEnabled)
                {
                    var signaturePage = new SignatureProperties();
                    signaturePage.Sequence = sequence;
                    // ModifySignatureProperties is passed to AddPage along with this page only.
                    dlg.AddPage(signaturePage, Resources.SignaturePropertiesTitle, HelpTopicId.Console_Data_Sequence_Signature_Properties, ModifySignatureProperties);
                }
            }
            var notificationPage = new NotificationProperties(sequence);
            dlg.AddPage(notificationPage, Resources.NotificationPropertiesTitle, HelpTopicId.Console_Data_Sequence_Notification_Properties);

			// The statistics page appears only when DatabaseCapacity can report on this data
			// source.
			if (DatabaseCapacity.CanGetInfo(sequence.DataSource))
			{
				var rawDataStatistics = new RawDataStatistics(sequence);
				// Make transparent background
				rawDataStatistics.BackColor = Color.White;
				dlg.AddPage(rawDataStatistics, Resources.RawDataStatistics, HelpTopicId.Console_Data_DataVault_RawData_Statistics);
			}
		}

		/// <summary>
		/// Turns off docking, sets a fixed 20,20 position and a transparent background; it is
		/// handed to AddPage only for the signature page.
		/// </summary>
		private static void ModifySignatureProperties(Control control)
		{
			// Make transparent background
			control.BackColor = Color.Transparent;
			control.Location = new Point(20, 20);
			control.Dock = DockStyle.None;
		}

		private static void InitFolderProperties(PropertiesForm dlg)
		{
			var folder = dlg.DataItem as IFolder;
			dlg.Text = Resources.FolderPropertiesTitle;
			dlg.DefaultHelpTopic = HelpTopicId.Console_Data_Folder_Properties;

			// Without access to the folder, no general page is added, so the dialog may open with
			// only the access or statistics pages.
			if (AccessCheck.HasAccess(folder))
			{
				var generalPage = new FolderProperties(folder);
				dlg.AddPage(generalPage, Resources.GeneralPageTitle, HelpTopicId.Console_Data_Folder_Properties);
			}

			var dataSource = folder.DataSource;
			// The folder access page needs a Chromeleon 7 database in user mode, plus either the
			// folder security privilege on this folder or the global security privilege for its
			// org unit.
			if (dataSource.Type == ContentType.Chromeleon7Database && LogonData.IsUserModeEnabled)
			{
				if (AccessCheck.HasPrivilege(folder, Privileges.ModifyFolderSecuritySettings)
					|| LogonData.HasPrivilegeForOrgUnit(Privileges.ModifyGlobalSecuritySettings, folder.DataSource.OrgUnit))
				{
					var folderAccess = new FolderAccess(folder);
					dlg.AddPage(folderAccess, Resources.FolderAccessPageName, HelpTopicId.Console_Data_Access_Properties);
				}
			}

			if (DatabaseCapacity.CanGetInfo(folder.DataSource))
			{
				var rawDataStatistics = new RawDataStatistics(folder);
				// Make transparent background
				rawDataStatistics.BackColor = Color.White;
				dlg.AddPage(rawDataStatistics, Resources.RawDataStatistics, HelpTopicId.Console_Data_DataVault_RawData_Statistics);
			}
		}

		private static void InitDataVaultProperties(PropertiesForm dlg)
		{
			var dataVault = dlg.DataItem as IDataSource;
			dlg.Text = Resources.DataVaultPropertiesTitle;
			dlg.DefaultHelpTopic = HelpTopicId.Console_Data_DataVault_Properties;

			var generalPage = new DataVaultProperties(dataVault);
			dlg.AddPage(generalPage, Resources.GeneralPageTitle, HelpTopicId.Console_Data_DataVault_Properties);

			// Read once and reused. An active downtime hides the access page and both statistics
			// pages, but the unavailability check below still runs.
			var isActiveDowntime = DataVaultStatusManagerHelper.IsActiveDowntime(dataVault);
			if (dataVault.Type == ContentType.Chromeleon7Database && LogonData.IsUserModeEnabled && !isActiveDowntime)
			{
				if (AccessCheck.HasPrivilege(dataVault, Privileges.ModifyDataVaultSecuritySettings)
					|| LogonData.HasPrivilegeForOrgUnit(Privileges.ModifyGlobalSecuritySettings, dataVault.OrgUnit))
				{
					var folderAccess = new FolderAccess(generalPage.DataVault);
					dlg.AddPage(folderAccess, Resources.FolderAccessPageName, HelpTopicId.Console_Data_Access_Properties);
				}
			}

			// Runs whatever the downtime state, between the access page and the statistics pages,
			// which fixes where that page appears.
			InitializePageAndCheckDowntime(dlg, dataVault);

			if (!isActiveDowntime && DatabaseCapacity.CanGetInfo(dataVault))
			{
				// The database and raw data statistics pages are always added together, in this
				// order.
				var dataVaultDatabaseStatistics = new DataVaultDatabaseStatistics(dataVault)
				{
					// Make transparent background
					BackColor = Color.White,
				};
				dlg.AddPage(dataVaultDatabaseStatistics, Resources.DatabaseStatistics, HelpTopicId.Console_Data_DataVault_Database_Statistics);

				var dataVaultRawDataStatistics = new DataVaultRawDataStatistics(dataVault);
				dataVaultRawDataStatistics.BackColor = Color.White;
				dlg.AddPage(dataVaultRawDataStatistics, Resources.RawDataStatistics, HelpTopicId.Console_Data_DataVault_RawData_Statistics);
			}
		}

		/// <summary>
		/// Gets the data vault URL from the item, loads its downtime model and connects it. The
		/// unavailability page is added if the vault must be switched off, is not read-only, or has
		/// settings. Only a read-only vault with no switch-off and no settings skips the page, and
		/// that case is logged.
		/// </summary>
		private static void InitializePageAndCheckDowntime(PropertiesForm dialogForm, IDataItem dataSource)
		{
			if (dataSource == null)
				throw new ArgumentNullException("dataSource");

			var dv = dataSource.Url.GetDataVaultUrl();
			var model = DataVaultStatusManagerHelper.GetDowntimeInfo(dv);
			model.Connect(dv);
			if (model.MustBeSwitchedOff || !model.ReadOnly || model.SettingsFound)
			{
				var page = new DataVaultUnavailability(model);
				dialogForm.AddPage(page, Resources.DataVaultUnvailabilityPageName, HelpTopicId.Console_Data_DataVault_Unavailability);
			}
			else
			{
			    // The placeholders are numbered by argument position, so {3} is the data source
			    // URI that starts the message and {4} is the always-up reason.
			    s_Log.Debug(string.Format("{3} : Must be switched off [{0}] because of reason[{4}], Is read-only[{1}], No settings found[{2}]",
			                               model.MustBeSwitchedOff, model.ReadOnly, model.SettingsFound, model.DataSourceUri, model.MustBeAlwaysUpReason));
			}
		}


		/// <summary>
		/// Fallback for items that match none of the specific interfaces: a general page, plus a
		/// locking page when the data source supports locking.
		/// </summary>
		private static void InitGeneralProperties(PropertiesForm dlg)
		{
			var dataItem = dlg.DataItem;
			dlg.Text = Resources.GeneralPropertiesTitle;
			dlg.DefaultHelpTopic = HelpTopicId.Console_Data_General_Properties;

			var generalPage = new GeneralProperties();
			generalPage.DataItem = dataItem;
			dlg.AddPage(generalPage, Resources.GeneralPageTitle, HelpTopicId.Console_Data_General_Properties);

			if (LockingComponent.SupportsLocking(dataItem.DataSource))
			{
				var lockingPage = new LockingControl(dataItem);
				dlg.AddPage(lockingPage, Resources.LockingPageTitle, HelpTopicId.LockingProperties);
			}
		}
	}
}
