/*
 * Shows a drop-down list whose rows are painted in each item's own text color. The control keeps a
 * list of ColoredListBoxItem objects alongside the inner combo box's plain string items, and every
 * method treats position i in one list as position i in the other. AddItem, RemoveItem and
 * ClearItems change both lists together and subscribe or unsubscribe each item's PropertyChanged,
 * which repaints the combo box. The DrawItem handler looks up the item at the drawn index, fills a
 * background chosen from the enabled, selected and focused states, then draws the text in
 * item.Color. Selection changes on the inner combo box are raised again as this control's
 * SelectedIndexChanged, with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Brimerel.GCMS.Controls
{
    public class ColoredComboBox : UserControl
    {
        /// <summary>
        /// Backing delegate for SelectedIndexChanged; listBox_SelectedIndexChanged invokes it.
        /// </summary>
        private EventHandler _selectedIndexChanged;

        private IContainer components = null;
        private ComboBox comboBox;

        /// <summary>
        /// Parallel to comboBox.Items: SelectedItem and comboBox_DrawItem index into this list with
        /// the combo box's index, so both lists must always change together.
        /// </summary>
        private readonly List<ColoredListBoxItem> _items = new List<ColoredListBoxItem>();
        #region public events
        public event EventHandler SelectedIndexChanged
        {
            add
            {
                _selectedIndexChanged += value;
            }
            remove
            {
                _selectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// Row fill for the selected item while the inner combo box has focus.
        /// </summary>
        private Color _highLightColor;

        public Color HighLightColor
        {
            get { return _highLightColor; }
            set { _highLightColor = value; }
        }

        /// <summary>
        /// Row fill for every drawn item while this control is disabled, whether or not it is
        /// selected.
        /// </summary>
        private Color _inActiveColor;

        public Color InActiveColor
        {
            get { return _inActiveColor; }
            set { _inActiveColor = value; }
        }

        #endregion 

        #region constructor
        public ColoredComboBox()
        {
            InitializeComponent();
            // Defaults are assigned after InitializeComponent, so a designer value set later
            // replaces them.
            _highLightColor = Color.FromArgb(235, 237, 249);
            _inActiveColor = SystemColors.Control;
        }
        #endregion

        /// <summary>
        /// Removes only the first item whose Text matches exactly; the Equals match is
        /// case-sensitive. If nothing matches, nothing changes. The loop runs over a ToArray copy,
        /// and it returns right after the removal.
        /// </summary>
        public void RemoveItem(string text)
        {
            foreach (ColoredListBoxItem item in _items.ToArray())
            {
                if (item.Text.Equals(text))
                {
                    // The position is read before removal so that the same index is taken out of
                    // both lists.
                    int index = _items.IndexOf(item);
                    // A new delegate built from the same method still unsubscribes, because
                    // delegate removal compares target and method. After this, the removed item no
                    // longer repaints the control.
                    item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
                    _items.RemoveAt(index);
                    this.comboBox.Items.RemoveAt(index);
                    return;
                }
            }
        }


        /// <summary>
        /// Clear the items in colored listbox
        /// </summary>
        public void ClearItems()
        {
            // Handlers are detached before the list is cleared, so cleared items stop repainting
            // this control.
            foreach (ColoredListBoxItem item in _items)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            }
            this._items.Clear();
            this.comboBox.Items.Clear();
        }

        /// <summary>
        /// Add item for colored listbox control
        /// </summary>
        /// <param name="item">The item to add</param>
        public void AddItem(ColoredListBoxItem item)
        {
            // Duplicate texts are accepted here. The combo box stores the Text string as it is at
            // this moment, but rows are painted from item.Text when drawn, so a later rename shows
            // after the repaint.
            item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
            this._items.Add(item);
            this.comboBox.Items.Add(item.Text);
        }

        /// <summary>
        /// Get the items in colored listbox control.
        /// </summary>
        public IEnumerable<ColoredListBoxItem> Items
        {
            // Returns the internal list itself, so enumeration sees later adds and removes.
            get { return this._items; }
        }

        /// <summary>
        /// Get or set the selected index in colored listbox control.
        /// </summary>
        public int SelectedIndex
        {
            // -1 clears the selection; setting it raises SelectedIndexChanged through the inner
            // combo box.
            get { return this.comboBox.SelectedIndex; }
            set { this.comboBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Get the selected item in colored listbox control.
        /// </summary>
        public ColoredListBoxItem SelectedItem
        {
            get
            {
                ColoredListBoxItem item = null;
                // Maps the combo box index into _items. An index of -1 (no selection) yields null.
                int index = this.comboBox.SelectedIndex;
                if (index >= 0)
                {
                    item = this._items[index];
                }
                return item;
            }
        }

        #region private event handler
        /// <summary>
        /// Draw the item for colored listbox according color setting.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draw the background of the ListBox control for each item.
            e.DrawBackground();
            bool isSelected = ((e.State & DrawItemState.Selected) > 0);
            // Index -1 is drawn when there is no item to show, so only the default background is
            // painted.
            if (e.Index == -1)
            {
                return;
            }
            Rectangle rect = e.Bounds;
            // Rows with a negative top edge are skipped.
            if (rect.Top < 0)
            {
                return;
            }
            ColoredListBoxItem item = this._items[e.Index];
            if (item == null)
            {
                return;
            }

            // Enabled and selected rows are filled with HighLightColor when focused and Gainsboro
            // when not. Enabled rows that are not selected keep the DrawBackground fill. When
            // disabled, every row gets InActiveColor. Fills span from x 0 across the full combo
            // box width.
            if (this.Enabled)
            {
                if (isSelected)
                {
                    if (this.comboBox.Focused)
                    {
                        using (SolidBrush brush = new SolidBrush(this.HighLightColor))
                        {
                            e.Graphics.FillRectangle(brush, 0, e.Bounds.Top, this.comboBox.Width, e.Bounds.Height);
                        }
                    }
                    else
                    {
                        using (SolidBrush brush = new SolidBrush(Color.Gainsboro))
                        {
                            e.Graphics.FillRectangle(brush, 0, e.Bounds.Top, this.comboBox.Width, e.Bounds.Height);
                        }
                    }
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(this.InActiveColor))
                {
                    e.Graphics.FillRectangle(brush, 0, e.Bounds.Top, this.comboBox.Width, e.Bounds.Height);
                }
            }
            
            // item.Color returns the gray text color for a disabled item, so disabled items look
            // dimmed even while the control is enabled.
            using (SolidBrush textBrush = new SolidBrush(item.Color))
            {
                e.Graphics.DrawString(item.Text, e.Font, textBrush, e.Bounds, StringFormat.GenericDefault);
            }
        }

        /// <summary>
        /// Refresh the UI if there is change in colored list box item.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Any property change repaints the whole list so the new text or color shows.
            this.comboBox.Invalidate();
        }

        /// <summary>
        /// Handle the selection changed event of the colored listbox and invoke parent's selection changed event.
        /// </summary>
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Subscribers see this control as the sender and no event data. The repaint afterwards
            // redraws the highlight.
            if (this._selectedIndexChanged != null)
            {
                this._selectedIndexChanged(this, EventArgs.Empty);
            }
            this.comboBox.Invalidate();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Disposes designer components, if any, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OwnerDrawFixed makes DrawItem fire for each row, and DropDownList prevents typed text.
        /// This must run before any member touches comboBox.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColoredComboBox));
            this.comboBox = new ComboBox();
            this.SuspendLayout();
            resources.ApplyResources(this.comboBox, "comboBox");
            this.comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox.FormattingEnabled = true;
            this.comboBox.Name = "comboBox";
            this.comboBox.DrawItem += new DrawItemEventHandler(this.comboBox_DrawItem);
            this.comboBox.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.comboBox);
            this.Name = "ColoredComboBox";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
