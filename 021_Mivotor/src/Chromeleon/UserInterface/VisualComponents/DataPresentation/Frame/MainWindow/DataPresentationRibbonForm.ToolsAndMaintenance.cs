/*
 * Adds tools, print, refresh, convert and maintenance-window behavior to the main data
 * presentation ribbon form. When the Tools drop-down opens, each item's enabled state is set again
 * from its attached menu command. Activation points the shared multi-transaction context at the
 * global data manager's context. Refresh finds the data item whose open frame is this form and
 * asks the console proxy to reload it. Maintenance monitoring reads workstation service data for
 * the current sequence's instrument and tracks one message-bar entry through the stored message id
 * and last text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.CommonControls.MaintenanceWindow;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Syncfusion.Windows.Forms.Tools;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#pragma warning disable TS001, TS002
    internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
	#pragma warning restore TS001, TS002
	{
		private void OnUserProfilesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of the service-mode property rebuilds the service-mode features of the
			// application menu; other profile changes are ignored.
			if (String.Equals(e.PropertyName, Chromeleon.Common.UserProfiles.UserProfiles.PropertyServiceMode))
			{
				InitializeApplicationMenuServiceModeFeatures();
			}
		}

		#region Tools Ribbon

		private void OnDropDownButtonToolsOpening(object sender, EventArgs e)
		{
			// Once while being in Edit mode, tsItems like Overlay and LogBook are still enabled. So to avoid that
			// do a calculation based on the menu commands
			foreach (object item in officeDropDownButtonTools.DropDownItems)
			{
				// Items that are not office buttons, or that carry no menu command in their tag,
				// keep whatever state they already have.
				OfficeButton toolStripItem = item as OfficeButton;
				if (toolStripItem != null)
				{
					IMenuCommandInfo commandNode = toolStripItem.Tag as IMenuCommandInfo;
					if (commandNode != null)
					{
						string text;
						toolStripItem.Enabled = commandNode.IsEnabled(out text);
						// Enabled items show the command description, while disabled ones show the
						// reason text returned by IsEnabled.
						toolStripItem.ToolTipText = toolStripItem.Enabled ? commandNode.Description : text;
					}
				}
			}
		}

		#endregion

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			var ddm = Environment.DataItems as GlobalDataPresentationDataItemsManager;
			// Only when the environment's data items are the global manager and it holds a
			// transaction context; otherwise nothing beyond the base handling happens.
			if (ddm != null && ddm.TransactionContext != null)
			{
				var multiContext = ItemCache.TransactionContext as MultiTransactionContext;
				if (multiContext != null)
				{
					// Set subContext to preferred one for save
					multiContext.PreferredSubTransactionContext = ddm.TransactionContext;
				}
			}
		}

		#region Print

		bool CheckPrinter()
		{
			string message;
			if (!PrintEngineUtilities.IsAnyPrinterInstalled(out message))
			{
				// The active category name is the caption. Returning false tells the caller that
				// no printer is installed and printing should not go on.
				MessageBox.Show(this, message, Environment.ActiveCategory.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		#endregion

		#region Refresh

		// Refresh only that item that has focus
		private bool RefreshCurrentDataItem()
		{
			bool returnValue = false;

			var activeDataItem = GetAssociatedDataItem();

			// An item with no parent is not refreshed and the method returns false.
			if (activeDataItem != null && activeDataItem.Parent != null)
			{
				IConsoleProxy consoleProxy = ServiceLocator.GetService<IConsoleProxy>();
				consoleProxy.BeginRefresh(activeDataItem.Url, true);

				var sequence = activeDataItem as ISequence;
				if (sequence != null)
				{
					// For sequences, the running injection is also reloaded after the refresh has
					// begun.
					RunningInjectionReloader.ReloadRunningInjection(sequence);
				}

				returnValue = true;
			}

			return returnValue;
		}

		private IDataItem GetAssociatedDataItem()
		{
			// Frames are matched by reference to this form; null is returned when this form is not
			// among the open frames.
			var info = FrameManager.OpenFrames.FirstOrDefault(f => f.Frame == this);
			if (info == null) return null;
			return info.DataItem;
		}

		#endregion Refresh

		#region Convert

		private void toolStripButtonConvert_Click(object sender, EventArgs e)
		{
			ConvertSequenceHelper();
		}

		private void ConvertSequenceHelper()
		{
			var sequence = ContextHelper.CurrentSequence;
			// Only a sequence that is displaying imported results is switched. The notification
			// lets listeners update the sequence's read-only status.
			if (sequence != null && sequence.DisplayingImportedResults)
			{
				sequence.DisplayingImportedResults = false;
				Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SequenceReadOnlyStatusChanged));
			}
		}

		#endregion Convert

		#region Maintenance Window

		void StartMaintenanceWindowStatusMonitoring()
		{
			//Immediately react on status and then react on changes
			OnMaintenanceWindowStatusChanged(null, null);
			MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged += OnMaintenanceWindowStatusChanged;
		}

		void OnMaintenanceWindowStatusChanged(object sender, EventArgs e)
		{
			var sequence = ContextHelper.CurrentSequence;
			// With no current sequence or instrument URI, the handler returns without touching the
			// message bar, so any earlier message stays.
			if (sequence == null || sequence.InstrumentUri == null) return;
			string instrument = sequence.InstrumentUri.Host;

			XElement serviceDataList = DiscoveryAccess.Instance.GetServiceData(ServiceType.Workstation, instrument);
			if (serviceDataList != null)
			{

				MaintenanceState state = MaintenanceWindowService.GetState(serviceDataList);
				if (state != MaintenanceState.None)
				{
					string text = MaintenanceWindowService.GetNotification(serviceDataList, instrument);
					// UnderMaintenance is shown as an error, and any other state except None as a
					// warning.
					MessageImportance importance = (state == MaintenanceState.UnderMaintenance) ? MessageImportance.Error : MessageImportance.Warning;

					// Comparing against the last text stops the same message from being added
					// again on every change; a new text replaces the old entry.
					if (m_MessageMaintenanceWindowLastText != text)
					{
						//Check if another notification has replaced the already added ones
						if (m_MessageBarController.ContainsMessage(m_MessageMaintenanceWindowId))
						{
							m_MessageBarController.ClearMessage(m_MessageMaintenanceWindowId);
						}
						m_MessageMaintenanceWindowId = m_MessageBarController.AddMessage(text, importance);
						m_MessageMaintenanceWindowLastText = text;
					}
				}
				else serviceDataList = null;
			}
			// A None state was folded into this null case, so both clear the message.
			if (serviceDataList == null)
			{
				if (m_MessageMaintenanceWindowId != Guid.Empty)
				{
					if (m_MessageBarController.ContainsMessage(m_MessageMaintenanceWindowId))
					{
						m_MessageBarController.ClearMessage(m_MessageMaintenanceWindowId);
						// The id is reset only when the message was still present in the bar.
						m_MessageMaintenanceWindowId = Guid.Empty;
					}
				}
				// Clearing the last text means the next maintenance state always adds its message
				// again, even if its text is the same as before.
				m_MessageMaintenanceWindowLastText = String.Empty;
			}
		}
		#endregion
	}
}
