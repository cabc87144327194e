// Written from the callers in 034 (the instrument pages of the eWorkflow launch wizard place it beside
// their instrument list).
using System.ComponentModel;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Watches the connection of an instrument: when it changes, the instrument list it serves is
    /// drawn again, so the list shows whether the instrument is online.
    /// </summary>
    public class InstrumentOnlineNotifier : Component
    {
        private IInstrument m_Instrument;

        public InstrumentOnlineNotifier(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>The instrument watched; null watches none.</summary>
        public IInstrument Instrument
        {
            get { return m_Instrument; }
            set
            {
                if (m_Instrument != null)
                {
                    m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                }
                m_Instrument = value;
                if (m_Instrument != null)
                {
                    m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                }
            }
        }

        /// <summary>The instrument list drawn again on a change of the connection.</summary>
        public InstrumentSelectorListView Selector { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Instrument = null;
            }
            base.Dispose(disposing);
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.Connection && Selector != null && !Selector.IsDisposed)
            {
                Selector.Invalidate();
            }
        }
    }
}
