/*
 * Drives a CDIntfEx PDF printer driver so that printed reports are written to a PDF file, then
 * reopens that file with Syncfusion to add bookmarks. ActivatePdfConverter initialises the driver,
 * applies the license and output options, and commits them. Printing then happens elsewhere, and
 * DeactivatePdfConverter resets the options and ends the driver. All calls share one lazily
 * created driver object, so FileName, Concatenate and the bookmark writers act on whatever file
 * that object currently targets. Bookmark pages are found by turning the batch-wide page offsets
 * in BatchReportInfo into page indexes within the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CDIntfEx;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using log4net;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    public class PdfConverter
    {
        /// <summary>
        /// Bit flags combined into FileNameOptionsEx; several can be set at once.
        /// </summary>
        private const int PdfNoPrompt = 0x0001;
        private const int PdfUseFileName = 0x0002;
        private const int PdfConcatenate = 0x0004;
        private const int PdfDisableCompression = 0x00008;
        private const int PdfEmbedFonts = 0x00010;
        private const int PdfMultilingualSupport = 0x00080;
        private const int PdfEmbedLicensedFonts = 0x00400000;
        /// <summary>
        /// Image-option flags are a separate set written to ImageOptions, so their values can
        /// overlap with the file-name flags above.
        /// </summary>
        private const int PdfImageOptionsNoDuplicates = 0x0001;
        private const int PdfImageOptionsNoPrecompressed = 0x0040;

        private static readonly ILog PdfConverterLog = LogManager.GetLogger("Mivotor.BatchReporting");

        public const string PdfConverterName = "Chromeleon 7 PDF Converter";

        #region Properties

        private CDIntfExClass m_AmyuniConverter;

        /// <summary>
        /// The driver object is created on first access and then reused, so every option set
        /// through this class stays on the same instance until the PdfConverter itself is
        /// discarded.
        /// </summary>
        private CDIntfExClass AmyuniConverter
        {
            get
            {
                if (m_AmyuniConverter == null)
                {
                    m_AmyuniConverter = new CDIntfExClass();
                }

                return m_AmyuniConverter;
            }
        }

        /// <summary>
        /// Gets or sets the file name for the PDF file.
        /// </summary>
        public string FileName
        {
            // Reads and writes the driver's default output path, so WriteBookmarks opens exactly
            // the file the driver prints to.
            get => AmyuniConverter.DefaultFileName;
            set => AmyuniConverter.DefaultFileName = value;
        }

        /// <summary>
        /// Gets or sets whether the PDF file should be overwritten or if it should be appended
        /// to existing file.
        /// </summary>
        public bool Concatenate
        {
            // Only the concatenate bit is tested or changed, and all other file-name bits are
            // kept. ActivatePdfConverter overwrites the whole mask, so set this after activation.
            get => (AmyuniConverter.FileNameOptionsEx & PdfConcatenate) == PdfConcatenate;
            set
            {
                if (value)
                {
                    AmyuniConverter.FileNameOptionsEx |= PdfConcatenate;
                }
                else
                {
                    AmyuniConverter.FileNameOptionsEx &= ~PdfConcatenate;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Called by ActivatePdfConverter right after DriverInit, so the driver is initialised
        /// before it is licensed.
        /// </summary>
        public void SetLicense()
        {
            AmyuniConverter.EnablePrinter("LICENSEE_NAME_PLACEHOLDER", "LICENSE_KEY_PLACEHOLDER");

            PdfConverterLog.Debug("PDF Converter: Sent license info to PDF converter");
        }

        /// <summary>
        /// Handles a single PDF that holds the whole batch, so an offset of 0 lets sheet page
        /// offsets index pages directly. If the file does not exist, the method returns silently
        /// and writes nothing.
        /// </summary>
        public void WriteBookmarks(BatchReportInfo reportInfo)
        {
            if (File.Exists(FileName))
            {
                PdfConverterLog.Debug("PDF Converter: Begin with loading PDF to write bookmarks");

                var pdfDoc = new PdfLoadedDocument(FileName);

                PdfConverterLog.Debug("PDF Converter: End with loading PDF to write bookmarks");

                try
                {
                    PdfBookmarkBase documentBookmarks;

                    // A new outline root is created only when the file has none; otherwise the
                    // bookmarks are appended to the outline that already exists.
                    if (pdfDoc.Bookmarks == null)
                    {
                        documentBookmarks = pdfDoc.CreateBookmarkRoot();
                    }
                    else
                    {
                        documentBookmarks = pdfDoc.Bookmarks;
                    }

                    foreach (var injectionReportInfo in reportInfo.InjectionInfos)
                    {
                        WriteInjectionBookmark(pdfDoc, documentBookmarks, injectionReportInfo.Value, 0);
                    }
                    // Saves back to the same path the document was loaded from.
                    pdfDoc.Save();
                    PdfConverterLog.Debug("PDF Converter: PDF with bookmarks saved");
                }
                finally
                {
                    // Runs even when writing bookmarks or saving throws, so the loaded document is
                    // always closed.
                    pdfDoc.Close(true);
                    PdfConverterLog.Debug("PDF Converter: PDF with bookmarks closed");
                }
            }            
        }

        /// <summary>
        /// Follows the same load, save and close steps as the batch overload, but bookmarks one
        /// injection whose pages start at its own PageOffset.
        /// </summary>
        public void WriteBookmarks(BatchReportInjectionInfo injectionReportInfo)
        {
            if (File.Exists(FileName))
            {
                PdfConverterLog.Debug("PDF Converter: Begin with loading PDF to write bookmarks");

                var pdfDoc = new PdfLoadedDocument(FileName);

                PdfConverterLog.Debug("PDF Converter: End with loading PDF to write bookmarks");

                try
                {
                    PdfBookmarkBase documentBookmarks;

                    if (pdfDoc.Bookmarks == null)
                    {
                        documentBookmarks = pdfDoc.CreateBookmarkRoot();
                    }
                    else
                    {
                        documentBookmarks = pdfDoc.Bookmarks;
                    }

                    // The file holds this injection's pages alone; its page offsets count from the batch's first page.
                    WriteInjectionBookmark(pdfDoc, documentBookmarks, injectionReportInfo, injectionReportInfo.PageOffset);

                    pdfDoc.Save();
                    PdfConverterLog.Debug("PDF Converter: PDF with bookmarks saved");
                }
                finally
                {
                    pdfDoc.Close(true);
                    PdfConverterLog.Debug("PDF Converter: PDF with bookmarks closed");
                }
            }
        }

        /// <summary>
        /// Turns batch-wide offsets into page indexes for this file by subtracting firstPageOffset,
        /// and skips targets that fall outside the file. Example: with firstPageOffset 10 and 5
        /// pages, an injection at 12 points to page 2, a sheet at 16 is skipped because 6 ≥ 5, and
        /// a sheet at 9 is skipped because it comes before the file.
        /// </summary>
        private static void WriteInjectionBookmark(PdfLoadedDocument pdfDoc, PdfBookmarkBase pdfBookmarkBase, BatchReportInjectionInfo injectionReportInfo, int firstPageOffset)
        {
            // If the injection's first page is not in this file, none of its sheets get bookmarks
            // either, even sheets whose pages would fit.
            if (injectionReportInfo.PageOffset >= firstPageOffset && injectionReportInfo.PageOffset - firstPageOffset < pdfDoc.Pages.Count)
            {
                var bookmark = pdfBookmarkBase.Add(injectionReportInfo.InjectionName);

                bookmark.Destination = new PdfDestination(pdfDoc.Pages[injectionReportInfo.PageOffset - firstPageOffset]);

                // Sheet bookmarks are nested under the injection bookmark in the order the
                // dictionary enumerates them.
                foreach (var reportSheetInfo in injectionReportInfo.SheetInfos)
                {
                    if (reportSheetInfo.Value.PageOffset < firstPageOffset || reportSheetInfo.Value.PageOffset - firstPageOffset >= pdfDoc.Pages.Count)
                    {
                        continue;
                    }

                    var subBookmark = bookmark.Add(reportSheetInfo.Value.SheetName);

                    subBookmark.Destination = new PdfDestination(pdfDoc.Pages[reportSheetInfo.Value.PageOffset - firstPageOffset]); 
                }
            }
        }

        /// <summary>
        /// The call order matters: DriverInit, license, version log, image options, file-name
        /// options, title, SimPostscript, and finally SetDefaultConfigEx. Call this before
        /// printing, and pair it with DeactivatePdfConverter.
        /// </summary>
        public void ActivatePdfConverter(bool fontEmbedding, bool useCompression, string documentTitle)
        {
            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: Begin with activating pdf converter '{0}'", PdfConverterName);
            }

            AmyuniConverter.DriverInit(PdfConverterName);

            SetLicense();

            LogPdfConverterVersionInfo();

            AmyuniConverter.JPEGCompression = false;

            AmyuniConverter.JPegLevel = 9;

            AmyuniConverter.ImageOptions = PdfImageOptionsNoPrecompressed | PdfImageOptionsNoDuplicates;

            // Example: fontEmbedding true and useCompression false give
            // 0x1|0x2|0x10|0x400000|0x8|0x80 = 0x40009B, which is logged as 4194459. Both false
            // and true give 0x83, which is 131. Multilingual support is always on.
            int fileNameOptions = PdfNoPrompt | PdfUseFileName;

            if (fontEmbedding) fileNameOptions |= PdfEmbedFonts | PdfEmbedLicensedFonts;

            if (!useCompression) fileNameOptions |= PdfDisableCompression;

            fileNameOptions |= PdfMultilingualSupport;            

            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: Set filename options '{0}'", fileNameOptions);
            }
            
            // Replaces the whole mask, which clears any Concatenate bit set earlier.
            AmyuniConverter.FileNameOptionsEx = fileNameOptions;

            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: Set document title '{0}'", documentTitle);
            }

            AmyuniConverter.DocumentTitle = documentTitle;

            // The setting is turned off only when it is on, so the log shows whether it had been
            // enabled.
            if (AmyuniConverter.SimPostscript)
            {
                PdfConverterLog.Debug("PDF Converter: SimPostscript was enabled");
                AmyuniConverter.SimPostscript = false;
                PdfConverterLog.Debug("PDF Converter: Disabled SimPostscript");
            }

            PdfConverterLog.Debug("PDF Converter: Begin with setting DefaultConfigEx (ActivatePdfConverter)");
            
            // Comes after every option above has been assigned; deactivation makes the same call
            // after clearing the options.
            AmyuniConverter.SetDefaultConfigEx();

            PdfConverterLog.Debug("PDF Converter: End with setting DefaultConfigEx (ActivatePdfConverter)");

            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: End with activating pdf converter '{0}'", PdfConverterName);
            }
        }

        /// <summary>
        /// Clears the file-name and image options, calls SetDefaultConfigEx, and then ends the
        /// driver. The driver object itself is kept, so a later activation reuses it and calls
        /// DriverInit again.
        /// </summary>
        public void DeactivatePdfConverter()
        {
            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: Begin with deactivating pdf converter '{0}'", PdfConverterName);
            }

            AmyuniConverter.FileNameOptions = 0;

            AmyuniConverter.ImageOptions = 0;

            PdfConverterLog.Debug("PDF Converter: Reset file name- and image options");
            
            PdfConverterLog.Debug("PDF Converter: Begin with setting DefaultConfigEx (DeactivatePdfConverter)");

            AmyuniConverter.SetDefaultConfigEx();

            PdfConverterLog.Debug("PDF Converter: End with setting DefaultConfigEx (DeactivatePdfConverter)");

            AmyuniConverter.DriverEnd();

            if (PdfConverterLog.IsDebugEnabled)
            {
                PdfConverterLog.DebugFormat("PDF Converter: End with deactivating pdf converter '{0}'", PdfConverterName);
            }
        }

        /// <summary>
        /// The version is queried only when debug logging is on. Each reported int packs two 16-bit
        /// parts, so each Version is built as major.minor from the library value and build.revision
        /// from the license value.
        /// </summary>
        private void LogPdfConverterVersionInfo()
        {
            if (PdfConverterLog.IsDebugEnabled)
            {
                int libraryVersion = 0;
                int licenseVersion = 0;
                int driverLibraryVersion = 0;
                int driverLicenseVersion = 0;

                AmyuniConverter.GetVersionInformation(ref libraryVersion, ref licenseVersion, ref driverLibraryVersion, ref driverLicenseVersion);

                var libVersion = new Version(GetHIWord(libraryVersion), GetLOWord(libraryVersion), GetHIWord(licenseVersion), GetLOWord(licenseVersion));
                var driverVersion = new Version(GetHIWord(driverLibraryVersion), GetLOWord(driverLibraryVersion), GetHIWord(driverLicenseVersion), GetLOWord(driverLicenseVersion));

                PdfConverterLog.DebugFormat("PDF Converter: CDIntf.dll version = {0}, Printer Driver version = {1}", libVersion, driverVersion);
            }
        }

        /// <summary>
        /// The int is widened to long and split into 8 bytes in machine byte order. On
        /// little-endian hardware, bytes 2–3 are bits 16–31, so 0x00070003 gives 7 here and 3 from
        /// GetLOWord. A word of 0x8000 or more comes out negative as a short.
        /// </summary>
        private static short GetHIWord(long lparam)
        {
            return BitConverter.ToInt16(BitConverter.GetBytes(lparam), 2);
        }

        private static short GetLOWord(long lparam)
        {
            return BitConverter.ToInt16(BitConverter.GetBytes(lparam), 0);
        }

    }
}
