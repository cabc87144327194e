using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Interface for a printer layout report table.
    /// </summary>
    public interface  IPrinterLayoutPresentationReportTable : IPrinterLayoutPresentationObject
    {
        /// <summary>
        /// The report table bound to the interactive layout.
        /// </summary>
        IReportTable ReportTable { get; }

        /// <summary>
        /// Gets the identifier for this type of report table.
        /// </summary>
        /// <value>A string that identifies the type of table. This value is the same
        /// as the value returned by the <see cref="IReportTableCreator.TypeId"/> property
        /// of the associated table creator.</value>
        string ReportTableType { get; }
        /// <summary>
        /// Extra rows and columns in addition to the report table's own.
        /// </summary>
        int NumberOfAdditionalRows { get; }

        int NumberOfAdditionalColumns { get; }

        /// <summary>
        /// Apply settings (such as column widths) from a clipboard data object.
        /// </summary>
        /// <param name="clipboardData">The clipboard data containing settings for this table.</param>
        /// <returns><c>true</c> if any settings were applied; <c>false</c> otherwise.</returns>
        bool ApplyTableSettingsFromClipboard(ClipboardData clipboardData);    
    }
}
