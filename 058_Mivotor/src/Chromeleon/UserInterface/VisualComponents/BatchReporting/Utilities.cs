/*
 * Static helpers shared by batch reporting. They build a data presentation environment, turn
 * workbook watermarks on or off from the global print policy, and rewrite the six page-setup
 * header and footer sections for page numbers, total pages and report formulas. They also check a
 * merged header or footer against a 255-character limit. Other helpers test whether an export
 * folder grants WriteData, gzip-compress and decompress byte arrays, and detect sequences whose
 * items changed externally, throwing when printing or exporting must stop. The header helpers
 * change the sheet's IPageSetup in place, so callers that need the original strings must keep
 * them.
 */
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    /// <summary>
    /// Supplies, for a given injection, a sequence of sheet names to be reported.
    /// </summary>
    public delegate IEnumerable<string> SheetsToReportDelegate(IInjection injection);

    public static class Utilities
    {
        /// <summary>
        /// Returns a new environment on each call, wrapping a fresh
        /// BatchReportingDataPresentationControl; nothing is cached or shared between calls.
        /// </summary>
        public static IDataPresentationEnvironment CreateEnvironment()
        {
            IDataPresentationEnvironment environment = new DataPresentationEnvironment(
                new BatchReportingDataPresentationControl());
            return environment;
        }

        /// <summary>
        /// Uses the print watermark image at picture index 0 when the global PrintWithWaterMark
        /// policy is set. Otherwise it turns drawing off explicitly, so a workbook that drew a
        /// watermark earlier stops doing so.
        /// </summary>
        public static void SetWatermarkForPrinting(IWorkbook workbook)
        {
            if (LogonData.GlobalPolicies.PrintWithWaterMark)
            {
                workbook.SetWatermarkPicture((Image)Resources.Watermark_Print, 0);
                workbook.DrawWatermark = true;
            }
            else
            {
                workbook.DrawWatermark = false;
            }
        }

        /// <summary>
        /// Works like SetWatermarkForPrinting and follows the same PrintWithWaterMark policy, but
        /// installs the electronic-report image instead.
        /// </summary>
        public static void SetWatermarkForElectronicReport(IWorkbook workbook)
        {
            if (LogonData.GlobalPolicies.PrintWithWaterMark)
            {
                workbook.SetWatermarkPicture((Image)Resources.Watermark_ElectronicReport, 0);
                workbook.DrawWatermark = true;
            }
            else
            {
                workbook.DrawWatermark = false;
            }
        }


        /// <summary>
        /// Rewrites all six header and footer sections through interpretPagesOfHeaderFooterSection,
        /// using the same page and total for each. It stores the results back on the sheet, so the
        /// original page codes are gone after the call.
        /// </summary>
        internal static void InterpretPagesOfHeaderFooter(ISheet sheet, int currentPage,
            int totalNumberOfPages)
        {
            IPageSetup pageSetup = sheet.PageSetup;

            var interpretedHeaders = interpretPagesOfHeaderFooterSection(pageSetup.LeftHeader, currentPage, totalNumberOfPages);
            var interpretedFooters = interpretPagesOfHeaderFooterSection(pageSetup.LeftFooter, currentPage, totalNumberOfPages);

            pageSetup.LeftHeader = interpretedHeaders;
            pageSetup.CenterHeader = interpretPagesOfHeaderFooterSection(pageSetup.CenterHeader, currentPage, totalNumberOfPages);
            pageSetup.RightHeader = interpretPagesOfHeaderFooterSection(pageSetup.RightHeader, currentPage, totalNumberOfPages);
            pageSetup.LeftFooter = interpretedFooters;
            pageSetup.CenterFooter = interpretPagesOfHeaderFooterSection(pageSetup.CenterFooter, currentPage, totalNumberOfPages);
            pageSetup.RightFooter = interpretPagesOfHeaderFooterSection(pageSetup.RightFooter, currentPage, totalNumberOfPages);
        }

        /// <summary>
        /// Runs each of the six sections through CombinedFormulaInterpreter, merges the three
        /// headers and the three footers with HeaderFooterParser, and checks each merged string
        /// against the 255-character limit. The interpreted sections are written back even when a
        /// merged string is too long. In that case errorMessage names the header, the footer or
        /// both; it is empty when both fit.
        /// </summary>
        internal static void InterpretChromeleonFormulaOfHeaderFooter(ISheet sheet, IReportObject reportContext,
            CombinedFormulaInterpreter.InterpretationOptions options, out string errorMessage)
        {
            IPageSetup pageSetup = sheet.PageSetup;
            string leftHeader = CombinedFormulaInterpreter.InterpretFormula(
                pageSetup.LeftHeader, reportContext, options);
            string centerHeader = CombinedFormulaInterpreter.InterpretFormula(
                pageSetup.CenterHeader, reportContext, options);
            string rightHeader = CombinedFormulaInterpreter.InterpretFormula(
                pageSetup.RightHeader, reportContext, options);
            string headerString = HeaderFooterParser.MergeToHeaderFooter(leftHeader, centerHeader, rightHeader);
            var isHeaderTruncated = !CheckHeaderOrFooterLength(headerString);

            string leftFooter = CombinedFormulaInterpreter.InterpretFormula(
                    pageSetup.LeftFooter, reportContext, options);
            string centerFooter = CombinedFormulaInterpreter.InterpretFormula(
                pageSetup.CenterFooter, reportContext, options);
            string rightFooter = CombinedFormulaInterpreter.InterpretFormula(
                pageSetup.RightFooter, reportContext, options);
            string footerString = HeaderFooterParser.MergeToHeaderFooter(leftFooter, centerFooter, rightFooter);
            var isFooterTruncated = !CheckHeaderOrFooterLength(footerString);

            pageSetup.LeftHeader = leftHeader;
            pageSetup.CenterHeader = centerHeader;
            pageSetup.RightHeader = rightHeader;
            pageSetup.LeftFooter = leftFooter;
            pageSetup.CenterFooter = centerFooter;
            pageSetup.RightFooter = rightFooter;

            if (isHeaderTruncated && isFooterTruncated)
                errorMessage = Resources.PageHeaderAndFooterTruncated;
            else if (isHeaderTruncated)
                errorMessage = Resources.PageHeaderTruncated;
            else if (isFooterTruncated)
                errorMessage = Resources.PageFooterTruncated;
            else
                errorMessage = string.Empty;
        }

        /// <summary>
        /// A null or empty location is checked as BatchReportHelper.DefaultExportParentFolder. A
        /// folder that does not exist passes with an empty message, so rights are only examined for
        /// existing folders.
        /// </summary>
        public static bool ValidateLocation(string location, out string errorMessage)
        {
            if (string.IsNullOrEmpty(location))
                location = BatchReportHelper.DefaultExportParentFolder;

            if (Directory.Exists(location))
            {
                var directoryInfo = Directory.GetAccessControl(location);
                // Reads both explicit and inherited rules, with identities resolved as NTAccount.
                var rules = directoryInfo.GetAccessRules(true, true, typeof(NTAccount));

                var hasWriteRights = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    // A rule counts when its rights include the WriteData bit, and the first such
                    // rule ends the search. If no rule has that bit, the method returns false with
                    // an English message.
                    if ((rule.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
                    {
                        hasWriteRights = true;
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                if (!hasWriteRights)
                {
                    errorMessage = "Missing rights to write into directory";
                    return false;
                }
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Rewrites the page codes in one header or footer section. &amp;#P becomes &amp;P+0 and
        /// skips the rest of the page handling. When currentPage is zero or more, each &amp;P
        /// followed by +n or -n has its offset folded into an absolute start page; if no offset is
        /// found anywhere, every &amp;P gets +currentPage. A negative currentPage escapes &amp;P as
        /// &amp;&amp;P. Finally, &amp;N becomes the total when it is positive, &amp;&amp;N when it
        /// is negative, and stays unchanged for zero.
        /// </summary>
        private static string interpretPagesOfHeaderFooterSection(string headerFooterSection, int currentPage,
          int totalNumberOfPages)
        {
            // This keeps the input until the try block finishes, so an exception leaves the page
            // codes untouched while the &N step below still runs.
            string interpretedHeaderFooterSection = headerFooterSection;
            // A null section throws here, outside the try block below.
            if (headerFooterSection.Contains("&#P"))
            {
                interpretedHeaderFooterSection = headerFooterSection.Replace("&#P", "&P+0");
            }
            else if (currentPage >= 0)
            {
                try
                {
                    // Stays true until at least one &P with a parsable +n or -n offset has been
                    // rewritten. It chooses between the per-code offsets and the plain
                    // +currentPage fallback.
                    bool pageFormatInvalid = true;
                    //try page incrementation
                    int startIndex = 0;
                    while (startIndex < headerFooterSection.Length)
                    {
                        // Each &P starts again from currentPage, so offsets apply to the base page
                        // and do not add up across codes.
                        int startPage = currentPage;
                        var IndexOfPage = headerFooterSection.IndexOf("&P", startIndex, StringComparison.Ordinal);
                        // A negative index means no further "&P" was found in the section.
                        if (IndexOfPage >= 0)
                        {
                            // The clamp makes a &P at the very end read its own P instead of
                            // running past the string; P is neither + nor -, so that code gets no
                            // offset.
                            var incrementationIndex = Math.Min(headerFooterSection.Length - 1, IndexOfPage + 2);
                            string incrementChar = headerFooterSection.Substring(incrementationIndex, 1);

                            if (string.Equals(incrementChar, "+") || string.Equals(incrementChar, "-"))
                            {
                                int nextIndex = incrementationIndex + 1;
                                StringBuilder number = new StringBuilder();
                                // Collects the single digits that follow the sign; nextIndex stops
                                // at the first non-digit or at the end of the string. A sign with
                                // no digits leaves number empty, so TryParse fails and that code
                                // is left alone.
                                for (; nextIndex < headerFooterSection.Length; nextIndex++)
                                {
                                    string charOfSectionAtNextIndex = Convert.ToString(headerFooterSection[nextIndex]);
                                    int tmpInt;
                                    if (!Int32.TryParse(charOfSectionAtNextIndex, out tmpInt))
                                        break;
                                    number.Append(charOfSectionAtNextIndex);
                                }
                                int increment;
                                if (Int32.TryParse(number.ToString(), out increment))
                                {
                                    if (incrementChar.Equals("+"))
                                        startPage += increment;
                                    else
                                        startPage -= increment;

                                    //Remove Page incrementation from string
                                    headerFooterSection = headerFooterSection.Remove(incrementationIndex, nextIndex - incrementationIndex);

                                    //add page incrementation to the page formula
                                    string substring = headerFooterSection.Substring(startIndex, IndexOfPage + 2 - startIndex);
                                    // Example with currentPage 3 and the section &P+2: the offset
                                    // gives startPage 5, Remove deletes +2 and leaves &P, and the
                                    // span from startIndex through that &P becomes &P+5. With
                                    // currentPage 0 and &P-1, startPage is -1 and the span becomes
                                    // &P-1, because the negative number already carries its sign.
                                    // lengthBefore keeps the span's length from before it grew,
                                    // for ReplaceSubstring.
                                    int lengthBefore = substring.Length;
                                    if (startPage >= 0)
                                        substring = substring.Replace("&P", "&P+" + startPage.ToString(CultureInfo.InvariantCulture));
                                    else
                                        substring = substring.Replace("&P", "&P" + startPage.ToString(CultureInfo.InvariantCulture));

                                    headerFooterSection = StringHelper.ReplaceSubstring(headerFooterSection,
                                        startIndex, lengthBefore, substring);

                                    pageFormatInvalid = false;
                                }
                            }
                            startIndex += IndexOfPage + 2;
                        }
                        else
                        {
                            startIndex = headerFooterSection.Length;
                        }
                    }
                    // Fallback when no offset was found: with currentPage 3, "Page &P of &N"
                    // becomes "Page &P+3 of &N" before the &N step below.
                    if (pageFormatInvalid)
                    {
                        interpretedHeaderFooterSection = headerFooterSection.Replace("&P", "&P+" + currentPage.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        interpretedHeaderFooterSection = headerFooterSection;
                    }
                }
                catch (Exception)
                {
                    // If the complex method of adding page number to header fails
                    // print the header as is giving the possibility to the user
                    // to set page numbers manually by formula or text.
                }
            }
            else if (currentPage < 0)
            {
                // Doubling the ampersand stops the page code from expanding; in Excel-style header
                // codes && prints a literal &.
                interpretedHeaderFooterSection = interpretedHeaderFooterSection.Replace("&P", "&&P");
            }

            // A positive total is put in as digits, so with 12 pages "of &N" becomes "of 12".
            if (totalNumberOfPages > 0)
                interpretedHeaderFooterSection = interpretedHeaderFooterSection.Replace("&N", totalNumberOfPages.ToString(CultureInfo.InvariantCulture));
            else if (totalNumberOfPages < 0)
                interpretedHeaderFooterSection = interpretedHeaderFooterSection.Replace("&N", "&&N");

            return interpretedHeaderFooterSection;
        }

        /// <summary>
        /// Writes the whole array through a GZipStream opened with leaveOpen true. That stream must
        /// be disposed first so the final gzip block is flushed, and leaveOpen keeps resultStream
        /// readable for ToArray afterwards. A null array throws.
        /// </summary>
        internal static byte[] CompressBlob(byte[] uncompressedBlob)
        {
            using (var resultStream = new MemoryStream())
            {
                using (var zipStream = new GZipStream(resultStream, CompressionMode.Compress, true))
                {
                    zipStream.Write(uncompressedBlob, 0, uncompressedBlob.Length);
                }
                return resultStream.ToArray();
            }
        }

        /// <summary>
        /// Reverses CompressBlob by reading in 4096-byte chunks until Read returns 0, because the
        /// uncompressed size is not known up front. Input that is not gzip makes Read throw
        /// InvalidDataException. Disposing the GZipStream also disposes the MemoryStream that wraps
        /// compressedBlob.
        /// </summary>
        internal static byte[] DecompressBlob(byte[] compressedBlob)
        {
            using (GZipStream zipStream = new GZipStream(new MemoryStream(compressedBlob), CompressionMode.Decompress))
            {
                byte[] tempBuffer = new byte[4096];
                using (MemoryStream resultStream = new MemoryStream())
                {
                    int count = 0;
                    do
                    {
                        count = zipStream.Read(tempBuffer, 0, 4096);
                        if (count > 0)
                        {
                            resultStream.Write(tempBuffer, 0, count);
                        }
                    }
                    while (count > 0);
                    return resultStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Throws a plain Exception whose message is the print error resource formatted with the
        /// sequence name. It throws only when HasSequenceChangedExternally is true, so a null
        /// sequence never throws.
        /// </summary>
        public static void CheckPrintingHasSequenceChangedExteranlly(ISequence seq)
        {
            if (HasSequenceChangedExternally(seq))
            {
                throw new Exception(
                    string.Format(CultureInfo.CurrentCulture, Resources.ErrorPrint_SequenceHasChangedExternally, seq.Name));
            }
        }

        /// <summary>
        /// Export version of the print check; it differs only in the resource used for the message.
        /// </summary>
        public static void CheckExportingHasSequenceChangedExteranlly(ISequence seq)
        {
            if (HasSequenceChangedExternally(seq))
            {
                throw new Exception(
                    string.Format(CultureInfo.CurrentCulture, Resources.ErrorExport_SequenceHasChangedExternally, seq.Name));
            }
        }

        /// <summary>
        /// Checks the sequence's children together with the sequence itself through the
        /// HaveChangedExternally extension, and returns true if that yields any item; null gives
        /// false.
        /// </summary>
        public static bool HasSequenceChangedExternally(ISequence seq)
        {
            var sequenceChanged = false;
            if (seq != null)
                sequenceChanged = new List<IDataItem>(seq.Children) { seq }.HaveChangedExternally().Any();
            return sequenceChanged;
        }

        /// <summary>
        /// A length of up to and including 255 passes, and 256 or more returns false. A null string
        /// throws.
        /// </summary>
        public static bool CheckHeaderOrFooterLength(string headerOrFooter)
        {
            if (headerOrFooter.Length > 255) // code is based on spreadsheetgear
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a report context, each section is first interpreted with
        /// InterpretationOptions(true, false), so the limit applies to the interpreted text.
        /// Without a context, the raw sections are merged and measured.
        /// </summary>
        public static bool CheckHeaderOrFooterLength(string leftHeaderOrFooter, string centerHeaderOrFooter,
            string rightHeaderOrFooter, IReportObject reportContext)
        {
            string leftHeadOrFooter, centerHeadOrFooter, rightHeadOrFooter;
            if (reportContext != null)
            {
                var _options = new CombinedFormulaInterpreter.InterpretationOptions(true, false);

                leftHeadOrFooter = CombinedFormulaInterpreter.InterpretFormula(leftHeaderOrFooter, reportContext, _options);
                centerHeadOrFooter = CombinedFormulaInterpreter.InterpretFormula(centerHeaderOrFooter, reportContext, _options);
                rightHeadOrFooter = CombinedFormulaInterpreter.InterpretFormula(rightHeaderOrFooter, reportContext, _options);
            }
            else
            {
                leftHeadOrFooter = leftHeaderOrFooter;
                centerHeadOrFooter = centerHeaderOrFooter;
                rightHeadOrFooter = rightHeaderOrFooter;
            }
            
            var headerOrFooter = HeaderFooterParser.MergeToHeaderFooter(leftHeadOrFooter, centerHeadOrFooter, rightHeadOrFooter);
            return CheckHeaderOrFooterLength(headerOrFooter);
        }
    }
}
