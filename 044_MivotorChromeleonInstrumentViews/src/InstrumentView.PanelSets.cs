using System;
using Logon = Mivotor.Chromeleon.Common.UserManagement.Logon;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Interfaces.Storage;
using Mivotor.Chromeleon.Instruments;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;


namespace Mivotor.Chromeleon.InstrumentViews {
    public partial class InstrumentView : UserControl {

        /// <summary>
        /// Called when [selected instrument changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnSelectedInstrumentChanged(object sender, EventArgs e) {
            // A detached view keeps the instrument it was opened with and ignores the console
            // selection. The panel set is cleared before the instrument is assigned so the old
            // instrument's set is not applied to the new one.
            if (!IsDetached && ConsoleEnvironment != null) {
                CurrentPanelSet = null;
                Instrument = ConsoleEnvironment.SelectedInstrument;
            }
        }

        /// <summary>
        /// Called when [instrument injection ended].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="InjectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnInstrumentInjectionEnded(object sender, InjectionChangedEventArgs e) {
            // Injection events can arrive after the control is disposed; touching the baseline
            // buttons then would fail.
            if (m_Disposed) {
                return;
            }
            UpdateMonitorBaseline();
        }

        /// <summary>
        /// Called when [queue items list changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnQueueItemsListChanged(object sender, ListChangedEventArgs e) {
            bool imageChanged;
            switch (e.ListChangedType) {
                case ListChangedType.ItemChanged: {
                        // Only run-state, scheduler-status and synchronization-status changes can
                        // alter the queue tab image; other property changes are ignored so the
                        // image is not redrawn on every edit.
                        imageChanged = e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.RunState ||
                                       e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.SchedulerTaskStatus ||
                                       e.PropertyDescriptor.Name ==
                                       SequenceQueueUiItemPropertyNames.SynchronizationStatus;
                        break;
                    }
                // For adds, removes, moves and resets the image is refreshed only while one is
                // shown, so an empty queue with no image costs nothing.
                default: {
                        imageChanged = m_TabPageQueueView.Image != null;
                        break;
                    }
            }
            if (imageChanged) {
                UpdateQueueTabImage();
            }
        }

        /// <summary>
        /// Called when [manage panels click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnManagePanelsClick(object sender, EventArgs e) {
            // The dialog can edit any panel, so the view is rebuilt unconditionally once it
            // closes, whatever the dialog result.
            using (var dialog = new PanelItemManagerDialog(DiscoveryAccess)) {
                dialog.DialogMode = DialogMode.Modal;
                dialog.MultiSelect = true;
                dialog.ShowDialog(this);

                // after we manage panels, rebuild the view to get any changes
                RebuildView();
            }
        }

        /// <summary>
        /// Called when [monitor baseline].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMonitorBaseline(object sender, EventArgs e) {
            // With no instrument or while under maintenance the click does nothing; the
            // maintenance check shows its own message.
            if (Instrument == null || ShowErrorIfUnderMaintenance()) {
                return;
            }

            try {
                const InstrumentRunState monitorBaselineRunState = InstrumentRunState.MonitorBaseline;

                // Start monitor baseline
                if (Instrument.RunState != monitorBaselineRunState) {
                    // The privilege check runs before the channel dialog, so a missing privilege
                    // raises MissingPrivilegeException and is reported below without showing the
                    // dialog.
                    MonitorBaselineHelper.CheckPrivilege(m_MonitorBaselinePreferences,
                        MonitorBaselinePreferences.StopOption);

                    // show monitor baseline attributes form first
                    using (var channelSelectorForm = new MonitorBaselineChannelSelectorForm()) {
                        channelSelectorForm.Instrument = Instrument;
                        var dlgResult = channelSelectorForm.ShowDialog(this);
                        // The start controls are disabled only when the user confirms; cancelling
                        // leaves them enabled and the instrument untouched.
                        if (dlgResult == DialogResult.OK) {
                            // disable the button
                            m_ButtonMonitorBaseline.Enabled = false;
                            m_MonitorBaselineStartMenu.Enabled = false;
                            // save the instrument last
                            MonitorBaselineHelper.InstrumentSavingDataListAdd(Instrument, this,
                                m_MultiMessageBarLocalController);
                        }
                    }
                } else // Stop monitor baseline
                {
                    // With the baseline already running the same button stops it, using the stop
                    // option from the stored preferences.
                    StopMonitorBaseline(MonitorBaselinePreferences.StopOption);
                }
            }
            catch (MissingPrivilegeException exception) {
                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exception);
            }
            catch (Exception ex) {
                // The exception is reduced to its meaningful data exception before reporting so
                // the user sees the underlying cause.
                var exc = ex.GetMeaningfulDataException();
                ChromeleonExceptionHandler.ReportError(exc);
            }
        }

        /// <summary>
        /// Called when [monitor baseline stop and save as].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMonitorBaselineStopAndSaveAs(object sender, EventArgs e) {
            StopMonitorBaseline(MonitorBaselinePreferences.StopSetting.SaveAs);
        }

        /// <summary>
        /// Called when [monitor baseline stop and save].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMonitorBaselineStopAndSave(object sender, EventArgs e) {
            StopMonitorBaseline(MonitorBaselinePreferences.StopSetting.Save);
        }

        /// <summary>
        /// Called when [monitor baseline stop].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMonitorBaselineStop(object sender, EventArgs e) {
            StopMonitorBaseline(MonitorBaselinePreferences.StopSetting.None);
        }

        /// <summary>
        /// Called when [monitor baseline preferences].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMonitorBaselinePreferences(object sender, EventArgs e) {
            using (var dlg = new MonitorBaselinePreferencesForm(m_MonitorBaselinePreferences)) {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Called when [move tab left].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMoveTabLeft(object sender, EventArgs e) {
            MoveSelectedTabLeft();
        }

        /// <summary>
        /// Called when [move tab right].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnMoveTabRight(object sender, EventArgs e) {
            MoveSelectedTabRight();
        }

        /// <summary>
        /// Called when [new window click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnNewWindowClick(object sender, EventArgs e) {
            // SelectedTab is dereferenced here, so a tab must be selected when this runs.
            InstrumentViewFormManager.Instance.ShowInstrumentView(Instrument,
                m_TabInstrumentView.SelectedTab.Name, ToolbarVisibility, TabVisibility, OverlayName);
        }

        /// <summary>
        /// Called when [panel sets drop drop item clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void OnPanelSetsDropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // Menu items are told apart by their display text, so the resource strings must stay
            // distinct from any panel set name.
            if (e.ClickedItem.Text == Resources.ManagePanelSets) {
                using (var dialog = new PanelSetManagerDialog()) {
                    dialog.PanelSetManager = new CustomPanelSetStorageManager(DiscoveryAccess);
                    dialog.DialogMode = DialogMode.Modal;
                    dialog.ShowDialog(this);

                    // confirm that the current panel set still exist
                    if (!GetCompatiblePanelSets().Any(item => PanelStorage.IsEquivalent(item, CurrentPanelSet))) {
                        CurrentPanelSet = null;
                        BuildView();
                    }
                }
            } else if (e.ClickedItem.Text == Resources.SavePanelSetAs) {
                SavePanelSet();
            } else {
                // for an automatic or last used panel set - get the tag property
                var panelSet = string.Equals(e.ClickedItem.Text, AutogeneratedPanelSetName, StringComparison.CurrentCulture)
                    ? AutogeneratedPanelSet
                    : e.ClickedItem.Tag as IPanelSet;

                // A null panel set, from an item without an IPanelSet tag, is ignored by
                // SetCurrentPanelSet.
                SetCurrentPanelSet(panelSet, true);
            }
        }

        /// <summary>
        /// Saves the panel set.
        /// </summary>
        /// <remarks>When saving a set of all custom panels in a domain server panel sets folder
        /// check if any of the panels are not editable.  For these cases make them editable
        /// first (save them as new panels obviously in the same domain panel set) and then
        /// reload everything so the panel set and loaded panel views are in synch.</remarks>
        private void SavePanelSet() {
            // Collect all panels stored on the server
            var domainPanels = from item in CurrentPanelSet.PanelItems
                               where item.StorageManagerId == PanelStorageManager.Local.Id
                               select item;

            // Panels with a non-empty owner count as local and are merged with the domain panels
            // into one list to convert.
            var localPanels = from item in CurrentPanelSet.PanelItems where !string.IsNullOrEmpty(item.Owner) select item;

            // These queries are lazy and are re-evaluated at each Any and in the conversion loop,
            // after which owners are cleared.
            var allPanelSetPanels = domainPanels.Union(localPanels).Distinct();

            IStorageManager manager;
            // Saving cannot continue without the custom storage manager; the error names the
            // requested id.
            if (!PanelStorage.TryGetCustomStorageManager(PanelStorageManagerProvider, CustomStorageManager.CustomId, out manager)) {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                                                                  Resources.CouldNotLocateStorageManager,
                                                                  CustomStorageManager.CustomId));
            }

            if (domainPanels.Any()) {
                // Loads every panel the custom manager holds, to check for name clashes with the
                // domain panels.
                var temp = new PanelsData(manager.QueryObjects("*"));

                // If the panel source is one of the new-style server panels, then we have to ensure that all panels 
                // are already saved on the server.  For a couple reasons.
                //
                // 1. No server panel can have the same name as a new-style server panel, that would result in a panel
                //    in use but not in the panel set.
                //
                // 2. The new-style server panels are not actually visible panels, it is the custom versions of them
                //    that users can see and interact with.
                if (domainPanels.Any(panel => temp.Panels.Select(item => item.Name).Contains(panel.Name, StringComparer.OrdinalIgnoreCase))) {
                    // error, would overwrite a server panel
                    MessageBox.Show(this, Resources.PanelSetContainsUnsuitablePanelsWouldOverwrite, Resources.SavingPanelSet, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Converting domain panels creates new custom panels, so the CreatePanel privilege
                // is required before anything is written.
                if (!Logon.LogonData.HasPrivilege("CreatePanel")) {
                    MessageBox.Show(this, Resources.PanelSetContainsUnsuitablePanelsNoPrivilege, Resources.SavingPanelSet, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            if (allPanelSetPanels.Any()) {
                // Conversion rewrites panel files, so the user must agree first; answering No
                // cancels the whole save.
                if (DialogResult.No == MessageBox.Show(this, Resources.PanelSetContainsUnsuitablePanels, Resources.SavingPanelSet, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
                    return;
                }
                // Panels are converted before the save dialog opens, so they stay converted even
                // if that dialog is cancelled.
                MakePanelsSuitableForDomainPanelSet(allPanelSetPanels, manager);
            }

            using (var dialog = new PanelSetSaveAsDialog()) {
                var panelSetManager = new CustomPanelSetStorageManager(DiscoveryAccess);
                dialog.CheckDuplicateName =
                    panelSetName => panelSetManager.QueryObjects(panelSetName).HasElements;

                if (DialogResult.OK == dialog.ShowDialog(this)) {
                    // The saved set is a copy bound to the custom panel set manager, not the
                    // current set itself.
                    var savePanelSet = PanelSet.CreateCopyForManager(dialog.PanelSetName, CurrentPanelSet,
                                                                               panelSetManager.Id);

                    panelSetManager.SavePanelSet(Logon.LogonData.LogonUserData, savePanelSet);

                    SetCurrentPanelSet(savePanelSet, true);

                    // Once saved, the set is a named set, so the last-used entry is dropped from
                    // the menu.
                    LastUsedPanelSet = null;
                }
            }

        }

        /// <summary>
        /// Makes the panels suitable for domain panel set.
        /// </summary>
        /// <param name="unsuitablePanels">The unsuitable panels.</param>
        /// <param name="storageManager">The storage manager.</param>
        private void MakePanelsSuitableForDomainPanelSet(IEnumerable<IPanelItem> unsuitablePanels, IStorageManager storageManager) {
            // ToList fixes the sequence before the loop, because clearing Owner and swapping items
            // would change a lazy query while it is enumerated.
            foreach (var panel in unsuitablePanels.ToList()) {

                // Reset ownership and re-write file
                panel.Owner = string.Empty;
                // Clearing the owner before saving writes the panel as an unowned custom panel.
                PanelStorage.SaveCustomPanel(storageManager, panel, GetControlPanel(this, panel, ActivePanelSet));

                // Get a new version and swap it in
                var newPanel = PanelStorage.LoadPanelItem(storageManager, panel.Name);
                // The reloaded panel replaces the old one at the same index so tab order in the
                // set is kept.
                var index = CurrentPanelSet.PanelItems.IndexOf(panel);
                CurrentPanelSet.PanelItems.RemoveAt(index);
                CurrentPanelSet.PanelItems.Insert(index, newPanel);

                // update the view
                var tab = m_TabInstrumentView.TabPages.Cast<TabPageAdv>().First(item => item.Tag == panel);
                tab.Name = CreatePanelTabName(newPanel);
                // Tab name and tag must move to the new item, or later lookups by tag would miss
                // the converted panel.
                tab.Tag = newPanel;
            }

            // The set changed in memory, so it is kept as last used until it is saved.
            LastUsedPanelSet = CurrentPanelSet;
        }



        /// <summary>
        /// Sets the current panel set.
        /// </summary>
        /// <param name="panelSet">Panel set that is to become active </param>
        /// <param name="buildView">if set to <c>true</c> the view is rebuilt.</param>
        private void SetCurrentPanelSet(IPanelSet panelSet, bool buildView) {
            if (panelSet != null) {
                // The set is rebound to this view's instrument before use, since sets can come
                // from other instruments.
                if (panelSet.AttachedInstrument != Instrument.ApplicationUri) {
                    panelSet.AttachedInstrument = Instrument.ApplicationUri;
                }
                CurrentPanelSet = panelSet;
                // The selected tab's text is remembered so the rebuilt view can reselect it; the
                // connection tab is never remembered: the tab asked for while connecting stays.
                if (m_TabInstrumentView.SelectedTab != null && m_TabInstrumentView.SelectedTab != m_TabPageConnectionView)
                    DefaultTabName = m_TabInstrumentView.SelectedTab.Text;
               
                if (buildView) {
                    BuildView();
                }
            }
        }

        /// <summary>
        /// Called when [panel sets drop drop down opening].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnPanelSetsDropDownOpening(object sender, EventArgs e) {
            // Start from scratch every time
            m_DropDownButtonPanelSets.DropDownItems.Clear();

            // ALWAYS WANTED
            m_DropDownButtonPanelSets.DropDownItems.Add(CreateAutogeneratedPanelSetMenuItem());

            if (LastUsedPanelSet != null) {
                m_DropDownButtonPanelSets.DropDownItems.Add(CreateLastUsedPanelSetMenuItem());
            }

            // Load the custom panel sets and check for compatibility
            var panelSets = GetCompatiblePanelSets(new CustomPanelSetStorageManager(DiscoveryAccess)).SafeToList(false);

            // The separator is added only when there are custom sets, so none appears twice in a
            // row.
            if (panelSets.Any()) {
                m_DropDownButtonPanelSets.DropDownItems.Add(new ToolStripSeparator());

                foreach (var panelSet in panelSets) {
                    var item = new ToolStripMenuItem();
                    // A single "&" would be read as a mnemonic marker; "&&" shows it literally, so
                    // "A&B" is displayed as "A&B".
                    item.Text = panelSet.Name.Replace("&", "&&");
                    item.Checked = PanelStorage.IsEquivalent(panelSet, CurrentPanelSet);
                    item.Tag = panelSet;

                    m_DropDownButtonPanelSets.DropDownItems.Add(item);
                }
            }

            m_DropDownButtonPanelSets.DropDownItems.Add(new ToolStripSeparator());
            m_DropDownButtonPanelSets.DropDownItems.Add(new ToolStripMenuItem { Text = Resources.ManagePanelSets });
            m_DropDownButtonPanelSets.DropDownItems.Add(new ToolStripMenuItem { Text = Resources.SavePanelSetAs });
        }

        /// <summary>
        /// Gets the compatible panel sets.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns></returns>
        private IEnumerable<IPanelSet> GetCompatiblePanelSets(IStorageManager manager) {
            // "*" asks for all stored objects; filtering by instrument happens afterwards.
            var temp = new PanelSetsData(manager.QueryObjects("*"));

            // Yes, all else being equal this is a double LOAD of the PanelSets.xml file - 
            // the model demands it by the definition of blur between PanelSet & PanelSetData
            return from item in temp.PanelSets
                   where IsCompatible(item, Instrument)
                   select new PanelSet(PanelSetStorageManagerProvider,
                                       manager.Id,
                                       PanelStorageManagerProvider, 
                                       item) { AttachedInstrument = Instrument.ApplicationUri };
        }

        /// <summary>
        /// Gets the compatible panel sets.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IPanelSet> GetCompatiblePanelSets() {
            var result = new List<IPanelSet>();

            // Results from all managers are concatenated in provider order; duplicates across
            // managers are kept.
            foreach (var manager in PanelSetStorageManagerProvider.Managers) {
                result.AddRange(GetCompatiblePanelSets(manager));
            }

            return result;
        }

        /// <summary>
        /// Gets the preferred panel sets.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <returns></returns>
        private IEnumerable<IPanelSet> GetPreferredPanelSets(IStorageManager manager) {
            var temp = new PanelSetsData(manager.QueryObjects("*"));

            // Yes, all else being equal this is a double LOAD of the PanelSets.xml file - 
            // the model demands it by the definition of blur between PanelSet & PanelSetData
            return from item in temp.PanelSets
                   where IsPreferred(item, Instrument)
                   select new PanelSet(PanelSetStorageManagerProvider,
                                       manager.Id,
                                       PanelStorageManagerProvider,
                                       item) { AttachedInstrument = Instrument.ApplicationUri };
        }

        /// <summary>
        /// Gets the preferred panel set.
        /// </summary>
        /// <returns></returns>
        private IPanelSet PreferredPanelSet {
            get {
                var result = new List<IPanelSet>();

                foreach (var manager in PanelSetStorageManagerProvider.Managers) {
                    result.AddRange(GetPreferredPanelSets(manager));
                }

                // The first preferred set across managers wins, in provider order; null when none
                // prefers this instrument.
                return result.FirstOrDefault();
            }
        }

        #region Statics
        /// <summary>
        /// Determines whether the specified panelSet is compatible.
        /// </summary>
        /// <param name="panelSet">The panelSet.</param>
        /// <param name="instrument">The instrument.</param>
        /// <returns>
        ///   <c>true</c> if the specified panelSet is compatible; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// panelSet
        /// or
        /// instrument
        /// </exception>
        private static bool IsCompatible(SinglePanelSetData panelSet, IInstrument instrument) {
            if (panelSet == null) {
                throw new ArgumentNullException("panelSet");
            }
            if (instrument == null) {
                throw new ArgumentNullException("instrument");
            }

            return IsCompatible(panelSet, instrument.ApplicationUri);
        }

        /// <summary>
        /// Determines whether the specified panelSet is compatible.
        /// </summary>
        /// <param name="panelSet">The panelSet.</param>
        /// <param name="instrumentUri">The instrument URI.</param>
        /// <returns>
        ///   <c>true</c> if the specified panelSet is compatible; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// panelSet
        /// or
        /// instrumentUri
        /// </exception>
        private static bool IsCompatible(SinglePanelSetData panelSet, Uri instrumentUri) {
            if (panelSet == null) {
                throw new ArgumentNullException("panelSet");
            }
            if (null == instrumentUri) {
                throw new ArgumentNullException("instrumentUri");
            }

            // Stored entries are escaped URIs and are unescaped before matching; an empty
            // CompatibleWith list makes the set incompatible.
            return panelSet.CompatibleWith.Any(item => instrumentUri.IsUriMatch(new Uri(Uri.UnescapeDataString(item))));
        }

        /// <summary>
        /// Determines whether this validated panelSet has the specified instrument as
        /// one of th preferred instruments in its definition.
        /// </summary>
        /// <param name="panelSet">The panelSet.</param>
        /// <param name="instrument">The instrument.</param>
        /// <returns>
        ///   <c>true</c> if the specified panelSet is preffered; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// panelSet
        /// or
        /// instrument
        /// </exception>
        private static bool IsPreferred(SinglePanelSetData panelSet, IInstrument instrument) {
            if (panelSet == null) {
                throw new ArgumentNullException("panelSet");
            }
            if (instrument == null) {
                throw new ArgumentNullException("instrument");
            }

            return IsPreferred(panelSet, instrument.ApplicationUri);
        }

        /// <summary>
        /// Determines whether this validated panelSet has the specified URI as
        /// one of th preferred instruments in its definition.
        /// </summary>
        /// <param name="panelSet">The panelSet.</param>
        /// <param name="instrumentUri">The instrument URI.</param>
        /// <returns>
        ///   <c>true</c> if the specified panelSet is preffered; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// panelSet
        /// or
        /// instrumentUri
        /// </exception>
        private static bool IsPreferred(SinglePanelSetData panelSet, Uri instrumentUri) {
            if (panelSet == null) {
                throw new ArgumentNullException("panelSet");
            }
            if (null == instrumentUri) {
                throw new ArgumentNullException("instrumentUri");
            }

            // Same matching as compatibility but against PreferredOn; an empty list means the set
            // is preferred nowhere.
            return panelSet.PreferredOn.Any(item => instrumentUri.IsUriMatch(new Uri(Uri.UnescapeDataString(item))));
        }
        #endregion

        /// <summary>
        /// Called when [remove panel click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnRemovePanelClick(object sender, EventArgs e) {
            if (CheckPrivilege("DeletePanel")) {

                // The removed panel is dropped from a copy of the current set, which becomes the
                // last-used set, so saved sets are not changed.
                var panel = m_TabInstrumentView.SelectedTab.Tag as IPanelItem;
                LastUsedPanelSet = PanelSet.CreateLastUsed(new PanelSet(CurrentPanelSet, new[] { panel }));
                CurrentPanelSet = LastUsedPanelSet;
                RebuildView();
            }
        }
      
        /// <summary>
        /// Called when [retry requested].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnRetryRequested(object sender, EventArgs e) {
            ShowConnectionControl(true);
        }



        /// <summary>
        /// Gets a value indicating whether [system tab is selected].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [system tab is selected]; otherwise, <c>false</c>.
        /// </value>
        private bool IsSystemTabSelected {
            get {
                // The selected tab is checked against the fixed system tabs held in m_SystemTabs.
                return m_SystemTabs.Contains(m_TabInstrumentView.SelectedTab);
            }
        }

        /// <summary>
        /// Called when [tab key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void OnTabKeyDown(object sender, KeyEventArgs e) {
            // Only Ctrl with the arrow keys moves tabs; plain arrows keep their normal tab
            // navigation.
            if (e.Control) {
                switch (e.KeyCode) {
                    case Keys.Left:
                        MoveSelectedTabLeft();
                        break;
                    case Keys.Right:
                        MoveSelectedTabRight();
                        break;
                }
            }
        }
    }
}
