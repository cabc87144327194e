// Written from the callers in 038 (the sequence control bar's start) and 044 (the instrument view's smart
// startup): before a start, the client takes control of the instrument where it has not got it; a missing
// privilege or an instrument error is shown and stops the start.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    public static class InstrumentStartEnabler
    {
        /// <summary>Whether the instrument may be started from this client (control is taken when needed).</summary>
        public static bool TryCheckStartable(IInstrument instrument, IWin32Window owner)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            try
            {
                if (!instrument.Controlled)
                {
                    instrument.CheckControl();
                    instrument.TakeControl();
                }
                return true;
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, owner);
                return false;
            }
        }
    }
}
