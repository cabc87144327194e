using System.Collections.Generic;
using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// The data a printout draws on: set one by one, or taken from a data presentation context (its current injection,
    /// peak, channel, injection list and methods).
    /// </summary>
    public class PrintDataContext : IPrintDataContext
    {
        public PrintDataContext()
        {
        }

        public PrintDataContext(IDataPresentationContext context)
        {
            var helper = new DataPresentationContextHelper(context);
            Injection = helper.CurrentSample;
            Peak = helper.CurrentPeak;
            Channel = helper.CurrentChannelName;
            InjectionList = helper.CurrentSampleList;
            InstrumentMethod = helper.CurrentInstrumentMethod;
            ProcessingMethod = helper.CurrentProcessingMethod;
            SpectraLibrary = helper.CurrentSpectralLibrary;
        }

        public IInjection Injection { get; set; }

        public IPeak Peak { get; set; }

        public string Channel { get; set; }

        public IEnumerable<IInjection> InjectionList { get; set; }

        public IInstrumentMethod InstrumentMethod { get; set; }

        public IProcessingMethod ProcessingMethod { get; set; }

        public ISpectraLibrary SpectraLibrary { get; set; }
    }
}
