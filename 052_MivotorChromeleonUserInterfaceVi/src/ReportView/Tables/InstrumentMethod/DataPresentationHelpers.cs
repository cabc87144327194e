/*
 * Reads the instrument method of the context helper's current sample, or returns null when there
 * is no sample; a null context helper is not handled.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

    class DataPresentationHelpers
    {
        public static IInstrumentMethod TryGetInstrumentMethod(DataPresentationContextHelper contextHelper)
        {
            var sample = contextHelper.CurrentSample;
            return sample == null ? null : sample.InstrumentMethod;
        }
    }
}
