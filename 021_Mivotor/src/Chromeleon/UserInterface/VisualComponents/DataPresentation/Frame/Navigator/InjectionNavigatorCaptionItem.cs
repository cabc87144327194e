/*
 * Shows the injections of the current sample list as sub-items of a navigator caption, keeps them
 * in step with the context and marks which ones have unsaved changes or are overlaid. Context,
 * data-item and reloader events all lead to SyncWithContext. It filters the sample list by the
 * caption's filter text, merges the result into the existing sub-items (reusing matching items,
 * creating and disposing the rest), then refreshes save and overlay states. The filter text is
 * typed into an optional filter box in the caption's tail controls through an in-place editor, and
 * each real change of it triggers a resync. Event subscriptions made in the constructor are undone
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class InjectionNavigatorCaptionItem : NavigatorCaptionItem
    {
        /// <summary>
        /// Copied into every InjectionNavigatorItem created here; when false, UpdateSaveableStates
        /// returns without touching any item.
        /// </summary>
        private bool m_SaveButtonsEnabled;
        private bool m_OverlayButtonsEnabled;

        /// <summary>
        /// Present only when the constructor was asked for a filter box; null otherwise, so each
        /// use checks for null.
        /// </summary>
        private RichListBoxItemFilterTextBox m_FilterBox;
        /// <summary>
        /// Created lazily on the first click into the filter box and then reused; its FilterChanged
        /// event feeds FilterString.
        /// </summary>
        private FilterTextBoxInplaceEditor m_FilterTextBoxInplaceEditor;
        /// <summary>
        /// Null or empty means no filtering; see GetFilteredInjections.
        /// </summary>
        private string m_FilterString;

        /// <summary>
        /// Stays null when no sequence was current at construction or when Register returned null;
        /// Dispose only unhooks it when set.
        /// </summary>
        private RunningSequenceReloader m_RunningSequenceReloader;

        /// <summary>
        /// Filter string of the caption filter box control. Setting a new filter string
        /// sets filter string in both the UI control and the caption. In case of an empty form
        /// no filtering is performed.
        /// </summary>
        public string FilterString
        {
            get { return m_FilterString; }
            set
            {
                // The comparison ignores case, so changing only the letter case of the filter
                // neither updates the box nor resyncs the list.
                if (!string.Equals(m_FilterString, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_FilterString = value;

                    if (m_FilterBox != null)
                    {
                        m_FilterBox.Text = value;
                    }

                    // Refilters the injections, which also updates the caption text and the
                    // invalid-filter marking.
                    SyncWithContext();
                }
            }
        }

        public InjectionNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled)
            : this(environment, saveButtonsEnabled, overlayButtonsEnabled, false)
        {
        }

        /// <summary>
        /// LoadInjectionItems runs here, and it, the saveable-state event and the reloader events
        /// all end in SyncWithContext, so the list is filled as soon as the item is built.
        /// </summary>
        public InjectionNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled, bool filterTextBoxEnabled)
            : base(environment)
        {
            // These handlers are removed in Dispose, so the context keeps a reference to
            // this item until it is disposed.
            environment.Context.OnSampleChanged += Context_OnSampleChanged;
            environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
            environment.Context.OnSampleListChanged += Context_OnSampleListChanged;

            Text = Resources.NAME_CAPTION_INJECTION_NAVIGATOR;
            m_SaveButtonsEnabled = saveButtonsEnabled;
            m_OverlayButtonsEnabled = overlayButtonsEnabled;

            if (filterTextBoxEnabled)
            {
                m_FilterBox = new RichListBoxItemFilterTextBox();
                m_FilterBox.Text = FilterString;
                m_FilterBox.Font = ItemFont;
                // Placing the box in TailControls puts it on the caption row; clicks on it are
                // handled in OnItemClicked by comparing e.Control with this box.
                TailControls.Add(m_FilterBox);
            }

            LoadInjectionItems();

            environment.DataItems.SaveableStateUpdated += DataItems_SaveableStateUpdated;

            if (ContextHelper != null && ContextHelper.CurrentSequence != null)
            {
                // Register may return null, in which case no reload events are hooked and no
                // reload is started.
                m_RunningSequenceReloader = RunningSequenceReloader.Register(ContextHelper.CurrentSequence, this);

                if (m_RunningSequenceReloader != null)
                {
                    m_RunningSequenceReloader.StartedInjectionReloaded += new EventHandler<InjectionChangedEventArgs>(OnStartedInjectionReloaded);
                    m_RunningSequenceReloader.FinishedInjectionReloaded += new EventHandler<InjectionChangedEventArgs>(OnFinishedInjectionReloaded);
                    // Starts reloading irrespective to the sequence running status.
                    RunningInjectionReloader.ReloadRunningInjection(ContextHelper.CurrentSequence);
                }
            }
        }

        /// <summary>
        /// Both the start and the end of a running-injection reload resync the list and its states.
        /// </summary>
        private void OnFinishedInjectionReloaded(object sender, InjectionChangedEventArgs e)
        {
            SyncWithContext();
        }

        private void OnStartedInjectionReloaded(object sender, InjectionChangedEventArgs e)
        {
            SyncWithContext();
        }

        private void DataItems_SaveableStateUpdated(object sender, SaveableStateUpdatedEventArgs e)
        {
            UpdateSaveableStates();
        }

        /// <summary>
        /// Only the chromatogram overlay entry of the context matters here; other data-object
        /// changes are ignored.
        /// </summary>
        private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            if (e.Id == "ChromatogramOverlayData")
            {
                SyncWithContext();
            }
        }

        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {            
            // A null sample while the sequence is reloading is ignored, so the list is not
            // resynced during the reload.
            if (e.SampleContextData.Sample == null && ContextHelper.IsSequenceReloading)
            {
                return;
            }

            SyncWithContext();

            //Starts reloading the injection if running injection is found for the selected injection.
            if (e.SampleContextData.Sample != null 
                && RunningInjectionReloader.IsRunning(e.SampleContextData.Sample)
                && !RunningInjectionReloader.IsReloading(e.SampleContextData.Sample))
            {
                RunningInjectionReloader.ReloadInjection(e.SampleContextData.Sample);
            }
        }

        private void Context_OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            // Same guard as the sample handler: an empty sample list during a sequence reload is
            // ignored.
            if (!e.SampleListData.Samples.Any() && ContextHelper.IsSequenceReloading)
            {
                return;
            }

            // When overlay entries whose injection lost its data source were pruned, the handler
            // returns here without calling SyncWithContext.
            if (AdjustedOverlayData())
            {
                return;
            }

            SyncWithContext();
        }

        private void m_FilterTextBoxInplaceEditor_FilterChanged(object sender, EventArgs e)
        {
            // Assigning through the property resyncs only when the text differs from the current
            // filter, ignoring case.
            FilterString = m_FilterTextBoxInplaceEditor.FilterTextBoxControl.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
                Environment.Context.OnSampleListChanged -= Context_OnSampleListChanged;
                Environment.DataItems.SaveableStateUpdated -= DataItems_SaveableStateUpdated;
            }

            if (disposing && m_RunningSequenceReloader != null)
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method.
                m_RunningSequenceReloader.StartedInjectionReloaded -= new EventHandler<InjectionChangedEventArgs>(OnStartedInjectionReloaded);
                m_RunningSequenceReloader.FinishedInjectionReloaded -= new EventHandler<InjectionChangedEventArgs>(OnFinishedInjectionReloaded);
                // Releases this item from the reloader it was registered with in the constructor.
                m_RunningSequenceReloader.Unregister(this);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Overridable factory used for every navigator item this caption creates, both in
        /// LoadInjectionItems and in CreateInjectionNavigator.
        /// </summary>
        protected virtual InjectionNavigatorItem CreateInjectionNavigatorItem(InjectionData injectionData, bool saveButtonsEnabled, bool overlayButtonsEnabled)
        {
            return new InjectionNavigatorItem(Environment, injectionData, m_SaveButtonsEnabled, m_OverlayButtonsEnabled, this);
        }

        /// <summary>
        /// Rebuilds the sub-items from scratch: disposes existing items, wraps each filtered
        /// injection in InjectionData, orders them by position in their parent's children and adds
        /// one navigator item each.
        /// </summary>
        private void LoadInjectionItems()
        {
            ClearAndDisposeSubItems();
            var injectionData = new List<InjectionData>();

            var injectionsToShow = GetFilteredInjections();

            foreach (var injection in injectionsToShow)
            {
                injectionData.Add(new InjectionData(injection));
            }

            // List.Sort is unstable, so injections with equal positions have no fixed order.
            injectionData.Sort(new InjectionDataComparer());

            InjectionNavigatorItem navigatorItem;
            foreach (var injection in injectionData)
            {
                navigatorItem = CreateInjectionNavigatorItem(injection, m_SaveButtonsEnabled, m_OverlayButtonsEnabled);
                navigatorItem.Font = ItemFont;
                SubItems.Add(navigatorItem);
            }

            // After the rebuild the sync refreshes the caption text, save states and overlay
            // states.
            SyncWithContext();
        }

        // If sequence is filtered, filter the injection list before adding them to navigation.
        private List<IInjection> GetFilteredInjections()
        {
            // With no filter, the caption shows its plain name, any invalid-filter marking is
            // cleared and a copy of the whole sample list is returned.
            if (string.IsNullOrEmpty(m_FilterString))
            {
                Text = Resources.NAME_CAPTION_INJECTION_NAVIGATOR;
                SetInvalidFilterText(false);
                return new List<IInjection>(ContextHelper.CurrentSampleList);
            }

            var totalCount = ContextHelper.CurrentSampleList.Count;
            // Injections with no name always pass; the rest must contain the filter text, ignoring
            // case under the current culture.
            var injectionsToShow = ContextHelper.CurrentSampleList.Where(
                injection => string.IsNullOrEmpty(injection.Name) || injection.Name.Contains(FilterString, StringComparison.CurrentCultureIgnoreCase)).ToList();

            var filteredCount = injectionsToShow.Count;
            // Example: 10 injections of which 3 match give a caption formatted from the name, 3
            // and 10; if all 10 match, the plain name is shown.
            if (filteredCount < totalCount)
            {
                Text = string.Format(Resources.FORMATTER_FILTERED_ITEMS,
                    Resources.NAME_CAPTION_INJECTION_NAVIGATOR, filteredCount, totalCount);
            }
            else
            {
                Text = Resources.NAME_CAPTION_INJECTION_NAVIGATOR;
            }

            // The filter is marked invalid only when it hides every injection of a non-empty list;
            // an empty sample list never marks it.
            SetInvalidFilterText(0 == filteredCount && 0 < totalCount);
            return injectionsToShow;
        }

        /// <summary>
        /// Used by the merge in SyncWithContext to create a single item with the caption's item
        /// font.
        /// </summary>
        private InjectionNavigatorItem CreateInjectionNavigator(IInjection injection)
        {
            var item = new InjectionData(injection);
            InjectionNavigatorItem newNavigatorItem = CreateInjectionNavigatorItem(item, m_SaveButtonsEnabled, m_OverlayButtonsEnabled);
            newNavigatorItem.Font = ItemFont;
            return newNavigatorItem;
        }

        /// <summary>
        /// Swaps in the merged list while the group is closed, then restores the previous open
        /// state and the owner's TopIndex so the first visible row stays where it was.
        /// </summary>
        private void SetSubItemList(IEnumerable<InjectionNavigatorItem> newList)
        {
            var firstShownIndex = Owner != null ? Owner.TopIndex : 0;
            var oldIsGroupOpen = IsGroupOpen;
            IsGroupOpen = false;

            SubItems.Clear();
            foreach (InjectionNavigatorItem item in newList)
            {
                SubItems.Add(item);
            }

            IsGroupOpen = oldIsGroupOpen;
            if (Owner != null)
            {
                Owner.TopIndex = firstShownIndex;
            }
        }

        /// <summary>
        /// Drops overlay entries whose injection has lost its data source and writes the pruned
        /// overlay set back to the context; returns true only if something was dropped. Nothing is
        /// checked unless the current overlays include more than the current chromatogram.
        /// </summary>
        private bool AdjustedOverlayData()
        {
            var injectionRemovedOrReloaded = false;
            var currentChromatogramOverlayData = ContextHelper.CurrentChromatogramOverlays;
            if (currentChromatogramOverlayData != null &&
                currentChromatogramOverlayData.ContainsOverlaysExceptCurrentChromatogram)
            {
                var overlayHintList = new List<OverlayHint<ChromatogramOverlayItem>>();
                foreach (var overlayItem in currentChromatogramOverlayData.Items)
                {
                    // Entries with a null Injection are kept.
                    if (overlayItem.OverlayItem.Injection != null &&
                        overlayItem.OverlayItem.Injection.DataSource == null)
                    {
                        injectionRemovedOrReloaded = true;
                    }
                    else
                    {
                        overlayHintList.Add(overlayItem);
                    }
                }               

                if (injectionRemovedOrReloaded)
                {
                    var newChromatogramOverlayData = new ChromatogramOverlayData(overlayHintList);
                    // If the pruned set holds no overlay besides the current chromatogram, the
                    // context overlays are set to null.
                    ContextHelper.CurrentChromatogramOverlays = newChromatogramOverlayData.ContainsOverlaysExceptCurrentChromatogram ? newChromatogramOverlayData : null;

                }
            }
            return injectionRemovedOrReloaded;
        }

        /// <summary>
        /// Two-pointer merge of the filtered context list into the current sub-items, keeping the
        /// existing item objects for injections that are still shown.
        /// </summary>
        private void SyncWithContext()
        {
            var itemListChanged = false;
            var sortedItems = SubItems.Cast<InjectionNavigatorItem>().ToList();
            var injectionsToShow = GetFilteredInjections();

            int contextIndex = 0;
            int itemIndex = 0;

            // Example: shown [A,B,C], items [A,C,D]. A matches; at C, B has no item but C is still
            // shown, so a new B item is inserted before C; C then matches; D is left over and
            // disposed by the last loop, giving [A,B,C].
            while (contextIndex < injectionsToShow.Count && itemIndex < sortedItems.Count)
            {
                IInjection contextInjection = injectionsToShow[contextIndex];
                InjectionNavigatorItem item = sortedItems[itemIndex];
                IInjection sortedItemInjection = item.InjectionData.Injection;

                if (contextInjection == sortedItemInjection)
                {
                    itemIndex++;
                    contextIndex++;
                }
                else if (injectionsToShow.Contains(sortedItemInjection))
                {
                    // The current item's injection appears later in the shown list, so the context
                    // injection has no item yet and gets one inserted before it.
                    sortedItems.Insert(itemIndex, CreateInjectionNavigator(contextInjection));
                    itemIndex++;
                    itemListChanged = true;
                    contextIndex++;
                }
                else
                {
                    // The item's injection is no longer shown; it is disposed and removed, and the
                    // same context injection is compared with the next item.
                    item.Dispose();
                    sortedItems.RemoveAt(itemIndex);
                    itemListChanged = true;
                }
            }

            while (contextIndex < injectionsToShow.Count)
            {
                // Remaining context injections have no item yet and are appended.
                sortedItems.Add(CreateInjectionNavigator(injectionsToShow[contextIndex]));
                itemIndex++;
                itemListChanged = true;
                contextIndex++;
            }

            while (itemIndex < sortedItems.Count)
            {
                // Items past the last shown injection are disposed.
                sortedItems[itemIndex].Dispose();
                sortedItems.RemoveAt(itemIndex);
                itemListChanged = true;
            }

            // SubItems is only replaced when the merge changed something, so an unchanged list
            // does not close and reopen the group.
            if (itemListChanged)
            {
                SetSubItemList(sortedItems);
            }

            // Save and overlay states are refreshed on every sync, even when the list did not
            // change.
            UpdateSaveableStates();
            var chromatogramOverlayData = ContextHelper.CurrentChromatogramOverlays;
            foreach (InjectionNavigatorItem navigatorItem in SubItems)
            {
                navigatorItem.UpdateOverlayState(chromatogramOverlayData);
                navigatorItem.UpdateSelectedState(chromatogramOverlayData);
            }
        }

        private void SetInvalidFilterText(bool invalidFilterText)
        {
            // Marks both the in-place editor and the caption filter box, whichever exist.
            if (m_FilterTextBoxInplaceEditor != null)
                m_FilterTextBoxInplaceEditor.InvalidFilterText = invalidFilterText;

            if (m_FilterBox != null)
                m_FilterBox.InvalidFilterText = invalidFilterText;
        }

        private void UpdateSaveableStates()
        {
            if (!m_SaveButtonsEnabled)
            {
                return;
            }

            // The dictionary is keyed by the injection id that ModifiedItemFilter derives from
            // each data item.
            var modifiedStates = Environment.DataItems.GetSaveableStates(ModifiedItemFilter);
            ISaveableState modifiedState;
            foreach (InjectionNavigatorItem navigatorItem in SubItems)
            {
                // Items without an entry have their save button reset to None with an empty
                // tooltip.
                if (modifiedStates.TryGetValue(navigatorItem.InjectionData.Injection.Id, out modifiedState))
                {
                    navigatorItem.SaveButtonState = modifiedState.State;
                    // A state without its own tooltip message falls back to the generic resource
                    // text.
                    navigatorItem.SaveButton.ToolTipText = !string.IsNullOrEmpty(modifiedState.ToolTipMessage) ? modifiedState.ToolTipMessage : Resources.SaveModifiedInjection;
                }
                else
                {
                    navigatorItem.SaveButtonState = ModificationState.None;
                    navigatorItem.SaveButton.ToolTipText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps a data item to an injection id: a chromatogram gives its injection's id, a signal
        /// gives its parent's id when that parent is an injection, anything else gives Guid.Empty.
        /// </summary>
        private static Guid ModifiedItemFilter(Mivotor.Chromeleon.Data.IDataItem item)
        {
            var chromatogram = item as Mivotor.Chromeleon.Data.IChromatogram;
            if (chromatogram != null)
            {
                return chromatogram.Injection.Id;
            }
            var signal = item as Mivotor.Chromeleon.Data.ISignal;
            if (signal != null)
            {
                var injection = signal.Parent as Mivotor.Chromeleon.Data.IInjection;
                if (injection != null)
                {
                    return injection.Id;
                }
            }
            return Guid.Empty;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            if (m_FilterBox != null)
            {
                // The filter box follows the caption's item font.
                m_FilterBox.Font = ItemFont;
            }

            // Resyncs after the base class has applied the new font.
            SyncWithContext();
        }

        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            base.OnItemClicked(e);

            if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick
                && m_FilterBox != null && e.Control == m_FilterBox)
            {
                // A click on the filter icon clears a non-empty filter; any other click in the
                // box, or a click on the icon with no filter, opens the in-place editor.
                if (m_FilterBox.PositionInsideFilterIcon(e.Mouse.Location)
                    && !string.IsNullOrEmpty(FilterString))
                {
                    ResetFilter();
                }
                else
                {
                    // Create edit control or get focus
                    CreateFilterTextBoxInplaceEditor(m_FilterBox);
                }
            }
        }

        private void ResetFilter()
        {
            FilterString = string.Empty;
        }

        /// <summary>
        /// The editor is built and subscribed only once, so later clicks just show it again over
        /// the owner list.
        /// </summary>
        private void CreateFilterTextBoxInplaceEditor(RichListBoxItemFilterTextBox filterBox)
        {
            // Create inplace editor
            if (m_FilterTextBoxInplaceEditor == null)
            {
                m_FilterTextBoxInplaceEditor = new FilterTextBoxInplaceEditor(filterBox, this);
                m_FilterTextBoxInplaceEditor.FilterChanged += m_FilterTextBoxInplaceEditor_FilterChanged;
            }

            m_FilterTextBoxInplaceEditor.ShowParameterValueEditControl(Owner);
        } 

        /// <summary>
        /// Orders injections by their index in their parent's children; an InjectionData without an
        /// Injection counts as index -1 and sorts first.
        /// </summary>
        private class InjectionDataComparer : IComparer<InjectionData>
        {
            private const int x_smaller_y = -1;
            private const int x_equals_y = 0;
            private const int x_greater_y = 1;

            public int Compare(InjectionData x, InjectionData y)
            {
                // Assumes every non-null injection has a non-null Parent.
                var x_caption = x.Injection != null ? x.Injection.Parent.Children.IndexOf(x.Injection) : -1;
                var y_caption = y.Injection != null ? y.Injection.Parent.Children.IndexOf(y.Injection) : -1;

                if (x_caption < y_caption) return x_smaller_y;
                if (x_caption > y_caption) return x_greater_y;

                return x_equals_y;
            }
        }
    }
}
