using System;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Encapsulates the result of an "are data trending charts supported" query.
    /// In this class "Trending" is used in te more narrow sense of "charting data over time", whereas the rest of
    /// ReportView uses it in the more wider sense of "computing fitting curves".
    /// </summary>
    public class SupportsDataTrendingResult
    {
        /// <summary>
        /// <c>True</c> if the processing method supports trend plots;
        /// <c>false</c> otherwise.
        /// </summary>
        public bool TrendPlotSupported { get; private set; }

        /// <summary>
        /// A localized string indicating why the processing method does not support trend plots;
        /// <c>null</c> if <see cref="TrendPlotSupported"/> is <c>true</c>.
        /// </summary>
        public string TrendPlotNotSupportedHint { get; private set; }

        /// <summary>
        /// <c>True</c> if the processing method supports scatter XY charts;
        /// <c>false</c> otherwise.
        /// </summary>
        public bool ScatterXyChartSupported { get; private set; }

        /// <summary>
        /// A localized string indicating why the processing method does not support scatter XY charts;
        /// <c>null</c> if <see cref="ScatterXyChartSupported"/> is <c>true</c>.
        /// </summary>
        public string ScatterXyChartNotSupportedHint { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportsDataTrendingResult"/> class.
        /// </summary>
        public SupportsDataTrendingResult(
            bool trendPlotSupported,
            string trendPlotNotSupportedHint,
            bool scatterXyChartSupported,
            string scatterXyChartNotSupportedHint)
        {
            this.TrendPlotSupported = trendPlotSupported;
            // A hint is stored only for an unsupported chart kind. A hint passed in for a
            // supported kind is dropped and stays null, which keeps the rule that a supported
            // chart has no hint.
            if (!trendPlotSupported)
            {
                this.TrendPlotNotSupportedHint = trendPlotNotSupportedHint;
            }
            this.ScatterXyChartSupported = scatterXyChartSupported;
            if (!scatterXyChartSupported)
            {
                this.ScatterXyChartNotSupportedHint = scatterXyChartNotSupportedHint;
            }
        }

        /// <summary>
        /// Gets a canonic instance of <see cref="SupportsDataTrendingResult"/>
        /// that indicates that trending charts aren't supported at all for results of the processing method.
        /// </summary>
        public static SupportsDataTrendingResult NotSupportedGenerally
        {
            get
            {
                // Each access creates a new instance, so callers may not compare against it by
                // reference. IsNotSupportedGenerally compares field by field for this reason.
                return new SupportsDataTrendingResult(
                    trendPlotSupported: false,
                    trendPlotNotSupportedHint: Resources.SupportsDataTrending_NotSupportedGenerally,
                    scatterXyChartSupported: false,
                    scatterXyChartNotSupportedHint: Resources.SupportsDataTrending_NotSupportedGenerally);
            }
            
        }

        /// <summary>
        /// Gets a value indicating whether this instance is functionally identical to <see cref="NotSupportedGenerally"/>.
        /// </summary>
        public bool IsNotSupportedGenerally
        {
            get
            {
                var nsg = NotSupportedGenerally;
                // The hints are compared ordinally against the same resource string. An instance
                // built from other text, or built after the UI culture changed, does not count as
                // generally unsupported even when both flags are false.
                if (this.TrendPlotSupported == nsg.TrendPlotSupported
                    && string.Equals(this.TrendPlotNotSupportedHint, nsg.TrendPlotNotSupportedHint, StringComparison.Ordinal)
                    && this.ScatterXyChartSupported == nsg.ScatterXyChartSupported
                    && string.Equals(this.ScatterXyChartNotSupportedHint, nsg.ScatterXyChartNotSupportedHint, StringComparison.Ordinal))
                {
                    return true;
                }

                return false;
            }
        }
    }
}
