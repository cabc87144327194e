using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    /// <summary>
    /// The custom model for an dropdowns for method in a table's cell. Methods come from a Func request.
    /// </summary>
    [Serializable]
    internal class MethodCellModel : TypedCellModel
    {
        /// <summary>Serialization constructor.</summary>
        protected MethodCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // this constructor is needed for deserialization
        }

        /// <overloads>Constructor</overloads>
        /// <summary>
        /// Initializes a new instance with the specified parent table model.
        /// </summary>
        /// <param name="grid">The parent table model.</param>
        /// <param name="getMethodNames">Gets suggested method names.</param>
        /// <param name="maximumMethodNameLength">The maximum method name length in this grid.</param>
        public MethodCellModel(GridModel grid, Func<string, IList<string>> getMethodNames, int maximumMethodNameLength)
            : base(grid)
        {
            // Stored without a check. It must not be null, because GetStrings calls it with no
            // guard.
            m_GetMethodNames = getMethodNames;
            MaximumMethodNameLength = maximumMethodNameLength;
        }

        /// <overloads>CreateRenderer</overloads>
        /// <summary>
        /// Creates a cell-renderer for the specified cell type.
        /// </summary>
        /// <param name="control">The parent control.</param>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new MethodCellRenderer(control, this);
        }

        /// <summary>
        /// Gets the method dropdown's contents.
        /// </summary>
        public IList<string> GetStrings(string columnName)
        {
            // The column name goes straight to the supplier, so each column can get its own names.
            // The returned list is handed back as is, not copied.
            return m_GetMethodNames(columnName);
        }

        /// <summary>
        /// There is no range check here, so zero or negative values are kept as given. The public
        /// setter can change the limit after construction.
        /// </summary>
        public int MaximumMethodNameLength { get; set; }

        private Func<string, IList<string>> m_GetMethodNames;
    }
}
