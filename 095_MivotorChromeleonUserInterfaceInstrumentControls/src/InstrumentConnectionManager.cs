using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// A component that holds a screen's access to the instruments: the instrument access the screen
    /// looks instruments up with, and which instrument (Uri) it connects to with which demands.
    /// </summary>
    public class InstrumentConnectionManager : Component
    {
        private IInstrumentAccess m_InstrumentAccess;

        public InstrumentConnectionManager()
        {
        }

        public InstrumentConnectionManager(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        /// <summary>The instrument access of the screen (created on first use).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrumentAccess InstrumentAccess
        {
            get
            {
                if (m_InstrumentAccess == null)
                    m_InstrumentAccess = new InstrumentAccess();
                return m_InstrumentAccess;
            }
        }

        /// <summary>What the screen needs of the connected instrument.</summary>
        [DefaultValue(ConnectionDemands.None)]
        public ConnectionDemands ConnectionDemands { get; set; }

        /// <summary>Whether changes of the instrument list leave the connection as it is.</summary>
        [DefaultValue(false)]
        public bool IgnoreInstrumentListChanges { get; set; }

        private Uri m_Uri;
        private IInstrument m_Connecting;
        private ConnectionRequirements m_Requirements;
        private AsyncOperation m_Operation;

        /// <summary>
        /// The application URI of the instrument to connect to, null for none. Another URI ends the
        /// connection to the instrument selected so far.
        /// </summary>
        [DefaultValue(null)]
        public Uri Uri
        {
            get { return m_Uri; }
            set
            {
                if (Equals(m_Uri, value))
                    return;
                CancelConnect();
                if (SelectedInstrument != null)
                {
                    SelectedInstrument.DisconnectAsync(this);
                    SelectedInstrument = null;
                }
                m_Uri = value;
            }
        }

        /// <summary>The instrument at Uri once a connection to it met the requirements (null before).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrument SelectedInstrument { get; private set; }

        /// <summary>Raised on the caller's thread when a connection started by ConnectAsync met its requirements or failed.</summary>
        public event AsyncCompletedEventHandler ConnectionCompleted;

        /// <summary>
        /// Connects to the instrument at Uri until the requirements are met, then selects it and raises
        /// ConnectionCompleted; an instrument this client does not reach completes with an error.
        /// </summary>
        public void ConnectAsync(ConnectionRequirements requirements)
        {
            if (m_Uri == null)
                throw new InvalidOperationException("No instrument URI is set.");
            CancelConnect();
            m_Operation = AsyncOperationManager.CreateOperation(null);
            InstrumentAccess.Initialize();
            IInstrument instrument = InstrumentAccess.Instruments.FirstOrDefault(i => i.ApplicationUri != null && i.ApplicationUri.Equals(m_Uri));
            if (instrument == null)
            {
                Complete(null, new InstrumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "The instrument {0} cannot be reached.", m_Uri)));
                return;
            }
            m_Connecting = instrument;
            m_Requirements = requirements;
            instrument.PropertyChanged += OnInstrumentPropertyChanged;
            instrument.ConnectAsync(this);
            CheckConnected(instrument);
        }

        /// <summary>Stops waiting for the connection under way (no ConnectionCompleted follows).</summary>
        public void CancelConnect()
        {
            IInstrument connecting = m_Connecting;
            m_Connecting = null;
            if (connecting != null)
            {
                connecting.PropertyChanged -= OnInstrumentPropertyChanged;
                connecting.DisconnectAsync(this);
            }
            if (m_Operation != null)
            {
                m_Operation.OperationCompleted();
                m_Operation = null;
            }
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckConnected(sender as IInstrument);
        }

        private void CheckConnected(IInstrument instrument)
        {
            if (instrument == null || !ReferenceEquals(instrument, m_Connecting) || instrument.Connection != Progress.Ready)
                return;
            if (!AreRequirementsMet(instrument, m_Requirements))
                return;
            instrument.PropertyChanged -= OnInstrumentPropertyChanged;
            m_Connecting = null;
            Complete(instrument, null);
        }

        private static bool AreRequirementsMet(IInstrument instrument, ConnectionRequirements requirements)
        {
            bool queue = instrument.QueueItemsReady;
            bool symbols = instrument.SymbolTable != null && instrument.SymbolTable.OnlineValuesReady;
            return requirements == ConnectionRequirements.Queue ? queue
                : requirements == ConnectionRequirements.Full ? queue && symbols
                : symbols;
        }

        /// <summary>Whether the connected instrument (SelectedInstrument) has what the last connection required.</summary>
        public bool RequirementsMet
        {
            get
            {
                IInstrument instrument = SelectedInstrument;
                return instrument != null && instrument.Connection == Progress.Ready && AreRequirementsMet(instrument, m_Requirements);
            }
        }

        /// <summary>
        /// Connects as ConnectAsync(requirements) does; when the requirements are not met within the timeout,
        /// ConnectionCompleted reports a TimeoutException.
        /// </summary>
        public void ConnectAsync(ConnectionRequirements requirements, TimeSpan timeout)
        {
            ConnectAsync(requirements);
            IInstrument connecting = m_Connecting;
            if (connecting == null)
                return;
            var timer = new System.Threading.Timer(state =>
            {
                AsyncOperation operation = m_Operation;
                if (operation == null || !ReferenceEquals(m_Connecting, connecting))
                    return;
                operation.Post(ignored =>
                {
                    if (!ReferenceEquals(m_Connecting, connecting) || m_Operation == null)
                        return;
                    connecting.PropertyChanged -= OnInstrumentPropertyChanged;
                    m_Connecting = null;
                    Complete(null, new TimeoutException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        "The instrument {0} did not answer within {1}.", m_Uri, timeout)));
                }, null);
            }, null, timeout, System.Threading.Timeout.InfiniteTimeSpan);
            ConnectionCompleted += DisposeTimer;

            void DisposeTimer(object sender, AsyncCompletedEventArgs e)
            {
                ConnectionCompleted -= DisposeTimer;
                timer.Dispose();
            }
        }

        /// <summary>Ends the connection under way or made (the instrument is no longer selected).</summary>
        public void Disconnect()
        {
            CancelConnect();
            IInstrument selected = SelectedInstrument;
            SelectedInstrument = null;
            if (selected != null)
                selected.DisconnectAsync(this);
        }

        private void Complete(IInstrument instrument, Exception error)
        {
            AsyncOperation operation = m_Operation;
            m_Operation = null;
            operation.PostOperationCompleted(state =>
            {
                if (instrument != null)
                    SelectedInstrument = instrument;
                ConnectionCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, false, null));
            }, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Uri = null;
            base.Dispose(disposing);
        }
    }
}
