/*
 * Keeps two custom-field trackers, one for sequence-level fields and one for injection-level
 * fields, bound to the sequence that owns an instrument method and to the XML symbol table of that
 * item's loaded method. "Parent" and "Method" property changes on the data item rebind the method
 * and the sequence. A change of the method's symbol table rebinds the symbol manager. Dispose
 * notices from the data item or the sequence trigger reloads, unless the transaction number
 * recorded when tracking started still matches the item's last update log entry. Tracking runs
 * only while both a sequence and a symbol table are known, and the sequence and symbol-table
 * setters stop tracking before swapping state and try to restart it afterwards.
 */
using System;
using Mivotor.Common.Utilities;
using System.ComponentModel;
using System.Linq;
using log4net;
using Mivotor.Chromeleon.Common.Symbols;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using EventHandler = System.EventHandler;
using IMethod = Mivotor.Chromeleon.InstrumentMethod.Interfaces.IMethod;

namespace Mivotor.Chromeleon.Data
{
    internal class InstrumentMethodCustomVariableHandler : IDisposable
    {
        #region Private member variables

        /// <summary>
        /// The sequence is read only through CurrentSequence, which yields null when this field is
        /// null or its Target is null.
        /// </summary>
        private Mivotor.Chromeleon.Data.Common.WeakReference<ISequence> m_SequenceReference;
        private IInstrumentMethod m_DataItem;
        private IMethod m_Method;
        /// <summary>
        /// True only after TryStartTrackingSequence has run with both a sequence and a symbol
        /// manager present; the dispose handlers use it to decide whether notices are acted on.
        /// </summary>
        private bool m_IsTrackingSequence;
        /// <summary>
        /// Checked and set under the lock in Dispose so teardown runs at most once.
        /// </summary>
        private bool m_IsDisposed;
        private IXmlSymbolTable m_SymbolManager;

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(InstrumentMethodCustomVariableHandler));

        /// <summary>
        /// The transaction number of the attached data item.
        /// This is used to detect changes on disk via a remote client
        /// and prevents reloading the data item if the changes were
        /// made by this instance.
        /// </summary>
        private long? m_TransactionNumberOfAttachedDataItem;

        /// <summary>
        /// The transaction number of the current sequence.
        /// This is used to detect changes on disk via a remote client
        /// and prevents reloading the sequence if the changes were
        /// made by this instance.
        /// </summary>
        private long? m_TransactionNumberOfCurrentSequence;

        private WeakEventHandler m_SequenceDisposedEventHandler;

        /// <summary>
        /// The sequence tracker receives the sequence's CustomFields and CustomFieldValues, while
        /// the injection tracker receives only the injections' CustomFields.
        /// </summary>
        private CustomFieldCollectionTracker m_SequenceVariableTracker;
        private CustomFieldCollectionTracker m_InjectionVariableTracker;

        #endregion

        #region Construction and cleanup

        /// <summary>
        /// No sequence or method is bound here; binding happens only when the data item later
        /// raises a "Parent" or "Method" property change.
        /// </summary>
        public InstrumentMethodCustomVariableHandler(IInstrumentMethod instrumentMethod)
        {
            if (instrumentMethod == null)
            {
                throw new ArgumentNullException("instrumentMethod");
            }

            // The trackers must exist before any binding, because the SymbolManager and
            // CurrentSequence setters write into them.
            m_SequenceVariableTracker = new CustomFieldCollectionTracker(PropertySource.Sequence);
            m_InjectionVariableTracker = new CustomFieldCollectionTracker(PropertySource.Injection);

            m_DataItem = instrumentMethod;
            AttachDataItem();
        }

        /// <summary>
        /// DetachDataItem clears the sequence and method first, which stops tracking and nulls the
        /// symbol manager, and then DetachSequence deregisters any handler still held; a second
        /// call does nothing.
        /// </summary>
        public void Dispose()
        {
            // Warning: The instrument methods' custom field collections are
            // disposed during the sequence's dispose event which occurs *after*
            // this handler has been disposed. Therefore we can't dispose of
            // the custom field collection trackers here.
            lock (this)
            {
                if (!m_IsDisposed)
                {
                    DetachDataItem();
                    // Runs even when m_DataItem is already null after a delete notice, in which
                    // case DetachDataItem skipped clearing the sequence.
                    DetachSequence();
                    m_IsDisposed = true;
                }
            }
        }

