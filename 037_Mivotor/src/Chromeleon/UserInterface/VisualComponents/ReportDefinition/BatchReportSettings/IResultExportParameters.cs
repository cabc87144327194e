using System.Collections.Generic;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for settings when a report definition shall be printed, converted to pdf/excel.
    /// </summary>
    public interface IResultExportParameters
        : IExportParameters
        , ICM6Deserializable
    {
        /// <summary>
        /// Gets collection of sheet setups.
        /// </summary>
        /// <value>The sheet setup collection.</value>
        ISetupCollection<ISheetSetup> SheetSetupCollection { get; }

        /// <summary>
        /// Gets the sheets for a specific injection to be exported. 
        /// </summary>
        /// <param name="injection">The injection for which the sheets shall be exported.</param>
        /// <returns>enumerable over sheet descriptions</returns>
        /// <remarks>The order of the returned sheets corresponds to the order in the sheet setup collection</remarks>
        IEnumerable<ISheetDescription> GetSheetsToExport(IInjection injection);

        /// <summary>
        /// Interprets the file name
        /// </summary>
        /// <returns>File name interpreted by the report formula</returns>
        /// <remarks>Files parameters: none</remarks>
        string InterpretFileName();
    }
}
