using System;
using System.Drawing;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    /// <summary>
    /// Represents the model for a grid cell with a validator delegated in a Func.
    /// </summary>
    [Serializable]
    internal class DelegatedParseResultCellModel : TypedGridTextBoxCellModel
    {
        /// <summary>Serialization constructor.</summary>
        protected DelegatedParseResultCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // this constructor is needed for deserialization
        }

        /// <summary>Creates a new instance with the specified parent table model.
        /// <paramref name="getValidation"/> takes a string and returns a ParseResult
        /// indicating if the input was valid.
        /// </summary>
        public DelegatedParseResultCellModel(GridModel grid, Func<string, ParseResult> getValidation) : base(grid)
        {
            // The validator is stored without a check. It must not be null, because GetParseResult
            // calls it with no guard.
            m_GetValidation = getValidation;
        }

        /// <overloads>CreateRenderer</overloads>
        /// <summary>
        /// Creates a cell-renderer for the specified cell type.
        /// </summary>
        /// <param name="control">The parent control.</param>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new DelegatedParseResultCellRenderer(control, this);
        }

        /// <overloads>OnQueryPrefferedClientSize</overloads>
        /// <summary>
        /// Calculates the preferred text size with an additional width for the button.
        /// </summary>
        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            var result = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);
            // Reserves room for the button beside the text. For example, a base width of 80 plus a
            // button bar 18 wide gives 98. The height stays as the base computed it.
            result.Width += ButtonBarSize.Width;
            return result;
        }

        /// <summary>
        /// Gets the parse result of the specified text.
        /// </summary>
        public ParseResult GetParseResult(string text)
        {
            // Each call runs the validator again and nothing is cached. The validator alone
            // decides what empty or null text means.
            return m_GetValidation(text);
        }

        private Func<string, ParseResult> m_GetValidation;
    }
}
