/*
 * Gives formatting controls read-only access to the formatting of the report view's current table.
 * Each property looks up the current table again and reads the value from that table's renderer,
 * so values follow whichever table is current at the time of the read. SelectionChanged
 * subscriptions are passed straight through to the workbook's event.
 */
#region using Directives

using System;
using System.Drawing;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    internal class TableFormatData
    {
        /// <summary>
        /// The only state held. The table, renderer and workbook are looked up through it on every
        /// access.
        /// </summary>
        private readonly ReportViewControl m_ReportView;

        #region constructors
        public TableFormatData(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }

            m_ReportView = reportView;
        }
        #endregion

        #region public properties

        public IReportTable Table
        {
            get
            {
                return m_ReportView.ReportTables.CurrentTable;
            }
        }

        /// <summary>
        /// Reading any of the format properties below requires a current table whose renderer is
        /// set.
        /// </summary>
        private Mivotor.Common.Controls.ICellRenderer Renderer
        {
            get
            {
                return Table.Renderer;
            }
        }

        #endregion

        public event EventHandler SelectionChanged
        {
            // Handlers are attached to the workbook itself, so they must be removed through this
            // same event to detach them.
            add
            {
                m_ReportView.Workbook.SelectionChanged += value;
            }

            remove
            {
                m_ReportView.Workbook.SelectionChanged -= value;
            }
        }

        public Font Font
        {
            get
            {
                return Renderer.Font;
            }
        }

        public Mivotor.Common.Controls.CellHorizontalAlign HorizontalAlign
        {
            get
            {
                return Renderer.HorizontalCellAlign;
            }
        }

        public Mivotor.Common.Controls.CellVerticalAlign VerticalAlign
        {
            get
            {
                return Renderer.VerticalCellAlign;
            }
        }

        public bool WordWrap
        {
            get
            {
                return Renderer.WordWrap;
            }
        }

        public string NumberFormat
        {
            get
            {
                return Renderer.NumberFormat;
            }
        }

        public Mivotor.Common.Controls.NumberFormatType NumberFormatType
        {
            get
            {
                return Renderer.NumberFormatType;
            }
        }

        public bool UseThousandsSeparator
        {
            get
            {
                return Renderer.UseThousandsSeparator;
            }
        }

        public Color[] ColorPalette
        {
            get 
            {
                // The palette comes from the workbook's colour table, not from the current table.
                return m_ReportView.Workbook.ColorTable.Palette;
            }
        }
    }
}
