/*
 * Holds one shared string constant naming electronic signature submit request ids.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    public class ElectronicReportConstants
    {
        public const string SubmitRequestId = "ElectronicSignatureSubmitRequestId";
    }
}
