/*
 * Renders a drop-down list of choices for typed IValue cells and turns a picked string back into a
 * value. The list comes from the current value's type helper, with a placeholder entry put first
 * that stands for empty text. Picking an item parses its text into a clone of the current value
 * and stores the clone's formatted string as ControlValue. When the current value is not
 * cloneable, the base renderer handles the pick.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class MethodCellRenderer : TypedCellRenderer
    {
        public MethodCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
        {
        }

        protected override void SynchronizeDisplayText(int index)
        {
            // Parsing goes into the clone, not into the object returned by GetCurrentValue.
            if (GetCurrentValue() is System.ICloneable cloneableValue)
            {
                if (cloneableValue.Clone() is IValue newVal)
                {
                    string newText = ListBoxPart.Items[index] as string;
                    // The placeholder entry, compared without case, is parsed as an empty string.
                    if (string.Equals(newText, Resources.CustomListEmptyField,
                        System.StringComparison.OrdinalIgnoreCase))
                    {
                        newText = string.Empty;
                    }

                    newVal.Parse(newText, DefaultFormat);

                    ControlValue = newVal.ToString(DefaultFormat);
                    // Keeps the list selection on the synchronized item.
                    ListBoxPart.SelectedIndex = index;
                }
            }
            else
            {
                base.SynchronizeDisplayText(index);
            }
        }


        protected override IList<string> CreateListBoxItems()
        {
            List<string> items = new List<string>();

            // No current value gives an empty list.
            IValue value = GetCurrentValue();
            if (value != null)
            {
                IList<string> strings = value.ChromeleonType.UserInterfaceHelper.GetChoiceList(DefaultFormat);
                // An empty choice list gets no placeholder; otherwise the first empty string is
                // removed and the placeholder goes first, e.g. "", "A", "B" becomes placeholder,
                // "A", "B".
                if (strings.Count > 0)
                {
                    if (strings.Contains(string.Empty))
                    {
                        strings.Remove(string.Empty);
                    }

                    strings.Insert(0, Resources.CustomListEmptyField);
                }

                items.AddRange(strings);
            }

            return items;
        }


        protected override void ListBoxMouseUp(object sender, MouseEventArgs e)
        {
            IValue currentValue = GetCurrentValue();
            if (currentValue is System.ICloneable currentCloneableValue && currentCloneableValue != null)
            {
                // With no selected item, nothing is stored and the drop-down stays open.
                if ((ListBoxPart.SelectedItem != null) &&
                    (currentCloneableValue.Clone() is IValue newVal))
                {
                    string newText = ListBoxPart.SelectedItem.ToString();
                    if (string.Equals(newText, Resources.CustomListEmptyField,
                        System.StringComparison.OrdinalIgnoreCase))
                    {
                        newText = string.Empty;
                    }

                    newVal.Parse(newText, DefaultFormat);

                    ControlValue = newVal.ToString(DefaultFormat);
                    // The drop-down closes as done only after the new text is stored.
                    CurrentCell.CloseDropDown(PopupCloseType.Done);
                }
            }
            else
            {
                base.ListBoxMouseUp(sender, e);
            }
        }
    }
}
