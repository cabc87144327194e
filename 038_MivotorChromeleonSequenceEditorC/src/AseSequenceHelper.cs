/*
 * Reads and rewrites the cell and vial parts of a record's position string, and builds integer
 * choice lists for position columns. The save methods parse the injection's current position with
 * AseInstrumentHelper.TryGetPosition, swap in one part and write back the name from
 * CreatePositionName. The get methods parse the record's Position column value and fall back to
 * the minimum constants. CreatePositionEnumeration prefers the column's validation bounds over the
 * passed range.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.LogicUtil;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// ASE sequence Helper class
    /// </summary>
    internal static class AseSequenceHelper
    {
        #region Public Methods and Operators

        /// <summary>
        /// Keeps the parsed vial part and replaces only the cell part. When the record data is not
        /// an IInjection or its current position does not parse, the new value is dropped and
        /// nothing changes.
        /// </summary>
        public static void SaveCellPosition(Record record, int value)
        {
            var injection = record.GetData() as IInjection;
            int cellPosition;
            int vialPosition;

            if (injection != null && AseInstrumentHelper.TryGetPosition(injection.Position.BindingValue, out cellPosition, out vialPosition))
            {
                string position = AseInstrumentHelper.CreatePositionName(value, vialPosition);
                injection.Position.BindingValue = position;
            }
        }

        /// <summary>
        /// Mirror of SaveCellPosition: keeps the parsed cell part and replaces the vial part, with
        /// the same silent no-op on unparsable input.
        /// </summary>
        public static void SaveVialPosition(Record record, int value)
        {
            var injection = record.GetData() as IInjection;
            int cellPosition;
            int vialPosition;

            if (injection != null && AseInstrumentHelper.TryGetPosition(injection.Position.BindingValue, out cellPosition, out vialPosition))
            {
                string position = AseInstrumentHelper.CreatePositionName(cellPosition, value);
                injection.Position.BindingValue = position;
            }
        }

        /// <summary>
        /// Reads through the Position column rather than IInjection, so any record with that column
        /// works; a null or unparsable value yields MinimumVialPosition.
        /// </summary>
        public static int GetVialPosition(Record record)
        {
            var position = record.GetValue(ColumnsSetupMixin.ColumnNamePosition);
            int cell;
            int vial;

            if (position != null && AseInstrumentHelper.TryGetPosition(position.ToString(), out cell, out vial))
            {
                return vial;
            }
            return AseInstrumentHelper.MinimumVialPosition;
        }

        /// <summary>
        /// Same parse as GetVialPosition, falling back to MinimumCellPosition.
        /// </summary>
        public static int GetCellPosition(Record record)
        {
            var position = record.GetValue(ColumnsSetupMixin.ColumnNamePosition);
            int cell;
            int vial;

            if (position != null && AseInstrumentHelper.TryGetPosition(position.ToString(), out cell, out vial))
            {
                return cell;
            }
            return AseInstrumentHelper.MinimumCellPosition;
        }

        public static IDiscreteValueCollection<double> CreatePositionEnumeration(GridColumnDescriptor column, int min, int max)
        {
            // The minimum comes from the column when it has one. The count comes from the column
            // only when it has both bounds, and otherwise from max - min + 1, so min 1 and max 12
            // give 12 values. Fractional bounds are truncated toward zero by the int casts.
            int minimum = column != null && column.Appearance.AnyRecordFieldCell.ValidateValue.HasMinimum ? (int) column.Appearance.AnyRecordFieldCell.ValidateValue.Minimum : min;
            int count = column != null && column.Appearance.AnyRecordFieldCell.ValidateValue.HasMinimum && column.Appearance.AnyRecordFieldCell.ValidateValue.HasMaximum
                           ? (int) (column.Appearance.AnyRecordFieldCell.ValidateValue.Maximum - column.Appearance.AnyRecordFieldCell.ValidateValue.Minimum + 1)
                           : max - min + 1;

            return SequenceEditorHelper.AssignIntegerEnumeration(minimum, count);
        }

        #endregion
    }
}
