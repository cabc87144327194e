/*
 * Validates text typed into a grid cell whose model is a ValidatedStringCellModel. Once the base
 * text checks pass, the model's ValidateEntry decides. A valid entry is replaced by the name it
 * returns, and an invalid one marks the current cell with an error message and an exception.
 */
using System;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    internal class ValidatedStringCellRenderer : TypedGridTextBoxCellRenderer
    {
        #region Construction

        public ValidatedStringCellRenderer(Syncfusion.Windows.Forms.Grid.GridControlBase grid, Syncfusion.Windows.Forms.Grid.GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }
        #endregion

        #region Methods
        protected override bool OnValidate()
        {
            if (base.OnValidate())
            {
                var model = (this.Model as ValidatedStringCellModel);

                var validationResult = model.ValidateEntry(this.ControlText);

                    if (validationResult.IsValid)
                    {
                        // Storing validationResult.Name means the cell keeps the model's form of
                        // the entry rather than the raw typed text.
                        this.ControlText = validationResult.Name;
                        this.CurrentCell.Exception = null;
                        this.CurrentCell.ErrorMessage = null;
                        return true;
                    }

                    // invalid value
                    this.CurrentCell.ErrorMessage = Properties.Resources.InvalidAutosamplerPositionEntry;
                    this.CurrentCell.Exception = new Exception(this.CurrentCell.ErrorMessage);
                    return false;
                
            }

            return false;
        }

        #endregion
    }
}
