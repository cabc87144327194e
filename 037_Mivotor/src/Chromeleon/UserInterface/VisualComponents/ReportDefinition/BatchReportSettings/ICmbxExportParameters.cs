using System;
using System.ComponentModel;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for compound result export settings
    /// </summary>
    public interface ICmbxExportParameters
        : IResultExportParameters
        , ICM6Deserializable
        , ICloneable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether raw data of a compound shall be exported in the CompoundResults file.
        /// additionally to peak's own raw data range borders.
        /// </summary>
        bool Export3DData { get; set; }

        /// <summary>
        /// Gets or sets the comment
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Interprets the comment and replaces any unknown but valid report formulas by their (localized) constant string
        /// </summary>
        /// <returns>The result, e.g. for the default comment &lt;Name&gt; &lt;Description&gt; will produce "Batch report result, requires no method file"</returns>
        /// <remarks>The default report context is used, validate and data time injection are meant to be set</remarks>
        string InterpretComment();

        /// <summary>
        /// Interprets the comment and replaces any unknown but valid report formulas by their (localized) constant string
        /// </summary>
        /// <param name="reportContext">Report context which is used to evaluate report formulas</param>
        /// <returns>The result, e.g. for the default comment &lt;Name&gt; &lt;Description&gt; will produce "Batch report result, requires no method file"</returns>
        string InterpretComment(IReportObject reportContext);

        /// <summary>
        /// Gets or sets a some kind of flag to control, if future result versions shall also been exported.
        /// </summary>
        bool ExportVersions { get; set; }
    }
}
