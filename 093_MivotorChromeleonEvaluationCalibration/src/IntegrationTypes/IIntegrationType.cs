using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes
{
    /// <summary>
    /// The response of a peak that a calibration works with (its area, its height, ...).
    /// </summary>
    public interface IIntegrationType
    {
        double GetResponse(IPeak peak);
    }

    /// <summary>
    /// The area of the peak.
    /// </summary>
    public class AreaIntegrationType : IIntegrationType
    {
        public double GetResponse(IPeak peak)
        {
            return peak.Area;
        }
    }

    /// <summary>
    /// The height of the peak.
    /// </summary>
    public class HeightIntegrationType : IIntegrationType
    {
        public double GetResponse(IPeak peak)
        {
            return peak.Height;
        }
    }

    /// <summary>
    /// The area of the peak divided by its apex time (the corrected area of capillary
    /// electrophoresis, where peaks migrating later pass the detector more slowly).
    /// </summary>
    public class CEAreaIntegrationType : IIntegrationType
    {
        public double GetResponse(IPeak peak)
        {
            return peak.Area / peak.ApexPoint.X;
        }
    }
}
