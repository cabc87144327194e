/*
 * Highlights whole rows of a report table while keeping the cells' previous attributes, so the
 * highlight can be removed again. Selecting saves the attributes of the chosen range, applies the
 * renderer's selection style and scrolls the range into view. Restore puts the saved attributes
 * back and forgets the selection. TemporaryRestore also puts them back but keeps the range, so
 * ReSelect can apply the style again. The selected range, saved attributes and selected row are
 * serialized, and ReadXml reloads state from the legacy format.
 */
#region using Directives

using System;
using System.Xml;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    [CmDataContract]
    public class TableSelection : Mivotor.Common.Serialization.Cm6Legacy.ICM6Deserializable, ICmExtensibleDataObject
    {
        private readonly IReportTable m_Table;
        [CmDataMember(MemberName = "SelectedRange")]
        private CellRange m_SelectedRange;
        [CmDataMember(MemberName = "SavedAttributes")]
        private CellRangeAttributes m_SavedAttributes;
        /// <summary>
        /// int.MinValue means that no row is selected. It never equals a real row, so the next
        /// SelectRows call is not skipped.
        /// </summary>
        [CmDataMember(MemberName = "SelectedRow")]
        private int m_SelectedRow = int.MinValue;
        /// <summary>
        /// Not serialized, so after deserialization it still holds its initial value of 1.
        /// </summary>
        private int m_NumberOfSelectedRows = 1;

        public TableSelection(IReportTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            m_Table = table;
        }

        public void SelectRow(int row)
        {
            SelectRows(row, 1);
        }

        public void SelectRows(int row, int count)
        {
            // Repeating the current selection does nothing.
            if (m_SelectedRow == row && m_NumberOfSelectedRows == count)
            {
                return;
            }

            // A table with no columns cannot form a range, so the call is ignored and any existing
            // highlight stays in place.
            if (m_Table.NumberOfColumns == 0)
            {
                return;
            }
            
            // The old highlight is undone before new attributes are saved. Otherwise the saved
            // state would include selection styling, and Restore would bring that styling back.
            Restore();

            m_SelectedRow = row;
            m_NumberOfSelectedRows = count;
            // For example, row 3 with count 2 on a 5-column table covers columns 0 to 4 and rows 3
            // to 4.
            m_SelectedRange = new CellRange(0, row, m_Table.NumberOfColumns - 1, row + count - 1);
            m_SavedAttributes = m_Table.Renderer.SaveCellAttributes(m_SelectedRange, true);
            m_Table.Renderer.SetSelectionStyleCellAttributes(m_SelectedRange);
            m_Table.Renderer.ShowRange(m_SelectedRange);
        }

        public void Restore()
        {
            if (m_SavedAttributes == null)
            {
                return;
            }

            m_Table.Renderer.RestoreCellAttributes(m_SavedAttributes, m_SavedAttributes.Range);
            m_SavedAttributes = null;
            m_SelectedRange = null;
            m_SelectedRow = int.MinValue;
        }

        public void TemporaryRestore()
        {
            if (m_SavedAttributes == null)
            {
                return;
            }

            // Unlike Restore, this passes no range and keeps m_SelectedRange and m_SelectedRow, so
            // ReSelect can highlight the same cells again.
            m_Table.Renderer.RestoreCellAttributes(m_SavedAttributes);
            m_SavedAttributes = null;
        }

        public void ReSelect()
        {            
            if (m_SelectedRange == null)
            {
                return;
            }

            // Meant to follow TemporaryRestore. If called while the highlight is still applied,
            // the saved state would capture the selection styling itself.
            m_SavedAttributes = m_Table.Renderer.SaveCellAttributes(m_SelectedRange, true);
            m_Table.Renderer.SetSelectionStyleCellAttributes(m_SelectedRange);
        }

        public void ReadXml(XmlNode node)
        {
            // Reset to int.MinValue so that a later SelectRows call for any row goes ahead.
            m_SelectedRow = int.MinValue;
            m_SavedAttributes = CellRangeAttributes.ReadCm6SheetRangeLookoutList(node);

            if (m_SavedAttributes == null)
            {
                m_SelectedRange = null;
            }
            else
            {
                m_SelectedRange = m_SavedAttributes.Range;
            }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
    }
}
