/*
 * Maps each FileFormat value to its localized display name from the BatchReporting resources. The
 * email body uses this name in the "exporting to" line of each exported file.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
    /// <summary>
    /// Extension methods for the <see cref="FileFormat"/> enumeration.
    /// </summary>
    public static class FileFormatExtensions
    {
        /// <summary>
        /// Gets the descriptive name of a file format.
        /// </summary>
        /// <param name="fileFormat">A file format.</param>
        /// <returns>The name.</returns>
        public static string GetFileFormatName(this FileFormat fileFormat)
        {
            // Each listed format returns its own resource string. TxtRawData and Txt get separate
            // names.
            switch (fileFormat)
            {
                case FileFormat.Pdf:
                    return Resources.ExportFormatPDF;

                case FileFormat.Txt:
                    return Resources.ExportFormatText;

                case FileFormat.TxtRawData:
                    return Resources.ExportFormatRawDataToText;

                case FileFormat.Xls:
                    return Resources.ExportFormatExcel;

                case FileFormat.ExternalProgram:
                    return Resources.ExportFormatExternalProgram;

                case FileFormat.GAML:
                    return Resources.ExportFormatGAML;

                case FileFormat.AnDI:
                    return Resources.ExportFormatAnDI;

                case FileFormat.RAW:
                    return Resources.ExportFormatRAW;

                case FileFormat.SLD:
                    return Resources.ExportFormatSLD;

                case FileFormat.Cmbx:
                    return Resources.ExportFormatCMBX;

                case FileFormat.ADF:
                    return Resources.ExportFormatADF;

                // A format not listed above yields an empty string rather than an exception. The
                // email body then shows a blank format name for it.
                default:
                    return string.Empty;
            }
        }
    }
}
