/*
 * Keeps the export-wizard state for one sequence. When the report definition is created, it asks
 * that definition for its export settings, keeps that object as the original and stores a clone,
 * so wizard edits go to the cloned object. CanExportDefaultReport is the gate for every setter and
 * checker: nothing happens unless the base print check passes, settings exist and at least one
 * export format is selected. SetFolder and SetSubFolder write to the clone and fall back to the
 * original's values on empty input. CheckFolder and CheckSubFolder pass a path or formula to
 * BatchReportHelper.InterpretFilePath, and SelectedExportReportFormats builds a display string of
 * the chosen formats.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Represents the collection of injections that are part of the wizard export (a <see cref="ISequence"/> and all <see cref="IInjection"/> objects that are part of that sequence).
    /// </summary>
    public class BatchReportExportInjectionCollection : BatchReportInjectionCollection
    {
        #region Private Fields

        // the wizard export settings
        private IExportSettings m_ReportExportSettingsOriginal;
        /// <summary>
        /// Clone of the original settings. It is null when the query returned nothing or the
        /// returned object is not ICloneable, so whenever it is non-null the original is non-null
        /// too.
        /// </summary>
        private IExportSettings m_ReportExportSettings;

        #endregion Private Fields

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchReportExportInjectionCollection"/> class.
        /// </summary>
        /// <param name="sequence">The sequences to store in the collection.</param>
        public BatchReportExportInjectionCollection(ISequence sequence) : base(sequence)
        {
            this.CreateDefaultReport();
        }

        #endregion Public Constructor

        #region Protected Members

        /// <summary>
        /// Gets the ID for the report definition stack.
        /// </summary>
        protected override string ReportDefinitionStackId
        {
            // Differs from the print collection's "ReportDefinitionPrint", so export and print
            // keep separate report definition stacks.
            [DebuggerStepThrough]
            get { return "ReportDefinitionExport"; }
        }

        #endregion Protected Members

        #region Public Properties

        /// <summary>
        /// Exposes the cloned settings, not the original, and may be null.
        /// </summary>
        public IExportSettings ReportExportSettings
        {
            [DebuggerStepThrough]
            get { return this.m_ReportExportSettings; }
        }

        /// <summary>
        ///  Gets a value indicating if the print settings will allow to export the default report for the current <see cref="ISequence"/>.
        /// </summary>
        public bool CanExportDefaultReport
        {
            get
            {
                // For example, if settings exist but no format is selected, this is false and
                // SetFolder, SetSubFolder, CheckFolder and CheckSubFolder all return without doing
                // anything.
                return this.CanPrintReport && this.ReportExportSettings != null && this.HaveSelectedItemsToExport;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any of the export reports are selected </summary>
        private bool HaveSelectedItemsToExport
        {
            get
            {
                // True when at least one of the nine export flags is set, and false when the
                // settings are null.
                return this.ReportExportSettings != null && (this.ReportExportSettings.CallExternalProgram || this.ReportExportSettings.ExportRawDataToText
                    || this.ReportExportSettings.ExportResultsToAnDI || this.ReportExportSettings.ExportResultsToExcel || this.ReportExportSettings.ExportResultsToGAML
                    || this.ReportExportSettings.ExportResultsToPDF || this.ReportExportSettings.ExportResultsToText || this.ReportExportSettings.ExportDataToRaw
                    || this.ReportExportSettings.ExportResultsToCmbx);
            }
        }

        public string SelectedExportReportFormats
        {
            get
            {
                // Returns an empty string when the settings are null or no flag is set.
                StringBuilder builder = new StringBuilder();
                if (this.ReportExportSettings != null)
                {
                    // The calls run in a fixed order, so the text always lists formats in this
                    // order. For example, with Text and PDF selected the result is the Text
                    // resource, then the separator, then the PDF resource.
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToText, Properties.Resources.ExportFormatText);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportRawDataToText, Properties.Resources.ExportFormatRawDataToText);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToExcel, Properties.Resources.ExportFormatExcel);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToPDF, Properties.Resources.ExportFormatPDF);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToGAML, Properties.Resources.ExportFormatGAML);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToAnDI, Properties.Resources.ExportFormatAnDI);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportDataToRaw, Properties.Resources.ExportFormatRAW);
                    AddExportFormatText(builder, this.ReportExportSettings.ExportResultsToCmbx, Properties.Resources.ExportFormatCMBX);
                    AddExportFormatText(builder, this.ReportExportSettings.CallExternalProgram, Properties.Resources.ExportFormatExternalProgram);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Appends the separator only when the builder already holds text, so the result never
        /// starts with a separator or has two in a row.
        /// </summary>
        private static void AddExportFormatText(StringBuilder builder, bool isSelected, string exportFormat)
        {
            if (isSelected)
            {
                if (builder.Length > 0)
                {
                    builder.Append(Properties.Resources.ExportFormatSeparator);
                }
                builder.Append(exportFormat);
            }
        }
        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Implement logic to create all the report objects belonging to the current <see cref="ReportDefinition"/>.
        /// </summary>
        protected override void OnReportDefinitionCreated()
        {
            // QueryStatus is called with a command name and no argument. The "as" cast yields null
            // when the answer is not IExportSettings.
            this.m_ReportExportSettingsOriginal = this.ReportDefinition.QueryStatus("ExportSettingsGetExportSettings", null) as IExportSettings;
            ICloneable cloneableSettings = this.m_ReportExportSettingsOriginal as ICloneable;
            // Cloning lets the wizard change the location and directory formula without writing
            // into the report definition's own settings object.
            this.m_ReportExportSettings = cloneableSettings != null ? cloneableSettings.Clone() as IExportSettings : null;
        }

        #endregion Protected Methods

        #region Public Methods

        public void SetFolder(string folder)
        {
            if (this.CanExportDefaultReport)
            {
                if (string.IsNullOrEmpty(folder))
                {
                    // A null or empty folder restores the original location. This is safe to
                    // dereference because a non-null clone implies a non-null original.
                    ReportExportSettings.Location = m_ReportExportSettingsOriginal.Location;
                }
                else
                {
                    this.ReportExportSettings.Location = folder;
                }
            }
        }

        public void SetSubFolder(string subFolderFormula)
        {
            if (this.CanExportDefaultReport)
            {
                if (string.IsNullOrEmpty(subFolderFormula))
                {
                    // Like SetFolder, an empty formula reverts to the original's directory formula
                    // rather than storing an empty one.
                    ReportExportSettings.DirectoryFormula = m_ReportExportSettingsOriginal.DirectoryFormula;
                }
                else
                {
                    this.ReportExportSettings.DirectoryFormula = subFolderFormula;
                }
            }
        }

        public void CheckFolder(string folder)
        {
            if (this.CanExportDefaultReport)
            {
                // The PDF result file extension is used for the check whichever formats are
                // actually selected.
                string extension = this.ReportExportSettings.PDFResultParameters.FileExtension;
                IReportObject context = this.ReportExportSettings.ReportDefinition.CurrentReportContext;
                // Only the folder is given, with empty subfolder and file parts, so only the
                // folder is interpreted. The return value is not kept.
                BatchReportHelper.InterpretFilePath(folder, string.Empty, string.Empty, extension, context);
            }
        }

        public void CheckSubFolder(string subFolderFormula)
        {
            if (this.CanExportDefaultReport)
            {
                string extension = this.ReportExportSettings.PDFResultParameters.FileExtension;
                IReportObject context = this.ReportExportSettings.ReportDefinition.CurrentReportContext;
                // Mirrors CheckFolder, but passes only the subfolder formula, leaving the folder
                // and file parts empty.
                BatchReportHelper.InterpretFilePath(string.Empty, subFolderFormula, string.Empty, extension, context);
            }
        }
        #endregion Public Methods
    }
}
