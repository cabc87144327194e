/*
 * Holds one channel for the data presentation context and exposes its name, signal extraction
 * parameters and MS signal extraction parameters by reading them from that channel on every
 * access. The channel is either built here from a name and optional parameters or supplied by the
 * caller, and it cannot be swapped after construction because the field is readonly. The nested
 * EventArgs carries an instance of this class in a context event.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Base class for other channel contexts.
    /// </summary>
    public class ChannelContextData : ContextDataBase
    {
        // Fields -------------------------------------------------------------
        readonly IChannel m_Channel;

        // Properties ---------------------------------------------------------

        /// <summary>Channel name from SignalExtractionParameters.</summary>
        public string ChannelName
        {
            get { return m_Channel.ChannelName; }
        }

        /// <summary>Get signal extraction parameters.</summary>
        public ISignalExtractionParameters SignalExtractionParameters
        {
            get { return m_Channel.SignalExtractionParameters; }
        }

        /// <summary>Get MS signal extraction paramters.</summary>
        public IMSSignalExtractionParameters MSSignalExtractionParameters
        {
            get { return m_Channel.MSSignalExtractionParameters; }
        }


        public IChannel Channel
        {
            get { return m_Channel; }
        }
        // Constructors -------------------------------------------------------

        public ChannelContextData()
        {
            // After this constructor the getters always have an empty Channel object to read from.
            m_Channel = new Channel();
        }

        /// <summary>
        /// Forwards to the two-argument constructor with null signal extraction parameters.
        /// </summary>
        public ChannelContextData(string channelName)
            : this(channelName, null)
        {
        }

        public ChannelContextData(string channelName, ISignalExtractionParameters signalExtractionParameters)
        {
            m_Channel = new Channel(channelName, signalExtractionParameters);
        }

        /// <summary>
        /// The reference is stored as given, with no null check; the getters and ToString
        /// dereference it, so callers must pass a non-null channel.
        /// </summary>
        public ChannelContextData(IChannel channel)
        {
            m_Channel = channel;
        }

        // Methods ------------------------------------------------------------

        public override string ToString()
        {
            // The text comes entirely from the wrapped channel's own ToString.
            return m_Channel.ToString();
        }

        // Subclasses ---------------------------------------------------------

        /// <summary>
        /// Channel context event.
        /// </summary>
        public new class EventArgs : ContextDataBase.ContextEventArgs
        {
            public ChannelContextData ChannelContextData { get; set; }

            /// <summary>
            /// The nested class uses new to hide the inherited EventArgs name; the data can be
            /// replaced later through the public setter.
            /// </summary>
            public EventArgs(ChannelContextData data)
            {
                this.ChannelContextData = data;
            }
        }
    }
}
