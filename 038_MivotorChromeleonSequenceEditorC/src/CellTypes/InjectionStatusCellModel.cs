using System;
using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    /// <summary>
    /// The custom model for an Injection Status column cell.
    /// </summary>
    [Serializable]
    internal class InjectionStatusCellModel : TypedCellModel
    {
        /// <summary>Serialization constructor.</summary>
        protected InjectionStatusCellModel(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
            // this constructor is needed for deserialization
        }

        /// <overloads>Constructor</overloads>
        /// <summary>
        /// Creates a new instance with the specified parent table model.
        /// </summary>
        /// <param name="grid">The parent table model.</param>
        /// <param name="validateType">Determines whether the specified row has a valid injection type.</param>
        public InjectionStatusCellModel(GridModel grid, Func<int, bool> validateType) : base(grid)
        {
            // May be null. ValidateType then reports every row as valid.
            m_ValidateType = validateType;
        }

        /// <overloads>ValidateType</overloads>
        /// <summary>
        /// Validates the row injection type of the specified row.
        /// </summary>
        public bool ValidateType(int row)
        {
            // Starts as valid, so a model without a validator accepts every row.
            bool result = true;
            if (m_ValidateType != null)
            {
                // The row index is passed through unchanged, and checking its range is left to the
                // validator.
                result = m_ValidateType(row);
            }
            return result;
        }

        /// <summary>
        /// Creates a cell-renderer for the specified cell type.
        /// </summary>
        /// <param name="control">The parent control.</param>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new InjectionStatusCellRenderer(control, this);
        }

        private Func<int, bool> m_ValidateType;
    }
}
