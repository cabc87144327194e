using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    /// <summary>
    /// Holds one fixed report time so that all reports printed together share it.
    /// </summary>
    internal class GeneralReportInfoObject
    {
        #region ctor
        public GeneralReportInfoObject(DateTimeOffset reportTime)
        {
            ReportTime = reportTime;
        }

        public DateTimeOffset ReportTime { get; private set; }
        #endregion
    }


    /// <summary>
    /// Implements <see cref="IGeneralReportInfoProvider"/> so that we support
    /// "Print multiple reports for auto barcodes" (available through EGD Filter Set "Product Specific").
    /// </summary>
    public class GeneralReportInfoProvider : IGeneralReportInfoProvider
    {
        #region ctor and methods

        /// <summary>
        /// Set and cleared by GeneralReportInfoScope; null means no batch print is running.
        /// </summary>
        internal GeneralReportInfoObject GeneralReportInfoObject { get; set; }

        /// <summary>
        /// Returns the time when the preview of the batch report was started.
        /// If no batch report preview is running, then the local time is returned.
        /// </summary>
        public DateTimeOffset ReportTime
        {
            get
            {
                // Without a fixed time each read returns a fresh local time, so two reads can
                // differ.
                if (GeneralReportInfoObject == null)
                {
                    return DateTimeOffset.Now;
                }
                return GeneralReportInfoObject.ReportTime;
            }
        }
        #endregion
    }

}
