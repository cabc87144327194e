namespace Mivotor.Chromeleon.Instruments.Server
{
    using Mivotor.InstrumentServerInterfaces;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.ServiceModel;
    using System.Threading;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Instruments.Server.Bridge;
    using Mivotor.Chromeleon.Instruments.Server.Properties;
    using log4net;

    /// <summary>
    /// Dispatcher for messages intended to manage Events to be returned to WCF clients
    /// </summary>
    internal class EventMessageDispatcher : PipeMessageDispatcher
    {
        private const int PipeBufferSizeProposal = 16 * 1024;
        private static readonly object sm_InstanceLock = new object();
        private static readonly ILog sm_Log = LogManager.GetLogger(Chromeleon.Data.Common.LogNames.ShortName(typeof(EventMessageDispatcher)));
        private static EventMessageDispatcher sm_Instance;
        private readonly List<EventSubscriber> m_Subscribers;
        private readonly Queue<EventProperties> m_PendingEvents;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventMessageDispatcher"/> class
        /// </summary>
        /// <param name="pipeId">The interprocess communication pipe identifier</param>
        public EventMessageDispatcher(string pipeId)
            : base(pipeId)
        {
            // Each new instance replaces the shared Instance, so the last one constructed wins.
            Instance = this;
            this.m_Subscribers = new List<EventSubscriber>();
            this.m_PendingEvents = new Queue<EventProperties>();
        }

        /// <summary>
        /// Gets and sets the shared instance of this class
        /// </summary>
        public static EventMessageDispatcher Instance
        {
            get
            {
                EventMessageDispatcher result;
                lock (sm_InstanceLock)
                {
                    result = sm_Instance;
                }

                return result;
            }

            set
            {
                lock (sm_InstanceLock)
                {
                    sm_Instance = value;
                }
            }
        }

        /// <summary>
        /// Gets the remote name of the <see cref="PipeMessageDispatcher.LogAuditTrailMessage" /> command
        /// </summary>
        protected internal override string LogAuditTrailMessageCommand
        {
            get
            {
                return "LogMessage";
            }
        }

        /// <summary>
        /// Gets the number of <see cref="EventProperties" /> events
        /// that are waiting to be sent to subscribed clients
        /// </summary>
        internal int PendingEventCount
        {
            get
            {
                int result;
                // The queue itself is the lock object, shared with Publish and
                // DequeueFirstPendingEvent.
                lock (this.m_PendingEvents)
                {
                    result = this.m_PendingEvents.Count;
                }

                return result;
            }
        }

        /// <summary>
        /// Finds the <see cref="EventProperties" /> representing the oldest event
        /// that has not yet been sent to subscribed clients, removes it from this instance's queue,
        /// and returns it
        /// </summary>
        /// <returns>
        /// The <see cref="EventProperties" /> of the oldest unpublished event,
        /// or a null reference if all existing events have been published
        /// </returns>
        internal EventProperties DequeueFirstPendingEvent()
        {
            EventProperties result = null;
            lock (this.m_PendingEvents)
            {
                if (this.m_PendingEvents.Count > 0)
                {
                    result = this.m_PendingEvents.Dequeue();
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a pipe by calling <see cref="PipeMessageDispatcher.Pipe" />
        /// </summary>
        /// <remarks>
        /// If an error occurs, this method may throw <see cref="InstrumentServerException" />
        /// </remarks>
        public void CreatePipe()
        {
            try
            {
                // At most one pipe instance is allowed. A second server on the same pipe id
                // therefore gets a busy error.
                this.Pipe.Create(PipeDirection.InOut, PipeMode.Message, PipeBufferSizeProposal, 1);
            }
            catch (PipeException pipeEx)
            {
                // Win32 ERROR_PIPE_BUSY
                const int PipeBusy = 231;
                if (pipeEx.ErrorCode == PipeBusy)
                {
                    string message = Resources.ErrorServerLikelyStartedTwice;
                    throw new InstrumentServerException(message, pipeEx);
                }

                // Other pipe errors are rethrown unchanged, keeping their stack trace.
                throw;
            }
        }

        /// <summary>
        /// Adds a client subscription to receive event notifications of the specified instrument
        /// </summary>
        /// <param name="instrument">Name of the instrument for which to provide event notifications</param>
        /// <param name="callback">The communications channel to use when sending event notifications</param>
        public void AddSubscriber(string instrument, IWcfInstrumentDxControlCallback callback)
        {
            EventSubscriber newSubscriber = new EventSubscriber(instrument, callback);
            lock (this.m_Subscribers)
            {
                this.m_Subscribers.Add(newSubscriber);
            }
        }

        /// <summary>
        /// Removes event subscription of the specified communications channel
        /// (identifies by the supplied callback interface)
        /// </summary>
        /// <param name="callback">Communications channel (callback interface) to remove from the subscription list</param>
        /// <returns>True if the callback interface was found and removed; otherwise false</returns>
        public bool RemoveSubscriber(IWcfInstrumentDxControlCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            int index;
            lock (this.m_Subscribers)
            {
                // Subscribers are matched by callback reference. Only the first match is removed.
                index = this.m_Subscribers.FindIndex(delegate(EventSubscriber subscriber)
                {
                    return subscriber.Callback == callback;
                });
                if (index >= 0)
                {
                    this.m_Subscribers.RemoveAt(index);
                }
            }

            return index >= 0;
        }

        /// <summary>
        /// Adds the specified event particulars to the queue of unpublished events
        /// </summary>
        /// <param name="eventProperties">Event attributes to be added to the list of events</param>
        /// <remarks>
        /// Events will not be published until the <see cref="PipeMessageDispatcher.DispatchMessages" />
        /// method is called
        /// </remarks>
        public void Publish(EventProperties eventProperties)
        {
            if (eventProperties == null)
            {
                throw new ArgumentNullException("eventProperties");
            }

            lock (this.m_PendingEvents)
            {
                this.m_PendingEvents.Enqueue(eventProperties);
            }
        }

        /// <summary>
        /// Responds to the queue of inbound and outbound messages by receiving and
        /// dispatching inbound messages and sending queued outbound messages
        /// </summary>
        /// <remarks>
        /// The <see cref="PipeMessageDispatcher.Pipe" /> must be open when this method is called.
        /// </remarks>
        public override void DispatchMessages()
        {
            try
            {
                if (this.Pipe.IsOpen)
                {
                    InstrumentServerMessage incoming;
                    do
                    {
                        // All waiting inbound messages are drained until Receive returns null.
                        // Each one is disposed after dispatch.
                        using (incoming = this.Pipe.Receive())
                        {
                            if (incoming != null)
                            {
                                this.Dispatch(incoming);
                            }
                        }
                    }
                    while (incoming != null);

                    // Send outbound (queued, unsent) messages -- if any exist
                    this.SendWaitingMessages();
                }
                else
                {
                    // Reconnect the pipe
                    this.CreatePipe();
                }

                // Queued events are sent on every pass, including a pass that just recreated the
                // pipe.
                EventProperties properties;
                do
                {
                    properties = this.DequeueFirstPendingEvent();
                    if (properties != null)
                    {
                        this.PublishEvent(properties);
                    }
                }
                while (properties != null);
            }
            catch (PipeException pipeEx)
            {
                switch (pipeEx.ErrorCode)
                {
                    // A broken pipe is reconnected and not rethrown. Events still queued are sent
                    // on the next call.
                    case 109: // Win32 ERROR_BROKEN_PIPE
                        this.ReconnectPipe(pipeEx.ErrorCode);
                        break;

                    default:
                        throw;
                }
            }
        }

        /// <summary>
        /// Disconnects and reconnects the connection named <see cref="PipeMessageDispatcher.PipeId" />
        /// </summary>
        /// <param name="errorCode">System error code</param>
        public override void ReconnectPipe(int errorCode)
        {
            this.ClosePipe();
            this.CreatePipe();
        }

        /// <summary>
        /// Releases the shared resources used by an instance of this class
        /// </summary>
        /// <param name="disposing">True when called from Dispose; false when called from the finalizer</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Clears the shared instance so it no longer refers to a disposed dispatcher.
            Instance = null;
        }

        /// <summary>
        /// Dispatches the specified pipe message
        /// </summary>
        /// <param name="message">Pipe message</param>
        internal void Dispatch(InstrumentServerMessage message)
        {
            try
            {
                string messageType = message.Type;
                string errorMessage;
                switch (messageType)
                {
                    case "PublishEvent": this.PublishEvent(message); break;

                    default:
                        errorMessage = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.ErrorUnknownMessageFormat,
                            message.Type,
                            this.Pipe.Id,
                            message.ToString());
                        throw new InstrumentServerException(errorMessage);
                }
            }
            catch (Exception ex)
            {
                // The listed exception types are logged for the message's instrument and then
                // swallowed, so one bad message does not end the dispatch loop. Any other
                // exception propagates.
                if ((ex is InstrumentServerException)
                    || (ex is InvalidMessageParameterException)
                    || (ex is ArgumentException)
                    || (ex is CommunicationException)
                    || (ex is TimeoutException))
                {
                    this.LogSimpleError(message.Instrument, ex);
                }
                else
                {
                    throw;
                }
            }
        }

        private void PublishEvent(InstrumentServerMessage message)
        {
            EventProperties properties = ExtractEventProperties(message);
            this.PublishEvent(properties);
        }

        private void PublishEvent(EventProperties properties)
        {
            // A null instrument becomes empty. EventSubscriber rejects empty names, so such an
            // event reaches no subscriber.
            string instrument = properties.Instrument ?? string.Empty;
            lock (this.m_Subscribers)
            {
                // The loop runs backwards so that RemoveAt does not skip the next subscriber.
                for (int subscriberIndex = this.m_Subscribers.Count - 1; subscriberIndex >= 0; subscriberIndex--)
                {
                    EventSubscriber subscriber = this.m_Subscribers[subscriberIndex];
                    if (!instrument.Equals(subscriber.Instrument, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    try
                    {
                        IWcfInstrumentDxControlCallback callback = subscriber.Callback;
                        CommunicationState state = ((ICommunicationObject)callback).State;
                        if (state == CommunicationState.Opened)
                        {
                            callback.OnEventOccurred(properties);
                        }
                        else
                        {
                            // Channels that are not Opened are dropped without being sent the
                            // event.
                            this.m_Subscribers.RemoveAt(subscriberIndex);
                            if (!InstrumentData.ExecutingUnitTests)
                            {
                                sm_Log.InfoFormat("Removed a subscriber on {0} because the communication state is '{1}'.", instrument, state);
                            }
                        }
                    }
                    catch (CommunicationException cEx)
                    {
                        const string format = "Removed a subscriber on {0} after an error.";
                        string message = string.Format(CultureInfo.CurrentCulture, format, instrument);
                        this.m_Subscribers.RemoveAt(subscriberIndex);
                        if (!InstrumentData.ExecutingUnitTests)
                        {
                            sm_Log.Warn(message, cEx);
                        }
                    }
                    catch (TimeoutException tEx)
                    {
                        // A timeout keeps the subscriber; only a CommunicationException removes
                        // it.
                        const string format = "Timeout while publishing an event on {0}.";
                        string message = string.Format(CultureInfo.CurrentCulture, format, instrument);
                        sm_Log.Warn(message, tEx);
                    }
                }
            }
        }

        private static EventProperties ExtractEventProperties(InstrumentServerMessage message)
        {
            // Name is required. The stage, injection and replicate values are optional.
            string name = ExtractRequiredParameter(message, "Name");
            return new EventProperties(name, message.Instrument)
            {
                Stage = message.ParameterValue("StageName"),
                Injection = message.ParameterValue("Injection"),
                ReplicateId = message.ParameterValue("ReplicateId"),
            };
        }
    }
}
