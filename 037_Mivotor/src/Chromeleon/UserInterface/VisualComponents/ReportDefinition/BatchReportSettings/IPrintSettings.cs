using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Printing;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for print settings
    /// </summary>
    public interface IPrintSettings
        : ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the name of the printer.
        /// </summary>
        /// <value>The name of the printer.</value>
        string PrinterName { get; set; }

        /// <summary>
        /// Gets collection of sheet setups.
        /// </summary>
        /// <value>The sheet setup collection.</value>
        ISetupCollection<ISheetSetup> SheetSetupCollection { get; }

        /// <summary>
        /// Gets or sets a value indicating whether print settings are modified.
        /// </summary>
        /// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets the print mode.
        /// </summary>
        /// <value>The print mode.</value>
        ExecutionMode PrintMode { get; set; }

        /// <summary>
        /// Gets the printer resolution.
        /// </summary>
        /// <value>The printer resolution.</value>
        PrinterResolution PrinterResolution { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to create an electronic report.
        /// </summary>
        /// <value><c>true</c> if electronic report shall be created; otherwise, <c>false</c>.</value>
        bool CreateElectronicReport { get; set; }

        /// <summary>
        /// Reads the printer settings.
        /// </summary>
        /// <returns>printer settings</returns>
        PrinterSettings ReadPrinterSettings();

        /// <summary>
        /// Writes the printer settings.
        /// </summary>
        /// <param name="printerSettings">The printer settings.</param>
        /// <returns>true, if the printer setting has been written, otherwise, false</returns>
        bool WritePrinterSettings(PrinterSettings printerSettings);

        /// <summary>
        /// Writes the printer settings.
        /// </summary>
        /// <param name="printerSettings">The printer settings.</param>
        /// <param name="overwritePageSettings">Specifies, which page settings who be overwritten</param>
        /// <returns>true, if the printer setting has been written, otherwise, false</returns>
        bool WritePrinterSettings(PrinterSettings printerSettings, OverwritePageSettings overwritePageSettings);

        /// <summary>
        /// Gets the sheets for a specific injection to be printed. 
        /// </summary>
        /// <param name="injection">The injection for which the sheets shall be printed.</param>
        /// <returns>enumerable over sheet descriptions</returns>
        /// <remarks>The order of the returned sheets corresponds to the order in the sheet setup collection</remarks>
        IEnumerable<ISheetDescription> GetSheetsToPrint(IInjection injection);

        /// <summary>
        /// Updates those entries with values provided by another instance.
        /// </summary>
        /// <param name="printSettings">The print settings.</param>
        void Update(IPrintSettings printSettings);
    }
}
