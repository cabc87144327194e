using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Utilities;
using ObjectPicker = Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView
    {
        /// <summary>
        /// Called by the TabControlAdv when the user selects one of the tabs.
        /// </summary>
        private void OnTabSelectedIndexChanged(object sender, EventArgs e)
        {
            // if the user wanted to see the "not found" panel and then chose another tab, hide "not found"
            if (m_LabelPanelNotFound.Visible)
            {
                // Hide the not-found label first so it does not stay over a tab that loads
                // correctly; it is shown again below only when this tab's panel cannot be built.
                m_LabelPanelNotFound.Visible = false;
            }

            // we do not "pre-populate" system tabs
            if (!IsSystemTabSelected && m_TabInstrumentView.SelectedTab != null)
            {
                Control controlPanel = null;

                // Is it the first time we've been here?
                IPanelItem panelItem = m_TabInstrumentView.SelectedTab.Tag as IPanelItem;
                // A tab page with no child controls has never been filled, so the control panel is
                // created lazily on first selection and reused afterwards; a tab whose Tag is not
                // an IPanelItem is left alone.
                if ((panelItem != null) && (m_TabInstrumentView.SelectedTab.Controls.Count == 0))
                {
                    // The load indicator stays up for the whole build and is hidden below whether
                    // or not a panel was returned.
                    ShowLoadProgress(m_TabInstrumentView.SelectedTab);

                    controlPanel = GetControlPanel(this, panelItem, ActivePanelSet);
                    if (controlPanel != null)
                    {
                        // control layout operations weren't working
                        m_TabInstrumentView.SelectedTab.SuspendLayout();
                        // Suspending both the tab page and the panel keeps the docking, scaling
                        // and macro changes below from each triggering its own layout pass; they
                        // are resumed in reverse order after the panel is added.
                        controlPanel.SuspendLayout();
                        
                        // scale control panel if optimization method requires (only for S1 monitor)
                        AutoscaleControlPanel(controlPanel);

            // The panel gets the first tab stop so keyboard focus enters it before anything else
            // on the page.
            controlPanel.TabIndex = 0;
                        controlPanel.TabStop = true;
            controlPanel.Dock = DockStyle.Fill;

                        var macroOverrides = CurrentPanelSet.MacroOverrides;
                        var onlineCustomPanel = controlPanel as ControlPanel;
                        // Macro overrides are looked up by panel item id and apply only to
                        // ControlPanel instances; other panel types keep their own macros.
                        if ((onlineCustomPanel != null) && (macroOverrides.ContainsKey(panelItem.Id)))
                        {
                            AssignMacrosForm.OverridePanelMacros(onlineCustomPanel, macroOverrides[panelItem.Id]);
                        }

                        // The panel is added to the tab before resuming layout so the Fill dock is
                        // computed against the tab page's real size.
                        m_TabInstrumentView.SelectedTab.Controls.Add(controlPanel);
                        controlPanel.ResumeLayout(false);
                        controlPanel.PerformLayout();

                        // control layout operations weren't working
                        m_TabInstrumentView.SelectedTab.ResumeLayout(false);
                        m_TabInstrumentView.SelectedTab.PerformLayout();
                    }

                    HideLoadProgress();

                    // we entered a panel that no longer exists
                    if (controlPanel == null)
                    {
                        // A null panel means the item no longer resolves in the active panel set,
                        // so the not-found label replaces the empty tab.
                        m_LabelPanelNotFound.Visible = true;
                    }
                }
            }
            else if ((m_TabInstrumentView.SelectedTab == m_TabPageEquilibration) && (EquilibrationPanelSet != null) && ((m_TableLayoutEquilibration.Controls.Count == 0) || m_PendingEquilibrationTabChanges))
            {
                // System tabs are filled when empty, or refilled when their item list changed
                // while another tab was selected.
                FillEquilibrationTab();
            }
            else if ((m_TabInstrumentView.SelectedTab == m_TabPageHome) && (HomePanelSet != null) && ((m_TableLayoutHomeTop.Controls.Count == 0) || m_PendingHomeTabChanges))
            {
                FillHomeTab();
            }
            else if ((m_TabInstrumentView.SelectedTab == m_TabPageStatus) && (StatusSet != null) && ((m_TableLayoutMini.Controls.Count == 0) || m_PendingStatusTabChanges))
            {
                FillStatusTab();
            }

            // Menu items depend on which tab is active, so they are refreshed on every selection,
            // including system tabs.
            UpdateTabSpecificMenuItems();

            // don't let focus slide to the tab header
            if (ContainsFocus)
            {
                // Selecting a tab can leave focus on the tab header strip; moving it back to the
                // tab control keeps keyboard navigation inside the view.
                m_TabInstrumentView.Focus();
            }
        }

        /// <summary>
        /// Uses this view as the host for the shared scaling routine.
        /// </summary>
        private void AutoscaleControlPanel(Control controlPanel)
        {
            AutoscaleControlPanel(this, controlPanel);
        }

        /// <summary>
        /// Does nothing unless AutoscaleRequired is set. Background images are stretched on the
        /// panel, its OnlineCustomPanel children and their tab pages so they follow the scaled
        /// size.
        /// </summary>
        internal static void AutoscaleControlPanel(Control host, Control controlPanel)
        {
            if (AutoscaleRequired)
            {
                // If the window is maximized, CPs will be scaled only the first time it's maximized, eg. if
                // we're already maximized and create a new tab, it won't be auto scaled (since DPI hasn't changed).
                // So we just explicitly scale it every time because this property is true.
                controlPanel.Controls.OfType<OnlineCustomPanel>().SafeForEach((subContainer) =>
                {
                    if (subContainer.BackgroundImageLayout != ImageLayout.Stretch)
                    {
                        subContainer.BackgroundImageLayout = ImageLayout.Stretch;
                    }
                });

                // AutoScale isn't getting triggered for popout windows, so we do it manually (since the popout
                // Form can change its DPI.
                bool needsScaling = false;
                // Only a ContainerControl has AutoScaleMode, so other panel types get background
                // stretching but no DPI scaling.
                var bee = controlPanel as ContainerControl;
                if (bee != null)
                {
                    if (bee.AutoScaleMode != AutoScaleMode.Dpi)
                    {
                        // A 96 DPI base with Dpi mode means the scale factor is current DPI / 96;
                        // at 144 DPI every size grows by 1.5.
                        bee.AutoScaleDimensions = new System.Drawing.SizeF(96.0f, 96.0f);
                        bee.AutoScaleMode = AutoScaleMode.Dpi;
                        // Scaling runs only when the mode was just switched, so a panel already in
                        // Dpi mode is not scaled a second time.
                        needsScaling = true;
                    }

                    if (bee.BackgroundImageLayout != ImageLayout.Stretch)
                    {
                        bee.BackgroundImageLayout = ImageLayout.Stretch;
                    }
                }

                // set background image layout for online custom tab pages
                controlPanel.Controls.OfType<OnlineCustomTabControl>().SafeForEach((tabControl) =>
                {
                    tabControl.Controls.OfType<OnlineCustomTabPage>().SafeForEach((tabPage) =>
                    {
                        if (tabPage.BackgroundImageLayout != ImageLayout.Stretch)
                        {
                            tabPage.BackgroundImageLayout = ImageLayout.Stretch;
                        }
                    });
                });

                if (bee != null)
                {
                    if (needsScaling)
                    {
                        // Scaling is applied after all background layouts are set so the whole
                        // panel is resized in one pass.
                        bee.PerformAutoScale();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the TabControlAdv when the user rearranges tabs in the "new style."
        /// </summary>
        private void OnTabsOrderChanged(object sender, EventArgs e)
        {
            // since the system tabs are fixed, we need to apply some rules about reordering when they exist
            if (m_SystemTabs.Any() && !IsSystemTabSelected)
            {
                // don't move a tab to the first position, because that's where system tabs live (if they're being used)
                if (m_TabInstrumentView.SelectedIndex < 1)
                {
                    // Index 0 is kept for system tabs, so a panel tab dragged there is moved back
                    // to index 1.
                    m_TabInstrumentView.TabPages.MoveTabPage(m_TabInstrumentView.SelectedIndex, 1);
                }
                // also don't move a tab to the right of the system tabs
                else if (m_TabInstrumentView.SelectedIndex > m_TabInstrumentView.TabPages.Count - SystemTabsCount)
                {
                    m_TabInstrumentView.TabPages.MoveTabPage(m_TabInstrumentView.SelectedIndex, m_TabInstrumentView.TabPages.Count - SystemTabsCount);
                }

                // The new tab order is stored in the current panel set after any correction, so
                // the corrected order is what gets saved.
                UpdateCurrentPanelSet();
                UpdateTabSpecificMenuItems();
            }
        }

        #region Instrument Menu Handlers

        /// <summary>
        /// Called by the File Menu to take control of the instrument.
        /// </summary>
        private void OnTakeControl(object sender, EventArgs e)
        {
            // Taking control is refused while the instrument is under maintenance. Releasing
            // control below has no such check.
            if (ShowErrorIfUnderMaintenance())
            {
                return;
            }

            if (Instrument != null)
            {
                InstrumentRequestWrapper.Invoke(() =>
                    {
                        Instrument.TakeControl();
                    }
                );
            }

        }

        /// <summary>
        /// Called by the File Menu to release control of the instrument.
        /// </summary>
        private void OnReleaseControl(object sender, EventArgs e)
        {
            if (Instrument != null)
            {
                InstrumentRequestWrapper.Invoke(() =>
                    {
                        Instrument.ReleaseControl();
                    }
                );
            }
        }

        #endregion

        /// <summary>
        /// Called to update the image that is shown while panels are loading.
        /// </summary>
        private void OnUpdateProgressFrameChanged(object sender, EventArgs e)
        {
            // Animation frame callbacks can arrive after the view or the progress control has been
            // disposed; drawing then would throw.
            if (!IsDisposed && !m_PanelLoadProgress.IsDisposed)
            {
                System.Drawing.ImageAnimator.UpdateFrames();
                using (var graphics = m_PanelLoadProgress.CreateGraphics())
                {
                    var r = System.Drawing.Rectangle.Round(graphics.VisibleClipBounds);
                    // Centers the current frame in the visible area, for example (200 - 32) / 2 =
                    // 84 for a 200-pixel wide area and a 32-pixel image.
                    graphics.DrawImage(m_UpdateProgressImage, ( r.Width - m_UpdateProgressImage.Width ) / 2, (r.Height - m_UpdateProgressImage.Height )/2);
                }
            }
        }

        /// <summary>
        /// Called by the toolbar's drop-down event to enable/disable context sensitive menu items
        /// </summary>
        private void OnSmartStartupDropDownOpening(object sender, EventArgs e)
        {
            // Each menu item is visible only when all bits of its flag are set in
            // ToolbarVisibility.
            m_MenuItemQueueSmartStartup.Visible = ((ToolbarVisibility & ToolbarVisibilityOptions.StartupUseQueue) == ToolbarVisibilityOptions.StartupUseQueue);
            m_MenuItemInstrumentMethodSmartStartup.Visible = ((ToolbarVisibility & ToolbarVisibilityOptions.StartupUseMethod) == ToolbarVisibilityOptions.StartupUseMethod);
            m_MenuItemSmartShutdown.Visible = ((ToolbarVisibility & ToolbarVisibilityOptions.SmartShutdown) == ToolbarVisibilityOptions.SmartShutdown);
            m_MenuItemSmartStandby.Visible = ((ToolbarVisibility & ToolbarVisibilityOptions.SmartStandby) == ToolbarVisibilityOptions.SmartStandby);
        }

        /// <summary>
        /// Called by the baseline toolbar's drop-down event to enable/disable context sensitive menu items
        /// </summary>
        private void OnBaselineDropDownOpening(object sender, EventArgs e)
        {
            m_MonitorBaselinePreferencesMenu.Visible = ((ToolbarVisibility & ToolbarVisibilityOptions.MonitorBaselinePreferences) == ToolbarVisibilityOptions.MonitorBaselinePreferences);
        }

        private void OnQueueSmartStartup(object sender, EventArgs e)
        {
            ExecuteSmartX(new InstrumentServerInterfaces.StartSmartXParameters(InstrumentServerInterfaces.SmartXOperation.QueueSequence, null));
        }

        private void OnInstrumentMethodSmartStartup(object sender, EventArgs e)
        {
            // Stays null if the dialog is cancelled or nothing is picked, and then no startup is
            // sent.
            Uri instrumentMethodUri = null;
            using (ObjectPicker.ObjectPickerDialog dialog = new ObjectPicker.ObjectPickerDialog())
            {
                // The picker opens at the console's selected item when there is one.
                dialog.InitialUrl = (ConsoleEnvironment != null && ConsoleEnvironment.SelectedDataItem != null) ?
                    ConsoleEnvironment.SelectedDataItem.Url : null;
                dialog.AddFilter(Chromeleon.Data.Common.ItemTypeId.InstrumentMethod);
                dialog.Title = Properties.Resources.OpenInstrumentMethodTitle;
                dialog.PickButtonText = Properties.Resources.OpenText;
                dialog.PickMode = ObjectPicker.PickMode.OpenItem;
                dialog.MultiSelect = false;
                // CheckObjectExists limits the result to an existing instrument method, and only
                // the first selected URL is used.
                dialog.CheckObjectExists = true;
                dialog.InstrumentUri = Instrument!=null?Instrument.ApplicationUri:null;

                if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedUrls.Count > 0)
                {
                    instrumentMethodUri = dialog.SelectedUrls[0];
                }
            }

            if (instrumentMethodUri != null)
            {
                ExecuteSmartX(new InstrumentServerInterfaces.StartSmartXParameters(InstrumentServerInterfaces.SmartXOperation.StartWithMethod, instrumentMethodUri));
            }
        }

        private void OnSmartShutdown(object sender, EventArgs e)
        {
            ExecuteSmartX(new InstrumentServerInterfaces.StartSmartXParameters(InstrumentServerInterfaces.SmartXOperation.Shutdown, null));
        }

        private void OnSmartStandby(object sender, EventArgs e)
        {
            ExecuteSmartX(new InstrumentServerInterfaces.StartSmartXParameters(InstrumentServerInterfaces.SmartXOperation.Standby, null));
        }

        private void OnStopInstrument(object sender, EventArgs e)
        {
            if (Instrument != null)
            {
                InstrumentRequestWrapper.Invoke(() =>
                    {
                        Instrument.Stop(StopOption.StopNow);
                    }
                );
            }
        }

        /// <summary>
        /// Called when item content in the home tab's list has been changed.
        /// syncronizes the home tab if needed
        /// </summary>
        private void OnHomePanelItemsChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // if list changed we have to regenerate the home tab panel set
            HomePanelSet = null;
            // The home panel set is cleared first so UpdateHomeTab builds it again from the
            // changed list.
            UpdateHomeTab();

            // if the home tab is currently selected then refresh the panel immediately
            // otherwise mark it as requiring a refresh when the home tab is next opened
            if (m_TabInstrumentView.SelectedTab == m_TabPageHome)
            {
                FillHomeTab();
            }
            else
            {
                m_PendingHomeTabChanges = true;
            }
        }

        /// <summary>
        /// Called when item content in the equilibration tab's list has been changed.
        /// syncronizes the equilibration tab if needed
        /// </summary>
        private void OnEquilibrationPanelItemsChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // if list changed we have to regenerate the equilibration tab panel set
            EquilibrationPanelSet = null;
            // The equilibration panel set is cleared first so UpdateEquilibrationTab builds it
            // again from the changed list.
            UpdateEquilibrationTab();

            // if the equilibration tab is currently selected then refresh the panel immediately
            // otherwise mark it as requiring a refresh when the equilibration tab is next opened
            if (m_TabInstrumentView.SelectedTab == m_TabPageEquilibration)
            {
                FillEquilibrationTab();
            }
            else
            {
                m_PendingEquilibrationTabChanges = true;
            }
        }

        /// <summary>
        /// Called when item content in the status tab's list has been changed.
        /// syncronizes the status tab if needed
        /// </summary>
        private void OnStatusPanelItemsChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // if list changed we have to regenerate the status tab panel set
            StatusSet = null;
            // The status panel set is cleared first so UpdateStatusTab builds it again from the
            // changed list.
            UpdateStatusTab();

            // if the status tab is currently selected then refresh the panel immediately
            // otherwise mark it as requiring a refresh when the status tab is next opened
            if (m_TabInstrumentView.SelectedTab == m_TabPageStatus)
            {
                FillStatusTab();
            }
            else
            {
                m_PendingStatusTabChanges = true;
            }
        }

        private void OnLaunchEworkflowOpening(object sender, EventArgs e)
        {
            UpdateEworkflowDropdownItems();
        }
        
        private void OnDropDownEworkflowItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (ShowErrorIfUnderMaintenance())
            {
                return;
            }
            try
            {
                // Menu items are matched by their display text against resources; the browse entry
                // opens the manager, the no-matches placeholder does nothing, and every other item
                // starts the wizard for the Uri stored in its Tag.
                if (e.ClickedItem.ToString() == Properties.Resources.eWorkflowBrowse)
                {
                    eWorkflowHelper.StartManager(this, Instrument);
                }
                else if (e.ClickedItem.ToString() != Properties.Resources.eWorkflowNoMatchesFound)
                {
                    eWorkflowHelper.StartWizard(this, e.ClickedItem.Tag as Uri, Instrument);
                }
            }
            catch (Exception ex)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void OnMonitorBaselinePreferencesDataChanged(object sender, EventArgs e)
        {
            UpdateMonitorBaseline();
        }
        
        private void OnMonitorBaselineHelperUpdateView(IInstrument instrument)
        {
            if (Instrument == instrument)
            {
                UpdateMonitorBaseline();
            }
        }
        
        private void OnMonitorBaselineHelperDataSaved(object sender, Mivotor.Common.Utilities.DataEventArgs<MonitorBaselineHelper.DataSavedEventArg> e)
        {
            MonitorBaselineHelper.DataSavedEventArg arg = e.Data;
            try
            {
                // A successful save removes the pending entry for that instrument; a failed save
                // keeps it, so a later Retry or Ignore can still find it.
                if (arg.Exception == null)
                {
                    MonitorBaselineHelper.InstrumentSavingDataListRemove(arg.Instrument);
                }
                else
                {
                    AddErrorMessage(arg.Instrument, arg.Exception, arg.CanRetry);
                }
                
                if (arg.Sequence != null)
                {
                    // A newly created sequence is not yet in its parent's listing, so the parent
                    // is reloaded; otherwise only the sequence is reloaded.
                    if (arg.IsNewSequence && arg.Sequence.Parent != null)
                    {
                        arg.Sequence.Parent.Reload();
                    }
                    else
                    {
                        arg.Sequence.Reload();
                    }
                }
            }
            catch (Exception exception)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(exception.GetMeaningfulDataException());
            }
            finally
            {
                // Make sure when we do reload that it only reloads our own sequences.
                if (arg.Instrument == Instrument)
                {
                    UpdateMonitorBaseline();
                }
            }
        }

        private void OnMultiMessageBarLocalControllerNotificationChanged(object sender, Mivotor.Common.Utilities.DataEventArgs<Mivotor.Common.Controls.NotificationItem> e)
        {
            Guid guid = e.Data.MessageId;

            var savingData = MonitorBaselineHelper.InstrumentSavingDataListGetItem(guid);
            // A default KeyValuePair, with a null key and value, means no pending save exists for
            // this message id.
            bool containKey = !savingData.Equals(default(KeyValuePair<IInstrument, MonitorBaselineHelper.InstrumentSavingData>));
            if(containKey)
            {
                // A message tied to a failed save shows that save's buttons, such as Retry or
                // Ignore; any other message gets OK only.
                m_MultiMessageBarLocalController.Buttons = savingData.Value.MessageButtons;
            }
            else
            {
                m_MultiMessageBarLocalController.Buttons = MessageBoxButtons.OK;
            }
        }
        
        private void OnMultiMessageBarLocalControllerLinkClicked(object sender, Mivotor.Common.Utilities.DataEventArgs<Mivotor.Common.Controls.NotificationLinkClickedEventArgs> e)
        {
            try
            {
                Guid guid = e.Data.MessageId;

                var savingData = MonitorBaselineHelper.InstrumentSavingDataListGetItem(guid);
                bool containKey = !savingData.Equals(default(KeyValuePair<IInstrument, MonitorBaselineHelper.InstrumentSavingData>));
                if(containKey)
                {
                    // The link saves the pending data under a new name through Save As.
                    MonitorBaselineHelper.SaveInjection(savingData, MonitorBaselinePreferences.StopSetting.SaveAs, true);
                }
                else
                {
                    m_MultiMessageBarLocalController.ClearMessage(guid);
                }
            }
            catch (Exception exception)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(exception.GetMeaningfulDataException());
            }
            finally
            {
                UpdateMonitorBaseline();
            }
        }
        
        private void OnMultiMessageBarLocalControllerButtonClicked(object sender, Mivotor.Common.Utilities.DataEventArgs<Mivotor.Common.Controls.UserResponseEventArgs> e)
        {
            try
            {
                Guid guid = e.Data.MessageId;
                // The message is cleared before the saved data is handled, so it goes away even if
                // the retry or removal throws.
                m_MultiMessageBarLocalController.ClearMessage(guid);

                var savingData = MonitorBaselineHelper.InstrumentSavingDataListGetItem(guid);
                bool containKey = !savingData.Equals(default(KeyValuePair<IInstrument, MonitorBaselineHelper.InstrumentSavingData>));
                if(containKey)
                {
                    if(e.Data.Response == DialogResult.Retry)
                    {
                        // Retry saves again with the stop option the failed attempt used.
                        MonitorBaselineHelper.SaveInjection(savingData, savingData.Value.StopOption, false);
                    }
                    else
                    {
                        // DialogResult.Ignore
                        MonitorBaselineHelper.InstrumentSavingDataListRemove(savingData.Key);
                    }
                }
            }
            catch (Exception exception)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(exception.GetMeaningfulDataException());
            }
            finally
            {
                UpdateMonitorBaseline();
            }
        }


        private void OnPanelItemsChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // rebuild the tabs only when the whole list has been reset.
            // The item itself will be updated by the Tag invalidation.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.Reset)
            {
                RebuildView();
            }
        }

        private void OnInstallationView(object sender, EventArgs e)
        {
            OverlayData data = sender as OverlayData;
            if (data != null)
            {
                // default captions to the display text of the overlay item in case there's no description
                string caption = (!string.IsNullOrWhiteSpace(data.ToolTipText)) ? data.ToolTipText : data.Text;
                OverlayViewInfo viewInfo = new OverlayViewInfo
                {
                    Caption = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Properties.Resources.InstallationCaption, caption, data.DeviceName),
                    HeaderBrushInfo = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal,
                        System.Drawing.Color.LightCyan, System.Drawing.Color.Snow),
                    CaptionIcon = Properties.Resources.ConsumableInstallation_16x16,
                    PanelItem = data.PanelItem,
                    PanelSet = InstallationPanelSet,
                    HelpTopic = Help.HelpTopicId.Tabs_InstrumentsAndDevices_InstallConsumables
                };

                // no subpanel is given, so the view shows the first top level custom panel.
                viewInfo.SubPanelName = string.Empty;

                ShowOverlayView(viewInfo);
            }
        }

        private void OnTroubleshootingView(object sender, EventArgs e)
        {
            OverlayData data = sender as OverlayData;
            if (data != null)
            {
                string caption = data.Text;
                OverlayViewInfo viewInfo = new OverlayViewInfo
                {
                    Caption = caption,
                    HeaderBrushInfo = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal,
                        System.Drawing.Color.LightSalmon, System.Drawing.Color.Snow),
                    CaptionIcon = Properties.Resources.Troubleshooting_16x16,
                    PanelItem = data.PanelItem,
                    PanelSet = TroubleshootingPanelSet,
                    HelpTopic = Help.HelpTopicId.Console_Instruments_Troubleshooting,
                };

                // no subpanel is given, so the view shows the first top level custom panel.
                viewInfo.SubPanelName = string.Empty;
                ShowOverlayView(viewInfo);
            }
        }

        private void OnDeviceTroubleshootingView(object sender, EventArgs e)
        {
            OverlayData data = sender as OverlayData;
            if (data != null && data.PanelSet != null)
            {
                // The panel set is taken from the overlay data rather than a shared
                // troubleshooting set, so each device shows its own panels.
                ShowTroubleshootingOverlay(data, data.PanelSet.StartUrl, () => data.PanelSet);
            }
        }

        private void OnCheckConsumables(object sender, EventArgs e)
        {
            ShowConsumablesCheckOverlay();
        }

        private void OnDiagnosticsView(object sender, EventArgs e)
        {
            OverlayData data = sender as OverlayData;
            if (data != null)
            {
                // default captions to the display text of the overlay item in case there's no description
                string caption = (!string.IsNullOrWhiteSpace(data.ToolTipText)) ? data.ToolTipText : data.Text;
                OverlayViewInfo viewInfo = new OverlayViewInfo
                {
                    Caption = caption,
                    HeaderBrushInfo = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal,
                        System.Drawing.Color.PaleGreen, System.Drawing.Color.Snow),
                    CaptionIcon = Properties.Resources.Device_16x16,
                    PanelItem = data.PanelItem,
                    PanelSet = DiagnosticsPanelSet,
                    HelpTopic = Help.HelpTopicId.Console_Instruments_Troubleshooting,
                };
                // no subpanel is given, so the view shows the first top level custom panel.
                viewInfo.SubPanelName = string.Empty;
                ShowOverlayView(viewInfo);
            }
        }

        private void OnSmartShutdownDropDownOpening(object sender, EventArgs e)
        {
        }

        private void OnViewDiagnosticsSequence(object sender, EventArgs e)
        {
            MessageBox.Show(this, "todo: show a studio instance with this instrument's diagnostics sequence loaded", "Implementation Pending", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Called on the part of our host to clean up references from the InstrumentTree's user profile
        /// </summary>
        private void OnCleanupProfile(object sender, EventArgs e)
        {
            // build a list up front to avoid operating on the collection as we search it
            var allKeys = PreferredPanels.SafeToList();

            foreach (var item in allKeys)
            {
                // if the URI is not found in the InstrumentAccess, then we want to remove it
                if (!InstrumentAccess.Instruments.Any(instrument => UriHelper.IsUriMatch(instrument.ApplicationUri, item.Key)))
                {
                    PreferredPanels.Remove(item.Key);
                }
            }

            PreferredPanels.Save();

            // cleanup the instrument reference if this tab is set to use an instometh reference
            var currentPanelSet = this.CurrentPanelSet as PanelSet;
            // Only panel sets of the InstrumentMethod type hold instrument references, so only
            // they are cleaned and saved.
            if (currentPanelSet != null && currentPanelSet.PanelSetType == PanelSetType.InstrumentMethod)
            {
                currentPanelSet.CleanupInstrumentReferences(InstrumentAccess);
                SavePanelSet();
            }
        }
    }
}