        #endregion

        #region Public properties

        public ISequence CurrentSequence
        {
            get
            {
                return m_SequenceReference == null ? null : m_SequenceReference.Target;
            }
            private set
            {
                // Interface comparison is by reference, so assigning the sequence that is already
                // current changes nothing.
                if (CurrentSequence != value)
                {
                    // Tracking stops before the trackers' collections are nulled in
                    // DetachSequence, so they never track with half-cleared inputs.
                    TryStopTrackingSequence();

                    DetachSequence();
                    if (value != null)
                    {
                        m_SequenceReference = new Mivotor.Chromeleon.Data.Common.WeakReference<ISequence>(value);

                        AttachSequence();

                        // Succeeds only if a symbol manager is already set; otherwise tracking
                        // starts later from the SymbolManager setter.
                        TryStartTrackingSequence();
                    }
                    else
                    {
                        m_SequenceReference = null;
                    }
                }
            }
        }

        public IMethod Method
        {
            get
            {
                return m_Method;
            }
            private set
            {
                if (m_Method != value)
                {
                    // Unsubscribes from the old method and nulls the symbol manager, which stops
                    // tracking. AttachMethod then takes the new method's table, which may restart
                    // tracking.
                    DetachMethod();
                    m_Method = value;
                    AttachMethod();
                }
            }
        }

        public IXmlSymbolTable SymbolManager
        {
            get
            {
                return m_SymbolManager;
            }
            private set
            {
                if (value != m_SymbolManager)
                {
                    // Both trackers receive the new table only while tracking is stopped, and
                    // tracking resumes if a sequence is current.
                    TryStopTrackingSequence();

                    m_SymbolManager = value;
                    m_SequenceVariableTracker.SymbolManager = m_SymbolManager;
                    m_InjectionVariableTracker.SymbolManager = m_SymbolManager;

                    TryStartTrackingSequence();
                }
            }
        }

        #endregion

        #region Private methods

