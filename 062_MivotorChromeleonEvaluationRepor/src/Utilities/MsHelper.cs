using System;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// Helpers of the mass spectrometry report variables. A component's mass traces are numbered as
    /// its channels are named: trace 0 is the quantification trace, the confirming traces count from
    /// 1 in the order of the mass trace settings list, skipping the quantification trace.
    /// </summary>
    public static partial class MsHelper
    {
        /// <summary>
        /// The mass trace settings of the trace number (0 the quantification trace, 1... the
        /// confirming traces); null when there are no settings or no such trace.
        /// </summary>
        public static IMassTraceSettings TryGetMassTraceSettingsByTraceNumber(IMassTraceExtractionSettings extractionSettings, int traceNumber)
        {
            if (extractionSettings == null || traceNumber < 0)
            {
                return null;
            }
            if (traceNumber == 0)
            {
                return extractionSettings.QuanPeak;
            }
            return extractionSettings.MassTraceSettingsList
                .Where(settings => !IsQuanPeak(extractionSettings, settings))
                .ElementAtOrDefault(traceNumber - 1);
        }

        /// <summary>
        /// The trace number of the mass trace with the id (0 the quantification trace, 1... the
        /// confirming traces); null when the component has no such trace.
        /// </summary>
        public static int? TryGetTraceNumberByTraceId(IMassTraceExtractionSettings extractionSettings, Guid traceId)
        {
            if (extractionSettings == null)
            {
                return null;
            }
            if (extractionSettings.QuanPeak != null && extractionSettings.QuanPeak.Id == traceId)
            {
                return 0;
            }
            int number = 0;
            foreach (IMassTraceSettings settings in extractionSettings.MassTraceSettingsList)
            {
                if (IsQuanPeak(extractionSettings, settings))
                {
                    continue;
                }
                number++;
                if (settings.Id == traceId)
                {
                    return number;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether one of the component's mass traces has its own detection parameters instead of
        /// the processing method's.
        /// </summary>
        public static bool ExistsIndividualMsDetectionParameters(IComponent component)
        {
            return component != null
                && component.MassTraceExtractionSettings != null
                && component.MassTraceExtractionSettings.MassTraceSettingsList.Any(settings => !settings.UseDefaultDetection);
        }

        private static bool IsQuanPeak(IMassTraceExtractionSettings extractionSettings, IMassTraceSettings settings)
        {
            return extractionSettings.QuanPeak != null && extractionSettings.QuanPeak.Id == settings.Id;
        }
    }
}
