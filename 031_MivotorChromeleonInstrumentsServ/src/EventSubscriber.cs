namespace Mivotor.Chromeleon.Instruments.Server
{
    using Mivotor.InstrumentServerInterfaces;
    using System;
    using Mivotor.Chromeleon.Instruments.Server.Properties;

    /// <summary>
    /// Structure that captures information about individual <see cref="EventProperties" /> clients
    /// </summary>
    internal struct EventSubscriber
    {
        private string m_Instrument;
        private IWcfInstrumentDxControlCallback m_Callback;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSubscriber" /> structure
        /// </summary>
        /// <param name="instrument">Name of the instrument for which to generate event notifications</param>
        /// <param name="callback">The event interface to use when publishing events</param>
        public EventSubscriber(string instrument, IWcfInstrumentDxControlCallback callback)
        {
            // Both values are required, so every stored subscriber has a non-empty instrument and
            // a callback.
            if (string.IsNullOrEmpty(instrument))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            this.m_Instrument = instrument;
            this.m_Callback = callback;
        }

        /// <summary>
        /// Gets and sets the name of the instrument for which to generate event notifications
        /// </summary>
        public string Instrument
        {
            get
            {
                return this.m_Instrument;
            }

            // This is a struct, so the setters change only the copy they are called on. The copy
            // held in a list stays as it was.
            set
            {
                this.m_Instrument = value;
            }
        }

        /// <summary>
        /// Gets and sets callback interface that captures the channel to use when sending event notifications
        /// </summary>
        public IWcfInstrumentDxControlCallback Callback
        {
            get
            {
                return this.m_Callback;
            }

            set
            {
                this.m_Callback = value;
            }
        }
    }
}
