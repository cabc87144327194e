/*
 * Keeps a check state for each item in a list that runs parallel to the combo box items, and
 * paints every row itself. In the drop-down, each row gets a check glyph before its text. The edit
 * area shows the texts of the checked items, joined by commas. A committed choice flips that
 * item's check and then raises ItemCheckChanged. States are matched to items by position only, so
 * ClearItems is the way to empty both lists together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A drop-down list whose items have check boxes: choosing an item in the list turns its check
    /// on or off, and the box shows the checked items.
    /// </summary>
    public class CheckedComboBox : ComboBox
    {
        /// <summary>
        /// Holds check states by item index. It may be shorter than Items, and any index past its
        /// end reads as unchecked.
        /// </summary>
        private readonly List<CheckState> m_States = new List<CheckState>();

        public CheckedComboBox()
        {
            // With no typing allowed, the edit area is painted by OnDrawItem rather than showing a
            // typed text.
            DropDownStyle = ComboBoxStyle.DropDownList;
            // OwnerDrawFixed makes OnDrawItem paint both the drop-down rows and the edit area.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>Raised when the user checks or unchecks an item.</summary>
        public event EventHandler ItemCheckChanged;

        /// <summary>The checked items, in their order.</summary>
        public IEnumerable<object> CheckedItems
        {
            get
            {
                // Copies into a list, so callers get a snapshot that later check changes do not
                // alter.
                return Enumerable.Range(0, Items.Count)
                    .Where(i => GetItemCheckState(i) == CheckState.Checked)
                    .Select(i => Items[i])
                    .ToList();
            }
        }

        /// <summary>Removes all items and their checks.</summary>
        public void ClearItems()
        {
            Items.Clear();
            // Clearing only Items would leave stale states that the next items would take over by
            // position.
            m_States.Clear();
            Invalidate();
        }

        public void SetItemChecked(int index, bool value)
        {
            SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);
        }

        public void SetItemCheckState(int index, CheckState value)
        {
            if (index < 0 || index >= Items.Count)
                throw new ArgumentOutOfRangeException("index");
            // Pads with Unchecked entries up to the item count so the index can be written. For
            // example, with 5 items and 2 states, three entries are added before index 4 is set.
            while (m_States.Count < Items.Count)
                m_States.Add(CheckState.Unchecked);
            m_States[index] = value;
            Invalidate();
        }

        public CheckState GetItemCheckState(int index)
        {
            if (index < 0 || index >= Items.Count)
                throw new ArgumentOutOfRangeException("index");
            // Indexes beyond the padded part count as unchecked without growing the list.
            return index < m_States.Count ? m_States[index] : CheckState.Unchecked;
        }

        /// <summary>The texts of the checked items, as the box shows them.</summary>
        private string CheckedText
        {
            get
            {
                // Uses GetItemText so the box shows the same text as the rows. Checked items A and
                // C give "A, C"; with nothing checked the text is empty.
                return string.Join(", ", Enumerable.Range(0, Items.Count)
                    .Where(i => GetItemCheckState(i) == CheckState.Checked)
                    .Select(i => GetItemText(Items[i])));
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            int index = SelectedIndex;
            if (index >= 0)
            {
                // Checked becomes Unchecked, while both Unchecked and Indeterminate become
                // Checked. The event is raised after the new state is stored.
                SetItemChecked(index, GetItemCheckState(index) != CheckState.Checked);
                OnItemCheckChanged(index, EventArgs.Empty);
            }
            base.OnSelectionChangeCommitted(e);
        }

        /// <summary>Raises <see cref="ItemCheckChanged"/> after the user changed the check of the item at <paramref name="index"/>.</summary>
        protected virtual void OnItemCheckChanged(int index, EventArgs e)
        {
            if (ItemCheckChanged != null)
                ItemCheckChanged(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // The edit area arrives with the ComboBoxEdit flag, and index -1 also draws the joined
            // checked texts.
            bool inList = (e.State & DrawItemState.ComboBoxEdit) == 0 && e.Index >= 0;
            Rectangle bounds = e.Bounds;
            string text;
            if (inList)
            {
                CheckBoxState glyph = GetItemCheckState(e.Index) == CheckState.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
                Size size = CheckBoxRenderer.GetGlyphSize(e.Graphics, glyph);
                CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(bounds.Left + 1, bounds.Top + (bounds.Height - size.Height) / 2), glyph);
                // Text starts 4 pixels right of the glyph, and the width is clamped at 0 for very
                // narrow rows.
                bounds = new Rectangle(bounds.Left + size.Width + 4, bounds.Top, Math.Max(0, bounds.Width - size.Width - 4), bounds.Height);
                text = GetItemText(Items[e.Index]);
            }
            else
            {
                text = CheckedText;
            }
            TextRenderer.DrawText(e.Graphics, text, Font, bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
