/*
 * Renders typed cells in a grid of custom field records, reading each cell's value from the
 * procedure's sequence definition instead of from the record's column property. Every
 * TypedCellRenderer step that calls GetCurrentValue, such as list building, validation and saving,
 * therefore works on the stored custom field value.
 */
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Chromeleon.Common.DataTypes;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    #region CustomFieldTypedCellRenderer

    internal class CustomFieldTypedCellRenderer : TypedCellRenderer
    {
        private IProcedureEditorContext m_RunContext;

        #region Construction

        public CustomFieldTypedCellRenderer(GridControlBase grid, GridCellModelBase cellModel, IProcedureEditorContext runContext)
            : base(grid, cellModel)
        {
            m_RunContext = runContext;
        }

        protected override IValue GetCurrentValue()
        {
            GridTableControl grid = Grid as GridTableControl;
            Record record = grid.Table.DisplayElements[RowIndex].ParentRecord;
            if (record != null)
            {
                ICustomField customField = record.GetData() as ICustomField;
                // Returns null when there is no record, no run context, or no value under the
                // field's mapping name. The base renderer's own handling then applies.
                if (m_RunContext != null && m_RunContext.Procedure.SequenceDefinition.CustomFieldValues.ContainsMappingName(customField.MappingName))
                {
                    ICustomFieldValue customFieldValue = m_RunContext.Procedure.SequenceDefinition.CustomFieldValues.GetByMappingName(customField.MappingName);
                    return customFieldValue.Value;
                }
            }
            return null;
        }
        #endregion Construction

    }

    #endregion CustomFieldTypedCellRenderer
}
