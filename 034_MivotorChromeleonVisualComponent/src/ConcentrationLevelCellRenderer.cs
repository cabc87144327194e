/*
 * Supplies a drop-down list of concentration level short names for a sample row in a grouping
 * grid. The renderer always takes the list-box path of TypedCellRenderer. It builds the items from
 * two other cells of the same row: the sample type and the processing method name. Levels are
 * listed only for calibration and validation samples whose method name matches a method associated
 * with the procedure's sequence definition. Every other row gets a single empty entry.
 */
using System;

using Syncfusion.Windows.Forms.Grid;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    #region ConcentrationLevelCellRenderer
    internal class ConcentrationLevelCellRenderer : TypedCellRenderer
    {
        /// <summary>
        /// Procedure whose sequence definition supplies the associated processing methods searched
        /// in ApplyListBoxStyle.
        /// </summary>
        private readonly IProcedure m_Procedure;

        #region Construction

        public ConcentrationLevelCellRenderer(GridControlBase grid, GridCellModelBase cellModel, IProcedure procedure)
            : base(grid, cellModel)
        {
            m_Procedure = procedure;
        }

        #endregion Construction

        #region Protected Utility Methods

        /// <summary>
        /// Determine if we should use list box for display.
        /// </summary>
        /// <returns>true if we should use ListBox</returns>
        protected override bool UseListBox()
        {
            // Always true, so TypedCellRenderer.OnInitialize calls ApplyListBoxStyle for every
            // cell this renderer initializes, whatever value is bound.
            return true;
        }

        /// <summary>
        /// Setup ComboBox style.
        /// </summary>
        protected override void ApplyListBoxStyle()
        {
                m_Model.ButtonBarSize = m_ButtonBarSize;
                m_State = CellState.ComboBox;

                // Removing the button before re-adding it keeps the drop-down button in the button
                // list once, even after a text-box setup removed it.
                RemoveButton(m_TempButton);
                if (m_TempButton != null)
                    AddButton(m_TempButton);
                IList<string> items = new List<string>();
                // The leading empty entry lets the user pick no level. It is the only item when no
                // levels are found.
                items.Add(string.Empty);
                //// Get Values
                GridTableControl grid = Grid as GridTableControl;
                Record record = grid.Table.DisplayElements[RowIndex].ParentRecord;
                if (record != null)
                {
                    GridColumnDescriptor procMethColDesc = grid.TableDescriptor.GetColumnDescriptor("ProcessingMethodName");
                    GridColumnDescriptor SampleTypeRelColDesc = grid.TableDescriptor.GetColumnDescriptor("Type");

                    // A model column index is the descriptor's relative index plus the indent
                    // column count. Both lookups below therefore read the current row's cells in
                    // those two columns.
                    int SampleTypeRelInd = SampleTypeRelColDesc.GetRelativeColumnIndex() + grid.TableDescriptor.GetColumnIndentCount();
                    int procMethRelInd = procMethColDesc.GetRelativeColumnIndex() + grid.TableDescriptor.GetColumnIndentCount();

                    if (procMethRelInd >= 0 && SampleTypeRelInd >= 0)
                    {
                        GridStyleInfo SampleTypeStyle = grid.Model[RowIndex, SampleTypeRelInd];
                        string sampleType = SampleTypeStyle.Text;
                        // Converts the displayed sample type text into the SampleType enum. Only
                        // Calibration and Validation go on to the method lookup.
                        SampleType st = (SampleType)Mivotor.Common.Utilities.EnumHelper.GetEnumValue(sampleType, typeof(SampleType));

                        if (st == SampleType.Calibration || st == SampleType.Validation)
                        {
                            GridStyleInfo procMethStyle = grid.Model[RowIndex, procMethRelInd];
                            string procMethName = procMethStyle.Text;
                            if (!string.IsNullOrEmpty(procMethName))
                            {
                                // Matches the method name case-insensitively using invariant
                                // culture, and the first match wins.
                                IAssociatedMethod<IProcessingMethod> associatedProcMethNameItem = m_Procedure.SequenceDefinition.AssociatedProcessingMethods.FirstOrDefault(assMeth => { return assMeth.Name.Equals(procMethName, StringComparison.InvariantCultureIgnoreCase); });
                                if (associatedProcMethNameItem != null && associatedProcMethNameItem.Method != null)
                                {
                                    // Each field in the method's concentration level collection is
                                    // cast to ConcentrationLevel and adds its ShortName, in
                                    // collection order.
                                    foreach (Field field in  associatedProcMethNameItem.Method.Components.ConcentrationLevelCollection)
                                    {
                                        ConcentrationLevel ccField = (ConcentrationLevel)field;
                                        items.Add(ccField.ShortName);
                                    }
                                }
                            }
                        }
                    }
                }

                ListBoxPart.DataSource = items;
            
        }

        #endregion Protected Utility Methods
    }
    #endregion
}
