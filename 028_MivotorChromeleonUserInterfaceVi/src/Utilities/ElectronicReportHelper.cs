/*
 * Picks the electronic report to show from a data presentation context: the context's current
 * report when no sequence is selected, otherwise the first report of the current sequence, else
 * null.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Utilities
{
    internal class ElectronicReportHelper
    {
        public static IElectronicReport GetFirstElectronicReport(DataPresentationContextHelper contextHelper)
        {
            IElectronicReport result = null;
            if (contextHelper != null)
			{
				if(contextHelper.CurrentSequence == null)
				{
					result = contextHelper.CurrentElectronicReport;
				}
				else if (contextHelper.CurrentSequence.ElectronicReports.Count > 0)
				{
					// A selected sequence with no reports yields null; it does not fall back to
					// the context's current report.
					result = contextHelper.CurrentSequence.ElectronicReports[0];
				}
			}

            return result;
        }
    }
}
