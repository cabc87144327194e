/*
 * Keeps the data presentation context's current sample and sample list in step with one sequence.
 * It listens to the sequence's injection list and to its DataDisposing and DataDisposed events.
 * Before disposing, it saves the current sample's Id, sets a reload marker, empties the context
 * and clears undo/redo. After disposing, it listens to the reloaded injection list, selects the
 * sample again by Id and removes the marker. Both dispose handlers ignore a DeleteCommand dispose
 * and any dispose while the studio is closing. Dispose removes the list and event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment
{
    /// <summary>
    /// Implements the Data pesentation environment as a wrapper to the DataPresentationRibbonForm
    /// </summary>
    internal class EnvironmentManager : IDisposable
    {
        private readonly DataPresentationRibbonForm m_Form;
        private IDataPresentationEnvironment m_Environment;
        private IDataPresentationContext m_Context;
        private DataPresentationContextHelper m_ContextHelper;
        /// <summary>
        /// Id saved in Sequence_DataDisposing and read in
        /// UpdateContextInjectionListAfterSequenceDispose. Guid.Empty means no sample was current,
        /// or the dispose was not handled.
        /// </summary>
        private Guid m_CurrentInjectionIdBeforeDisposing;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="form">Main ribbon form used as a wrapper for the <see cref="EnvironmentManager"/></param>
        /// <param name="sequence">The <seealso cref="ISequence"/> where the environment manager is initialized</param>
        public EnvironmentManager(DataPresentationRibbonForm form, ISequence sequence)
        {
            m_Form = form;

            m_Environment = m_Form.Environment;
            m_Context = m_Form.Context;
            m_ContextHelper = new DataPresentationContextHelper(m_Context);

            // Assigning through the property subscribes to the list, so structural changes rebuild
            // the context sample list.
            ListChangedPublisher = sequence.Injections;
            sequence.DataDisposed += Sequence_DataDisposed;
            sequence.DataDisposing += Sequence_DataDisposing;
        }

        private IInjectionList m_InjectionList;
        /// <summary>
        /// Write-only. It moves the ListChanged subscription from the old list to the new one.
        /// Assigning the same list does nothing, so the handler is never attached twice. Null only
        /// detaches.
        /// </summary>
        private IInjectionList ListChangedPublisher
        {
            set
            {
                if (value != m_InjectionList)
                {
                    if (null != m_InjectionList)
                        m_InjectionList.ListChanged -= new ListChangedEventHandler(Sequence_InjectionListChanged);

                    m_InjectionList = value;

                    if (null != m_InjectionList)
                        m_InjectionList.ListChanged += new ListChangedEventHandler(Sequence_InjectionListChanged);
                }
            }
        }

        private void Sequence_DataDisposing(object sender, DisposeEventArgs e)
        {
            // Cleared first, so an ignored dispose cannot leave an Id from an earlier reload.
            m_CurrentInjectionIdBeforeDisposing = Guid.Empty;
            if (ShouldBeHandled(e.Reason))
            {
                // The marker stays set only between the two dispose events; Sequence_DataDisposed
                // clears it again.
                m_ContextHelper.SetOtherData("OtherContextData.SequenceReloadData", new SequenceReloadData(true));
                if (m_ContextHelper.CurrentSample != null)
                {
                    m_CurrentInjectionIdBeforeDisposing = m_ContextHelper.CurrentSample.Id;
                }
                // The sample and sample list will be reset only after disposing.
                // However the document may be saved before disposing so it is better to reset it now
                m_ContextHelper.Context.SetSampleAndSampleList(new SampleContextData(null), new SampleListContextData(new List<IInjection>()));
                // Undo/redo history is cleared only for handled disposes, together with the
                // context reset above.
                m_Environment.UndoRedo.Clear();
            }
        }
        private void Sequence_DataDisposed(object sender, DisposeEventArgs e)
        {
            if (ShouldBeHandled(e.Reason))
            {
                UpdateContextInjectionListAfterSequenceDispose();
                m_ContextHelper.SetOtherData("OtherContextData.SequenceReloadData", null);
            }
        }
        private bool ShouldBeHandled(DisposeReason reason)
        {
            // Both conditions must hold. A DeleteCommand dispose, or any dispose while the studio
            // is closing, is skipped by both dispose handlers.
            return reason != DisposeReason.DeleteCommand && m_Environment.State.EnvironmentState != EnvironmentState.StudioClosing;
        }

        /// <summary>
        /// Handler for the even that occures when the injection list is changed
        /// Raised for example when a new injection is added
        /// </summary>
        private void Sequence_InjectionListChanged(object sender, ListChangedEventArgs e)
        {
            // ItemChanged and property-descriptor changes fall through with no action; only
            // structural changes refresh the context.
            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                    UpdateContextInjectionListAfterInjectionListChange();
                    break;
            }
        }
        private void UpdateContextInjectionListAfterInjectionListChange()
        {
            ISequence sequence = m_ContextHelper.CurrentSequence;
            if (sequence == null)
            {
                return;
            }
            IList<IInjection> injections = sequence.Injections;
            IInjection currentInjection = m_ContextHelper.CurrentSample;
            // If the current sample was removed, the first remaining injection becomes current, or
            // null if the list is empty. A null current sample stays null even when injections
            // exist.
            if (currentInjection != null && !injections.Contains(currentInjection))
            {
                currentInjection = injections.FirstOrDefault();
            }
            m_ContextHelper.CurrentSample = currentInjection;
            m_ContextHelper.Context.SampleListContextData = new SampleListContextData(injections);
        }
        private void UpdateContextInjectionListAfterSequenceDispose()
        {
            ISequence sequence = m_ContextHelper.CurrentSequence;
            if (sequence == null)
            {
                return;
            }
            IList<IInjection> injections = sequence.Injections;
            IInjection injection = null;

            // Start listening to the injection list from the new (reloaded) sequence
            ListChangedPublisher = sequence.Injections;

            // Restore the sample
            if (m_CurrentInjectionIdBeforeDisposing != Guid.Empty)
            {
                injection = injections.FirstOrDefault(i => i.Id == m_CurrentInjectionIdBeforeDisposing);
                if (injection == null)
                {
                    injection = injections.FirstOrDefault();
                }
            }

            // Sample and list are set in one call, matching the reset in Sequence_DataDisposing.
            m_ContextHelper.Context.SetSampleAndSampleList(new SampleContextData(injection),
                    new SampleListContextData(injections));
        }

        /// <summary>
        /// Releases the environment resources
        /// </summary>
        public void Dispose()
        {
            // Don't listen anymore to the injection list events
            ListChangedPublisher = null;

            // Handlers are removed from the sequence now held by the context. When the context has
            // none, only the list subscription is dropped.
            ISequence sequence = m_ContextHelper.CurrentSequence;
            if (sequence != null)
            {
                sequence.DataDisposed -= Sequence_DataDisposed;
                sequence.DataDisposing -= Sequence_DataDisposing;
            }
        }
    }
}
