/*
 * A grid text-box cell model that pairs a ValidatedStringCellRenderer with a validation function
 * supplied by the caller, which ValidateEntry applies to the given text.
 */
using Syncfusion.Windows.Forms.Grid;
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    [Serializable]
    internal class ValidatedStringCellModel : TypedGridTextBoxCellModel
    {
        /// <summary>
        /// Only this delegate decides validity; the model adds no rules of its own.
        /// </summary>
        private Func<string, ValidatedResult> m_GetValidation;

        protected ValidatedStringCellModel(
            SerializationInfo info, StreamingContext context) :
            base(info, context)
        {

        }

        public ValidatedStringCellModel(
            GridModel grid,
            Func<string, ValidatedResult> getValidation)
            : base(grid)
        {
            m_GetValidation = getValidation;
        }

        /// <summary>
        /// Creates the renderer.
        /// </summary>
        /// <param name="control">The control.</param>
        public override GridCellRendererBase CreateRenderer(
            GridControlBase control)
        {
            // Each call builds a new renderer and passes it this model.
            return new ValidatedStringCellRenderer(control, this);
        }

        /// <summary>
        /// Validates the specified text.
        /// </summary>
        /// <returns>The result of the validation.</returns>
        public ValidatedResult ValidateEntry(string text)
        {
            // If getValidation was null at construction, invoking it here throws
            // NullReferenceException.
            return m_GetValidation(text);
        }
    }
}
