/*
 * Settable bundle of the data a printout draws on: an injection or injection list, a peak, a
 * channel name, an instrument method, a processing method and a spectra library.
 */
using Mivotor.Chromeleon.Data;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    public interface IPrintDataContext
    {
        IInjection Injection { get; set; }

        IPeak Peak { get; set; }

        string Channel { get; set; }

        IEnumerable<IInjection> InjectionList { get; set; }

        IInstrumentMethod InstrumentMethod { get; set; }

        IProcessingMethod ProcessingMethod { get; set; }

        ISpectraLibrary SpectraLibrary { get; set; }
    }
}
