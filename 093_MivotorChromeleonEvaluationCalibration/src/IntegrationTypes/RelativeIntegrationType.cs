using System;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes
{
    /// <summary>
    /// The response of a peak in percent of the responses of the peaks of its chromatogram: of all
    /// peaks or of the identified ones only, with or without the internal standards, as the
    /// integration settings of the peak identification say.
    /// </summary>
    public class RelativeIntegrationType : IIntegrationType
    {
        private readonly IIntegrationType m_Absolute;
        private readonly IIntegration m_Integration;

        /// <param name="absolute">The response that is taken relative (area or height).</param>
        /// <param name="integration">The integration settings that say which peaks form the whole.</param>
        public RelativeIntegrationType(IIntegrationType absolute, IIntegration integration)
        {
            if (absolute == null)
                throw new ArgumentNullException(nameof(absolute));
            if (integration == null)
                throw new ArgumentNullException(nameof(integration));
            m_Absolute = absolute;
            m_Integration = integration;
        }

        public double GetResponse(IPeak peak)
        {
            if (peak == null)
                throw new ArgumentNullException(nameof(peak));
            var peaks = peak.Chromatogram == null ? null : peak.Chromatogram.Peaks;
            if (peaks == null)
                return 100.0;
            double total = peaks.Where(IsPartOfTheWhole).Sum(p => m_Absolute.GetResponse(p));
            return 100.0 * m_Absolute.GetResponse(peak) / total;
        }

        private bool IsPartOfTheWhole(IPeak peak)
        {
            var component = peak.AssignedComponent;
            if (m_Integration.Option == IntegrationOption.IdentifiedPeaksOnly && peak.AssignedPeakIdentification == null)
                return false;
            return !(m_Integration.ExcludeISTDComponents && component != null && component.StandardMethod.IsISTDComponent);
        }
    }
}
