// Written from the callers in 038 (and 034): a column of a grid that shows the value a report formula gives
// for each injection.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// A report column: its id (the name of the grid column and of its unbound field), the report formula whose
    /// value it shows, the header and unit formulas (texts with report formulas in braces, e.g. "Area {chm.name}")
    /// that give its caption, and whether its values are summed up in the grid's summary rows.
    /// </summary>
    [CmDataContract]
    public class ReportColumn
    {
        /// <summary>The start of the ids of report columns (it tells their grid columns apart from the others).</summary>
        public const string IdPrefix = "Report_";

        [CmDataMember(MemberName = "Id")]
        private string m_Id;

        [CmDataMember(MemberName = "Formula", IsRequired = false)]
        private string m_Formula;

        [CmDataMember(MemberName = "HeaderFormula", IsRequired = false)]
        private string m_HeaderFormula;

        [CmDataMember(MemberName = "UnitFormula", IsRequired = false)]
        private string m_UnitFormula;

        [CmDataMember(MemberName = "Summary", IsRequired = false)]
        private bool m_Summary;

        public ReportColumn()
        {
        }

        public ReportColumn(string id, string formula)
        {
            m_Id = id;
            m_Formula = formula;
        }

        public ReportColumn(string id, string formula, string headerFormula, string unitFormula, bool summary)
            : this(id, formula)
        {
            m_HeaderFormula = headerFormula;
            m_UnitFormula = unitFormula;
            m_Summary = summary;
        }

        /// <summary>Raised when a formula or the summary setting of the column changed.</summary>
        public event EventHandler ReportColumnPropertyChanged;

        public string Id
        {
            get { return m_Id; }
        }

        public string Formula
        {
            get { return m_Formula; }
            set { SetValue(ref m_Formula, value); }
        }

        /// <summary>The text of the caption; report formulas in braces are filled from the first injection (the formula itself when empty).</summary>
        public string HeaderFormula
        {
            get { return m_HeaderFormula; }
            set { SetValue(ref m_HeaderFormula, value); }
        }

        /// <summary>The text of the unit shown after the caption in brackets; report formulas in braces are filled as in the header.</summary>
        public string UnitFormula
        {
            get { return m_UnitFormula; }
            set { SetValue(ref m_UnitFormula, value); }
        }

        /// <summary>Whether the grid's summary rows show the statistics of the column's values.</summary>
        public bool Summary
        {
            get { return m_Summary; }
            set
            {
                if (m_Summary != value)
                {
                    m_Summary = value;
                    OnReportColumnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Takes the formulas and the summary setting of <paramref name="other"/>; true when one of them changed
        /// (ReportColumnPropertyChanged is raised then).
        /// </summary>
        public bool UpdateFrom(ReportColumn other)
        {
            if (other == null)
            {
                return false;
            }
            bool changed = m_Formula != other.m_Formula || m_HeaderFormula != other.m_HeaderFormula
                || m_UnitFormula != other.m_UnitFormula || m_Summary != other.m_Summary;
            if (changed)
            {
                m_Formula = other.m_Formula;
                m_HeaderFormula = other.m_HeaderFormula;
                m_UnitFormula = other.m_UnitFormula;
                m_Summary = other.m_Summary;
                OnReportColumnPropertyChanged();
            }
            return changed;
        }

        /// <summary>A copy of the column (same id), for editing.</summary>
        public ReportColumn Clone()
        {
            return new ReportColumn(m_Id, m_Formula, m_HeaderFormula, m_UnitFormula, m_Summary);
        }

        /// <summary>
        /// Makes sure <paramref name="grid"/> has the column: an unbound field and a column named by the id,
        /// shown at <paramref name="visibleIndex"/> when <paramref name="visible"/>; gives the grid column.
        /// </summary>
        public GridColumnDescriptor UpdateGrid(int visibleIndex, GridGroupingControl grid, bool visible)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            GridTableDescriptor descriptor = grid.TableDescriptor;
            if (!descriptor.UnboundFields.Contains(m_Id))
            {
                descriptor.UnboundFields.Add(m_Id);
            }
            GridColumnDescriptor column = descriptor.Columns.Contains(m_Id) ? descriptor.Columns[m_Id] : null;
            if (column == null)
            {
                column = new GridColumnDescriptor(m_Id, m_Id, string.IsNullOrEmpty(m_HeaderFormula) ? m_Formula : m_HeaderFormula);
                column.Appearance.AnyRecordFieldCell.ReadOnly = true;
                column.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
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

        /// <summary>Removes the column and its field from <paramref name="grid"/>.</summary>
        public void RemoveFromGrid(GridGroupingControl grid)
        {
            GridTableDescriptor descriptor = grid.TableDescriptor;
            if (descriptor.VisibleColumns.Contains(m_Id))
            {
                descriptor.VisibleColumns.Remove(m_Id);
            }
            if (descriptor.Columns.Contains(m_Id))
            {
                descriptor.Columns.Remove(m_Id);
            }
            if (descriptor.UnboundFields.Contains(m_Id))
            {
                descriptor.UnboundFields.Remove(m_Id);
            }
        }

        public void UpdateHeaderText(string channelDisplayName, GridGroupingControl grid, IInjection injection, ICustomFormulaSource customFormulaSource)
        {
            UpdateHeaderText(channelDisplayName, grid, injection, customFormulaSource, false);
        }

        /// <summary>
        /// Sets the caption of the grid column: the header formula (the formula when it has none) and the unit in
        /// brackets, their report formulas filled from <paramref name="injection"/> on the channel (left as written
        /// without an injection). With <paramref name="resizeColumn"/> the column is fitted to the caption.
        /// </summary>
        public void UpdateHeaderText(string channelDisplayName, GridGroupingControl grid, IInjection injection, ICustomFormulaSource customFormulaSource, bool resizeColumn)
        {
            if (grid == null || !grid.TableDescriptor.Columns.Contains(m_Id))
            {
                return;
            }
            IReportObject context = injection == null ? null : ReportColumnCache.CreateContext(injection, channelDisplayName, customFormulaSource);
            string header = Interpret(string.IsNullOrEmpty(m_HeaderFormula) ? m_Formula ?? m_Id : m_HeaderFormula, context);
            string unit = string.IsNullOrEmpty(m_UnitFormula) ? string.Empty : Interpret(m_UnitFormula, context);
            GridColumnDescriptor column = grid.TableDescriptor.Columns[m_Id];
            column.HeaderText = unit.Length > 0 ? header + " [" + unit + "]" : header;
            if (resizeColumn)
            {
                int colIndex = grid.TableDescriptor.VisibleColumns.IndexOf(m_Id);
                if (colIndex >= 0)
                {
                    grid.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Col(colIndex + 1));
                }
            }
        }

        private static string Interpret(string formula, IReportObject context)
        {
            return context == null ? formula : FormatFormulaInterpreter.InterpretFormula(formula, context, FormatFormulaOptions.UseSafeBehaviour);
        }

        private void SetValue(ref string field, string value)
        {
            if (field != value)
            {
                field = value;
                OnReportColumnPropertyChanged();
            }
        }

        private void OnReportColumnPropertyChanged()
        {
            ReportColumnPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return m_Id + ": " + m_Formula;
        }
    }
}
