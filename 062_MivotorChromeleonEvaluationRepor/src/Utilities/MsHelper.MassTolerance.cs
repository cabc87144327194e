using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>Helpers of the mass spectrometry report variables.</summary>
    public static partial class MsHelper
    {
        /// <summary>The mass tolerance of the processing method of the injection; null when there is none.</summary>
        public static IMassTolerance GetMassTolerance(IInjection injection)
        {
            if (injection == null || injection.ProcessingMethod == null || injection.ProcessingMethod.MsSettings == null)
            {
                return null;
            }
            return injection.ProcessingMethod.MsSettings.MassTolerance;
        }
    }
}
