/*
 * Limits the dropdown of an injection status cell. When the status is idle, interrupted or
 * finished, the list holds the type's choices minus running and interrupted, and minus idle too
 * when the cell model's ValidateType check passes for the row. Any other value, including one that
 * is not numeric, uses the base list handling.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    using Mivotor.Chromeleon;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Common.Utilities;
    using Syncfusion.Windows.Forms.Grid;

    internal class InjectionStatusCellRenderer : TypedCellRenderer
    {
        public InjectionStatusCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void ApplyListBoxStyle(IValue typedValue)
        {
            if (typedValue is INumericValue numericValue &&
                (numericValue.Value == (double)InjectionStatus.Idle ||
                 numericValue.Value == (double)InjectionStatus.Interrupted ||
                 numericValue.Value == (double)InjectionStatus.Finished))
            {
                // Choices are fetched with the value's default format, so their texts match the
                // enum descriptions removed below.
                var choices = numericValue.ChromeleonType.UserInterfaceHelper.GetChoiceList(
                    numericValue.DefaultFormatInfo);

                m_State = CellState.ComboBox;
                Model.ButtonBarSize = m_ButtonBarSize;
                RemoveButton(m_TempButton);
                if (m_TempButton != null)
                {
                    AddButton(m_TempButton);
                }

                // Entries are removed by their description text, so only texts exactly equal to
                // those descriptions disappear.
                choices.Remove(EnumHelper.GetEnumDescription(InjectionStatus.Running));
                choices.Remove(EnumHelper.GetEnumDescription(InjectionStatus.Interrupted));

                InjectionStatusCellModel cellModel = Model as InjectionStatusCellModel;
                if (cellModel.ValidateType(RowIndex))
                {
                    choices.Remove(EnumHelper.GetEnumDescription(InjectionStatus.Idle));
                }

                ListBoxPart.DataSource = choices;
            }
            else
            {
                base.ApplyListBoxStyle(typedValue);
            }
        }
    }
}
