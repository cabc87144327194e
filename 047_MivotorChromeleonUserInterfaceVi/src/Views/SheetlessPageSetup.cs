/*
 * Holds an IPageSetup snapshot that needs no worksheet. Most values live in private fields, but
 * margins, orientation and black-and-white printing are read and written through a PageSettings
 * object. Construction copies every IPageSetup property from a source through TypeDescriptor, and
 * Update repeats that copy later. Every page-break method does nothing, the break lists are always
 * empty, and WriteDevMode is a no-op. The object can therefore stand in where page settings are
 * edited without a sheet behind them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;

using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class SheetlessPageSetup : IPageSetup
    {
        private int m_ScaleFactor;
        private bool m_ShowPageBreaks;
        private bool m_CenterHorizontally;
        private bool m_CenterVertically;
        private bool m_FitToPages;
        private int m_FitToPagesTall;
        private int m_FitToPagesWide;
        private double m_FooterMargin;
        private double m_HeaderMargin;
        private CellRange m_PrintArea;
        private bool m_PrintColumnHeadings;
        private bool m_PrintGridlines;
        private bool m_PrintRowHeadings;

        private CellRange m_PrintTitles;
        private string m_LeftHeader;
        private string m_CenterHeader;
        private string m_RightHeader;
        private string m_LeftFooter;
        private string m_CenterFooter;
        private string m_RightFooter;
        private PageOrder m_PageOrder;
        /// <summary>
        /// Backing store for the margins, Landscape and Color values. It must be set before any
        /// margin, orientation or colour property is written.
        /// </summary>
        private PageSettings m_PageSettings;

        /// <summary>
        /// Copies each property value declared on IPageSetup from the source into this instance
        /// through its descriptor.
        /// </summary>
        public SheetlessPageSetup(IPageSetup pageSetup)
        {
            // Runs first, so the margin, orientation and colour setters reached by the loop below
            // write into the object returned here rather than into a null field.
            m_PageSettings = pageSetup.ReadPageSettings();

            var properties = TypeDescriptor.GetProperties(typeof(IPageSetup));
            foreach (PropertyDescriptor pd in properties)
            {
                var pv = pd.GetValue(pageSetup);
                // Properties whose value is a PrinterSettings are not copied at construction.
                if (pv is PrinterSettings)
                    continue;
                pd.SetValue(this, pv);
            }
        }
        #region IPageSetup interface

        /// <summary>
        /// PageSettings margins are in hundredths of an inch, so dividing by 100 gives inches. For
        /// example, Bottom = 75 reads as 0.75. The setter truncates: 0.756 becomes (int)75.6, which
        /// is 75.
        /// </summary>
        public double BottomMargin
        {
            get { return (double)m_PageSettings.Margins.Bottom / 100.0; }
            set { m_PageSettings.Margins.Bottom = (int)(value * 100.0); }
        }

        public bool CenterHorizontally
        {
            get { return m_CenterHorizontally; }
            set { m_CenterHorizontally = value; }
        }

        public bool CenterVertically
        {
            get { return m_CenterVertically; }
            set { m_CenterVertically = value; }
        }

        public bool FitToPages
        {
            get { return m_FitToPages; }
            set { m_FitToPages = value; }
        }

        public int FitToPagesTall
        {
            get { return m_FitToPagesTall; }
            set { m_FitToPagesTall = value; }
        }

        public int FitToPagesWide
        {
            get { return m_FitToPagesWide; }
            set { m_FitToPagesWide = value; }
        }

        public double FooterMargin
        {
            get { return m_FooterMargin; }
            set { m_FooterMargin = value; }
        }

        public double HeaderMargin
        {
            get { return m_HeaderMargin; }
            set { m_HeaderMargin = value; }
        }

        public double LeftMargin
        {
            get { return (double)m_PageSettings.Margins.Left / 100.0; }
            set { m_PageSettings.Margins.Left = (int)(value * 100.0); }
        }

        public PageOrientation Orientation
        {
            get
            {
                if (m_PageSettings.Landscape)
                    return PageOrientation.Landscape;
                return PageOrientation.Portrait;
            }

            // Any value other than Landscape, including Portrait, turns Landscape off.
            set
            {
                if (value == PageOrientation.Landscape)
                    m_PageSettings.Landscape = true;
                else
                    m_PageSettings.Landscape = false;
            }
        }

        public CellRange PrintArea
        {
            get { return m_PrintArea; }
            set { m_PrintArea = value; }
        }

        public bool PrintColumnHeadings
        {
            get { return m_PrintColumnHeadings; }
            set { m_PrintColumnHeadings = value; }
        }

        public bool PrintGridlines
        {
            get { return m_PrintGridlines; }
            set { m_PrintGridlines = value; }
        }

        public bool PrintRowHeadings
        {
            get { return m_PrintRowHeadings; }
            set { m_PrintRowHeadings = value; }
        }

        public CellRange PrintTitles
        {
            get { return m_PrintTitles; }
            set { m_PrintTitles = value; }
        }

        public double RightMargin
        {
            get { return (double)m_PageSettings.Margins.Right / 100.0; }
            set { m_PageSettings.Margins.Right = (int)(value * 100.0); }
        }

        public int ScaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public bool ShowPageBreaks
        {
            get { return m_ShowPageBreaks; }
            set { m_ShowPageBreaks = value; }
        }

        public double TopMargin
        {
            get { return (double)m_PageSettings.Margins.Top / 100.0; }
            set { m_PageSettings.Margins.Top = (int)(value * 100.0); }
        }

        public string CenterFooter
        {
            get { return m_CenterFooter; }
            set { m_CenterFooter = value; }
        }

        public string CenterHeader
        {
            get { return m_CenterHeader; }
            set { m_CenterHeader = value; }
        }

        public string LeftFooter
        {
            get { return m_LeftFooter; }
            set { m_LeftFooter = value; }
        }

        public string LeftHeader
        {
            get { return m_LeftHeader; }
            set { m_LeftHeader = value; }
        }

        public string RightFooter
        {
            get { return m_RightFooter; }
            set { m_RightFooter = value; }
        }

        public string RightHeader
        {
            get { return m_RightHeader; }
            set { m_RightHeader = value; }
        }

        public PageOrder PageOrder
        {
            get { return m_PageOrder; }
            set { m_PageOrder = value; }
        }

        /// <summary>
        /// Nothing is pushed to a printer device here.
        /// </summary>
        public void WriteDevMode()
        {
        }

        /// <summary>
        /// Returns the same PageSettings instance this object writes into, so changes made through
        /// the setters show up in it.
        /// </summary>
        public PageSettings ReadPageSettings()
        {
            return m_PageSettings;
        }

        /// <summary>
        /// Stored inverted. Setting true turns PageSettings.Color off, and Color = true reads back
        /// as false.
        /// </summary>
        public bool PrintBlackAndWhite
        {
            get { return !m_PageSettings.Color; }
            set { m_PageSettings.Color = !value; }
        }

        #endregion IPageSetup interface

        #region IPaginationInfo interface

        /// <summary>
        /// A new empty list is built on each get, so items added to the returned list are lost and
        /// never reach this object.
        /// </summary>
        public IList<CellRange> RowPageBreaks => new List<CellRange>();

        public IList<CellRange> ColumnPageBreaks => new List<CellRange>();

        #endregion IPaginationInfo interface

        #region IPageSetupSheetAdapter members

        /// <summary>
        /// Page-break edits are accepted and ignored, since no sheet exists to hold them.
        /// </summary>
        public void AddPageBreak(CellRange cell)
        {
        }

        public void AddRowPageBreak(int row)
        {
        }

        public void AddColumnPageBreak(int column)
        {
        }

        public void RemovePageBreak(CellRange cell)
        {
        }

        public void RemoveRowPageBreak(int row)
        {
        }

        public void RemoveColumnPageBreak(int column)
        {
        }

        public void RemoveAllPageBreaks()
        {
        }

        public void MoveRowPageBreaks(int topRow, int numberOfRowsToMove)
        {
        }

        public void MoveColumnPageBreaks(int leftCol, int numberofColumnsToMove)
        {
        }

        /// <summary>
        /// Print titles are not shifted here. PrintTitles keeps whatever range was last assigned.
        /// </summary>
        public void MovePrintTitles(int topRow, int numberOfRowsToMove)
        {
        }

        #endregion IPageSetupSheetAdapter members

        /// <summary>
        /// Copies every IPageSetup property from the given source again, with no type skipped as in
        /// the constructor. Margin values go into the current m_PageSettings, because that field
        /// itself is not replaced.
        /// </summary>
        public void Update(IPageSetup pageSetup)
        {
            var properties = TypeDescriptor.GetProperties(typeof(IPageSetup));
            foreach (PropertyDescriptor pd in properties)
            {
                var pv = pd.GetValue(pageSetup);
                pd.SetValue(this, pv);
            }
        }
    }
}
