/*
 * Edits text cells using the injection value behind each cell. TypedGridTextBoxCellRenderer finds
 * that value by mapping the display row to its record and the grid column to a column name. It
 * then lets the value's ChromeleonType validate and format the typed text, with numeric types
 * using one shared scientific, significant-digit format. Values without a type use the grid's base
 * handling. DelegatedParseResultCellRenderer takes its validation from its model's parse result,
 * and TypedGridTextBoxCellModel is the serializable model that creates the typed renderer.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    using Mivotor.Chromeleon;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Syncfusion.Windows.Forms.Grid;
    using System;
    using System.Drawing;
    using System.Runtime.Serialization;

    internal class TypedGridTextBoxCellRenderer : GridTextBoxCellRenderer
    {
        /// <summary>
        /// One format shared by every numeric type, for both validating and formatting: scientific
        /// notation, significant-digit precision and no digit limit.
        /// </summary>
        public static readonly NumericFormatInfo DefaultNumericFormatInfo =
            new NumericFormatInfo(false, PrecisionMode.SignificantDigits)
            { Scientific = true, LimitDigits = false };

        /// <summary>
        /// Returns null for display elements without a parent record. Otherwise it returns the
        /// record's value for the column behind the renderer's ColIndex, or null if that value is
        /// not an IValue.
        /// </summary>
        protected IValue CurrentTypedValue
        {
            get
            {
                Syncfusion.Windows.Forms.Grid.Grouping.GridTableControl gridTable = this.Grid as Syncfusion.Windows.Forms.Grid.Grouping.GridTableControl;
                var displayElement = gridTable.Table.DisplayElements[RowIndex];
                var injectionRecord = displayElement.ParentRecord;
                if (injectionRecord != null)
                {
                    int colIndex = gridTable.TableDescriptor.ColIndexToField(ColIndex);
                    Syncfusion.Windows.Forms.Grid.Grouping.GridVisibleColumnDescriptor gridVisibeColumnDesc =
                        gridTable.TableDescriptor.VisibleColumns[colIndex];
                    Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor gridColumnDesc = gridTable.TableDescriptor.Columns[gridVisibeColumnDesc.Name];
                    return injectionRecord.GetValue(gridColumnDesc.Name) as IValue;
                }
                return null;
            }
        }

        public TypedGridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            AlwaysRaiseCellClick = true;
        }

        /// <summary>
        /// For a typed value, NotifyChanging must allow the change. The type then formats the text
        /// into the cell value, errors are reset and NotifyChanged is raised. A formatting
        /// exception becomes the cell error and returns false. If NotifyChanging refuses, or there
        /// is no typed value, the base save runs instead.
        /// </summary>
        protected override bool OnSaveChanges()
        {
            var typedValue = CurrentTypedValue;
            if (typedValue != null && typedValue.ChromeleonType != null)
            {
                var type = typedValue.ChromeleonType;
                if (this.CurrentCell.NotifyChanging())
                {
                    try
                    {
                        var format = type is ITypeNumeric ? DefaultNumericFormatInfo : typedValue.DefaultFormatInfo;
                        this.Grid.Model[RowIndex, ColIndex].CellValue =
                            type.Format(this.ControlText, format);
                        this.CurrentCell.ResetError();
                        this.CurrentCell.NotifyChanged();
                    }
                    catch (Exception ex)
                    {
                        this.CurrentCell.ErrorMessage = ex.Message;
                        this.CurrentCell.Exception = ex;
                        return false;
                    }
                    return true;
                }
            }
            return base.OnSaveChanges();
        }

        /// <summary>
        /// Places the caret at the end of the text once the base has begun editing.
        /// </summary>
        protected override void OnBeginEdit()
        {
            base.OnBeginEdit();
            this.TextBox.SelectionStart = this.TextBox.Text.Length;
        }

        protected override bool OnValidate()
        {
            var typedValue = CurrentTypedValue;
            if (typedValue != null && typedValue.ChromeleonType != null)
            {
                var type = typedValue.ChromeleonType;
                // As in OnSaveChanges, a value without a ChromeleonType is not checked here;
                // it falls back to the base validation.
                var format = type is ITypeNumeric ? DefaultNumericFormatInfo : typedValue.DefaultFormatInfo;
                // Uses the same format choice as OnSaveChanges, so text that passes here is read
                // under the same rules when saved.
                var pr = type.Validate(this.ControlText, format);

                if (pr.Success)
                {
                    this.CurrentCell.ResetError();
                    return true;
                }
                else
                {
                    this.CurrentCell.ErrorMessage = pr.Message;
                    this.CurrentCell.Exception = new Exception(pr.Message);
                    return false;
                }
            }

            return base.OnValidate();
        }
    }

    /// <summary>
    /// Validation comes only from the parse result of its DelegatedParseResultCellModel and never
    /// calls the base check; saving is inherited from TypedGridTextBoxCellRenderer.
    /// </summary>
    internal class DelegatedParseResultCellRenderer : TypedGridTextBoxCellRenderer
    {
        public DelegatedParseResultCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override bool OnValidate()
        {
            var cell = this.Model as DelegatedParseResultCellModel;
            var pr = cell.GetParseResult(this.ControlText);
            if (pr.Success)
            {
                this.CurrentCell.Exception = null;
                this.CurrentCell.ErrorMessage = null;
                return true;
            }
            else
            {
                this.CurrentCell.ErrorMessage = pr.Message;
                this.CurrentCell.Exception = new Exception(pr.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// The protected constructor supports deserialization of the model.
    /// </summary>
    [Serializable]
    internal class TypedGridTextBoxCellModel : GridTextBoxCellModel
    {
        #region Constructors
        protected TypedGridTextBoxCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public TypedGridTextBoxCellModel(GridModel grid)
            : base(grid)
        {
        }
        #endregion Constructors

        /// <summary>
        /// Each grid control gets its own TypedGridTextBoxCellRenderer bound to this model.
        /// </summary>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new TypedGridTextBoxCellRenderer(control, this);
        }

        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            Size sz = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);
            return sz;
        }
    }
}