        private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the item has changed the sequence to which it belongs, the parent changes.
            // If the method collection is removed from the instrument (due to disposing the
            // sequence), this property is being set to null.
            // The WeakPropertyChangedEventHandler won't pass the message if IDataItem.DataDisposed
            // is true so we don't have to worry about the notification being sent during the destructor.
            if (e.PropertyName.Equals("Parent", StringComparison.InvariantCulture) || e.PropertyName.Equals("Method", StringComparison.InvariantCulture))
            {
                // A method is bound only when the item reports it as loaded; otherwise the binding
                // is cleared.
                if (m_DataItem.IsMethodLoaded)
                {
                    Method = m_DataItem.Method;
                }
                else
                {
                    Method = null;
                }

                // Method is set before the sequence, so the symbol manager is already known when
                // the sequence setter tries to start tracking. A parent that is not an ISequence
                // yields null, which detaches the sequence.
                CurrentSequence = m_DataItem.Parent as ISequence;
            }
        }

        private void OnDataItemDataDisposed(object sender, DisposeEventArgs e)
        {
            // Ignores notices from other senders and any notice that arrives after m_DataItem was
            // cleared.
            if (m_DataItem == null || sender != m_DataItem)
            {
                return;
            }

            // Saved notices that come while tracking is stopped, such as when no sequence or symbol
            // table is known, are ignored.
            if (!m_IsTrackingSequence && e.Reason == DisposeReason.Saved)
            {
                return;
            }

            switch (e.Reason)
            {
                case DisposeReason.Saved:
                    try
                    {
                        // Reload only if the changes were not made by this instance.
                        bool isAlreadyUpdated = m_TransactionNumberOfAttachedDataItem.HasValue &&
                                                m_DataItem.LastUpdateLogEntry != null &&
                                                m_TransactionNumberOfAttachedDataItem.Value == m_DataItem.LastUpdateLogEntry.Number;
                        if (!isAlreadyUpdated)
                        {
                            ReloadMethod();
                        }
                    }
                    catch (ItemAlreadyDeletedException)
                    {
                        // Clearing the item makes later notices return at the first check.
                        m_DataItem = null;
                    }
                    break;
                case DisposeReason.Discarded:
                // These reasons reload the method regardless of tracking state or transaction
                // numbers.
                case DisposeReason.ExternalChange:
                    ReloadMethod();
                    break;
                case DisposeReason.Deleted:
                    m_DataItem = null;
                    break;
                default:
                    break;
            }
        }

        private void OnCurrentSequenceDataDisposed(object sender, DisposeEventArgs e)
        {
            if (CurrentSequence == null || sender != CurrentSequence)
            {
                return;
            }

            // Unlike the data-item handler, every reason is ignored while tracking is stopped.
            if (!m_IsTrackingSequence)
            {
                return;
            }

            switch (e.Reason)
            {
                case DisposeReason.Saved:
                    var instrumentMethods = CurrentSequence.InstrumentMethods as IInstrumentMethodList;
                    // Membership is tested by reference against the sequence's instrument method
                    // list.
                    if (!instrumentMethods.Any<IInstrumentMethod>(im => im == m_DataItem))
                    {
                        // This instrument method is no longer part of this sequence, so we cannot track it anymore.
                        CurrentSequence = null;
                        break;
                    }

                    try
                    {
                        // Reload only if the changes were not made by this instance.
                        bool isAlreadyUpdated = m_TransactionNumberOfCurrentSequence.HasValue &&
                                                CurrentSequence.LastUpdateLogEntry != null &&
                                                m_TransactionNumberOfCurrentSequence.Value == CurrentSequence.LastUpdateLogEntry.Number;
                        if (!isAlreadyUpdated)
                        {
                            ReloadSequence();
                        }
                    }
                    catch (ItemAlreadyDeletedException)
                    {
                        // Clearing the sequence stops tracking, deregisters the dispose handler
                        // and nulls the trackers' collections.
                        CurrentSequence = null;
                    }
                    break;
                case DisposeReason.Discarded:
                case DisposeReason.ExternalChange:
                    ReloadSequence();
                    break;
                case DisposeReason.Deleted:
                    CurrentSequence = null;
                    break;
            }
        }

        private void UpdateTransactionNumbers()
        {
            // A number is recorded only when the item has a data source, exists in ItemCache by
            // its Url and has a log entry. Otherwise it stays null, so every later Saved notice
            // reloads.
            if (m_DataItem != null && m_DataItem.DataSource != null && ItemCache.Exists(m_DataItem.Url) && m_DataItem.LastUpdateLogEntry != null)
            {
                m_TransactionNumberOfAttachedDataItem = m_DataItem.LastUpdateLogEntry.Number;
            }
            else
            {
                m_TransactionNumberOfAttachedDataItem = null;
            }

            if (CurrentSequence != null && CurrentSequence.DataSource != null && ItemCache.Exists(CurrentSequence.Url) && CurrentSequence.LastUpdateLogEntry != null)
            {
                m_TransactionNumberOfCurrentSequence = CurrentSequence.LastUpdateLogEntry.Number;
            }
            else
            {
                m_TransactionNumberOfCurrentSequence = null;
            }
        }

        private void OnMethodSymbolTableChanged(object sender, EventArgs e)
        {
            // Goes through the SymbolManager setter, so tracking is stopped and restarted around
            // the new table.
            SymbolManager = m_Method.SymbolTable.XmlSymbolTable;
        }

        #region Start/stop tracking

        private void TryStopTrackingSequence()
        {
            // Errors from the trackers are logged rather than rethrown, and the flag is cleared
            // even if a tracker throws.
            if (m_IsTrackingSequence)
            {
                try
                {
                    m_SequenceVariableTracker.IsTrackingSequence = false;
                    m_InjectionVariableTracker.IsTrackingSequence = false;
                }
                catch (Exception ex)
                {
                    s_Log.Error(ex);
                }
            }

            m_IsTrackingSequence = false;
        }

        private void TryStartTrackingSequence()
        {
            if (!m_IsTrackingSequence && CurrentSequence != null && SymbolManager != null)
            {
                // Records the current transaction numbers as the baseline that later Saved notices
                // are compared against.
                UpdateTransactionNumbers();

                try
                {
                    m_SequenceVariableTracker.IsTrackingSequence = true;
                    m_InjectionVariableTracker.IsTrackingSequence = true;
                }
                catch (Exception ex)
                {
                    s_Log.Error(ex);
                }

                // Set even if a tracker threw, so a later stop will still reach both trackers.
                m_IsTrackingSequence = true;
            }
        }

        #endregion

        #region Attach/detach

        private void AttachMethod()
        {
            if (m_Method != null)
            {
                // Taking the symbol table before subscribing means tracking can start at once when
                // a sequence is already attached.
                // A method not (yet) bound to an instrument's symbols (one read from its XML) has none to track.
                SymbolManager = m_Method.SymbolTable == null ? null : m_Method.SymbolTable.XmlSymbolTable;
                m_Method.SymbolTableChanged += OnMethodSymbolTableChanged;
            }
        }

        private void DetachMethod()
        {
            if (m_Method != null)
            {
                m_Method.SymbolTableChanged -= OnMethodSymbolTableChanged;
                // Nulling the symbol manager stops tracking until a new table arrives.
                SymbolManager = null;
            }
        }

        private void AttachDataItem()
        {
            if (m_DataItem != null)
            {
                // Only subscribes; the initial method and sequence come from later property
                // notices.
                m_DataItem.PropertyChanged += OnDataItemPropertyChanged;
                m_DataItem.DataDisposed += OnDataItemDataDisposed;
            }
        }

        private void DetachDataItem()
        {
            if (m_DataItem != null)
            {
                m_DataItem.PropertyChanged -= OnDataItemPropertyChanged;
                m_DataItem.DataDisposed -= OnDataItemDataDisposed;

                // The sequence is cleared before the method; either assignment stops tracking.
                CurrentSequence = null;
                Method = null;
            }
        }

        private void AttachSequence()
        {
            if (CurrentSequence != null)
            {
                AttachCustomVariables();

                // Register takes the subscribe and unsubscribe lambdas, and routes each notice to
                // OnCurrentSequenceDataDisposed through the instance passed as `me`.
                m_SequenceDisposedEventHandler = WeakEventHandler<DisposeEventArgs>.Register
                    (CurrentSequence,
                     (s, eh) => s.DataDisposed += eh,
                     (s, eh) => s.DataDisposed -= eh,
                     this,
                     (me, sender, args) => me.OnCurrentSequenceDataDisposed(sender, args));
            }
        }

        private void DetachSequence()
        {
            if (m_SequenceDisposedEventHandler != null)
            {
                m_SequenceDisposedEventHandler.Deregister();
            }

            // Runs whether or not a handler was registered, so the trackers never keep collections
            // from a previous sequence.
            DetachCustomVariables();
        }

        private void AttachCustomVariables()
        {
            // Requires CurrentSequence to be non-null; both callers check this first.
            m_SequenceVariableTracker.CustomFields = CurrentSequence.CustomFields;
            m_SequenceVariableTracker.CustomFieldValues = CurrentSequence.CustomFieldValues;
            m_InjectionVariableTracker.CustomFields = CurrentSequence.Injections.CustomFields;
        }

        private void DetachCustomVariables()
        {
            m_SequenceVariableTracker.CustomFields = null;
            m_SequenceVariableTracker.CustomFieldValues = null;
            m_InjectionVariableTracker.CustomFields = null;
        }

        private void ReloadSequence()
        {
            // Re-reads the collections from the current sequence with tracking stopped around the
            // swap, and the restart refreshes the transaction-number baseline.
            TryStopTrackingSequence();

            if (CurrentSequence != null)
            {
                AttachCustomVariables();
            }
            else
            {
                DetachCustomVariables();
            }

            TryStartTrackingSequence();
        }

        private void ReloadMethod()
        {
            // Goes through the Method setter, so if the item returns the same method instance
            // nothing is rebound.
            if (m_DataItem.IsMethodLoaded)
            {
                Method = m_DataItem.Method;
            }
            else
            {
                Method = null;
            }
        }

        #endregion

        #endregion
    }
}
