/*
 * Keeps the instrument view's toolbar, menus and tabs in step with the instrument's current state,
 * and stores the user's panel-set choices per instrument. Each Update method reads properties of
 * Instrument, such as run state, connection, control owner and queue items, and sets the Visible,
 * Enabled, Text, ToolTipText or Image of the matching controls. UpdateToolStripInstrumentControls
 * runs UpdateMonitorBaseline first and UpdateToolbarVisibility last. The panel-set members keep
 * CurrentPanelSet, LastUsedPanelSet and the visible tab order in agreement, rebuilding the view
 * when a new last-used set replaces the current one. The procedure-name helpers build the unique
 * display names used in the eWorkflow drop-down.
 */
using System;
using UserProfiles = Mivotor.Chromeleon.Common.UserProfiles;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using ChromeleonProperties = Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Control for instrument functionality.
    /// </summary>
    public partial class InstrumentView : UserControl
    {
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are only compiled when the
        /// DebugInstrumentView symbol is defined. Each call writes one tab-separated debug line:
        /// timestamp, thread apartment state, instrument id, calling method and message.
        /// </summary>
        [Conditional("DebugInstrumentView")]
        private void TraceMessage(String message)
        {
            String time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            String apartmentState = Thread.CurrentThread.GetApartmentState().ToString();
            // Frame 1 is the caller of TraceMessage, so the line names the method that asked for
            // the trace, not TraceMessage itself; false skips file and line information.
            MethodBase method = new StackFrame(1, false).GetMethod();
            String methodName = method.Name;
            String id = String.Format(CultureInfo.InvariantCulture, "Instrument \"{0}\"", Instrument);

            String line = time + "\t" + apartmentState + "\t" + id + "\t" + methodName + "\t" + message;
            Debug.WriteLine(line);
        }

        /// <summary>
        /// Reorders CurrentPanelSet.PanelItems to follow the tab strip. Tabs are read in reverse,
        /// so the item of the last tab ends up at index 0. Items without a tab keep their relative
        /// order after the ones that have one.
        /// </summary>
        private void UpdateCurrentPanelSet()
        {
            if (CurrentPanelSet != null)
            {
                List<Int32> indexes = new List<Int32>();
                // OfType skips any page that is not a TabPageAdv, and Reverse walks the pages from
                // right to left.
                foreach (TabPageAdv tabPage in m_TabInstrumentView.TabPages.OfType<TabPageAdv>().Reverse())
                {
                    // Only pages whose Tag is an IPanelItem count; pages with any other Tag, or
                    // none, are skipped and add no index.
                    IPanelItem panelItem = tabPage.Tag as IPanelItem;
                    if (panelItem != null)
                    {
                        // IndexOf can give -1 when a tab's item is no longer in the set; such
                        // entries are dropped by the range check below.
                        indexes.Add(CurrentPanelSet.PanelItems.IndexOf(panelItem));
                    }
                }

                // When the current set is not the last-used set, a reorder must not change that
                // set. The selected tab's text is stored in DefaultTabName before the set is
                // replaced and the view rebuilt.
                Boolean savePanelSet = CurrentPanelSet != LastUsedPanelSet;
                if (savePanelSet)
                {
                    DefaultTabName = m_TabInstrumentView.SelectedTab != null
                        ? m_TabInstrumentView.SelectedTab.Text
                        : String.Empty;
                }

                // Indexes are turned into Ids before any Move, because each Move shifts the
                // positions of the other items and would make the stored indexes stale.
                List<Guid> ids = new List<Guid>();
                foreach (int index in indexes)
                {
                    if (index >= 0 && index < CurrentPanelSet.PanelItems.Count)
                    {
                        ids.Add(CurrentPanelSet.PanelItems[index].Id);
                    }
                }

                Boolean moved = false;
                // Example: items [A, B, C] and ids [B, A]. At index 0, B is found at 1 and moved
                // to 0, giving [B, A, C]. At index 1, A is already in place. The result is [B, A,
                // C] and moved is true.
                for (int index = 0; index < ids.Count; index++)
                {
                    int newIndex = CurrentPanelSet.PanelItems.IndexOfId(ids[index]);
                    if (newIndex != index)
                    {
                        CurrentPanelSet.PanelItems.Move(newIndex, index);
                        moved = true;
                    }
                }

                // If every item was already in place, nothing is stored and the view is left as it
                // is.
                if (moved)
                {
                    if (savePanelSet)
                    {
                        // A last-used set is created from the reordered current set and made
                        // current, and RebuildView then rebuilds the tabs from it, with
                        // DefaultTabName already set above.
                        LastUsedPanelSet = PanelSet.CreateLastUsed(CurrentPanelSet);
                        CurrentPanelSet = LastUsedPanelSet;
                        RebuildView();
                    }
                    else
                    {
                        // The last-used set was reordered in place, so it is only assigned again
                        // and the view is not rebuilt.
                        LastUsedPanelSet = CurrentPanelSet;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the Monitor Baseline button and its menu entries from the run state, whether data
        /// is being saved and the configured save destination. While the instrument is running, the
        /// button mirrors the stop action chosen in the preferences.
        /// </summary>
        private void UpdateMonitorBaseline()
        {
            if (Instrument == null)
            {
                return;
            }

            InstrumentRunState runState = Instrument.RunState;
            // Idle is the only state in which a baseline can be started, and Running the only
            // state in which the stop entries apply.
            Boolean instrumentOn = runState == InstrumentRunState.Idle;
            Boolean instrumentAnalyzing = runState == InstrumentRunState.Running;
            Boolean savingData = MonitorBaselineHelper.GetIsSavingData(Instrument);
            // With no destination sequence URI this is an empty string, which turns off plain Stop
            // and Save and selects the "not configured" tooltip below.
            String saveDestination = m_MonitorBaselinePreferences.DestinationSequenceUri == null 
                ? String.Empty
                : m_MonitorBaselinePreferences.DestinationSequenceUri.ToString();

            // The button needs all three conditions: no save in progress, a Ready connection, and
            // Idle or Running. Any other run state, such as Initializing or Shutdown, disables it.
            m_ButtonMonitorBaseline.Enabled = !savingData
                && Instrument.Connection == Progress.Ready
                && (instrumentOn || instrumentAnalyzing);

            m_MonitorBaselineStartMenu.Enabled = !savingData && instrumentOn;
            m_MonitorBaselineStopMenu.Enabled = !savingData && instrumentAnalyzing;
            // Stop and Save also needs a configured destination, while Stop and Save As does not.
            m_MonitorBaselineStopAndSaveMenu.Enabled = !savingData && instrumentAnalyzing && !String.IsNullOrEmpty(saveDestination);
            m_MonitorBaselineStopAndSaveAsMenu.Enabled = !savingData && instrumentAnalyzing;

            if (String.IsNullOrEmpty(saveDestination))
            {
                m_MonitorBaselineStopAndSaveMenu.ToolTipText = ChromeleonProperties.Resources.StopAndSaveToIsNotConfigured;
            }
            else
            {
                m_MonitorBaselineStopAndSaveMenu.ToolTipText = String.Format(
                    CultureInfo.CurrentCulture, ChromeleonProperties.Resources.StopAndSaveTo, saveDestination);
            }

            // While running, the button copies the Text and ToolTipText of the menu entry for the
            // preferred StopOption. For example, StopSetting.Save makes the button show the Stop
            // and Save entry, including its destination tooltip set above.
            if (instrumentAnalyzing)
            {
                ToolStripMenuItem stopMenu;
                switch (MonitorBaselinePreferences.StopOption)
                {
                    case MonitorBaselinePreferences.StopSetting.None:
                        stopMenu = m_MonitorBaselineStopMenu;
                        break;
                    case MonitorBaselinePreferences.StopSetting.Save:
                        stopMenu = m_MonitorBaselineStopAndSaveMenu;
                        break;
                    case MonitorBaselinePreferences.StopSetting.SaveAs:
                        stopMenu = m_MonitorBaselineStopAndSaveAsMenu;
                        break;
                    default:
                        stopMenu = m_MonitorBaselineStopMenu; // This state should not happen
                        break;
                }
                m_ButtonMonitorBaseline.Text = stopMenu.Text;
                m_ButtonMonitorBaseline.ToolTipText = stopMenu.ToolTipText;
            }
            else
            {
                // When not running, the button shows the saving text while data is saved and
                // otherwise its stored original text; its tooltip is cleared in both cases.
                if (savingData)
                {
                    m_ButtonMonitorBaseline.Text = ChromeleonProperties.Resources.ButtonMonitorBaselineSavingData;
                }
                else
                {
                    m_ButtonMonitorBaseline.Text = m_ButtonMonitorBaselineOriginalText;
                }
                m_ButtonMonitorBaseline.ToolTipText = String.Empty;
            }
        }

        /// <summary>
        /// Refreshes the instrument toolbar. It does nothing without an instrument, runs the
        /// monitor-baseline update first, and calls UpdateToolbarVisibility last so that it sees
        /// the Visible values set here.
        /// </summary>
        private void UpdateToolStripInstrumentControls()
        {
            if (Instrument == null)
            {
                return;
            }

            UpdateMonitorBaseline();

            if (Instrument.SupportsFeature(InstrumentFeature.SmartStartup))
            {
                // With SmartStartup supported, Stop Startup replaces Smart Startup while
                // Initializing or Starting, so exactly one of the two is visible.
                m_ButtonStopStartup.Visible = 
                    Instrument.RunState == InstrumentRunState.Initializing
                    || Instrument.RunState == InstrumentRunState.Starting;
                m_ButtonSmartStartup.Visible = !m_ButtonStopStartup.Visible;
                // Smart Startup can be clicked only when Idle, even though it is visible in most
                // other states.
                m_ButtonSmartStartup.Enabled = Instrument.RunState == InstrumentRunState.Idle;

                m_ButtonStopShutdown.Visible =
                    Instrument.RunState == InstrumentRunState.Shutdown
                    || Instrument.RunState == InstrumentRunState.ShuttingDown;
                if (m_ButtonStopShutdown.Visible)
                {
                    // The Shutdown state shows StopShutdownButtonText, and ShuttingDown shows
                    // StopStandbyButtonText.
                    m_ButtonStopShutdown.Text = Instrument.RunState == InstrumentRunState.Shutdown
                        ? ChromeleonProperties.Resources.StopShutdownButtonText
                        : ChromeleonProperties.Resources.StopStandbyButtonText;
                }
            }
            else
            {
                // Without the SmartStartup feature, the Smart Startup button stays visible but
                // disabled, and both stop buttons are hidden.
                m_ButtonStopStartup.Visible = false;
                m_ButtonSmartStartup.Visible = true;
                m_ButtonSmartStartup.Enabled = false;
                m_ButtonStopShutdown.Visible = false;
            }

            // The eWorkflow button is enabled whenever an instrument is set; its entries are
            // filled by UpdateEworkflowDropdownItems.
            m_ButtonEworkflow.Enabled = true;

            UpdateToolbarVisibility();
        }

        private void UpdatePanelSetDropDownItems()
        {
            m_DropDownButtonPanelSets.ToolTipText = CurrentPanelSet.Name;
            m_DropDownButtonPanelSets.Text = CurrentPanelSet.Name.Replace("&", "&&");

            MostRecentNamedPanelSet = CurrentPanelSet != AutogeneratedPanelSet
                ? CurrentPanelSet
                : null;
        }

        /// <summary>
        /// Stored by name under a user-setting key built from the instrument's server and name, so
        /// each instrument has its own value. The getter returns null when the setting is missing
        /// or empty, or when no compatible set has that name. The setter stores an empty string for
        /// null. Both accessors dereference Instrument.
        /// </summary>
        IPanelSet MostRecentNamedPanelSet
        {
            get
            {
                String panelSetName;
                if (CmConfiguration.TryReadUserSetting(SafeSerializationName(Instrument.ServerName + "_" + Instrument.Name), m_MostRecentPanelSetSetting, out panelSetName)
                    && !String.IsNullOrEmpty(panelSetName))
                {
                    // Names are compared with ==, so the match is exact and case-sensitive, and
                    // the first compatible set with that name wins.
                    return GetCompatiblePanelSets().FirstOrDefault(item => item.Name == panelSetName);
                }
                return null;
            }
            set
            {
                CmConfiguration.TryWriteUserSetting(SafeSerializationName(Instrument.ServerName + "_" + Instrument.Name), m_MostRecentPanelSetSetting, value != null ? value.Name : String.Empty);
            }
        }

        /// <summary>
        /// Persisted in the same per-instrument setting group as the most recent panel set. The
        /// getter reads into the m_LastUsedPanelSetType field and falls back to PanelSetType.All
        /// when the read fails or yields null.
        /// </summary>
        PanelSetType LastUsedPanelSetType
        {
            get
            {
                if (CmConfiguration.TryReadUserSetting(SafeSerializationName(Instrument.ServerName + "_" + Instrument.Name), m_LastUsedPanelSetSetting, out m_LastUsedPanelSetType))
                {
                    if (m_LastUsedPanelSetType != null)
                    {
                        return m_LastUsedPanelSetType.Value;
                    }
                    else
                    {
                        return PanelSetType.All;
                    }
                }
                else
                {
                    return PanelSetType.All;
                }
            }
            set
            {
                // The adapter is created with All as its starting value when the field is still
                // null, so the setter works even if the getter never read a stored value.
                if (m_LastUsedPanelSetType == null)
                {
                    m_LastUsedPanelSetType = new EnumSerializationAdapter<PanelSetType>(PanelSetType.All);
                }
                m_LastUsedPanelSetType.Value = value;

                CmConfiguration.TryWriteUserSetting(SafeSerializationName(Instrument.ServerName + "_" + Instrument.Name), m_LastUsedPanelSetSetting, m_LastUsedPanelSetType);
            }
        }

        /// <summary>
        /// Only the tabs from index 1 up to Count - SystemTabsCount can be moved. Example: 6 tabs
        /// and SystemTabsCount 2 enable Move Left for indexes 2–4 and Move Right for 1–3. A
        /// SelectedIndex of -1 disables both, and drag moving is allowed only when at least one of
        /// them is enabled.
        /// </summary>
        private void UpdateTabSpecificMenuItems()
        {
            m_MenuItemMoveTabLeft.Enabled = m_TabInstrumentView.SelectedIndex > 1
                && m_TabInstrumentView.SelectedIndex <= m_TabInstrumentView.TabPages.Count - SystemTabsCount;
            m_MenuItemMoveTabRight.Enabled = m_TabInstrumentView.SelectedIndex > 0
                && m_TabInstrumentView.SelectedIndex < m_TabInstrumentView.TabPages.Count - SystemTabsCount;
            m_TabInstrumentView.UserMoveTabs = m_MenuItemMoveTabLeft.Enabled | m_MenuItemMoveTabRight.Enabled;
        }

        /// <summary>
        /// Release and Take Over are never visible together. Take Over is enabled only when
        /// UserWithControl names a holder, and its tooltip shows that holder or the Noone text.
        /// Without an instrument, Take Over is shown but disabled.
        /// </summary>
        private void UpdateToolStripTakeOverControl()
        {
            if (Instrument != null)
            {
                if (Instrument.Controlled)
                {
                    m_ButtonReleaseControl.Visible = true;
                    m_ButtonTakeOverControl.Visible = false;
                }
                else
                {
                    m_ButtonReleaseControl.Visible = false;
                    m_ButtonTakeOverControl.Visible = true;
                    m_ButtonTakeOverControl.Enabled = !String.IsNullOrEmpty(Instrument.UserWithControl);
                    m_ButtonTakeOverControl.ToolTipText = String.Format(CultureInfo.CurrentCulture, ChromeleonProperties.Resources.InstrumentControlledBy, String.IsNullOrEmpty(Instrument.UserWithControl) ? ChromeleonProperties.Resources.Noone : Instrument.UserWithControl);
                }
            }
            else
            {
                m_ButtonReleaseControl.Visible = false;
                m_ButtonTakeOverControl.Visible = true;
                m_ButtonTakeOverControl.Enabled = false;
            }
        }

        /// <summary>
        /// Switches tabs between the connected and disconnected layouts; tabs whose Tag is non-null
        /// count as user tabs. When connected, Filter needs MasterScans and Equilibration and Home
        /// need their panel sets. The Status tab is hidden on disconnect but not shown again here;
        /// UpdateTabVisibility decides that from the flags.
        /// </summary>
        private void UpdateVisibleTabs(Boolean connected)
        {
            if (connected)
            {
                foreach (TabPageAdv tabPage in m_TabInstrumentView.TabPages)
                {
                    if (tabPage.Tag != null) //User tab?
                    {
                        tabPage.Show();
                    }
                }

                m_TabPageAuditView.Show();
                m_TabPageQueueView.Show();
                if (Instrument != null && Instrument.SupportsFeature(InstrumentFeature.MasterScans))
                {
                    m_TabPageFilterView.Show();
                }

                if (EquilibrationPanelSet != null)
                {
                    m_TabPageEquilibration.Show();
                }

                if (HomePanelSet != null)
                {
                    m_TabPageHome.Show();
                }

                m_TabPageConnectionView.Hide();
            }
            else
            {
                m_TabPageConnectionView.Show();
                // The connection tab is shown and selected before the others are hidden, so the
                // selection moves to a tab that stays visible.
                m_TabInstrumentView.SelectedTab = m_TabPageConnectionView;
                m_TabPageAuditView.Hide();
                m_TabPageQueueView.Hide();
                m_TabPageFilterView.Hide();
                m_TabPageEquilibration.Hide();
                m_TabPageStatus.Hide();
                m_TabPageHome.Hide();

                foreach (TabPageAdv tabPage in m_TabInstrumentView.TabPages)
                {
                    if (tabPage.Tag != null)
                    {
                        tabPage.Hide();
                    }
                }

                // Overlay views are closed as part of the disconnected layout.
                CloseOverlayViews();
            }
        }

        /// <summary>
        /// Needs the AddPanel privilege and at least one item. A new last-used set is built from
        /// the current one, each item that PanelStorage.CanBeShown accepts is stamped with the
        /// instrument URI and appended, and the view is rebuilt. The default tab name comes from
        /// the first input item even if it was filtered out. The input is enumerated up to three
        /// times, so it must give the same items each time.
        /// </summary>
        private void AddPanelItems(IEnumerable<IPanelItem> panelItems)
        {
            if (CheckPrivilege("AddPanel") && panelItems.Any())
            {
                PanelSet panelSet = PanelSet.CreateLastUsed(CurrentPanelSet);
                foreach (IPanelItem item in panelItems.Where(item => PanelStorage.CanBeShown(item)))
                {
                    item.InstrumentUrl = Instrument.ApplicationUri;
                    panelSet.PanelItems.Add(item);
                }

                LastUsedPanelSet = panelSet;
                CurrentPanelSet = LastUsedPanelSet;
                DefaultTabName = RetrieveTabText(panelItems.First());
                RebuildView();
            }
        }

        /// <summary>
        /// Builds the longer name used when short names collide, formatting the procedure name and
        /// its host and folder path with the UniqueNameFormat resource.
        /// </summary>
        private static String FullProcedureName(Uri procedureUri)
        {
            return String.Format(CultureInfo.CurrentCulture,
                ChromeleonProperties.Resources.UniqueNameFormat,
                ProcedureName(procedureUri),
                ProcedureHost(procedureUri)
                );
        }

        /// <summary>
        /// Takes the unescaped host and path and cuts at the last '/', which drops the item name.
        /// Example: a URI with host "lab1" and path "/Data/Proc1" gives "lab1/Data/Proc1" and then
        /// "lab1/Data".
        /// </summary>
        private static String ProcedureHost(Uri procedureUri)
        {
            String s = procedureUri.GetComponents(UriComponents.Host | UriComponents.Path, UriFormat.Unescaped);
            return s.Substring(0, s.LastIndexOf('/'));
        }

        /// <summary>
        /// Returns an empty string for a null URI or when ItemName yields null, so callers can
        /// always concatenate the result.
        /// </summary>
        private static String ProcedureName(Uri procedureUri)
        {
            if (procedureUri != null)
            {
                return procedureUri.ItemName() ?? String.Empty;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Builds one display name per URI: the procedure name, plus the On resource and the
        /// upper-cased host when the host is not local. Empty names are left out. Names that clash,
        /// ignoring case in the current culture, are all replaced by their full form. Example: two
        /// local procedures both named "Proc" in different folders each get their folder path
        /// added.
        /// </summary>
        private static Dictionary<Uri, String> UniqueProcedureNames(IEnumerable<Uri> procedureUris)
        {
            Dictionary<Uri, String> procedureNames = new Dictionary<Uri, String>();

            foreach (Uri uri in procedureUris)
            {
                String itemName = ProcedureName(uri)
                    + (!UriHelper.IsHostLocal(uri.Host)
                        ? " " + ChromeleonProperties.Resources.On + " " + uri.Host.ToUpper()
                        : String.Empty);
                if (!String.IsNullOrEmpty(itemName))
                {
                    procedureNames.Add(uri, itemName);
                }
            }

            // Every member of a colliding group is renamed, not just the later ones, so no plain
            // name stays ambiguous next to a qualified one.
            var collisions = procedureNames.GroupBy(pair => pair.Value.ToUpper(CultureInfo.CurrentCulture)).Where(item => item.Count() > 1);
            foreach (var collision in collisions)
            {
                foreach (var pair in collision)
                {
                    procedureNames[pair.Key] = FullProcedureName(pair.Key);
                }
            }

            return procedureNames;
        }

        /// <summary>
        /// Rebuilds the eWorkflow drop-down: first the procedures assigned to the instrument, then
        /// a separator and any recently launched procedures not already listed, or one untagged
        /// placeholder if both lists are empty. Each real entry keeps its URI in Tag. Names are
        /// made unique within each group only, so an assigned and a recent entry can still share a
        /// name.
        /// </summary>
        private void UpdateEworkflowDropdownItems()
        {
            m_ButtonEworkflow.DropDown.Items.Clear();
            var instrumentUris = ProcedureUriList.GetProceduresForInstrument(DiscoveryAccess, Instrument.ApplicationUri, true);
            Dictionary<Uri, String> instrumentProcedures = UniqueProcedureNames(instrumentUris);
            foreach (KeyValuePair<Uri, String> instrumentProcedure in instrumentProcedures)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = instrumentProcedure.Value;
                item.Tag = instrumentProcedure.Key;
                item.ToolTipText = ChromeleonProperties.Resources.eWorkflowAssigned;
                m_ButtonEworkflow.DropDown.Items.Add(item);
            }

            // Recently launched URIs that are already among the instrument's procedures are
            // filtered out, so each URI appears in the list only once.
            var recentUris = UserProfiles.UserProfiles.GetLaunchedEworkflows(Instrument.ApplicationUri)
                .Where(recentItem => !UriHelper.ContainsUri(instrumentUris, recentItem));
            Dictionary<Uri, String> recentProcedures = UniqueProcedureNames(recentUris);
            if (recentProcedures.Any())
            {
                // The separator is added only when recent entries follow, so the assigned list
                // never ends with a separator.
                m_ButtonEworkflow.DropDownItems.Add(new ToolStripSeparator());
            }
            foreach (KeyValuePair<Uri, String> recentProcedure in recentProcedures)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = recentProcedure.Value;
                item.Tag = recentProcedure.Key;
                item.ToolTipText = ChromeleonProperties.Resources.eWorkflowLaunched;
                m_ButtonEworkflow.DropDown.Items.Add(item);
            }

            if (!instrumentProcedures.Any() && !recentProcedures.Any())
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = ChromeleonProperties.Resources.eWorkflowNoMatchesFound;
                m_ButtonEworkflow.DropDown.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns only whether the controller vault lookup succeeded; the vault itself is
        /// discarded.
        /// </summary>
        private Boolean ControllerVaultExists()
        {
            IDataSource controllerVault;
            return DataVaultFavorites.TryGetControllerVault(Instrument.ApplicationUri, out controllerVault);
        }

        /// <summary>
        /// Gives the Queue tab an error icon when any item is Failing or has a device or method
        /// synchronization error, a warning icon when the only problems come from
        /// IsSychronizationError, and no icon otherwise or while queue items are not ready.
        /// Example: [warning item, failing item] first sets the warning and then the error, which
        /// ends the loop.
        /// </summary>
        private void UpdateQueueTabImage()
        {
            Image newImage = null;
            if (
                Instrument != null
                && Instrument.QueueItemsReady)
            {
                var problemItems = Instrument.QueueItems
                    .Where(item => 
                        item.RunState == SequenceQueueItemState.Failing 
                        || item.RunState == SequenceQueueItemState.DeviceSynchronizationError
                        || item.RunState == SequenceQueueItemState.MethodSynchronizationError
                        || RunStatusCellModel.IsSychronizationError(item)
                    ).SafeToList(false);
                foreach (var problemItem in problemItems)
                {
                    if (problemItem.RunState == SequenceQueueItemState.Failing
                        || problemItem.RunState == SequenceQueueItemState.DeviceSynchronizationError
                        || problemItem.RunState == SequenceQueueItemState.MethodSynchronizationError)
                    {
                        newImage = ChromeleonProperties.Resources.Error_16x16;
                        // An error outranks any warning, so the search stops at the first error; a
                        // warning does not stop it, because a later item may still be an error.
                        break;
                    }
                    else if (RunStatusCellModel.IsSychronizationError(problemItem))
                    {
                        newImage = ChromeleonProperties.Resources.Warning_16x16;
                    }
                }
            }

            if (m_TabPageQueueView.Image != newImage)
            {
                m_TabPageQueueView.Image = newImage;
            }
        }

        /// <summary>
        /// Applies the TabVisibility flags, one per tab. Home, Filter and Equilibration also need
        /// their panel set or feature, the Audit tab appears when either audit flag is set, and the
        /// connection tab is left alone. For example, AuditHistorical alone shows the Audit tab
        /// with only the historical option turned on.
        /// </summary>
        private void UpdateTabVisibility()
        {
            if (m_HomePanelSet != null && (TabVisibility & TabVisibilityOptions.Home) == TabVisibilityOptions.Home)
            {
                m_TabPageHome.Show();
            }
            else
            {
                m_TabPageHome.Hide();
            }

            foreach (TabPageAdv tabPage in m_TabInstrumentView.TabPages)
            {
                if (tabPage.Tag != null) //User tab?
                {
                    if ((TabVisibility & TabVisibilityOptions.Device) == TabVisibilityOptions.Device)
                    {
                        tabPage.Show();
                    }
                    else
                    {
                        tabPage.Hide();
                    }
                }
            }

            if ((TabVisibility & TabVisibilityOptions.MSFilter) == TabVisibilityOptions.MSFilter
                && Instrument != null && Instrument.SupportsFeature(InstrumentFeature.MasterScans))
            {
                m_TabPageFilterView.Show();
            }
            else
            {
                m_TabPageFilterView.Hide();
            }

            if ((TabVisibility & TabVisibilityOptions.SmartX) == TabVisibilityOptions.SmartX
                && EquilibrationPanelSet != null)
            {
                m_TabPageEquilibration.Show();
            }
            else
            {
                m_TabPageEquilibration.Hide();
            }

            if ((TabVisibility & TabVisibilityOptions.AuditRealTime) == TabVisibilityOptions.AuditRealTime
                || (TabVisibility & TabVisibilityOptions.AuditHistorical) == TabVisibilityOptions.AuditHistorical)
            {
                m_TabPageAuditView.Show();
                // The log control's options are set only while the Audit tab is shown; hiding the
                // tab leaves its last options in place.
                m_InstrumentLogControl.HistoricalOption = (TabVisibility & TabVisibilityOptions.AuditHistorical) == TabVisibilityOptions.AuditHistorical;
                m_InstrumentLogControl.RealTimeOption = (TabVisibility & TabVisibilityOptions.AuditRealTime) == TabVisibilityOptions.AuditRealTime;
            }
            else
            {
                m_TabPageAuditView.Hide();
            }

            if ((TabVisibility & TabVisibilityOptions.Queue) == TabVisibilityOptions.Queue)
            {
                m_TabPageQueueView.Show();
            }
            else
            {
                m_TabPageQueueView.Hide();
            }

            if ((TabVisibility & TabVisibilityOptions.Status) == TabVisibilityOptions.Status)
            {
                m_TabPageStatus.Show();
            }
            else
            {
                m_TabPageStatus.Hide();
            }
        }

        /// <summary>
        /// Returns the item's ModuleId unchanged; the item must not be null.
        /// </summary>
        private String DeviceGrouping(IPanelItem item)
        {
            // We are using ModuleID as a device's component ID was hard-coded as Pump_Component for all devices up until Chromeleon 7.0.
            // By using ModuleID we retain compatibility with earlier releases.
            return item.ModuleId;
        }
    }
}
