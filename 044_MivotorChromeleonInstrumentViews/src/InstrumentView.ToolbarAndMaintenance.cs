/*
 * Rebuilds the instrument view's toolbar from the ToolbarVisibility flags and the connected
 * instrument, and reports maintenance-window state for the instrument's workstation host.
 * UpdateToolbarVisibility sets which buttons show, then refills the Consumables and
 * Troubleshooting drop-downs from the panel sets that PanelStorage.CanBeShown accepts. The two
 * maintenance methods both look up the workstation's service data through DiscoveryAccess and read
 * its state with MaintenanceWindowService. The status handler keeps at most one maintenance notice
 * on the local message bar, tracked by the stored message id and last text. The other method shows
 * a blocking message box and tells the caller whether to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.Linq;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Chromeleon.Common.Symbols;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common;
using log4net;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView : UserControl
    {
        /// <summary>
        /// Each button is shown only when every bit of its option is set in ToolbarVisibility,
        /// tested as (flags &amp; option) == option. The drop-downs are emptied and rebuilt on
        /// every call, so repeated calls do not pile up items.
        /// </summary>
        private void UpdateToolbarVisibility()
        {
            // With None the whole strip is hidden and the method returns at once, so no button
            // state or drop-down below is touched.
            if (InstrumentView.ToolbarVisibilityOptions.None == this.ToolbarVisibility)
            {
                this.m_ToolStripInstrumentView.Visible = false;
                return;
            }
            else
            {
                this.m_ToolStripInstrumentView.Visible = true;
                // The strip is only ever enabled here, never disabled: it turns on when the
                // instrument reports Ready or the connection manager says its requirements are
                // met. Otherwise Enabled keeps whatever value it had before.
                if (this.Instrument != null && (this.Instrument.Connection == Mivotor.Chromeleon.Instruments.Client.Progress.Ready || (this.m_ConnectionManager != null && this.m_ConnectionManager.RequirementsMet)))
                {
                    this.m_ToolStripInstrumentView.Enabled = true;
                }
            }
            this.m_ButtonEworkflow.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.LauncheWorkflow) == InstrumentView.ToolbarVisibilityOptions.LauncheWorkflow);
            // The single smart-startup button stands for four options and shows if any one of
            // StartupUseMethod, StartupUseQueue, SmartShutdown or SmartStandby is set.
            this.m_ButtonSmartStartup.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.StartupUseMethod) == InstrumentView.ToolbarVisibilityOptions.StartupUseMethod || (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.StartupUseQueue) == InstrumentView.ToolbarVisibilityOptions.StartupUseQueue || (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.SmartShutdown) == InstrumentView.ToolbarVisibilityOptions.SmartShutdown || (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.SmartStandby) == InstrumentView.ToolbarVisibilityOptions.SmartStandby);
            if (this.Instrument != null)
            {
                // Take and release depend on opposite values of Controlled, so at most one of the
                // two can show at a time. Each still also needs its own option flag.
                this.m_ButtonTakeOverControl.Visible = (!this.Instrument.Controlled && (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.TakeControl) == InstrumentView.ToolbarVisibilityOptions.TakeControl);
                this.m_ButtonReleaseControl.Visible = (this.Instrument.Controlled && (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.ReleaseControl) == InstrumentView.ToolbarVisibilityOptions.ReleaseControl);
                // Enabling follows the instrument feature, while visibility is set separately near
                // the end from the Consumables option, so the button can show but be greyed out.
                this.m_ButtonConsumables.Enabled = this.Instrument.SupportsFeature(Mivotor.Chromeleon.Instruments.Client.InstrumentFeature.VirtualPanelsFeature);
                // Without a symbol table the drop-downs and the Troubleshooting button's Enabled
                // state are left as they were.
                if (this.Instrument.SymbolTable != null && this.Instrument.SymbolTable.XmlSymbolTable != null)
                {
                    if (this.m_ButtonConsumables.Enabled)
                    {
                        // The check item always comes back first after the clear. Installation
                        // items follow it only if at least one of them can be shown.
                        this.m_ButtonConsumables.DropDownItems.Clear();
                        this.m_ButtonConsumables.DropDownItems.Add(this.m_MenuItemCheck);
                        if (this.InstallationPanelSet != null)
                        {
                            System.Collections.Generic.IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem> source = 
                                from item in this.InstallationPanelSet.PanelItems
                                where Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.PanelStorage.CanBeShown(item)
                                select item;
                            if (source.Any<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem>())
                            {
                                this.m_ButtonConsumables.DropDownItems.Add(this.m_SeparatorConsumables);
                                // The installation manager is given the toolbar and the drop-down
                                // button before it builds the menu items from the filtered panel
                                // items.
                                MenuItemCreator creator = new MenuItemCreator(null, true, new EventHandler(this.OnInstallationView));
                                this.m_InstallationManager.Owner = this.m_ToolStripInstrumentView;
                                this.m_InstallationManager.DropDownButton = this.m_ButtonConsumables;
                                this.m_ButtonConsumables.DropDownItems.AddRange(this.m_InstallationManager.CreateMenuItems(source, creator));
                            }
                        }
                    }
                    // The Troubleshooting drop-down is filled in a fixed order: device
                    // troubleshooting sets, then troubleshooting items, then a separator, then
                    // device diagnostics sets, then diagnostics items.
                    this.m_ButtonTroubleshooting.DropDownItems.Clear();
                    if (this.DeviceTroubleshootingPanelSets != null)
                    {
                        System.Collections.Generic.IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelSet> source2 = 
                            from set in this.DeviceTroubleshootingPanelSets
                            where Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.PanelStorage.CanBeShown(set)
                            select set;
                        if (source2.Any<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelSet>())
                        {
                            // Each visible device set becomes one menu item with the
                            // troubleshooting icon. The diagnostics group further down reuses the
                            // same click handler and changes only the icon.
                            MenuItemCreator creator2 = new MenuItemCreator(Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16, true, new EventHandler(this.OnDeviceTroubleshootingView));
                            this.m_ButtonTroubleshooting.DropDownItems.AddRange((
                                from item in source2
                                select creator2.Create(item, null)).ToArray<ToolStripMenuItem>());
                        }
                    }
                    if (this.TroubleshootingPanelSet != null)
                    {
                        System.Collections.Generic.IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem> source3 = 
                            from item in this.TroubleshootingPanelSet.PanelItems
                            where Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.PanelStorage.CanBeShown(item)
                            select item;
                        if (source3.Any<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem>())
                        {
                            MenuItemCreator creator3 = new MenuItemCreator(null, true, new EventHandler(this.OnTroubleshootingView));
                            this.m_TroubleshootingManager.Owner = this.m_ToolStripInstrumentView;
                            this.m_TroubleshootingManager.DropDownButton = this.m_ButtonTroubleshooting;
                            this.m_ButtonTroubleshooting.DropDownItems.AddRange(this.m_TroubleshootingManager.CreateMenuItems(source3, creator3));
                        }
                    }
                    // Records whether the separator has already gone in with the device
                    // diagnostics sets, so the diagnostics items don't add it a second time. For
                    // example, if only diagnostics items can be shown, the separator is added
                    // once, and it heads the list.
                    bool flag = false;
                    if (this.DeviceDiagnosticsPanelSets != null)
                    {
                        System.Collections.Generic.IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelSet> source4 = 
                            from set in this.DeviceDiagnosticsPanelSets
                            where Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.PanelStorage.CanBeShown(set)
                            select set;
                        if (source4.Any<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelSet>())
                        {
                            flag = true;
                            this.m_ButtonTroubleshooting.DropDownItems.Add(this.m_SeparatorTroubleshooting);
                            MenuItemCreator creator4 = new MenuItemCreator(Mivotor.Chromeleon.InstrumentViews.Properties.Resources.DiagnosticsCheck_16x16, true, new EventHandler(this.OnDeviceTroubleshootingView));
                            this.m_ButtonTroubleshooting.DropDownItems.AddRange((
                                from item in source4
                                select creator4.Create(item, null)).ToArray<ToolStripMenuItem>());
                        }
                    }
                    if (this.DiagnosticsPanelSet != null)
                    {
                        System.Collections.Generic.IEnumerable<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem> source5 = 
                            from item in this.DiagnosticsPanelSet.PanelItems
                            where Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.PanelStorage.CanBeShown(item)
                            select item;
                        if (source5.Any<Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement.IPanelItem>())
                        {
                            if (!flag)
                            {
                                this.m_ButtonTroubleshooting.DropDownItems.Add(this.m_SeparatorTroubleshooting);
                            }
                            MenuItemCreator creator5 = new MenuItemCreator(null, true, new EventHandler(this.OnDiagnosticsView));
                            this.m_DiagnosticsManager.Owner = this.m_ToolStripInstrumentView;
                            this.m_DiagnosticsManager.DropDownButton = this.m_ButtonTroubleshooting;
                            this.m_ButtonTroubleshooting.DropDownItems.AddRange(this.m_DiagnosticsManager.CreateMenuItems(source5, creator5));
                        }
                    }
                    // The button is enabled only if at least one entry went in, and a separator
                    // counts as an entry.
                    this.m_ButtonTroubleshooting.Enabled = (this.m_ButtonTroubleshooting.DropDownItems.Count > 0);
                }
            }
            this.m_ButtonMonitorBaseline.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.MonitorBaseline) == InstrumentView.ToolbarVisibilityOptions.MonitorBaseline || (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.MonitorBaselinePreferences) == InstrumentView.ToolbarVisibilityOptions.MonitorBaselinePreferences);
            this.m_ButtonCommand.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.Command) == InstrumentView.ToolbarVisibilityOptions.Command);
            this.m_ButtonNewWindow.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.Detach) == InstrumentView.ToolbarVisibilityOptions.Detach);
            this.m_DropDownButtonPanelSets.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.PanelSet) == InstrumentView.ToolbarVisibilityOptions.PanelSet);
            this.m_ButtonConsumables.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.Consumables) == InstrumentView.ToolbarVisibilityOptions.Consumables);
            // Separators use a group mask instead: they show if any one bit of the group is set,
            // not all of them.
            this.toolStripSeparator1.Visible = (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.CommandGroup) != InstrumentView.ToolbarVisibilityOptions.None;
            this.toolStripSeparator2.Visible = (this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.PanelSetGroup) != InstrumentView.ToolbarVisibilityOptions.None;
            this.m_ButtonTroubleshooting.Visible = ((this.ToolbarVisibility & InstrumentView.ToolbarVisibilityOptions.Troubleshooting) == InstrumentView.ToolbarVisibilityOptions.Troubleshooting);
        }

        /// <summary>
        /// Does nothing unless the view is detached and has an instrument, so a notice already
        /// showing stays up while either condition fails.
        /// </summary>
        private void OnMaintenanceWindowStatusChanged(object sender, EventArgs e)
        {
            if (!this.IsDetached || this.m_Instrument == null)
            {
                return;
            }
            // The maintenance state is read for the workstation that hosts the instrument's
            // application, found from the host part of its URI.
            string host = this.m_Instrument.ApplicationUri.Host;
            XElement serviceData = DiscoveryExtensions.GetServiceData(Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance, Mivotor.Chromeleon.Discovery.Interfaces.ServiceType.Workstation, host);
            if (serviceData != null)
            {
                MaintenanceState state = MaintenanceWindowService.GetState(serviceData);
                if (state != MaintenanceState.None)
                {
                    string notification = MaintenanceWindowService.GetNotification(serviceData, host);
                    MessageImportance documentDocumentState = MessageImportance.Information;
                    // A state that blocks instrument connections is raised to Hazardous. Every
                    // other state that is not None shows as Information.
                    if (state == MaintenanceState.UnderMaintenance)
                    {
                        documentDocumentState = MessageImportance.Hazardous;
                    }
                    // Only the notice text is compared, so the bar is refreshed only when the text
                    // changes. When the importance changes but the text stays the same, the
                    // existing message is left as it is.
                    if (this.m_MessageMaintenanceWindowLastText != notification)
                    {
                        // Before the new message is added, the old one is removed, so at most one
                        // maintenance notice stays on the bar. The returned id and the text are
                        // stored for the next comparison.
                        if (this.m_MultiMessageBarLocalController.ContainsMessage(this.m_MessageMaintenanceWindowId))
                        {
                            this.m_MultiMessageBarLocalController.ClearMessage(this.m_MessageMaintenanceWindowId);
                        }
                        this.m_MessageMaintenanceWindowId = this.m_MultiMessageBarLocalController.AddMessage(notification, documentDocumentState);
                        this.m_MessageMaintenanceWindowLastText = notification;
                    }
                }
                else
                {
                    // None is treated the same as having no service data, so the cleanup below
                    // removes any notice still showing.
                    serviceData = null;
                }
            }
            if (serviceData == null)
            {
                // The message is cleared only if an id was stored and the controller still holds
                // it. The id is then reset to Guid.Empty.
                if (this.m_MessageMaintenanceWindowId != System.Guid.Empty && this.m_MultiMessageBarLocalController.ContainsMessage(this.m_MessageMaintenanceWindowId))
                {
                    this.m_MultiMessageBarLocalController.ClearMessage(this.m_MessageMaintenanceWindowId);
                    this.m_MessageMaintenanceWindowId = System.Guid.Empty;
                }
                // The last text is emptied even when no message was cleared, so a later notice
                // with the same text as an earlier one gets added again.
                this.m_MessageMaintenanceWindowLastText = string.Empty;
            }
        }

        /// <summary>
        /// Gives "A" followed by the 32 hex digits of the GUID in "N" format, with no hyphens, 33
        /// characters in all. The leading letter means the name never starts with a digit, which
        /// XML element names don't allow. The same input name always gives the same output.
        /// </summary>
        private static string SafeSerializationName(string name)
        {
            return "A" + name.ToGuid().ToString("N");
        }

        /// <summary>
        /// Returns true after showing the notice, so a caller can stop what it is doing. Only
        /// UnderMaintenance blocks; every other state, or having no service data, returns false and
        /// shows nothing.
        /// </summary>
        private bool ShowErrorIfUnderMaintenance()
        {
            // When there is no instrument, the check is made against this machine, using its
            // network-appropriate local host name.
            string name = (this.m_Instrument != null) ? this.m_Instrument.ApplicationUri.Host : UriHelper.NetworkAppropriateLocalHostName;
            XElement serviceData = DiscoveryExtensions.GetServiceData(Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance, Mivotor.Chromeleon.Discovery.Interfaces.ServiceType.Workstation, name);
            if (serviceData != null && MaintenanceWindowService.GetState(serviceData) == MaintenanceState.UnderMaintenance)
            {
                // The box is modal, uses the entry assembly's name as its caption and shows the
                // Hand icon. The method returns only after the user closes it.
                MessageBox.Show(MaintenanceWindowService.GetNotification(serviceData, name), Assembly.GetEntryAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return true;
            }
            return false;
        }
    }
}
