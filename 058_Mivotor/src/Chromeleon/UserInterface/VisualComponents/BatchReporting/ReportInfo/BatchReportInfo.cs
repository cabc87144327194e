/*
 * Holds the page layout of a rendered batch report in read-only form. A batch holds injections
 * keyed by Guid, and each injection holds sheets keyed by name. Sheets carry batch-wide page
 * offsets and page counts, and an injection's offset is taken from its first sheet. PdfConverter
 * reads these names and offsets to place bookmarks. The constructors are internal, so instances
 * come only from code in this assembly, and the dictionaries are exposed as the caller passed
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo
{
    public class BatchReportInfo
    {
        #region Properties

        /// <summary>
        /// Stored as given and not checked against the sum of the injection page counts.
        /// </summary>
        public int TotalNumberOfPages { get; private set; }

        public string Channel { get; private set; }

        public Dictionary<Guid, BatchReportInjectionInfo> InjectionInfos { get; private set; }

        #endregion

        #region Constructor

        internal BatchReportInfo(int totalNumberOfPages, string channel, Dictionary<Guid, BatchReportInjectionInfo> injectionInfos)
        {
            TotalNumberOfPages = totalNumberOfPages;

            Channel = channel;

            InjectionInfos = injectionInfos;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a new list in the dictionary's enumeration order. Injections built with the
        /// name-only constructor contribute null entries.
        /// </summary>
        public IEnumerable<IInjection> GetInjections()
        {
            IList<IInjection> result = new List<IInjection>();

            foreach (var reportInjectionInfo in InjectionInfos)
            {
                result.Add(reportInjectionInfo.Value.Injection);
            }

            return result;
        }

        #endregion
    }

    public class BatchReportInjectionInfo
    {
        #region Properties

        public int NumberOfPages { get; private set; }

        /// <summary>
        /// Derived from the first sheet the dictionary enumerates, and -1 when NumberOfPages is 0
        /// or below or there are no sheets. Example: with 3 pages and a first sheet at offset 12,
        /// the result is 12. If SheetInfos is null and the page count is positive, this throws.
        /// </summary>
        public int PageOffset { get {
                if (NumberOfPages > 0)
                {
                    // FirstOrDefault on an empty dictionary returns a default pair whose Value is
                    // null, which the next check catches.
                    KeyValuePair<string, BatchReportSheetInfo> firstEntry = SheetInfos.FirstOrDefault();
                    if (firstEntry.Value != null)
                    {
                        return firstEntry.Value.PageOffset;
                    }
                }
                return -1;
            } }

        public IInjection Injection { get; private set; }

        public string InjectionName { get; private set; }

        public int RelativeInjectionId { get; private set; }

        public Dictionary<string, BatchReportSheetInfo> SheetInfos { get; private set; }
        
        public byte[] SpreadsheetBlob { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the name and relative id from the injection, so passing null throws before the
        /// body runs.
        /// </summary>
        internal BatchReportInjectionInfo(int numberOfPages, IInjection injection, Dictionary<string, BatchReportSheetInfo> sheetInfos, byte[] spreadsheetBlob)
            : this(numberOfPages, injection.Name, injection.RelativeId, sheetInfos, spreadsheetBlob)
        {
            Injection = injection;
        }

        /// <summary>
        /// Leaves Injection null; only the name and relative id identify the injection.
        /// </summary>
        internal BatchReportInjectionInfo(int numberOfPages, string injectionName, int relativeInjectionId, Dictionary<string, BatchReportSheetInfo> sheetInfos, byte[] spreadsheetBlob)
        {
            NumberOfPages = numberOfPages;

            InjectionName = injectionName;

            RelativeInjectionId = relativeInjectionId;

            SheetInfos = sheetInfos;

            SpreadsheetBlob = spreadsheetBlob;
        }
        #endregion
    }

    public class BatchReportSheetInfo
    {
        #region Properties

        public int SheetIndex { get; private set; }

        public string SheetName { get; private set; }

        public IEnumerable<SignatureReportFormulaInfo> SignatureReportFormulaCollection { get; private set; }

        public IEnumerable<ReportFormulaInfo> ReportTimeOperatorFormulaCollection { get; private set; }

        /// <summary>
        /// A page index counted from the start of the whole batch, not from the file that holds the
        /// sheet.
        /// </summary>
        public int PageOffset { get; private set; }

        public int NumberOfPages { get; private set; }

        public Mivotor.Common.Controls.CellRange PrintArea { get; private set; }

        public Mivotor.Common.Controls.CellRange PrintTitles { get; private set; }

        public string ErrorMessage { get; private set; }


        #endregion

        #region Constructor

        /// <summary>
        /// ErrorMessage stays null with this constructor; the overload below sets it.
        /// </summary>
        internal BatchReportSheetInfo(int numberOfPages, int sheetIndex, string sheetName, IEnumerable<SignatureReportFormulaInfo> signatureReportFormulaCollection,
            IEnumerable<ReportFormulaInfo> reportTimeOperatorFormulaCollection, int pageOffset, Mivotor.Common.Controls.CellRange printArea,
            Mivotor.Common.Controls.CellRange printTitles)
        {
            NumberOfPages = numberOfPages;

            SheetIndex = sheetIndex;

            SheetName = sheetName;

            SignatureReportFormulaCollection = signatureReportFormulaCollection;

            ReportTimeOperatorFormulaCollection = reportTimeOperatorFormulaCollection;

            PageOffset = pageOffset;

            PrintArea = printArea;

            PrintTitles = printTitles;
        }

        internal BatchReportSheetInfo(int numberOfPages, int sheetIndex, string sheetName, IEnumerable<SignatureReportFormulaInfo> signatureReportFormulaCollection,
            IEnumerable<ReportFormulaInfo> reportTimeOperatorFormulaCollection, int pageOffset, Mivotor.Common.Controls.CellRange printArea,
            Mivotor.Common.Controls.CellRange printTitles, string errorMessage)
            : this(numberOfPages, sheetIndex, sheetName, signatureReportFormulaCollection, reportTimeOperatorFormulaCollection, pageOffset, printArea, printTitles)
        {
            ErrorMessage = errorMessage;
        }
        #endregion
    }
}
