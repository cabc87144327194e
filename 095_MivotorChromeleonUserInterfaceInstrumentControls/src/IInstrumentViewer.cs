// Written from the callers in 034, 038 and 044: the service (ServiceLocator) that opens an instrument's view
// or an audit trail in a window of its own; 044's InstrumentViewer implements it, the shell registers it.
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    public interface IInstrumentViewer
    {
        /// <summary>Shows the audit trail in a log window under the title (empty: the log's own).</summary>
        void ShowInstrumentLog(IAuditTrail instrumentLog, string title);

        void ShowInstrumentView(IInstrument instrument);

        /// <summary>Shows the instrument's view on the tab of the name (empty: its default tab).</summary>
        void ShowInstrumentView(IInstrument instrument, string defaultTabName);

        /// <summary>Shows the instrument's view on the tab, with the overlay of the name.</summary>
        void ShowInstrumentView(IInstrument instrument, string defaultTabName, string overlayName);
    }
}
