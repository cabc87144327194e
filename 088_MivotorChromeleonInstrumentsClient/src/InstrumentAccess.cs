// Stands in for the instrument access of the instruments client (its connections to the instruments
// of the instrument servers, found through discovery). No instrument server runs with this build, so
// each instrument its discovery access publishes is reached as an InstrumentStandIn (none without a
// discovery access).
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public interface IInstrumentAccess
    {
        /// <summary>The instrument published at the address, or null when this client reaches none there.</summary>
        IInstrument GetInstrument(Uri publishedTransportUri);

        /// <summary>The instruments this client reaches (complete once InitializationComplete was raised).</summary>
        SafeBindingList<IInstrument> Instruments { get; }

        /// <summary>Finds the instrument whose application URI is given.</summary>
        bool TryFindInstrument(Uri instrumentUri, out IInstrument instrument);

        /// <summary>Finds the instrument server of the host.</summary>
        bool TryFindServer(string hostName, out IInstrumentServer server);

        /// <summary>Drops the instrument from the list (the user no longer wants to see it).</summary>
        void RemoveInstrument(IInstrument instrument);

        /// <summary>Starts looking for the instruments; InitializationComplete follows.</summary>
        void Initialize();

        /// <summary>Raised when the instrument list is complete; a handler added afterwards is called at once.</summary>
        event EventHandler InitializationComplete;
    }

    public class InstrumentAccess : IInstrumentAccess
    {
        private readonly SafeBindingList<IInstrument> m_Instruments = new SafeBindingList<IInstrument>();
        private EventHandler m_InitializationComplete;
        private bool m_Initialized;

        public InstrumentAccess()
        {
        }

        /// <summary>An access that looks for the instruments of the servers the discovery access knows, at once.</summary>
        public InstrumentAccess(Mivotor.Chromeleon.Discovery.Client.IDiscoveryAccess discoveryAccess)
        {
            if (discoveryAccess == null)
            {
                throw new ArgumentNullException(nameof(discoveryAccess));
            }
            DiscoveryAccess = discoveryAccess;
            Initialize();
        }

        /// <summary>Where the instrument servers are looked up; null for an access made without one.</summary>
        public Mivotor.Chromeleon.Discovery.Client.IDiscoveryAccess DiscoveryAccess { get; private set; }

        /// <summary>What stopped the initialization; null when it completed.</summary>
        public Exception Exception { get; private set; }

        /// <summary>Drops the instruments found; the next use looks for them again.</summary>
        public void Reset()
        {
            m_Instruments.Clear();
            Exception = null;
            m_Initialized = false;
        }

        public IInstrument GetInstrument(Uri publishedTransportUri)
        {
            if (publishedTransportUri == null)
            {
                throw new ArgumentNullException(nameof(publishedTransportUri));
            }
            Initialize();
            return m_Instruments.FirstOrDefault(candidate => candidate.ApplicationUri != null && InstrumentUri.IsUriMatch(candidate.ApplicationUri, publishedTransportUri));
        }

        public SafeBindingList<IInstrument> Instruments
        {
            get { return m_Instruments; }
        }

        public void Initialize()
        {
            if (m_Initialized)
                return;
            m_Initialized = true;
            if (DiscoveryAccess != null)
            {
                foreach (var service in DiscoveryAccess.GetServices(Mivotor.Chromeleon.Discovery.Interfaces.ServiceType.Instrument))
                {
                    Uri address;
                    if (Uri.TryCreate(service.Address, UriKind.Absolute, out address) && address.AbsolutePath.Trim('/').Length > 0)
                        m_Instruments.Add(new InstrumentStandIn(address.Host, Uri.UnescapeDataString(address.AbsolutePath.Trim('/'))));
                }
            }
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

        /// <summary>Initializes the access and finds the instrument the URI names (its application URI or the address its service publishes).</summary>
        public bool TryFindInstrument(Uri instrumentUri, out IInstrument instrument)
        {
            Initialize();
            instrument = null;
            foreach (IInstrument candidate in m_Instruments)
            {
                if (candidate.ApplicationUri != null && InstrumentUri.IsUriMatch(candidate.ApplicationUri, instrumentUri))
                {
                    instrument = candidate;
                    break;
                }
            }
            return instrument != null;
        }

        /// <summary>Finds the server of the host among the servers of the instruments this client reaches.</summary>
        public bool TryFindServer(string hostName, out IInstrumentServer server)
        {
            Initialize();
            List<IInstrument> instruments = m_Instruments.Where(candidate => candidate.ApplicationUri != null
                && UriHelper.IsHostMatch(candidate.ApplicationUri.Host, hostName)).ToList();
            server = instruments.Count == 0 ? null : new InstrumentServer(hostName, instruments);
            return server != null;
        }

        public void RemoveInstrument(IInstrument instrument)
        {
            m_Instruments.Remove(instrument);
        }

        private class InstrumentServer : IInstrumentServer
        {
            public InstrumentServer(string name, IEnumerable<IInstrument> instruments)
            {
                Name = name;
                Instruments = instruments.ToList();
            }

            public string Name { get; private set; }

            public IEnumerable<IInstrument> Instruments { get; private set; }
        }
    }

    /// <summary>An instrument server: the computer that controls instruments.</summary>
    public interface IInstrumentServer
    {
        string Name { get; }

        IEnumerable<IInstrument> Instruments { get; }
    }
}

namespace Mivotor.Chromeleon.Instruments.Client
{
    /// <summary>The instrument access a screen shows in the designer (written from 044's navigator): it reaches no instrument.</summary>
    public class InstrumentAccessStub : InstrumentAccess
    {
        public static readonly InstrumentAccessStub Default = new InstrumentAccessStub();
    }
}
