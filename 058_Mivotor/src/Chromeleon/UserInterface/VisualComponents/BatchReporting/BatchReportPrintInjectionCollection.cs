using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using System.Drawing.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.LogicUtil.Commands;
using System;
using System.Runtime.CompilerServices;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Represents the collection of injections that are part of the wizard print (a <see cref="ISequence"/> and all <see cref="IInjection"/> objects that are part of that sequence).
    /// </summary>
    public class BatchReportPrintInjectionCollection : BatchReportInjectionCollection
    {
        #region Private Fields

        // the wizard print settings
        private IPrintSettings m_ReportPrintSettings;

        #endregion Private Fields

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchReportPrintInjectionCollection"/> class.
        /// </summary>
        /// <param name="sequence">The sequences to store in the collection.</param>
        public BatchReportPrintInjectionCollection(ISequence sequence) : base(sequence)
        {
            // Runs base report creation, which is expected to call OnReportDefinitionCreated and
            // set the print settings.
            this.CreateDefaultReport();
        }

        #endregion Public Constructor

        #region Protected Members

        /// <summary>
        /// Gets the ID for the report definition stack.
        /// </summary>
        protected override string ReportDefinitionStackId
        {
            [DebuggerStepThrough]
            get { return "ReportDefinitionPrint"; }
        }

        #endregion Protected Members

        #region Public Properties

        /// <summary>
        /// Null when the report definition returned no print settings.
        /// </summary>
        public IPrintSettings ReportPrintSettings
        {
            [DebuggerStepThrough]
            get { return this.m_ReportPrintSettings; }
        }

        /// <summary>
        ///  Gets a value indicating if the print settings will allow to print the default report for the current <see cref="ISequence"/>.
        /// </summary>
        public override bool CanPrintReport
        {
            get
            {
                // Adds the need for print settings to the base rule, so the members that use them
                // can rely on this check.
                return base.CanPrintReport && this.ReportPrintSettings != null;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Implement logic to create all the report objects belonging to the current <see cref="ReportDefinition"/>.
        /// </summary>
        protected override void OnReportDefinitionCreated()
        {
            // Clone the print settings to avoid changes to the original settings until the default report is really made
            IPrintSettings currentSettings = this.ReportDefinition.QueryStatus("PrintSettingsGetPrintSettings", null) as IPrintSettings;
            // A null or non-cloneable result leaves the settings null, which makes CanPrintReport
            // false.
            ICloneable cloneableSettings = currentSettings as ICloneable;
            this.m_ReportPrintSettings = cloneableSettings != null ? cloneableSettings.Clone() as IPrintSettings : null;
        }

        /// <summary>
        /// Copy the settings from the standard print dialog to the <see cref="BatchReportPrintSettings"/>.
        /// </summary>
        /// <param name="printerSettings">Printer settings to be used for the reporting</param>
        /// <param name="changedPrinterSettings">True If the user has changed the printer settings, otherwise false</param>
        public void CopyPrinterSettings(PrinterSettings printerSettings, bool changedPrinterSettings)
        {
            // Skipped for sequences that cannot print, so no settings object is touched.
            if (this.CanPrintReport)
            {
                // The printer name is always copied; other printer settings are written only when
                // the user changed them.
                this.ReportPrintSettings.PrinterName = printerSettings.PrinterName;
                if (changedPrinterSettings)
                {
                    // With IfNeeded, page settings are overwritten only as the settings object
                    // decides.
                    this.ReportPrintSettings.WritePrinterSettings(printerSettings, OverwritePageSettings.IfNeeded);
                }
            }
        }
        #endregion Public Methods
    }
}
