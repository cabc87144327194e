using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    /// <summary>
    /// Used to assign one report time to all reports of a batch report.
    /// </summary>
    public class GeneralReportInfoScope : IDisposable
    {
        #region ctor and methods
        private readonly GeneralReportInfoProvider m_GeneralReportInfoProvider;
        private bool m_ResetReportInfoObject;

        /// <summary>
        /// To be used for printing batch reports.
        /// </summary>
        public GeneralReportInfoScope()
        {
            m_GeneralReportInfoProvider = ServiceLocator.GetService<IGeneralReportInfoProvider>() as GeneralReportInfoProvider;
            // Only the outermost scope sets the time; a nested scope finds an object already
            // present and leaves it, keeping the outer time for the whole batch.
            if (m_GeneralReportInfoProvider != null && m_GeneralReportInfoProvider.GeneralReportInfoObject == null)
            {
                m_GeneralReportInfoProvider.GeneralReportInfoObject = new GeneralReportInfoObject(DateTimeOffset.Now);
                // Records ownership so that only the scope which set the time clears it.
                m_ResetReportInfoObject = true;
            }
        }

        /// <summary>
        /// Reset the GeneralReportInfoObject so that the report time is switched back to the current local time.
        /// </summary>
        public void Dispose()
        {
            // Clearing only when owned means disposing a nested scope does not end the outer
            // batch's shared time, and a second Dispose does nothing.
            if (m_GeneralReportInfoProvider != null && m_ResetReportInfoObject)
            {
                m_GeneralReportInfoProvider.GeneralReportInfoObject = null;
                m_ResetReportInfoObject = false;
            }
        }
        #endregion
    }
}
