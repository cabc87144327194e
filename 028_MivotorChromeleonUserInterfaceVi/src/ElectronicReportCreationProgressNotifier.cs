using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Defines progress notification behavior for an ERD and its Classic counter part.
    /// </summary>
    internal class ElectronicReportCreationProgressNotifier : BatchPrintProgressNotifier
    {
        #region Construction
		/// <summary>
        /// Initializes a new instance of the ElectronicReportCreationProgressNotifier class.
        /// </summary>
        /// <param name="progressDialog">Progress dialog.</param>
        public ElectronicReportCreationProgressNotifier (IProgressDialog progressDialog) : base(progressDialog)
        {   
        }
        #endregion // Construction


        #region Public methods

        /// <summary>
        /// Shows which injection is being frozen on the second dialog line; printerName is not
        /// used. With no dialog attached, neither the text nor the progress value is updated.
        /// </summary>
        public override void NotifyPrintingInjection(BatchReportInjectionInfo injInfo, string printerName, int progressValue)
        {
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = string.Format(Properties.Resources.ProgressFreezingInjection, injInfo.InjectionName);
                // Progress is reported against the base class's MaxProgressValue.
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }
        #endregion // Public methods


    }
}
