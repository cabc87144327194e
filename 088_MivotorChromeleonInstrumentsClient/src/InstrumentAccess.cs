// Stands in for the instrument access of the instruments client (its connections to the instruments
// of the instrument servers, found through discovery). No instrument server runs with this build, so
// the access reaches no instrument: its list stays empty once initialized.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public interface IInstrumentAccess
    {
        /// <summary>The instrument published at the address, or null when this client reaches none there.</summary>
        IInstrument GetInstrument(Uri publishedTransportUri);

        /// <summary>The instruments this client reaches (complete once InitializationComplete was raised).</summary>
        IEnumerable<IInstrument> Instruments { get; }

        /// <summary>Starts looking for the instruments; InitializationComplete follows.</summary>
        void Initialize();

        /// <summary>Raised when the instrument list is complete; a handler added afterwards is called at once.</summary>
        event EventHandler InitializationComplete;
    }

    public class InstrumentAccess : IInstrumentAccess
    {
        private readonly List<IInstrument> m_Instruments = new List<IInstrument>();
        private EventHandler m_InitializationComplete;
        private bool m_Initialized;

        public InstrumentAccess()
        {
        }

        /// <summary>The access that finds the instrument servers through the discovery access given (005's start).</summary>
        public InstrumentAccess(Mivotor.Chromeleon.Discovery.Client.IDiscoveryAccess discoveryAccess)
        {
            if (discoveryAccess == null)
            {
                throw new ArgumentNullException(nameof(discoveryAccess));
            }
        }

        /// <summary>Drops the instruments found; the next Initialize looks for them again.</summary>
        public void Reset()
        {
            m_Instruments.Clear();
            m_Initialized = false;
        }

        public IInstrument GetInstrument(Uri publishedTransportUri)
        {
            if (publishedTransportUri == null)
            {
                throw new ArgumentNullException(nameof(publishedTransportUri));
            }
            return null;
        }

        public IEnumerable<IInstrument> Instruments
        {
            get { return m_Instruments; }
        }

        public void Initialize()
        {
            if (m_Initialized)
                return;
            m_Initialized = true;
            m_InitializationComplete?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler InitializationComplete
        {
            add
            {
                m_InitializationComplete += value;
                if (m_Initialized && value != null)
                    value(this, EventArgs.Empty);
            }
            remove { m_InitializationComplete -= value; }
        }

        /// <summary>Initializes the access and finds the instrument whose application URI is given.</summary>
        public bool TryFindInstrument(Uri instrumentUri, out IInstrument instrument)
        {
            Initialize();
            instrument = null;
            foreach (IInstrument candidate in m_Instruments)
            {
                if (candidate.ApplicationUri != null && candidate.ApplicationUri.Equals(instrumentUri))
                {
                    instrument = candidate;
                    break;
                }
            }
            return instrument != null;
        }
    }
}
