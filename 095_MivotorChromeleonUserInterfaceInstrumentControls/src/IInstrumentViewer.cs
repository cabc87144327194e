// Written from the callers in 034 and 038 (they show an instrument's view or log through the service locator), 044
// (InstrumentViewer implements it) and 005 (registers 044's viewer at start).
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>Opens an instrument's view or an instrument log in a window of its own.</summary>
    public interface IInstrumentViewer
    {
        void ShowInstrumentLog(IAuditTrail instrumentLog, string title);

        void ShowInstrumentView(IInstrument instrument);

        void ShowInstrumentView(IInstrument instrument, string defaultTabName);

        void ShowInstrumentView(IInstrument instrument, string defaultTabName, string overlayName);
    }
}
