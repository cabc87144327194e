/*
 * Keeps the chromatograms that use one processing method in step with edits to that method. It
 * subscribes to change events of the method, its sub-settings and its sequence. On a value change
 * it computes expected dependency hashes for each chromatogram and invalidates only the stages
 * whose hashes no longer match. Injection bindings are added through Add and held as weak
 * references; they are sorted lazily into injection order, and stale ones are pruned during that
 * sort. Dispose events of the sequence and the method raise a reload depth that defers this work,
 * and broker bulk-change events suppress the handlers until every open group has closed. A static,
 * locked registry of weak references lets GetOrCreateFor reuse a live binding for a method and
 * lets the static helpers reach bindings by sequence or all at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Common.EventBroker;
using JetBrains.Annotations;
using Math = System.Math;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring
{
    /// <summary>
    /// Listens to signals from a <see cref="IProcessingMethod"/> to
    /// update the contained model objects.
    /// </summary>
    internal sealed class ChromatogramProcessingMethodBinding : IDisposable
    {
        /// <summary>
        /// Weak references to the injection bindings, so this list does not keep them alive.
        /// Setting the list to null is what marks the binding as disposed (see IsDisposed), so
        /// every access must handle null. References whose targets were collected are removed only
        /// in SortChromatograms.
        /// </summary>
        private List<WeakReference<ChromatogramInjectionBinding>> m_ChromatogramInjectionBindings =
            new List<WeakReference<ChromatogramInjectionBinding>>();

        /// <summary>
        /// Computes the expected hash of each evaluation stage from the method and a chromatogram,
        /// which InvalidateObsoleteChromatograms compares with the hashes the chromatogram stores.
        /// It is created for the method in the constructor and disposed together with this binding.
        /// </summary>
        private readonly DependencyHashProvider m_DependencyHashProvider;
        /// <summary>
        /// Assigned last in AddEventHandlersTo and set back to null in
        /// RemoveEventHandlersFromProcessingMethod, so it is non-null exactly while the method's
        /// events are subscribed.
        /// </summary>
        private IProcessingMethod m_ProcessingMethod;
        /// <summary>
        /// Sequence captured when the method's events were subscribed. The static helpers compare
        /// it by reference to find the bindings of a sequence, and InvalidateLostChromatograms
        /// compares it with each injection's sequence.
        /// </summary>
        private ISequence m_Sequence;

        /// <summary>
        /// The sub-objects are cached at subscription so that the same instances are unsubscribed
        /// later, even if the method returns different ones by then.
        /// </summary>
        private IBlankRunSubtraction m_BlankRunSubtraction;
        private IMsSettings m_MsSettings;
        private IDetectionSettingList m_DetectionSettings;
        private IComponentList m_Components;
        private IUnidentifiedPeakGroupList m_UnidentifiedPeakGroups;
        private IDelayTimeSettings m_DelayTimeSettings;
        private ISmartDetection m_SmartDetection;
        private IUVSettings m_UvSettings;
        private IMsDetection m_MsDetection;

        /// <summary>
        /// Used to keep track of set of known bindings
        /// </summary>
        private static readonly List<WeakReference> s_KnownProcessingMethodBindings = new List<WeakReference>();

        /// <summary>
        /// Bit set of bulk-change groups that are currently open. While it is non-zero,
        /// CanRaiseEvents is false and the change handlers ignore individual edits; EndBulkChange
        /// does one recheck when the last group closes.
        /// </summary>
        private BulkChangeGroup m_BulkChangeGroup;
        /// <summary>
        /// Pairs each DataDisposing with its DataDisposed, so the reload depth is decreased only
        /// when this binding increased it. A DataDisposed whose DataDisposing was not seen leaves
        /// the depth untouched.
        /// </summary>
        private bool m_HandledSequenceDataDisposing;
        private bool m_HandledProcessingMethodDataDisposing;
        /// <summary>
        /// Records that a peak-list invalidation was requested while the reload depth was above
        /// zero. DecreaseDataItemReloadDepth carries it out once the depth returns to zero.
        /// </summary>
        private bool m_PendingPeakListInvalidations;

        public DependencyHashProvider DependencyHashProvider
        {
            get { return m_DependencyHashProvider; }
        }

        public IProcessingMethod ProcessingMethod
        {
            get { return m_ProcessingMethod; }
        }

        public bool CanRaiseEvents
        {
            get
            {
                // IsDisposed is tested before Count, so the null list of a disposed binding is
                // never dereferenced. Without any injection bindings there is nothing to
                // invalidate, so the handlers stay quiet.
                return (m_BulkChangeGroup == BulkChangeGroup.None)
                       && !IsDisposed && m_ChromatogramInjectionBindings.Count > 0
                    ;
            }
        }

        public bool IsOrphaned
        {
            // A binding that is live but no longer has any injection bindings.
            // ReleaseObsoleteChromatogramBindings disposes such bindings.
            get { return !IsDisposed && m_ChromatogramInjectionBindings.Count == 0; }
        }

        public bool IsDisposed
        {
            get { return m_ChromatogramInjectionBindings == null; }
        }

        /// <summary>
        /// Set by Add and cleared once a sort has run, so GetChromatograms sorts at most once after
        /// any batch of additions.
        /// </summary>
        private bool SortChromatogramsRequired { get; set; }

        public ChromatogramProcessingMethodBinding(IProcessingMethod processingMethod)
        {
            // Subscribes to the method at once. The binding is added to the static registry by
            // GetOrCreateFor, not by the constructor, so an instance built directly is not found
            // by the lookups.
            m_DependencyHashProvider = new DependencyHashProvider(processingMethod);

            AddEventHandlersTo(processingMethod);

            EventInspector.Register(this);
        }

        public void Dispose()
        {
            // Runs only once: the list becomes null further down, so later calls find IsDisposed
            // true and do nothing.
            if (!IsDisposed)
            {
                EventInspector.Unregister(this);
                // Clears any open bulk change before tearing down, so a later read of the group
                // sees no open group.
                m_BulkChangeGroup = BulkChangeGroup.None;
                RemoveEventHandlersFromProcessingMethod();

                // Passing false skips SortChromatograms, which would invalidate and dispose stale
                // bindings while the binding is being torn down. The list still holds null for
                // bindings that were collected, which is why each one is checked.
                var injectionBindings = GetInjectionBindings(false);
                foreach (var injectionBinding in injectionBindings)
                {
                    if (injectionBinding != null)
                    {
                        injectionBinding.Dispose();
                    }
                }

                // From here on IsDisposed is true, and both CanRaiseEvents and IsOrphaned are
                // false.
                m_ChromatogramInjectionBindings = null;
                m_DependencyHashProvider.Dispose();
                // Resets the flags that pair dispose events, so no half-open reload is left
                // recorded.
                m_HandledSequenceDataDisposing = false;
                m_HandledProcessingMethodDataDisposing = false;
            }
        }

        private void AddEventHandlersTo(ISmartDetection smartDetection)
        {
            // Overwrites the field without unsubscribing a previous instance, so a caller must
            // first call RemoveEventHandlersFromSmartDetection. OnProcessingMethodReloaded keeps
            // this order by removing every handler before adding them again.
            m_SmartDetection = smartDetection;
            m_SmartDetection.PropertyChanged += OnSmartDetectionPropertyChanged;
        }

        private void RemoveEventHandlersFromSmartDetection()
        {
            // Does nothing when no instance is subscribed, so repeated removal is harmless.
            if (m_SmartDetection != null)
            {
                m_SmartDetection.PropertyChanged -= OnSmartDetectionPropertyChanged;
                m_SmartDetection = null;
            }
        }

        private void AddEventHandlersTo(IMsDetection msDetection)
        {
            // Like the Smart Detection overload, this overwrites the field without unsubscribing
            // first; removal has to come before it.
            m_MsDetection = msDetection;
            m_MsDetection.PropertyChanged += OnMsDetectionPropertyChanged;
        }

        private void RemoveEventHandlersFromMsDetection()
        {
            // Does nothing when no instance is subscribed.
            if (m_MsDetection != null)
            {
                m_MsDetection.PropertyChanged -= OnMsDetectionPropertyChanged;
                m_MsDetection = null;
            }
        }

        private void AddEventHandlersTo(IProcessingMethod method)
        {
            // For a null method nothing is subscribed and m_ProcessingMethod stays null. That
            // leaves the binding inert, because the removal and sort methods check this field.
            if (method != null)
            {
                m_BlankRunSubtraction = method.BlankRunSubtraction;
                m_BlankRunSubtraction.PropertyChanged += OnBlankRunSubtractionPropertyChanged;

                m_Components = method.Components;
                m_Components.ListChanged += OnComponentsListChanged;

                m_UnidentifiedPeakGroups = method.UnidentifiedPeakGroups;
                m_UnidentifiedPeakGroups.ListChanged += OnUnidentifiedPeakGroupsListChanged;

                m_DelayTimeSettings = method.DelayTimeSettings;
                m_DelayTimeSettings.PropertyChanged += OnDelayTimeSettingsPropertyChanged;

                m_DetectionSettings = method.DetectionSettings;
                m_DetectionSettings.ListChanged += OnDetectionSettingsListChanged;

                m_MsSettings = method.MsSettings;
                m_MsSettings.PropertyChanged += OnMsSettingsPropertyChanged;

                m_UvSettings = method.UVSettings;
                m_UvSettings.PropertyChanged += OnUvSettingsPropertyChanged;

                AddEventHandlersTo(method.SmartDetection);
                AddEventHandlersTo(method.MsDetection);

                // The method field is assigned only after every sub-object is subscribed.
                // RemoveEventHandlersFromProcessingMethod keys on this field, so it removes all of
                // these subscriptions together.
                m_ProcessingMethod = method;
                m_ProcessingMethod.PropertyChanged += OnProcessingMethodPropertyChanged;
                m_ProcessingMethod.DataDisposing += OnProcessingMethodDataDisposing;
                m_ProcessingMethod.DataDisposed += OnProcessingMethodDataDisposed;

                m_Sequence = m_ProcessingMethod.Sequence;
                // A method without a sequence is still observed; only the sequence-level events
                // are skipped.
                if (m_Sequence != null)
                {
                    m_Sequence.DataDisposing += OnSequenceDataDisposing;
                    m_Sequence.DataDisposed += OnSequenceDataDisposed;
                    m_Sequence.PropertyChanged += OnSequencePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Nesting depth of dispose/reload cycles of the sequence and the method. While it is above
        /// zero, InvalidateObsoleteChromatograms does nothing and peak-list invalidations are only
        /// recorded as pending.
        /// </summary>
        internal int DataItemReloadDepth { get; private set; }

        internal void IncreaseDataItemReloadDepth()
        {
            DataItemReloadDepth++;
        }

        internal void DecreaseDataItemReloadDepth()
        {
            // The depth is clamped at zero, so an extra decrement cannot push it negative and
            // block later invalidations.
            DataItemReloadDepth--;

            if (DataItemReloadDepth < 0)
            {
                DataItemReloadDepth = 0;
            }

            // Example: depth 1 with a pending invalidation. The decrement gives depth 0, so the
            // deferred peak-list invalidation runs now and clears the pending flag.
            if (DataItemReloadDepth == 0 && m_PendingPeakListInvalidations)
            {
                InvalidatePeakListWithoutHashComputation();
            }
        }

        private void OnSequenceDataDisposing(object sender, DisposeEventArgs disposeEventArgs)
        {
            // The sequence and the method each keep their own flag. If both are disposing, the
            // depth reaches 2, and deferred work runs only after both DataDisposed events have
            // arrived.
            m_HandledSequenceDataDisposing = true;
            IncreaseDataItemReloadDepth();
        }

        private void OnSequenceDataDisposed(object sender, DisposeEventArgs disposeEventArgs)
        {
            // Decreases only if this binding saw the matching DataDisposing, which keeps the depth
            // balanced.
            if (m_HandledSequenceDataDisposing)
            {
                DecreaseDataItemReloadDepth();
                m_HandledSequenceDataDisposing = false;
            }
        }

        private void OnProcessingMethodDataDisposing(object sender, DisposeEventArgs disposeEventArgs)
        {
            // Same pairing as for the sequence, tracked with a separate flag.
            m_HandledProcessingMethodDataDisposing = true;
            IncreaseDataItemReloadDepth();
        }

        private void OnProcessingMethodDataDisposed(object sender, DisposeEventArgs disposeEventArgs)
        {
            // Decreases only after a DataDisposing that was seen by this binding.
            if (m_HandledProcessingMethodDataDisposing)
            {
                DecreaseDataItemReloadDepth();
                m_HandledProcessingMethodDataDisposing = false;
            }
        }
        private void OnSequencePropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            // The root-cause property name is checked first, so changes to ChromelType or
            // BindingValue do nothing here.
            if (IsValueChange(e))
            {
                // All invalidations caused by one change run inside a single
                // DelayedChromatogramEvents scope.
                using (new DelayedChromatogramEvents())
                {
                    if (e.PropertyName == "Injections")
                    {
                        // When the injections change, chromatograms can end up with a different
                        // method or sequence. Those are invalidated outright first, and then the
                        // remaining ones are checked against fresh hashes.
                        InvalidateLostChromatograms();
                        InvalidateObsoleteChromatograms();
                    }
                    else if (e.PropertyName == "DisplayingImportedResults")
                    {
                        InvalidateObsoleteChromatograms();
                    }
                    else if (e.PropertyName == "")
                    {
                        InvalidateOrRegisterPeakListWithoutHashComputation();
                    }
                }
            }
        }

        private void RemoveEventHandlersFromProcessingMethod()
        {
            // Keyed on m_ProcessingMethod: after the first call it is null, so a second call, or a
            // call on a binding that never subscribed, does nothing. Each cached sub-object is
            // unsubscribed and then cleared.
            if (m_ProcessingMethod != null)
            {
                m_BlankRunSubtraction.PropertyChanged -= OnBlankRunSubtractionPropertyChanged;
                m_BlankRunSubtraction = null;

                m_Components.ListChanged -= OnComponentsListChanged;
                m_Components = null;

                m_UnidentifiedPeakGroups.ListChanged -= OnUnidentifiedPeakGroupsListChanged;
                m_UnidentifiedPeakGroups = null;

                m_DelayTimeSettings.PropertyChanged -= OnDelayTimeSettingsPropertyChanged;
                m_DelayTimeSettings = null;

                m_DetectionSettings.ListChanged -= OnDetectionSettingsListChanged;
                m_DetectionSettings = null;

                m_UvSettings.PropertyChanged -= OnUvSettingsPropertyChanged;
                m_UvSettings = null;

                m_MsSettings.PropertyChanged -= OnMsSettingsPropertyChanged;
                m_MsSettings = null;

                RemoveEventHandlersFromSmartDetection();
                RemoveEventHandlersFromMsDetection();

                m_ProcessingMethod.PropertyChanged -= OnProcessingMethodPropertyChanged;
                m_ProcessingMethod.DataDisposing -= OnProcessingMethodDataDisposing;
                m_ProcessingMethod.DataDisposed -= OnProcessingMethodDataDisposed;

                if (m_Sequence != null)
                {
                    m_Sequence.DataDisposing -= OnSequenceDataDisposing;
                    m_Sequence.DataDisposed -= OnSequenceDataDisposed;
                    m_Sequence.PropertyChanged -= OnSequencePropertyChanged;
                    m_Sequence = null;
                }

                m_ProcessingMethod = null;
            }
        }

        #region Value-Change Detection

        private static PropertyChangedEventArgs GetRootCauseEventArgs(PropertyChangedEventArgs args)
        {
            // Walks the wrappers from the outside in. Each NestedPropertyChangedEventArgs becomes
            // the current result before its inner args are examined, and item-changed list args
            // are passed through to their property args. Any other args end the walk; if they are
            // PropertyChangedEventArgs they become the result. Example: a nested change wrapping
            // an ItemChanged list event that wraps a change of "X" yields the args naming "X".
            var rootCauseEventArgs = args;

            var eventArgs = (EventArgs) args;
            while (eventArgs != null)
            {
                var nested = eventArgs as NestedPropertyChangedEventArgs;
                if (nested != null)
                {
                    rootCauseEventArgs = nested;
                    eventArgs = nested.InnerArgs;
                    continue;
                }

                var listChanged = eventArgs as NestedPropertyListChangedEventArgs;
                if (listChanged != null && listChanged.ListChangedType == ListChangedType.ItemChanged)
                {
                    eventArgs = listChanged.PropertyChangedEventArgs;
                    continue;
                }

                var simpleArgs = eventArgs as PropertyChangedEventArgs;
                if (simpleArgs != null)
                {
                    rootCauseEventArgs = simpleArgs;
                }

                eventArgs = null;
            }

            return rootCauseEventArgs;
        }

        private static bool IsValueChange(ListChangedEventArgs args)
        {
            // Only ItemChanged list events carry a property change. Their args are cast to
            // NestedPropertyListChangedEventArgs, so any other args type for ItemChanged throws
            // InvalidCastException. Added, deleted, moved and reset events always count as value
            // changes.
            if (args.ListChangedType == ListChangedType.ItemChanged)
            {
                var itemChangedArgs = (NestedPropertyListChangedEventArgs) args;
                return IsValueChange(itemChangedArgs.PropertyChangedEventArgs);
            }

            return true;
        }

        /// <summary>
        /// Changes to ChromelType or BindingValue at the root are treated as non-value changes and
        /// ignored. A null property name counts as a value change.
        /// </summary>
        private static bool IsValueChange(PropertyChangedEventArgs args)
        {
            // The test uses the innermost property name, so a ChromelType change deep inside a
            // sub-object is ignored just like one at the top level.
            var rootCauseArgs = GetRootCauseEventArgs(args);
            var propertyName = rootCauseArgs.PropertyName;

            if (string.Equals(propertyName, "ChromelType")
                || string.Equals(propertyName, "BindingValue"))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Properties Of IProcessingMethod

        private void OnProcessingMethodPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs args)
        {
            // A null or empty property name means the whole method was reloaded: the handlers are
            // attached again and the peak lists invalidated. Of the named properties, only the
            // five listed below lead to a hash recheck; all others are ignored.
            if (CanRaiseEvents && IsValueChange(args))
            {
                if (string.IsNullOrEmpty(args.PropertyName))
                {
                    OnProcessingMethodReloaded();
                    return;
                }

                switch (args.PropertyName)
                {
                    case "RetentionTimeDetermination":
                    case "PeakWidthDetermination":
                    case "DetectionAlgorithm":
                    case "AlgorithmVersions":
                    case "MatrixBlankSubtractionEnabled":
                        InvalidateObsoleteChromatograms();
                        break;
                }
            }
        }

        private void InvalidateLostChromatograms()
        {
            // Invalidates, without comparing hashes, every chromatogram whose own method or whose
            // injection's sequence no longer matches this binding's captured method and sequence.
            // Looping over a ToArray snapshot means changes to the list during invalidation cannot
            // break the loop.
            if (!IsDisposed)
            {
                // Cache method / sequence
                var processingMethod = m_ProcessingMethod;
                // Captured once, so the comparison below uses the same method and sequence for
                // every chromatogram.
                var sequence = m_Sequence;

                ChromatogramInjectionBinding binding;
                IChromatogramInvalidationTarget chromatogram;

                using (var delayedChromatogramEvents = new DelayedChromatogramEvents())
                {
                    foreach (var weakReference in m_ChromatogramInjectionBindings.ToArray())
                    {
                        if (weakReference.TryGetTarget(out binding)
                            && !binding.IsDisposed)
                        {
                            chromatogram = binding.Chromatogram;
                            // Only targets that are also IChromatogram expose a processing method;
                            // other targets are skipped here.
                            var chromatogramInvalidationTarget = chromatogram as IChromatogram;
                            if (chromatogramInvalidationTarget != null)
                            {
                                var injection = binding.Injection;
                                var sequenceOfInjection = injection.Sequence;

                                var methodOfChromatogram = chromatogramInvalidationTarget.ProcessingMethod;
                                if (methodOfChromatogram != processingMethod
                                    || sequenceOfInjection != sequence)
                                {
                                    InvalidatePeakListWithoutHashComputation(chromatogram, false);
                                }
                            }
                        }
                    }
                }
            }
        }

        private List<IChromatogramInvalidationTarget> GetChromatograms()
        {
            // Sorting first makes the result follow injection order, and it also prunes and
            // disposes stale bindings when an Add has happened since the last sort.
            SortChromatogramsIfRequired();

            var targetChromatograms = new List<IChromatogramInvalidationTarget>();
            if (!IsDisposed)
            {
                ChromatogramInjectionBinding injectionBinding;
                IChromatogramInvalidationTarget invalidationTarget;
                foreach (var bindingWeakReference in m_ChromatogramInjectionBindings)
                {
                    if (bindingWeakReference.TryGetTarget(out injectionBinding))
                    {
                        invalidationTarget = injectionBinding.Chromatogram;
                        if (invalidationTarget != null)
                        {
                            targetChromatograms.Add(invalidationTarget);
                        }
                    }
                }
            }

            return targetChromatograms;
        }

        private void InvalidatePeakNames()
        {
            // Only raises a "Peaks" change so that names get refreshed; no hash is recomputed. The
            // foreach casts every target to the concrete Chromatogram class.
            var chromatograms = GetChromatograms();
            foreach (Evaluation.Chromatogram.Chromatogram chromatogram in chromatograms)
            {
                chromatogram.RaisePropertyChangedEvent("Peaks");
            }
        }

        private void InvalidateOrRegisterPeakListWithoutHashComputation()
        {
            // During a reload the invalidation is only recorded; DecreaseDataItemReloadDepth
            // performs it when the depth returns to zero.
            if (DataItemReloadDepth == 0)
            {
                InvalidatePeakListWithoutHashComputation();
            }
            else
            {
                m_PendingPeakListInvalidations = true;
            }
        }

        private void InvalidatePeakListWithoutHashComputation()
        {
            // Uses checkHashes true, so only the stages that have a current or pending hash are
            // invalidated.
            using (new DelayedChromatogramEvents())
            {
                foreach (var invalidationTarget in GetChromatograms())
                {
                    InvalidatePeakListWithoutHashComputation(invalidationTarget, true);
                }
            }

            // Cleared after the loop, so a request that was deferred during a reload is satisfied
            // by this pass.
            m_PendingPeakListInvalidations = false;
        }
        internal static void InvalidatePeakListWithoutHashComputation(IChromatogramInvalidationTarget target, bool checkHashes)
        {
            // With checkHashes false, all three stages are invalidated. With true, a stage is
            // invalidated only if its current or next hash is non-empty, that is, if it has been
            // computed or scheduled. Example: empty delay-time and blank-run hashes with a set
            // peak-list hash invalidate only the peak list.
            if (target != null)
            {
                var processingChangesForDelayTime = !checkHashes || (target.DelayTimeDependencyHash != DependencyHash.Empty || target.NextDelayTimeDependencyHash != DependencyHash.Empty);
                var processingChangesForBlankRun = !checkHashes || (target.BlankRunSubtractionDependencyHash != DependencyHash.Empty || target.NextBlankRunSubtractionDependencyHash != DependencyHash.Empty);
                var processingChangesForPeakList = !checkHashes || (target.PeakListDependencyHash != DependencyHash.Empty || target.NextPeakListDependencyHash != DependencyHash.Empty);
                
                // The three flags were taken before InitDependencyHashes runs, so they reflect the
                // hashes as they were before this call.
                target.InitDependencyHashes();
                if (processingChangesForDelayTime)
                {
                    target.InvalidateDelayTime(false);
                }
                if (processingChangesForBlankRun)
                {
                    target.InvalidateBlankRunSubtraction(false);
                }
                if (processingChangesForPeakList)
                {
                    target.InvalidatePeakList();
                }
            }          
        }

        /// <summary>
        /// Being Conditional("DEBUG"), calls to this method are removed entirely from non-debug
        /// builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugAssertMostRecentAlgorithmVersion(DependencyHash hash)
        {
        }

        private void InvalidateObsoleteChromatograms()
        {
            // Skipped entirely while a reload is in progress. The deferred path after a reload
            // goes through InvalidatePeakListWithoutHashComputation instead.
            if (DataItemReloadDepth == 0)
            {
                using (var delayedChromatogramEvents = new DelayedChromatogramEvents())
                {
                    // Marks this method as visited in the current scope, which makes
                    // OnOtherChromatogramChanged skip a second pass for it.
                    DelayedChromatogramEvents.MarkVisited(ProcessingMethod);

                    foreach (var chromatogram in GetChromatograms())
                    {
                        var delayTimeDependencyHash = m_DependencyHashProvider.ComputeDelayTimeHash(chromatogram,
                            DependencyHashProvider.MaximumHashAlgorithmVersion);

                        DebugAssertMostRecentAlgorithmVersion(delayTimeDependencyHash);
                        // A stage is invalidated only when the expected hash differs from both the
                        // current and the pending next hash, so work already scheduled for the
                        // same inputs is not started twice. Example: current A and next B with
                        // expected B gives nothing; expected C sets next to C and invalidates.
                        if (chromatogram.DelayTimeDependencyHash != delayTimeDependencyHash
                            && chromatogram.NextDelayTimeDependencyHash != delayTimeDependencyHash)
                        {
                            chromatogram.NextDelayTimeDependencyHash = delayTimeDependencyHash;
                            chromatogram.InvalidateDelayTime(true);
                        }

                        var blankRunDependencyHash = m_DependencyHashProvider.ComputeBlankRunHash(chromatogram,
                            DependencyHashProvider.MaximumHashAlgorithmVersion /*blankAlgorithmVersion*/);

                        DebugAssertMostRecentAlgorithmVersion(delayTimeDependencyHash);
                        if (chromatogram.BlankRunSubtractionDependencyHash != blankRunDependencyHash
                            && chromatogram.NextBlankRunSubtractionDependencyHash != blankRunDependencyHash)
                        {
                            chromatogram.NextBlankRunSubtractionDependencyHash = blankRunDependencyHash;
                            chromatogram.InvalidateBlankRunSubtraction(false);
                        }

                        // The blank-run hash feeds into the peak-list hash, so a blank-run change
                        // also changes the expected peak-list hash.
                        var peakListDependencyHash = m_DependencyHashProvider.ComputePeakListHash(chromatogram,
                            DependencyHashProvider.MaximumHashAlgorithmVersion /*peakListAlgorithmVersion*/,
                            blankRunDependencyHash /*blankRunHash*/);

                        DebugAssertMostRecentAlgorithmVersion(delayTimeDependencyHash);
                        if (chromatogram.PeakListDependencyHash != peakListDependencyHash)
                        {
                            // A mismatch clears the current hash even when the same recalculation
                            // is already pending, marking the stored peak list as outdated. The
                            // later stages are checked only when the peak list still matches.
                            chromatogram.PeakListDependencyHash = DependencyHash.Empty;
                            if (chromatogram.NextPeakListDependencyHash != peakListDependencyHash)
                            {
                                chromatogram.NextPeakListDependencyHash = peakListDependencyHash;
                                chromatogram.InvalidatePeakList();
                            }
                        }
                        else
                        {
                            // Component matching depends on the peak-list hash, and the primary
                            // results depend on the component-match hash, forming a chain.
                            var componentMatchDependencyHash = m_DependencyHashProvider.ComputeComponentMatchHash(chromatogram,
                                DependencyHashProvider.MaximumHashAlgorithmVersion /*componentMatchAlgorithmVersion*/,
                                peakListDependencyHash /*peakListHash*/);

                            DebugAssertMostRecentAlgorithmVersion(delayTimeDependencyHash);
                            var primaryResultsDependencyHash =
                                m_DependencyHashProvider.ComputePrimaryResultsHash(chromatogram,
                                    DependencyHashProvider.MaximumHashAlgorithmVersion /*primaryResultsAlgorithmVersion*/,
                                    componentMatchDependencyHash /*componentMatchHash*/);

                            DebugAssertMostRecentAlgorithmVersion(delayTimeDependencyHash);
                            // Primary results are checked first. Component assignments are
                            // invalidated only when the primary results hash still matches but the
                            // component-match hash does not.
                            if (chromatogram.PrimaryResultsDependencyHash != primaryResultsDependencyHash)
                            {
                                chromatogram.PrimaryResultsDependencyHash = DependencyHash.Empty;
                                if (chromatogram.NextPrimaryResultsDependencyHash != primaryResultsDependencyHash)
                                {
                                    chromatogram.NextPrimaryResultsDependencyHash = primaryResultsDependencyHash;
                                    chromatogram.InvalidatePrimaryResults();
                                }
                            }
                            else if (chromatogram.ComponentMatchDependencyHash != componentMatchDependencyHash)
                            {
                                chromatogram.ComponentMatchDependencyHash = DependencyHash.Empty;
                                if (chromatogram.NextComponentMatchDependencyHash != componentMatchDependencyHash)
                                {
                                    chromatogram.NextComponentMatchDependencyHash = componentMatchDependencyHash;
                                    chromatogram.InvalidateComponentAssignments();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties of Other Classes

        private void OnUvSettingsPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            // Any value change of the UV settings leads to a hash recheck.
            if (CanRaiseEvents && IsValueChange(e))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        private void OnDetectionSettingsListChanged(object sender, [NotNull] ListChangedEventArgs args)
        {
            // Additions, deletions, resets and item value changes all lead to a hash recheck.
            if (CanRaiseEvents && IsValueChange(args))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        private void OnDelayTimeSettingsPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            if (CanRaiseEvents && IsValueChange(e))
            {
                // Only the dead time and the second and third detector settings lead to a recheck;
                // any other property name is ignored.
                switch (e.PropertyName)
                {
                    case "DeadTime":
                        InvalidateObsoleteChromatograms();
                        break;
                    case "SecondDetector":
                    case "SecondDetectorDelayTime":
                    case "ThirdDetector":
                    case "ThirdDetectorDelayTime":
                        InvalidateObsoleteChromatograms();
                        break;
                }
            }
        }

        private void OnBlankRunSubtractionPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            // Any value change of the blank-run subtraction settings leads to a hash recheck.
            if (CanRaiseEvents && IsValueChange(e))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        private void OnSmartDetectionPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            // Any value change of the Smart Detection settings leads to a hash recheck.
            if (CanRaiseEvents && IsValueChange(e))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        private void OnMsSettingsPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            if (CanRaiseEvents && IsValueChange(e))
            {
                // Only these two names lead to a recheck, compared case-insensitively. A null name
                // matches neither and is ignored.
                if (string.Equals(e.PropertyName, "InhibitIntegrationForTic",
                        StringComparison.OrdinalIgnoreCase)
                    || string.Equals(e.PropertyName, "MassTolerance",
                        StringComparison.OrdinalIgnoreCase))
                {
                    InvalidateObsoleteChromatograms();
                }
            }
        }

        private void OnUnidentifiedPeakGroupsListChanged(object sender, [NotNull] ListChangedEventArgs args)
        {
            // Peak groups only affect peak names, so they refresh "Peaks" instead of rechecking
            // hashes. An ItemChanged without a property descriptor falls to the else branch, where
            // IsListChanged is false, so nothing happens.
            if (CanRaiseEvents && IsValueChange(args))
            {
                var invalidateNames = false;

                if (args.ListChangedType == ListChangedType.ItemChanged
                    && args.PropertyDescriptor != null)
                {
                    switch (args.PropertyDescriptor.Name)
                    {
                        case "Channel":
                        case "StartTime":
                        case "EndTime":
                        case "Name":
                            invalidateNames = true;
                            break;
                    }
                }
                else
                {
                    // Additions, deletions and resets refresh the names; moves do not.
                    invalidateNames = IsListChanged(args.ListChangedType);
                }

                if (invalidateNames)
                {
                    InvalidatePeakNames();
                }
            }
        }

        private void OnComponentsListChanged(object sender, [NotNull] ListChangedEventArgs args)
        {
            // A Name change only refreshes peak names, while the properties listed below lead to a
            // hash recheck. Unlisted properties, and ItemChanged events without a descriptor, have
            // no effect.
            if (CanRaiseEvents && IsValueChange(args))
            {
                if (args.ListChangedType == ListChangedType.ItemChanged
                    && args.PropertyDescriptor != null)
                {
                    switch (args.PropertyDescriptor.Name)
                    {
                        case "Name":
                            InvalidatePeakNames();
                            break;
                        case "PreviousRetention":
                            InvalidateObsoleteChromatograms();
                            break;
                        case "ReferenceSpectrumSettings":
                        case "Channel":
                        case "Retention":
                        case "Window":
                        case "RequiresReferencePeak":
                        case "RetentionStandardRatioTolerance":
                            InvalidateObsoleteChromatograms();
                            break;
                        case "ComponentType":
                            InvalidateObsoleteChromatograms();
                            break;
                        case "LeftLimit":
                        case "RightLimit":
                            InvalidateObsoleteChromatograms();
                            break;
                        case "MassTraceExtractionSettings":
                            InvalidateObsoleteChromatograms();
                            break;
                    }
                }
                else if (IsListChanged(args.ListChangedType))
                {
                    InvalidateObsoleteChromatograms();
                }
            }
        }

        private static bool IsListChanged(ListChangedType type)
        {
            // ItemMoved, ItemChanged and the PropertyDescriptor change types return false.
            return type == ListChangedType.ItemAdded ||
                   type == ListChangedType.ItemDeleted ||
                   type == ListChangedType.Reset;
        }

        private void OnProcessingMethodReloaded()
        {
            // Captures the method before RemoveEventHandlersFromProcessingMethod sets the field to
            // null. The method's current sub-objects and sequence are then read again and
            // subscribed in place of the cached ones.
            var oldProcessingMethod = m_ProcessingMethod;

            RemoveEventHandlersFromProcessingMethod();
            AddEventHandlersTo(oldProcessingMethod);

            // Peak lists are invalidated without a hash check, or deferred if a reload is still in
            // progress.
            InvalidateOrRegisterPeakListWithoutHashComputation();
        }

        private void OnMsDetectionPropertyChanged(object sender, [NotNull] PropertyChangedEventArgs e)
        {
            if (CanRaiseEvents && IsValueChange(e))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        #endregion

        #region Events Of IProcessingMethod

        /// <exclude />
        [EventSubscription("DetectionSettingListBulkChanging", Thread = ThreadOption.Poster)]
        [UsedImplicitly]
        public void OnDetectionSettingListBulkChanging(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // The broker delivers these events for any method, so BeginBulkChange and
            // EndBulkChange filter by method.
            BeginBulkChange(eventArgs, BulkChangeGroup.DetectionSettingList);
        }

        /// <exclude />
        [EventSubscription("DetectionSettingListBulkChanged", Thread = ThreadOption.Poster)]
        [UsedImplicitly]
        public void OnDetectionSettingListBulkChanged(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Ends the detection-settings group; a recheck runs if no other group is still open.
            EndBulkChange(eventArgs, BulkChangeGroup.DetectionSettingList);
        }

        /// <exclude />
        [EventSubscription("SmartDetectionSettingListBulkChanging", Thread = ThreadOption.Poster)]
        [UsedImplicitly]
        public void OnSmartDetectionSettingListBulkChanging(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Opens the Smart Detection settings group, which suppresses the change handlers.
            BeginBulkChange(eventArgs, BulkChangeGroup.SmartDetectionSettingList);
        }

        /// <exclude />
        [UsedImplicitly]
        [EventSubscription("SmartDetectionSettingListBulkChanged", Thread = ThreadOption.Poster)]
        public void OnSmartDetectionSettingListBulkChanged(object sender,
            DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Ends the Smart Detection group; a recheck runs if no other group is still open.
            EndBulkChange(eventArgs, BulkChangeGroup.SmartDetectionSettingList);
        }

        /// <exclude />
        [EventSubscription("ComponentListBulkChanging", Thread = ThreadOption.Poster)]
        [UsedImplicitly]
        public void OnComponentListBulkChanging(object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Opens the component list group.
            BeginBulkChange(eventArgs, BulkChangeGroup.ComponentList);
        }

        /// <exclude />
        [UsedImplicitly]
        [EventSubscription("ComponentListBulkChanged", Thread = ThreadOption.Poster)]
        public void OnComponentListBulkChanged(object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Ends the component list group; a recheck runs if no other group is still open.
            EndBulkChange(eventArgs, BulkChangeGroup.ComponentList);
        }

        /// <exclude />
        [EventSubscription("UIPeakGroupListBulkChanging", Thread = ThreadOption.Poster)]
        [UsedImplicitly]
        public void OnUiPeakGroupListBulkChanging(object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Opens the unidentified peak group list group.
            BeginBulkChange(eventArgs, BulkChangeGroup.UnidentifiedPeakGroupList);
        }

        /// <exclude />
        [UsedImplicitly]
        [EventSubscription("UIPeakGroupListBulkChanged", Thread = ThreadOption.Poster)]
        public void OnUiPeakGroupListChanged(object sender, DataEventArgs<IProcessingMethod> eventArgs)
        {
            // Ends the unidentified peak group list group, with a recheck once no group is open.
            EndBulkChange(eventArgs, BulkChangeGroup.UnidentifiedPeakGroupList);
        }
        private void BeginBulkChange(DataEventArgs<IProcessingMethod> eventArgs,
            BulkChangeGroup group)
        {
            // Only events for this binding's own method count; events for other methods, or any
            // event after disposal, are ignored.
            if (eventArgs.Data == m_ProcessingMethod
                && !IsDisposed)
            {
                // Groups are bits, so bulk changes of different lists can overlap. Example:
                // opening 1 and then 4 gives 5; ending 1 leaves 4, still suppressing; ending 4
                // gives 0 and triggers one recheck.
                m_BulkChangeGroup |= group;
            }
        }

        private void EndBulkChange(DataEventArgs<IProcessingMethod> eventArgs,
            BulkChangeGroup group)
        {
            if (eventArgs.Data == m_ProcessingMethod
                && !IsDisposed)
            {
                // Ending a group that was never opened leaves the other bits untouched. If no
                // group remains open, a recheck runs anyway.
                m_BulkChangeGroup &= ~group;
                if (m_BulkChangeGroup == BulkChangeGroup.None)
                {
                    InvalidateObsoleteChromatograms();
                }
            }
        }

        #endregion

        #region Bulk Change Type

        /// <summary>
        /// Each group is a distinct bit, so several can be open at the same time.
        /// </summary>
        [Flags]
        private enum BulkChangeGroup
        {
            None = 0,
            DetectionSettingList = 1,
            SmartDetectionSettingList = 2,
            ComponentList = 4,
            UnidentifiedPeakGroupList = 8,
        }

        #endregion

        #region Collection Of Chromatograms

        private void SortChromatogramsIfRequired()
        {
            // Runs the full sort only after an Add, so the pruning and disposing in
            // SortChromatograms happen at most once per batch of additions.
            if (SortChromatogramsRequired)
            {
                SortChromatograms();
                SortChromatogramsRequired = false;
            }
        }

        private void SortChromatograms()
        {
            // Does nothing without a method, which includes any time after disposal.
            if (m_ProcessingMethod != null)
            {
                // Indices follow this order: sequence injections, then fixed blank-run injections,
                // then fixed calibration injections, then the blank-run fixed injection. An
                // injection added twice makes Dictionary.Add throw ArgumentException.
                var mapping = new InjectionToIndexMapping();

                var sequence = m_ProcessingMethod.Parent as ISequence;
                if (sequence != null)
                {
                    mapping.Add(sequence.Injections);
                }

                var calibration = m_ProcessingMethod.Calibration;
                mapping.Add(calibration.FixedInjectionBlankRunList);
                mapping.Add(calibration.FixedInjectionList);

                var fixedInjection = m_ProcessingMethod.BlankRunSubtraction.FixedInjection;
                if (fixedInjection != null)
                {
                    mapping.Add(fixedInjection);
                }

                // Create list that contains managers of stale managed objects
                var staleManagers = new List<ChromatogramInjectionBinding>();

                // Remove stale weak references
                foreach (var weakReference in m_ChromatogramInjectionBindings.ToArray())
                {
                    ChromatogramInjectionBinding managedObjectManager;
                    if (weakReference.TryGetTarget(out managedObjectManager))
                    {
                        // Collect stale managers and remove stale references for released managers
                        var chromatogramInvalidationTarget = managedObjectManager.Chromatogram;
                        var injection = managedObjectManager.Injection;
                        // A binding is stale when its chromatogram or injection is gone, the
                        // injection is deleted or absent from the mapping, or its channel is no
                        // longer current for the method.
                        if (chromatogramInvalidationTarget == null
                            || injection == null || injection.Deleted
                            || !mapping.Contains(injection)
                            || !ChromatogramHelper.IsCurrentChannel(m_ProcessingMethod, injection,
                                chromatogramInvalidationTarget.Channel))
                        {
                            staleManagers.Add(managedObjectManager);
                        }
                    }
                    else
                    {
                        // Collected references are removed right away; iterating the ToArray
                        // snapshot makes removal during the loop possible.
                        m_ChromatogramInjectionBindings.Remove(weakReference);
                    }
                }

                foreach (var staleManager in staleManagers)
                {
                    var target = staleManager.Chromatogram;
                    if (target != null)
                    {
                        // Each stale chromatogram is invalidated without a hash check and its
                        // cache write unregistered before its binding is disposed.
                        InvalidatePeakListWithoutHashComputation(target, false);
                        ChromatogramCacheManager.UnregisterCacheWrite(target as ICacheableChromatogram);
                    }
                    staleManager.Dispose();
                }

                if (!IsDisposed)
                {
                    // Sorts only while the list still exists. List.Sort is unstable, so bindings
                    // with equal indices may change their relative order.
                    m_ChromatogramInjectionBindings.Sort(mapping.Compare);
                }
            }
        }

        /// <summary>
        /// Lookup by injections
        /// </summary>
        private class InjectionToIndexMapping
        {
            /// <summary>
            /// Each injection's index is its position in the order of Add calls across all sources.
            /// </summary>
            private readonly Dictionary<IInjection, int> m_InjectionToIndex = new Dictionary<IInjection, int>();

            private int this[IInjection injection]
            {
                get { return m_InjectionToIndex[injection]; }
            }

            public int IndexOfOrZero(ChromatogramInjectionBinding binding)
            {
                // A collected binding or a null injection maps to 0, the same index as the first
                // injection. An injection that is not in the mapping makes the indexer throw
                // KeyNotFoundException.
                var index = 0;

                if (binding != null)
                {
                    var injection = binding.Injection;
                    if (injection != null)
                    {
                        index = this[injection];
                    }
                }

                return index;
            }

            public bool Contains(IInjection injection)
            {
                // Returns false for null, so a missing injection marks a binding as stale rather
                // than throwing.
                return injection != null && m_InjectionToIndex.ContainsKey(injection);
            }

            public void Add(IInjection injection)
            {
                // The next index equals the current count, which numbers injections 0, 1, 2 and so
                // on.
                var index = m_InjectionToIndex.Count;
                m_InjectionToIndex.Add(injection, index);
            }

            public void Add(IEnumerable<IInjection> injections)
            {
                foreach (var injection in injections)
                {
                    Add(injection);
                }
            }

            public int Compare(WeakReference<ChromatogramInjectionBinding> bindingReferenceA,
                WeakReference<ChromatogramInjectionBinding> bindingReferenceB)
            {
                ChromatogramInjectionBinding bindingA;
                bindingReferenceA.TryGetTarget(out bindingA);

                ChromatogramInjectionBinding bindingB;
                bindingReferenceB.TryGetTarget(out bindingB);

                var indexA = IndexOfOrZero(bindingA);
                var indexB = IndexOfOrZero(bindingB);

                // Indices are non-negative and below the dictionary count, so the subtraction
                // cannot overflow. Example: indices 3 and 7 give -1, so A sorts first.
                return Math.Sign(indexA - indexB);
            }
        }

        public void Add(ChromatogramInjectionBinding binding)
        {
            // Duplicates are not checked. The new entry is placed by the next lazy sort.
            m_ChromatogramInjectionBindings.Add(new WeakReference<ChromatogramInjectionBinding>(binding));
            SortChromatogramsRequired = true;
        }

        private static bool IsReferenceTo(WeakReference<ChromatogramInjectionBinding> bindingReference,
            ChromatogramInjectionBinding other)
        {
            ChromatogramInjectionBinding target;
            if (bindingReference.TryGetTarget(out target))
            {
                // A live target matches only by reference equality.
                return ReferenceEquals(target, other);
            }

            // A collected reference matches any non-null argument. Removing a binding that is no
            // longer reachable through the list therefore takes out the first dead entry found
            // before it.
            return other != null;
        }

        public void Remove(ChromatogramInjectionBinding binding)
        {
            // Does nothing after disposal.
            if (m_ChromatogramInjectionBindings != null)
            {
                // Do not use Remove, because "Remove" would not find released (stale) objects
                for (var index = 0; index < m_ChromatogramInjectionBindings.Count; index++)
                {
                    var managedObjectReference = m_ChromatogramInjectionBindings[index];
                    if (IsReferenceTo(managedObjectReference, binding))
                    {
                        m_ChromatogramInjectionBindings.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        internal List<ChromatogramInjectionBinding> GetInjectionBindings(bool forceRemove = true)
        {
            // With forceRemove, the full SortChromatograms runs: it prunes collected references
            // and disposes stale bindings before the list is read.
            if (forceRemove)
            {
                SortChromatograms();
            }

            var result = new List<ChromatogramInjectionBinding>();
            if (m_ChromatogramInjectionBindings != null)
            {
                ChromatogramInjectionBinding target;
                foreach (var managedObjectReference in m_ChromatogramInjectionBindings)
                {
                    // Collected references add null, so callers must check each entry. A disposed
                    // binding yields an empty list.
                    managedObjectReference.TryGetTarget(out target);
                    result.Add(target);
                }
            }

            return result;
        }

        #endregion

        #region Instance Management

        private static ChromatogramProcessingMethodBinding LookupBinding(IProcessingMethod method)
        {
            ChromatogramProcessingMethodBinding result = null;
            var obsoleteBindings = new List<WeakReference>();

            // The lock is re-entrant on the same thread, so GetOrCreateFor can call this while
            // already holding it.
            lock (s_KnownProcessingMethodBindings)
            {
                foreach (var methodBindingReference in s_KnownProcessingMethodBindings)
                {
                    var methodBinding = methodBindingReference.Target as ChromatogramProcessingMethodBinding;
                    // Entries that were collected or disposed are gathered and removed after the
                    // loop, since the list cannot change during foreach.
                    if (methodBinding == null || methodBinding.IsDisposed)
                    {
                        obsoleteBindings.Add(methodBindingReference);
                        continue;
                    }

                    // If several live bindings match the method, the last one wins.
                    if (methodBinding.ProcessingMethod == method)
                    {
                        result = methodBinding;
                    }
                }

                foreach (var obsoleteBinding in obsoleteBindings)
                {
                    s_KnownProcessingMethodBindings.Remove(obsoleteBinding);
                }
            }

            return result;
        }

        public static ChromatogramProcessingMethodBinding GetOrCreateFor(IProcessingMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            ChromatogramProcessingMethodBinding result;

            // Lookup and creation happen under one lock, so two threads asking for the same method
            // do not each register a new binding.
            lock (s_KnownProcessingMethodBindings)
            {
                result = LookupBinding(method);

                if (result == null)
                {
                    result = new ChromatogramProcessingMethodBinding(method);
                    s_KnownProcessingMethodBindings.Add(new WeakReference(result));
                }
            }

            return result;
        }

        /// <summary>
        /// Forces that chromatograms of all methods are re-evaluated. This is necessary if
        /// the Smart Detection global switch or the global timebase are changed
        /// </summary>
        public static void OnSmartDetectionConfigurationChanged()
        {
            // Only bindings that can raise events are refreshed. The provider's cached data and
            // each chromatogram's cache data are cleared first, so the hashes are computed again
            // from the new settings.
            lock (s_KnownProcessingMethodBindings)
            {
                foreach (var reference in s_KnownProcessingMethodBindings)
                {
                    ChromatogramProcessingMethodBinding processingMethodBinding =
                        reference.Target as ChromatogramProcessingMethodBinding;

                    if (processingMethodBinding != null
                        && processingMethodBinding.CanRaiseEvents)
                    {
                        processingMethodBinding.DependencyHashProvider.ClearCachedData();
                        processingMethodBinding.ClearCobraCacheData();
                        processingMethodBinding.InvalidateObsoleteChromatograms();
                    }
                }
            }
        }

        private void ClearCobraCacheData()
        {
            // Only concrete Chromatogram instances hold this cache data; other targets are
            // skipped.
            foreach (var chromatogram in GetChromatograms().OfType<Evaluation.Chromatogram.Chromatogram>())
            {
                chromatogram.Model.CobraCacheData = null;
            }
        }

        internal void OnOtherChromatogramChanged()
        {
            // process this only when necessary.
            if (!DelayedChromatogramEvents.IsVisited(ProcessingMethod)
                && !ReferenceEquals(ProcessingMethod, null))
            {
                InvalidateObsoleteChromatograms();
            }
        }

        public static void ReleaseChromatograms(ISequence sequence)
        {
            // A null sequence does nothing. All chromatograms of the matching bindings are
            // collected before any Reload runs.
            if (sequence != null)
            {
                lock (s_KnownProcessingMethodBindings)
                {
                    var chromatograms = new List<IChromatogramInvalidationTarget>();
                    foreach (var reference in s_KnownProcessingMethodBindings)
                    {
                        var binding = reference.Target as ChromatogramProcessingMethodBinding;
                        if (binding != null && ReferenceEquals(binding.m_Sequence, sequence))
                        {
                            chromatograms.AddRange(binding.GetChromatograms());
                        }
                    }

                    foreach (var chromatogram in chromatograms)
                    {
                        var obj = chromatogram as IChromatogram;
                        // Only IChromatogram targets can be reloaded; others are ignored.
                        if (obj != null)
                        {
                            obj.Reload();
                        }
                    }
                }
            }
        }

        public static void ReleaseObsoleteChromatogramBindings(ISequence currentSequence)
        {
            lock (s_KnownProcessingMethodBindings)
            {
                foreach (var binding in s_KnownProcessingMethodBindings)
                {
                    ChromatogramProcessingMethodBinding processingMethodBinding =
                        binding.Target as ChromatogramProcessingMethodBinding;

                    if (processingMethodBinding != null)
                    {
                        List<ChromatogramInjectionBinding> injectionBindings;

                        // Bindings of the current sequence get the full sort, which prunes stale
                        // bindings. Others are only listed, without sorting.
                        if (currentSequence != null && ReferenceEquals(currentSequence,
                                processingMethodBinding.m_Sequence))
                        {
                            injectionBindings = processingMethodBinding.GetInjectionBindings();
                        }
                        else
                        {
                            injectionBindings = processingMethodBinding.GetInjectionBindings(false);
                        }

                        foreach (var injectionBinding in injectionBindings)
                        {
                            // Injection bindings that have lost their chromatogram are disposed.
                            if (injectionBinding != null
                                && injectionBinding.Chromatogram == null)
                            {
                                injectionBinding.Dispose();
                            }
                        }

                        // A method binding left without injection bindings is disposed. Its
                        // registry entry stays until the next LookupBinding prunes it.
                        if (processingMethodBinding.IsOrphaned)
                        {
                            processingMethodBinding.Dispose();
                        }
                    }
                }
            }
        }

        internal static IEnumerable<ChromatogramProcessingMethodBinding> GetBindingsOfSequence(ISequence sequence)
        {
            lock (s_KnownProcessingMethodBindings)
            {
                // Builds a new list under the lock, so callers get a snapshot that later registry
                // changes do not affect.
                var bindingsOfSequence = new List<ChromatogramProcessingMethodBinding>();
                foreach (var binding in s_KnownProcessingMethodBindings)
                {
                    var processingMethodBinding = binding.Target as ChromatogramProcessingMethodBinding;
                    if (processingMethodBinding != null
                        && ReferenceEquals(processingMethodBinding.m_Sequence, sequence)
                        && !processingMethodBinding.IsDisposed)
                    {
                        bindingsOfSequence.Add(processingMethodBinding);
                    }
                }
                return bindingsOfSequence;
            }
        }
        #endregion
    }
}
