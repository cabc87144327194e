// Written from the callers in 038 (and 034): a column of a grid that shows the value a report formula gives
// for each injection.
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// A report column: its id (the grid column's name) and the report formula whose value it shows.
    /// </summary>
    [CmDataContract]
    public class ReportColumn
    {
        [CmDataMember(MemberName = "Id")]
        private string m_Id;

        [CmDataMember(MemberName = "Formula", IsRequired = false)]
        private string m_Formula;

        public ReportColumn()
        {
        }

        public ReportColumn(string id, string formula)
        {
            m_Id = id;
            m_Formula = formula;
        }

        public string Id
        {
            get { return m_Id; }
        }

        public string Formula
        {
            get { return m_Formula; }
        }

        /// <summary>
        /// Puts the column on <paramref name="grid"/>: an unbound, read-only column named by the id (its cells are
        /// filled by the grid's owner), shown at <paramref name="visibleIndex"/> among the shown columns where
        /// <paramref name="visible"/>. Returns the column.
        /// </summary>
        public GridColumnDescriptor UpdateGrid(int visibleIndex, GridGroupingControl grid, bool visible)
        {
            GridTableDescriptor descriptor = grid.TableDescriptor;
            GridColumnDescriptor column = descriptor.Columns[m_Id];
            if (column == null)
            {
                if (!descriptor.UnboundFields.Contains(m_Id))
                {
                    descriptor.UnboundFields.Add(m_Id);
                }
                column = new GridColumnDescriptor(m_Id, m_Id, m_Formula, true);
                column.Appearance.AnyRecordFieldCell.CellType = "Static";
                descriptor.Columns.Add(column);
            }
            if (visible && !descriptor.VisibleColumns.Contains(m_Id))
            {
                descriptor.VisibleColumns.Insert(Math.Max(0, Math.Min(visibleIndex, descriptor.VisibleColumns.Count)), m_Id);
            }
            else if (!visible && descriptor.VisibleColumns.Contains(m_Id))
            {
                descriptor.VisibleColumns.Remove(m_Id);
            }
            return column;
        }

        /// <summary>
        /// The column's header: its formula, with the channel it is evaluated on where one is given. The
        /// injection and report object name what the values are taken from; <paramref name="refresh"/> draws the
        /// grid again.
        /// </summary>
        public void UpdateHeaderText(string channelName, GridGroupingControl grid, IInjection injection, IReportObject reportObject, bool refresh = true)
        {
            GridColumnDescriptor column = grid.TableDescriptor.Columns[m_Id];
            if (column == null)
            {
                return;
            }
            column.HeaderText = string.IsNullOrEmpty(channelName) ? m_Formula : m_Formula + " [" + channelName + "]";
            if (refresh)
            {
                grid.Refresh();
            }
        }
    }
}
