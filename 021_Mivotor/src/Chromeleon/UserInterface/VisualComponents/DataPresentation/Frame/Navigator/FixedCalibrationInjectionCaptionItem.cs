/*
 * Shows a navigator caption group listing the fixed calibration injections of the active
 * processing method. When that list or the calibration mode changes, it also repairs the current
 * sample and the chromatogram overlays. Sync is the central step: it reads the active method
 * through ContextHelper, then hides and empties the group unless the mode is Fixed and the fixed
 * list has entries; otherwise it diffs the list against the existing sub-items. Context sample and
 * processing-method events, the method's two fixed-list events and the settings' PropertyChanged
 * all lead back to Sync. Just before the method resynchronizes its fixed list, the URIs of the
 * current sample and overlay injections are recorded. Afterwards, any of those injections left
 * without a parent can be looked up again in ItemCache by URI and swapped in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    internal class FixedCalibrationInjectionCaptionItem : NavigatorCaptionItem
    {
        /// <summary>
        /// Changed only through the ProcessingMethod setter, so event subscriptions always follow
        /// the stored method.
        /// </summary>
        private IProcessingMethod m_ProcessingMethod;
        /// <summary>
        /// Maps each injection to its Url, captured before the fixed list is resynchronized;
        /// TryGetValidInjection reads it after the injection may have lost its parent.
        /// </summary>
        private Dictionary<IInjection, Uri> m_InjectionUriDictionary;
        /// <summary>
        /// Holds the settings object whose PropertyChanged is currently subscribed, so that same
        /// object can be detached later even if the method's settings are replaced.
        /// </summary>
        private IGlobalCalibrationSettings m_GlobalCalibrationSettings;

        public IProcessingMethod ProcessingMethod
        {
            get { return m_ProcessingMethod; }
            // Assigning the same reference does nothing, which avoids attaching the handlers
            // twice; otherwise handlers move from the old method to the new one, and the helpers
            // skip null on either side.
            set
            {
                if (m_ProcessingMethod == value)
                    return;
                UnsubscribeFromProcessingMethodEvents(m_ProcessingMethod);
                m_ProcessingMethod = value;
                SubscribeToProcessingMethodEvents(m_ProcessingMethod);
            }
        }

        /// <summary>
        /// Created lazily on first access, so callers never see null.
        /// </summary>
        private Dictionary<IInjection, Uri> InjectionUriDictionary
        {
            get
            {
                if (m_InjectionUriDictionary == null)
                    m_InjectionUriDictionary = new Dictionary<IInjection, Uri>();
                return m_InjectionUriDictionary;
            }
        }

        public FixedCalibrationInjectionCaptionItem(IDataPresentationEnvironment environment)
            : base(environment)
        {
            Text = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NAME_CAPTION_FIXED_CALIBRATION_INJECTIONS;
            // These subscriptions are removed in Dispose; the immediate Sync makes the initial
            // visibility and sub-items match the current context.
            ContextHelper.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
            ContextHelper.Context.OnSampleChanged += Context_OnSampleChanged;
            Sync();
        }

        private void Sync()
        {
            // Re-reading the method on every Sync also moves the event subscriptions through the
            // property setter.
            ProcessingMethod = ContextHelper.FindActiveProcessingMethod();
            if (ProcessingMethod == null)
            {
                ClearAndHide();
                return;
            }
            // Any mode other than Fixed hides the group, even when a fixed injection list exists.
            if (ProcessingMethod.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.Fixed)
            {
                ClearAndHide();
                return;
            }
            IInjectionList injectionList = ProcessingMethod.Calibration.FixedInjectionList;
            if (injectionList.Count == 0)
            {
                ClearAndHide();
                return;
            }
            ShowAndSyncInjections(injectionList);
        }

        private void ClearAndHide()
        {
            if (SubItems.Count > 0)
            {
                // If the group is open, it is closed while the sub-items are disposed and then
                // reopened, so the user's open state survives the clear.
                bool clearAfterwards = IsGroupOpen;
                if (clearAfterwards)
                    CloseGroup();
                ClearAndDisposeSubItems();
                if (clearAfterwards)
                    OpenGroup();
            }
            Visible = false;
        }

        /// <summary>
        /// Compares by reference across all sub-items, so each call is linear in the number of
        /// items shown.
        /// </summary>
        private bool IsInSubItems(IInjection injection)
        {
            foreach (FixedCalibrationInjectionItem item in SubItems)
            {
                if (item.Injection == injection)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Diffs by injection identity: adds items for new injections, removes items whose
        /// injection left the list and keeps the rest in place. For example, shown A,B with list
        /// B,C adds C at the end, disposes A and keeps B.
        /// </summary>
        private void ShowAndSyncInjections(IInjectionList injectionList)
        {
            List<FixedCalibrationInjectionItem> itemsToAdd = new List<FixedCalibrationInjectionItem>();
            foreach (IInjection injection in injectionList)
            {
                if (!IsInSubItems(injection))
                    itemsToAdd.Add(new FixedCalibrationInjectionItem(Environment, injection, this));
            }
            List<FixedCalibrationInjectionItem> itemsToRemove = new List<FixedCalibrationInjectionItem>();
            foreach (FixedCalibrationInjectionItem item in SubItems)
            {
                if (!injectionList.Contains(item.Injection))
                    itemsToRemove.Add(item);
            }
            // SubItems and the group's open state are touched only when something was actually
            // added or removed.
            if (itemsToRemove.Count > 0 || itemsToAdd.Count > 0)
            {
                bool addRemoveAfterwards = IsGroupOpen;
                if (addRemoveAfterwards)
                    CloseGroup();
                foreach (FixedCalibrationInjectionItem itemToRemove in itemsToRemove)
                {
                    // Each removed item is disposed before it leaves SubItems, as ClearAndHide
                    // also does.
                    itemToRemove.Dispose();
                    SubItems.Remove(itemToRemove);
                }
                foreach (FixedCalibrationInjectionItem itemToAdd in itemsToAdd)
                {
                    SubItems.Add(itemToAdd);
                }
                if (addRemoveAfterwards)
                    OpenGroup();
            }

            // Selection is recomputed for every item even when nothing changed: an item is
            // selected when its injection is the current sample or appears in the overlays for the
            // current channel.
            IInjection currentInjection = ContextHelper.CurrentSample;
            string currentChannelName = ContextHelper.CurrentChannelName;
            ChromatogramOverlayData currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays;
            foreach (FixedCalibrationInjectionItem item in SubItems)
            {
                item.Selected = (currentInjection != null && item.Injection == currentInjection) || (currentChromatogramOverlays != null && currentChromatogramOverlays.ContainsInjectionOfCurrentChannel(item.Injection, currentChannelName, false));
            }
            Visible = true;
        }

        private void SubscribeToProcessingMethodEvents(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
                return;
            processingMethod.SynchronizingFixedInjectionList += ProcessingMethod_SynchronizingFixedInjectionList;
            processingMethod.FixedInjectionListSynchronized += ProcessingMethod_FixedInjectionListSynchronized;
            // Detaches from the previously stored settings before attaching to the new method's
            // settings, so at most one settings object is watched at a time.
            if (m_GlobalCalibrationSettings != null)
                m_GlobalCalibrationSettings.PropertyChanged -= GlobalCalibrationSettings_PropertyChanged;
            m_GlobalCalibrationSettings = processingMethod.GlobalCalibrationSettings;
            if (m_GlobalCalibrationSettings != null)
                m_GlobalCalibrationSettings.PropertyChanged += GlobalCalibrationSettings_PropertyChanged;
        }

        private void UnsubscribeFromProcessingMethodEvents(IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
                return;
            processingMethod.SynchronizingFixedInjectionList -= ProcessingMethod_SynchronizingFixedInjectionList;
            processingMethod.FixedInjectionListSynchronized -= ProcessingMethod_FixedInjectionListSynchronized;
            // m_GlobalCalibrationSettings keeps its reference here; the next subscribe detaches it
            // again before replacing it.
            if (m_GlobalCalibrationSettings != null)
                m_GlobalCalibrationSettings.PropertyChanged -= GlobalCalibrationSettings_PropertyChanged;
        }

        private void GenerateInjectionUriDictionary()
        {
            // Rebuilt from scratch on each call: the current sample first, then the overlay
            // injections. Null injections are skipped, and an injection already added, such as the
            // current sample in an overlay, is not added twice.
            InjectionUriDictionary.Clear();

            IInjection currentSample = ContextHelper.CurrentSample;
            if (currentSample != null)
                InjectionUriDictionary.Add(currentSample, currentSample.Url);

            ChromatogramOverlayData overlayData = ContextHelper.CurrentChromatogramOverlays;
            if (overlayData != null)
            {
                foreach (var hint in overlayData.Items)
                {
                    IInjection injection = hint.OverlayItem.Injection;
                    if (injection != null && !InjectionUriDictionary.ContainsKey(injection))
                        InjectionUriDictionary.Add(injection, injection.Url);
                }
            }
        }

        /// <summary>
        /// A current sample with no parent is replaced by the instance reloaded by URI, if one is
        /// found. A sample still owned by a processing method is replaced by the first entry of the
        /// current sample list once the mode is no longer Fixed. In every other case the sample is
        /// left as is.
        /// </summary>
        private void UpdateCurrentInjection()
        {
            IInjection currentSample = ContextHelper.CurrentSample;
            if (currentSample != null)
            {
                if (currentSample.Parent == null)
                {
                    IInjection newInjection;
                    if (TryGetValidInjection(currentSample, out newInjection))
                        ContextHelper.CurrentSample = newInjection;
                }
                else if (currentSample.Parent is IProcessingMethod)
                {
                    if (ProcessingMethod != null && ProcessingMethod.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.Fixed)
                    {
                        IList<IInjection> currentSampleList = ContextHelper.CurrentSampleList;
                        if (currentSampleList != null && currentSampleList.Count > 0)
                            ContextHelper.CurrentSample = currentSampleList[0];
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new hint list. Hints with a null injection or a normally parented injection are
        /// kept. Hints with a method-owned injection are dropped when the mode is not Fixed. Hints
        /// with a parentless injection are replaced by the reloaded injection, or dropped if none
        /// is found. The new data is published only when something was dropped or replaced.
        /// </summary>
        private void UpdateChromatogramOverlay()
        {
            bool overlayItemsChanged = false;
            ChromatogramOverlayData overlayData = ContextHelper.CurrentChromatogramOverlays;
            if (overlayData != null)
            {
                List<OverlayHint<ChromatogramOverlayItem>> changedHints = new List<OverlayHint<ChromatogramOverlayItem>>();
                foreach (var hint in overlayData.Items)
                {
                    IInjection injection = hint.OverlayItem.Injection;
                    if (injection == null)
                    {
                        changedHints.Add(new OverlayHint<ChromatogramOverlayItem>(hint.OverlayItem, true));
                    }
                    else if (injection.Parent is IProcessingMethod && ProcessingMethod != null && ProcessingMethod.GlobalCalibrationSettings.CalibrationMode != CalibrationMode.Fixed)
                    {
                        // This hint is not added to changedHints, so the overlay disappears from
                        // the published data.
                        overlayItemsChanged = true;
                    }
                    else if (injection.Parent == null)
                    {
                        overlayItemsChanged = true;
                        IInjection newInjection;
                        if (TryGetValidInjection(injection, out newInjection))
                        {
                            // The new overlay item keeps the original overlay type and channel and
                            // only swaps the injection.
                            changedHints.Add(new OverlayHint<ChromatogramOverlayItem>(new ChromatogramOverlayItem(hint.OverlayItem.OverlayType, newInjection, hint.OverlayItem.Channel), true));
                        }
                    }
                    else
                    {
                        changedHints.Add(new OverlayHint<ChromatogramOverlayItem>(hint.OverlayItem, true));
                    }
                }
                if (overlayItemsChanged)
                {
                    ChromatogramOverlayData newOverlayData = new ChromatogramOverlayData(changedHints);
                    ContextHelper.CurrentChromatogramOverlays = newOverlayData;
                }
            }
        }

        /// <summary>
        /// Returns the injection unchanged when it still has a parent. A parentless injection is
        /// looked up by its recorded URI in ItemCache. A null injection, a missing URI, a missing
        /// cache entry, a non-IInjection item or any exception from the cache leaves the result
        /// null and returns false.
        /// </summary>
        private bool TryGetValidInjection(IInjection injection, out IInjection newInjection)
        {
            newInjection = null;
            if (injection != null && injection.Parent == null)
            {
                Uri injectionUri;
                if (InjectionUriDictionary.TryGetValue(injection, out injectionUri))
                {
                    try
                    {
                        if (ItemCache.Exists(injectionUri))
                        {
                            IDataItem dataItem = ItemCache.GetItem(injectionUri);
                            if (dataItem != null)
                                newInjection = dataItem as IInjection;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
                newInjection = injection;
            return newInjection != null;
        }

        private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            // Only the "processingmethod" id matters; other context data changes are ignored.
            if (e.Id == "processingmethod")
                Sync();
        }

        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            Sync();
        }

        private void GlobalCalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CalibrationMode")
            {
                // Sync runs first so ProcessingMethod and the sub-items reflect the new mode
                // before the sample and the overlays are checked against it.
                Sync();
                UpdateCurrentInjection();
                UpdateChromatogramOverlay();
            }
        }

        private void ProcessingMethod_SynchronizingFixedInjectionList(object sender, EventArgs e)
        {
            // Runs before the method replaces its fixed injections, while the old injections still
            // report their Url.
            GenerateInjectionUriDictionary();
        }

        private void ProcessingMethod_FixedInjectionListSynchronized(object sender, EventArgs e)
        {
            // Same order as the mode change: refresh the list, then repair the current sample,
            // then the overlays that may reference replaced injections.
            Sync();
            UpdateCurrentInjection();
            UpdateChromatogramOverlay();
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard keeps a second Dispose from unsubscribing again or re-entering
            // the base class.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    UnsubscribeFromProcessingMethodEvents(m_ProcessingMethod);
                    ContextHelper.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
                    ContextHelper.Context.OnSampleChanged -= Context_OnSampleChanged;
                }
                base.Dispose(disposing);
            }
        }
    }

}
