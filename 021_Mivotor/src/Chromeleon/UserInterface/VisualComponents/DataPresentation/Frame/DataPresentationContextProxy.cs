#region Using Directives

using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// This class is responsible for redirecting events and encapsulating possible troubles when firing events.
    /// </summary>
    internal class DataPresentationContextProxy : IDataPresentationContext
    {
        private IDataPresentationEnvironment m_MainEnvironment;

        private ContextData.SampleListContextData.EventArgs m_CollectedSampleListEvent;
        private ContextData.SampleContextData.EventArgs m_CollectedSampleEvent;
        private ContextData.ChannelContextData.EventArgs m_CollectedChannelEvent;
        private ContextData.FractionContextData.EventArgs m_CollectedFractionEvent;
        private ContextData.PeakContextData.EventArgs m_CollectedPeakEvent;

        private IDataPresentationObject m_DataPresentationObject;

        public IDataPresentationEnvironment MainEnvironment
        {
            get
            {
                return m_MainEnvironment;
            }
        }

        /// <summary>
        /// Every get and set on this property goes through MainEnvironment, so a null environment
        /// makes it throw.
        /// </summary>
        public IDataPresentationContext MainContext
        {
            get { return MainEnvironment.Context; }
        }

        public IDataPresentationObject DataPresentationObject
        {
            get { return m_DataPresentationObject; }
            set { m_DataPresentationObject = value; }
        }

        /// <summary>
        /// Without a view attached this returns an empty string, and the error messages below are
        /// then formatted with an empty name rather than failing.
        /// </summary>
        public string DataPresentationObjectName
        {
            get
            {
                if (this.DataPresentationObject == null)
                {
                    return string.Empty;
                }
                return DataPresentationObjectFactory.DisplayName(
                    this.DataPresentationObject.ObjectTypeID);
            }
        }

        private bool m_IsConnected = true;
        /// <summary>
        /// set to true if we are connected to the MainEnvironment and therefore able to receive events.
        /// </summary>
        public bool IsConnected
        {
            get { return m_IsConnected; }
            set
            {
                // Setting the same value again does nothing, so setting true twice cannot replay
                // the same changes twice, and setting false twice does not clear anything a second
                // time.
                if (m_IsConnected == value)
                {
                    return;
                }
                m_IsConnected = value;
                // Reattaching replays the held-back changes synchronously inside this setter, so a
                // listener exception there goes to HandleError rather than back to the code that
                // set IsConnected.
                if (m_IsConnected)
                {
                    FireCollectedEvents();
                }
                else
                {
                    // On detaching, anything left over from before is cleared, so collection
                    // always starts empty.
                    CleanEventCollection();
                }
            }
        }

        private void CleanEventCollection()
        {
            m_CollectedSampleListEvent = null;
            m_CollectedSampleEvent = null;
            m_CollectedChannelEvent = null;
            m_CollectedFractionEvent = null;
            m_CollectedPeakEvent = null;
            // Forgetting the held-back changes both on detaching and after a replay means a later
            // reattach can never replay anything twice or replay something stale from an earlier
            // detached period.
            m_CollectedOtherEvents.Clear();
        }

        private void FireCollectedEvents()
        {
            // Replay order is sample list, sample, channel, fraction, peak, then the other data
            // objects in the order they arrived; listeners that build on a coarser selection
            // therefore see it before the finer one that depends on it.
            if (m_CollectedSampleListEvent != null)
            {
                OnSampleListChanged(m_CollectedSampleListEvent);
            }

            if (m_CollectedSampleEvent != null)
            {
                OnSampleChanged(m_CollectedSampleEvent);
            }

            if (m_CollectedChannelEvent != null)
            {
                OnChannelChanged(m_CollectedChannelEvent);
            }

            if (m_CollectedFractionEvent != null)
            {
                OnFractionChanged(m_CollectedFractionEvent);
            }

            if (m_CollectedPeakEvent != null)
            {
                OnPeakChanged(m_CollectedPeakEvent);
            }

            // This loop must not add to m_CollectedOtherEvents; it cannot from here, since the
            // proxy is connected while it replays and the handler then forwards instead of
            // collecting.
            foreach (ContextData.OtherContextData.EventArgs entry in m_CollectedOtherEvents)
            {
                OnOtherDataObjectChanged(entry);
            }

            // The held-back changes are cleared only after every listener has run, so a change
            // that arrives while a replay is in progress goes straight to the listeners, because
            // IsConnected is already true at this point.
            CleanEventCollection();
        }

        List<ContextData.OtherContextData.EventArgs> m_CollectedOtherEvents =
            new List<ContextData.OtherContextData.EventArgs>();

        #region Constructor, Dispose

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mainEnvironment">the mainEnvironment to connect to</param>
        public DataPresentationContextProxy(IDataPresentationEnvironment mainEnvironment)
        {
            // mainEnvironment must not be null and must have a Context, because MainContext
            // dereferences both at once in the subscriptions below.
            m_MainEnvironment = mainEnvironment;
            // At this point the fields are already null and the list empty; the call keeps the
            // starting state identical to the state after a detach. It must come after
            // m_MainEnvironment is set only because the subscriptions below depend on it.
            CleanEventCollection();

            // The proxy subscribes to the main context for its whole lifetime and nothing in this
            // class unsubscribes, so the main context keeps a reference to this proxy for as long
            // as the context lives.
            MainContext.OnSampleListChanged += MainContext_OnSampleListChanged;
            MainContext.OnSampleChanged += MainContext_OnSampleChanged;
            MainContext.OnChannelChanged += MainContext_OnChannelChanged;
            MainContext.OnFractionChanged += MainContext_OnFractionChanged;
            MainContext.OnPeakChanged += MainContext_OnPeakChanged;
            MainContext.OnOtherDataObjectChanged += MainContext_OnOtherDataObjectChanged;
            MainContext.OnMissingDataObject += MainContext_OnMissingDataObject;
        }

        #endregion // Constructor, Dispose

        #region EventCascade

        private void MainContext_OnSampleListChanged(object sender, ContextData.SampleListContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnSampleListChanged(e);
            }
            else
            {
                // Only the latest change of each kind is held while detached; earlier ones are
                // overwritten, so on reattaching the listeners see one change per kind rather than
                // every intermediate step.
                m_CollectedSampleListEvent = e;
            }
        }

        private void MainContext_OnSampleChanged(object sender, ContextData.SampleContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnSampleChanged(e);
            }
            else
            {
                m_CollectedSampleEvent = e;
            }
        }

        private void MainContext_OnChannelChanged(object sender, ContextData.ChannelContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnChannelChanged(e);
            }
            else
            {
                m_CollectedChannelEvent = e;
            }
        }

        private void MainContext_OnFractionChanged(object sender, ContextData.FractionContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnFractionChanged(e);
            }
            else
            {
                m_CollectedFractionEvent = e;
            }
        }

        private void MainContext_OnPeakChanged(object sender, ContextData.PeakContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnPeakChanged(e);
            }
            else
            {
                m_CollectedPeakEvent = e;
            }
        }

        private void MainContext_OnOtherDataObjectChanged(object sender, ContextData.OtherContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnOtherDataObjectChanged(e);

            }
            else
            {
                // Only one pending change is kept per Id: an earlier entry with the same Id is
                // dropped and the new one goes to the end, so for Ids A, B, A the replay order
                // becomes B, A.
                ContextData.OtherContextData.EventArgs toRemove = null;
                foreach (ContextData.OtherContextData.EventArgs item in m_CollectedOtherEvents)
                {
                    if (e.Id == item.Id)
                    {
                        toRemove = item;
                        break;
                    }
                }

                if (toRemove != null)
                {
                    m_CollectedOtherEvents.Remove(toRemove);
                }
                // When a matching Id was found, the new change is appended rather than put in the
                // old entry's place, so the list always reflects the order of each Id's most
                // recent change.
                m_CollectedOtherEvents.Add(e);
            }
        }

        /// <summary>
        /// Missing-object notices are not held back while detached; any that arrive in that time
        /// are lost and are not replayed when the view reattaches.
        /// </summary>
        private void MainContext_OnMissingDataObject(object sender, ContextData.OtherContextData.EventArgs e)
        {
            if (IsConnected)
            {
                OnMissingDataObject(e);
            }
        }

        #endregion // EventCascade

        #region IDataPresentationContext Members

        private event EventHandler<ContextData.OtherContextData.EventArgs> m_OnMissingDataObject;
        event EventHandler<ContextData.OtherContextData.EventArgs> IDataPresentationContext.OnMissingDataObject
        {
            add { m_OnMissingDataObject += value; }
            remove { m_OnMissingDataObject -= value; }
        }
        private event EventHandler<ContextData.PeakContextData.EventArgs> m_OnPeakChanged;
        event EventHandler<ContextData.PeakContextData.EventArgs> IDataPresentationContext.OnPeakChanged
        {
            add { m_OnPeakChanged += value; }
            remove { m_OnPeakChanged -= value; }
        }
        private event EventHandler<ContextData.ChannelContextData.EventArgs> m_OnChannelChanged;
        event EventHandler<ContextData.ChannelContextData.EventArgs> IDataPresentationContext.OnChannelChanged
        {
            add { m_OnChannelChanged += value; }
            remove { m_OnChannelChanged -= value; }
        }
        private event EventHandler<ContextData.FractionContextData.EventArgs> m_OnFractionChanged;
        event EventHandler<ContextData.FractionContextData.EventArgs> IDataPresentationContext.OnFractionChanged
        {
            add { m_OnFractionChanged += value; }
            remove { m_OnFractionChanged -= value; }
        }
        private event EventHandler<ContextData.SampleContextData.EventArgs> m_OnSampleChanged;
        event EventHandler<ContextData.SampleContextData.EventArgs> IDataPresentationContext.OnSampleChanged
        {
            add { m_OnSampleChanged += value; }
            remove { m_OnSampleChanged -= value; }
        }
        private event EventHandler<ContextData.SampleListContextData.EventArgs> m_OnSampleListChanged;
        event EventHandler<ContextData.SampleListContextData.EventArgs> IDataPresentationContext.OnSampleListChanged
        {
            add { m_OnSampleListChanged += value; }
            remove { m_OnSampleListChanged -= value; }
        }
        private event EventHandler<ContextData.OtherContextData.EventArgs> m_OnOtherDataObjectChanged;
        event EventHandler<ContextData.OtherContextData.EventArgs> IDataPresentationContext.OnOtherDataObjectChanged
        {
            add { m_OnOtherDataObjectChanged += value; }
            remove { m_OnOtherDataObjectChanged -= value; }
        }

        #region Fire-Event-Methods

        /// <summary>
        /// Raises OnMissingDataObject event.
        /// </summary>
        /// <param name="e"> The <see cref="OtherContextData.EventArgs" /> instance containing the event data.
        /// </param>
        protected virtual void OnMissingDataObject(ContextData.OtherContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.OtherContextData.EventArgs> eventHandler = m_OnMissingDataObject;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (Exception ex)
            {
                // Unlike the other raisers, this one passes the listener's exception on as it is,
                // without wrapping it in a message that names the view.
                MainEnvironment.HandleError(this.DataPresentationObject, ex, true);
            }
        }

        /// <summary>
        /// Raises OnPeakChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="PeakContextData.EventArgs" /> instance containing the event data.</param>
        protected virtual void OnPeakChanged(ContextData.PeakContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.PeakContextData.EventArgs> eventHandler = m_OnPeakChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                // The listener's exception is wrapped with a message naming the view and giving
                // the original message, and is kept as InnerException so its stack trace survives;
                // the last argument passed as true to HandleError is the same in every raiser.
                System.Exception exception = new System.Exception(
                    string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_PEAK_EVENT,
                    DataPresentationObjectName, ex.Message), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        /// <summary>
        /// Raises OnChannelChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="ChannelContextData.EventArgs" />instance containing the event data.</param>
        protected virtual void OnChannelChanged(ContextData.ChannelContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.ChannelContextData.EventArgs> eventHandler = m_OnChannelChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                System.Exception exception = new System.Exception(
                    string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_CHANNEL_EVENT,
                    DataPresentationObjectName, ex.Message), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        /// <summary>
        /// Raises OnFractionChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="FractionContextData.EventArgs" />instance containing the event data.</param>
        protected virtual void OnFractionChanged(ContextData.FractionContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.FractionContextData.EventArgs> eventHandler = m_OnFractionChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                System.Exception exception = new System.Exception(
                    string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_FRACTION_EVENT,
                    DataPresentationObjectName, ex.Message), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        /// <summary>
        /// Raises OnSampleChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="SampleContextData.EventArgs" /> instance containing the event data.</param>
        protected virtual void OnSampleChanged(ContextData.SampleContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.SampleContextData.EventArgs> eventHandler = m_OnSampleChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                System.Exception exception = new System.Exception(
                    string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_SAMPLE_EVENT,
                    DataPresentationObjectName, ex.Message), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        /// <summary>
        /// Raises OnSampleListChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="SampleListContextData.EventArgs" />instance containing the event data.</param>
        protected virtual void OnSampleListChanged(ContextData.SampleListContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.SampleListContextData.EventArgs> eventHandler = m_OnSampleListChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                System.Exception exception = new System.Exception(
                    string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_SAMPLE_LIST_EVENT,
                    DataPresentationObjectName, ex.Message), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        /// <summary>
        /// Raises OnOtherDataObjectChanged event.
        /// </summary>
        /// <param name="e"> The <see cref="OtherContextData.EventArgs" /> instance containing the event data.
        /// </param>
        protected virtual void OnOtherDataObjectChanged(ContextData.OtherContextData.EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<ContextData.OtherContextData.EventArgs> eventHandler = m_OnOtherDataObjectChanged;

            if (eventHandler == null)
            {
                return;
            }
            try
            {
                eventHandler(this, e);
            }
            catch (System.Exception ex)
            {
                // For other data objects the message also gets the changed object's Id, as a third
                // formatting argument after the view name and the original message.
                System.Exception exception = new System.Exception(string.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_OTHER_EVENT,
                    DataPresentationObjectName, ex.Message, e.Id), ex);
                MainEnvironment.HandleError(this.DataPresentationObject, exception, true);
            }
        }

        #endregion // Fire-Event-Methods

        /// <summary>
        /// get or set the PeakContextData for this context.
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.PeakContextData IDataPresentationContext.PeakContextData
        {
            get { return MainContext.PeakContextData; }
            // While detached, writes are silently dropped instead of being forwarded; reads still
            // go straight to the main context, so a detached view reads the current shared
            // selection but cannot change it.
            set { if (!IsConnected) { return; } MainContext.PeakContextData = value; }
        }

        /// <summary>
        /// get or set the ChannelContextData for this context
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.ChannelContextData IDataPresentationContext.ChannelContextData
        {
            get { return MainContext.ChannelContextData; }
            set { if (!IsConnected) { return; } MainContext.ChannelContextData = value; }
        }

        /// <summary>
        /// get or set the FractionContextData for this context
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.FractionContextData IDataPresentationContext.FractionContextData
        {
            get { return MainContext.FractionContextData; }
            set { if (!IsConnected) { return; } MainContext.FractionContextData = value; }
        }

        /// <summary>
        /// get or set the SampleContextData for this context
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.SampleContextData IDataPresentationContext.SampleContextData
        {
            get { return MainContext.SampleContextData; }
            set { if (!IsConnected) { return; } MainContext.SampleContextData = value; }
        }

        /// <summary>
        /// get or set the SampleListContextData for this context
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.SampleListContextData IDataPresentationContext.SampleListContextData
        {
            get { return MainContext.SampleListContextData; }
            set { if (!IsConnected) { return; } MainContext.SampleListContextData = value; }
        }

        /// <summary>
        /// gets the OtherContextData with the specified id
        /// If id is an empty string, the method returns null.
        /// </summary>
        /// <param name="id">the id</param>
        /// <returns>the OtherContextData with the specified id</returns>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.OtherContextData IDataPresentationContext.GetOtherData(string id)
        {
            // Reads are never blocked by IsConnected, so a detached view still sees the live
            // shared data.
            return MainContext.GetOtherData(id);
        }

        /// <summary>
        /// set the specified OtherContextData for this context
        /// </summary>
        /// <param name="data">the OtherContextData to set</param>
        void IDataPresentationContext.SetOtherData(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.OtherContextData data)
        {
            if (!IsConnected)
            {
                return;
            }
            // Like the property setters, this write is skipped while detached, and nothing is
            // queued to be applied later.
            MainContext.SetOtherData(data);
        }

        /// <summary>
        /// Sets the sample and sample list.
        /// </summary>
        /// <param name="sampleData">The sample data.</param>
        /// <param name="sampleListData">The sample list data.</param>
        void IDataPresentationContext.SetSampleAndSampleList(ContextData.SampleContextData sampleData,
            ContextData.SampleListContextData sampleListData)
        {
            if (!IsConnected)
            {
                return;
            }
            // Both values are passed in a single call, so the main context receives the sample and
            // the sample list together; while detached, neither one is forwarded.
            MainContext.SetSampleAndSampleList(sampleData, sampleListData);
        }

        /// <summary>
        /// Gets or sets the channel data information item (in the current injection) that is
        /// used to provide the data for this data source / workspace item.
        /// If channel data information is not available or cannot be set / reset, the property returns / sets null.
        /// If the caller does not have write permissions the set method will do nothing.
        /// </summary>
        ChannelDataInformation IDataPresentationContext.ChannelDataInformationOfCurrentInjection
        {
            get
            {
                return MainContext.ChannelDataInformationOfCurrentInjection;
            }
            set { if (!IsConnected) { return; } MainContext.ChannelDataInformationOfCurrentInjection = value; }
        }

        /// <summary>
        /// Gets or sets the FractionCollectionInformation object that is used to provide the fraction collection re-cycle
        /// data for this data source / workspace item. If fraction collection information is not available or cannot
        /// be set / reset, the property returns / sets null. If the caller does not have write permissions the
        /// set method will do nothing.
        /// </summary>
        Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail.FractionCollectionInformation IDataPresentationContext.FractionCollectionInformationOfCurrentInjection
        {
            get
            {
                return MainContext.FractionCollectionInformationOfCurrentInjection;
            }
            set { if (!IsConnected) { return; } MainContext.FractionCollectionInformationOfCurrentInjection = value; }
        }
        #endregion // IDataPresentationContext Members
    }
}
