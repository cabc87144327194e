/*
 * Tracks the data items a report table displays and raises one AnyItemChanged event whenever any
 * of them reports a change. Callers register items through the Add methods, which dispatch by kind
 * down to the private ObserveDataItemEvents and ObserveCommittedEvent. Three hash sets record
 * which events each item is subscribed to, so registering an item twice never subscribes it twice.
 * Every change handler funnels into OnAnyItemChanged, which sets HasSomethingChanged before
 * raising the event. Clear, also reached through Dispose, unsubscribes everything the sets
 * recorded and resets the flag, after which the instance can be filled again.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class ItemDependencies : IDisposable
    {
        /// <summary>
        /// Chromatograms subscribed to PrimaryResultsChanged, PeakListChanged and
        /// ComponentAssignmentsChanged; Clear walks this set to detach exactly those handlers.
        /// </summary>
        private readonly HashSet<IChromatogram> m_ObservedChromatograms = new HashSet<IChromatogram>();
        /// <summary>
        /// Items subscribed to PropertyChanged and RolledBack. Each item here is also in the
        /// committed set, because ObserveDataItemEvents always goes on to ObserveCommittedEvent.
        /// </summary>
        private readonly HashSet<IDataItem> m_ObservedDataItems = new HashSet<IDataItem>();
        /// <summary>
        /// Items subscribed to Committed, kept apart from the set above so sequence children can be
        /// watched for commits without also watching their property changes.
        /// </summary>
        private readonly HashSet<IDataItem> m_ObservedCommittedDataItems = new HashSet<IDataItem>();
        /// <summary>
        /// Never filled in this class; callers populate it through CurrentInjections.
        /// AddAllChromatograms spares these injections from having their signal data released, and
        /// Clear empties it.
        /// </summary>
        private readonly HashSet<IInjection> m_CurrentInjections = new HashSet<IInjection>();

        /// <summary>
        /// Set to true by every notification and reset only by Clear, so a caller can poll it
        /// instead of handling AnyItemChanged.
        /// </summary>
        public bool HasSomethingChanged { get; set; }

        internal int ObservedDataItemsCount
        {
            get { return m_ObservedDataItems.Count; }
        }

        /// <summary>
        /// When true, AddSequence also watches every child of the sequence for Committed, so a
        /// newly committed child is reported.
        /// </summary>
        public bool ObserveSequenceVersion { get; set; }

        public HashSet<IInjection> CurrentInjections
        {
            get { return m_CurrentInjections; }
        }

        /// <summary>
        /// When true, AddAllChromatograms frees the raw signal data of injections not in
        /// CurrentInjections once their chromatograms are observed.
        /// </summary>
        public bool ReleaseSignalRawData { get; set; }

        public void AddChromatogram(IChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                return;
            }

            // HashSet.Add returns false for an already observed chromatogram, so repeated calls do
            // not attach the handlers again and one change raises only one notification.
            if (m_ObservedChromatograms.Add(chromatogram))
            {
                chromatogram.PrimaryResultsChanged += Chromatogram_PrimaryResultsChanged;
                chromatogram.PeakListChanged += Chromatogram_PeakListChanged;
                chromatogram.ComponentAssignmentsChanged += Chromatogram_ComponentAssignmentsChanged;

                // The chromatogram is also a data item, so it additionally gets the property,
                // rollback and commit subscriptions.
                ObserveDataItemEvents(chromatogram);
            }
        }

        private void ObserveDataItemEvents(IDataItem item)
        {
            if (item == null)
            {
                return;
            }

            // Same duplicate guard as for chromatograms; an item first seen only through
            // ObserveCommittedEvent still gets its PropertyChanged and RolledBack subscriptions
            // here because the sets are separate.
            if(m_ObservedDataItems.Add(item))
            {
                item.PropertyChanged += Item_PropertyChanged;
                item.RolledBack += Item_RolledBack;

                ObserveCommittedEvent(item);
            }
        }

        private void ObserveCommittedEvent(IDataItem item)
        {
            if(item == null)
            {
                return;
            }

            // Items reached both from ObserveDataItemEvents and from the AddSequence child loop
            // are subscribed to Committed only once.
            if (m_ObservedCommittedDataItems.Add(item))
            {
                item.Committed += Item_Committed;
            }
        }

        /// <summary>
        /// Call this method if you display information about injections.
        /// </summary>
        public void AddInjection(IInjection injection)
        {
            ObserveDataItemEvents(injection);
        }

        /// <summary>
        /// Call this method if you display information about the sequence itself.
        /// </summary>
        public void AddSequence(ISequence sequence)
        {
            ObserveDataItemEvents(sequence);

            // ObserveDataItemEvents(sequence) does not watch all injections in a sequence for
            // committed events. Subscribe only to the committed events if we may have a version change.
            if (ObserveSequenceVersion && sequence != null)
            {
                foreach (IDataItem item in sequence.Children)
                {
                    ObserveCommittedEvent(item);
                }
            }
        }

        /// <summary>
        /// Call this method if you display information about all injections in a sequence.
        /// </summary>
        public void AddSequenceAndContent(ISequence sequence)
        {
            if (sequence == null)
            {
                return;
            }

            // ObserveDataItemEvents is called directly rather than AddSequence, so the
            // ObserveSequenceVersion loop does not run; the children get full observation through
            // AddDataItem below instead.
            ObserveDataItemEvents(sequence);

            foreach(IInjection injection in sequence.Injections)
            {
                AddInjection(injection);
            }

            // Children already added as injections above are skipped by the hash sets; AddDataItem
            // routes chromatograms and nested sequences to their own Add methods.
            foreach (IDataItem child in sequence.Children)
            {
                AddDataItem(child);
            }
        }

        public void AddProcessingMethod(IProcessingMethod method)
        {
            ObserveDataItemEvents(method);
        }

        public void AddInstrumentMethod(IInstrumentMethod method)
        {
            ObserveDataItemEvents(method);
        }

        public void AddAllChromatograms(IInjection injection)
        {
            if (injection == null)
            {
                return;
            }

            // Each signal's chromatogram goes to AddChromatogram, which ignores null.
            foreach(ISignal signal in injection.Signals)
            {
                AddChromatogram(signal.Chromatogram);
            }

            // Raw data is released only after the chromatograms are subscribed, and only for the
            // concrete Injection type; other IInjection implementations are left untouched.
            if (ReleaseSignalRawData && !CurrentInjections.Contains(injection))
            {
                Injection typedInjection = injection as Injection;
                if (typedInjection != null)
                {
                    typedInjection.ReleaseAllSignalData();
                }
            }
        }

        /// <summary>
        /// Registers everything one injection's row depends on: the injection, its parent sequence,
        /// all its chromatograms, and its processing and instrument methods. A parent that is not a
        /// sequence, or a missing method, arrives as null and is ignored by the called methods.
        /// </summary>
        public void AddRelatedItems(IInjection injection)
        {
            if (injection != null)
            {
                AddInjection(injection);
                AddSequence(injection.Parent as ISequence);
                AddAllChromatograms(injection);
                AddProcessingMethod(injection.TryGetProcessingMethod());
                AddInstrumentMethod(injection.InstrumentMethod);
            }
        }

        public void AddRelatedItems(IEnumerable<IInjection> injections)
        {
            if (injections != null)
            {
                foreach (IInjection injection in injections)
                {
                    AddRelatedItems(injection);
                }
            }
        }

        /// <summary>
        /// Dispatches by runtime type: chromatograms get their extra result events, sequences go
        /// through AddSequence including its ObserveSequenceVersion child loop, and any other item
        /// gets the plain data-item subscriptions.
        /// </summary>
        public void AddDataItem(IDataItem item)
        {
            if(item == null)
            {
                return;
            }

            IChromatogram chromatogram = item as IChromatogram;
            if(chromatogram != null)
            {
                AddChromatogram(chromatogram);
                return;
            }

            ISequence sequence = item as ISequence;
            if(sequence != null)
            {
                AddSequence(sequence);
                return;
            }

            ObserveDataItemEvents(item);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(!ShouldIgnore(sender, e))
            {
                OnAnyItemChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Filters out property changes that do not affect the report so they trigger no refresh;
        /// returning false lets the change through.
        /// </summary>
        private static bool ShouldIgnore(object sender, PropertyChangedEventArgs e)
        {
            if(sender is ProcessingMethod)
            {
                // This may happen during integration, when peaks are added or removed.
                // Both does not affect the report in any way.
                return e.PropertyName.Equals("DisplaySettings");
            }

            // For a sequence, a nested list notification of type ItemChanged is ignored, while
            // list additions, removals and every other sequence property change are reported.
            if(sender is ISequence)
            {
                NestedPropertyChangedEventArgs layeredArgs = e as NestedPropertyChangedEventArgs;
                if(layeredArgs != null)
                {
                    ListChangedEventArgs listArgs = layeredArgs.InnerArgs as ListChangedEventArgs;
                    if(listArgs != null)
                    {
                        return listArgs.ListChangedType == ListChangedType.ItemChanged;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rollbacks, commits and the three chromatogram events are reported unconditionally,
        /// without the ShouldIgnore filter.
        /// </summary>
        private void Item_RolledBack(object sender, DataItemRolledBackEventArgs e)
        {
            OnAnyItemChanged(EventArgs.Empty);
        }

        private void Item_Committed(object sender, DataItemCommittedEventArgs e)
        {
            OnAnyItemChanged(EventArgs.Empty);
        }

        private void Chromatogram_PrimaryResultsChanged(object sender, EventArgs e)
        {
            OnAnyItemChanged(EventArgs.Empty);
        }

        private void Chromatogram_PeakListChanged(object sender, EventArgs e)
        {
            OnAnyItemChanged(EventArgs.Empty);
        }

        private void Chromatogram_ComponentAssignmentsChanged(object sender, EventArgs e)
        {
            OnAnyItemChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Event, raised if any of the observed items may have changed.
        /// May be called, even if nothing really changed. However,
        /// all changes should be reported.
        /// </summary>
        public event EventHandler AnyItemChanged;

        /// <summary>
        /// Called, if any items changed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected void OnAnyItemChanged(EventArgs e)
        {
            // The flag is set before the handlers run, so a handler that reads HasSomethingChanged
            // already sees true.
            HasSomethingChanged = true;

            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list if a subscriber detaches in between.
            EventHandler handler = AnyItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Each set is walked to detach exactly the handlers it recorded and is then emptied, so
        /// the Add methods can subscribe the same items again afterwards.
        /// </summary>
        public void Clear()
        {
            m_CurrentInjections.Clear();

            foreach(IChromatogram chromatogram in m_ObservedChromatograms)
            {
                chromatogram.PrimaryResultsChanged -= Chromatogram_PrimaryResultsChanged;
                chromatogram.PeakListChanged -= Chromatogram_PeakListChanged;
                chromatogram.ComponentAssignmentsChanged -= Chromatogram_ComponentAssignmentsChanged;
            }

            m_ObservedChromatograms.Clear();

            foreach(IDataItem dataItem in m_ObservedDataItems)
            {
                dataItem.PropertyChanged -= Item_PropertyChanged;
                dataItem.RolledBack -= Item_RolledBack;
            }

            m_ObservedDataItems.Clear();

            foreach(IDataItem dataItem in m_ObservedCommittedDataItems)
            {
                dataItem.Committed -= Item_Committed;
            }

            m_ObservedCommittedDataItems.Clear();

            HasSomethingChanged = false;
        }

        #region IDisposable Members

        /// <summary>
        /// Explicit implementation, reachable only through an IDisposable reference such as a using
        /// statement; it just calls Clear.
        /// </summary>
        void IDisposable.Dispose()
        {
            Clear();
        }

        #endregion
    }
}
