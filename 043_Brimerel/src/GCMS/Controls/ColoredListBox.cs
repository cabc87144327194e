/*
 * Shows a scrolling list whose rows are painted in each item's own text color. It keeps a list of
 * ColoredListBoxItem objects in step with the inner ListBox's string items, index for index.
 * Unlike the combo box version, AddItem ignores an item whose Text already exists, and there is no
 * separate color for a disabled control. Item property changes and selection changes both
 * invalidate the list, and selection changes are raised again as this control's
 * SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Brimerel.GCMS.Controls
{
    public class ColoredListBox : UserControl
    {
        /// <summary>
        /// Backing delegate for SelectedIndexChanged, invoked by listBox_SelectedIndexChanged.
        /// </summary>
        private EventHandler _selectedIndexChanged;

        private IContainer components = null;
        private ListBox listBox;

        /// <summary>
        /// Parallel to listBox.Items: SelectedItem and listBox_DrawItem read this list at the
        /// ListBox's index, so both lists are always changed together.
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
        /// Fill for the selected row, whether or not the list has focus.
        /// </summary>
        private Color _highLightColor;

        public Color HighLightColor
        {
            get { return _highLightColor; }
            set { _highLightColor = value; }
        }

        #endregion 

        #region constructor
        public ColoredListBox()
        {
            InitializeComponent();
            _highLightColor = Color.FromArgb(235, 237, 249);
        }
        #endregion

        /// <summary>
        /// Removes the first item whose Text equals the argument (case-sensitive) from both lists
        /// at the same index; does nothing when none matches.
        /// </summary>
        public void RemoveItem(string text)
        {
            foreach (ColoredListBoxItem item in _items.ToArray())
            {
                if (item.Text.Equals(text))
                {
                    int index = _items.IndexOf(item);
                    // Detaching the handler stops the removed item from repainting this list.
                    item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
                    _items.RemoveAt(index);
                    this.listBox.Items.RemoveAt(index);
                    return;
                }
            }
        }

        #region public api
        /// <summary>
        /// Clear the items in colored listbox
        /// </summary>
        public void ClearItems()
        {
            // Handlers are detached before clearing so that old items no longer trigger repaints.
            foreach (ColoredListBoxItem item in _items)
            {
                item.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
            }
            this._items.Clear();
            this.listBox.Items.Clear();
        }

        /// <summary>
        /// Add item for colored listbox control
        /// </summary>
        /// <param name="item">The item to add</param>
        public void AddItem(ColoredListBoxItem item)
        {
            // Text must be unique: if any existing item has equal Text, the new item is silently
            // dropped. For example, adding "A" twice leaves one row.
            IEnumerable<ColoredListBoxItem> found = _items.Where(i => i.Text.Equals(item.Text));
            if (found.Count() != 0)
            {
                return;
            }
            item.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
            this._items.Add(item);
            // The stored string is only what the ListBox holds; painting uses item.Text from
            // _items.
            this.listBox.Items.Add(item.Text);
        }

        /// <summary>
        /// Get the items in colored listbox control.
        /// </summary>
        public IEnumerable<ColoredListBoxItem> Items
        {
            // Returns the live internal list rather than a copy.
            get { return this._items; }
        }

        /// <summary>
        /// Get or set the selected index in colored listbox control.
        /// </summary>
        public int SelectedIndex
        {
            // -1 clears the selection; a change raises SelectedIndexChanged through the inner
            // ListBox.
            get { return this.listBox.SelectedIndex; }
            set { this.listBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Get the selected item in colored listbox control.
        /// </summary>
        public ColoredListBoxItem SelectedItem
        {
            get
            {
                ColoredListBoxItem item = null;
                // -1 means nothing is selected and gives null; any other index is read from
                // _items.
                int index = this.listBox.SelectedIndex;
                if (index >= 0)
                {
                    item = this._items[index];
                }
                return item;
            }
        }

        #endregion

        #region private event handler
        /// <summary>
        /// Draw the item for colored listbox according color setting.
        /// </summary>
        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draw the background of the ListBox control for each item.
            e.DrawBackground();
            bool isSelected = ((e.State & DrawItemState.Selected) > 0);
            // -1 arrives when there is no item to draw; only the default background is painted.
            if (e.Index == -1)
            {
                return;
            }
            Rectangle rect = e.Bounds;
            // Rows with a negative top edge are not painted.
            if (rect.Top < 0)
            {
                return;
            }
            ColoredListBoxItem item = this._items[e.Index];
            if (item == null)
            {
                return;
            }

            // Selected rows are refilled across the whole list width so that HighLightColor
            // replaces the system highlight. Other rows keep the default background.
            if (isSelected)
            {
                using (SolidBrush brush = new SolidBrush(this.HighLightColor))
                {
                    e.Graphics.FillRectangle(brush, 0, e.Bounds.Top, this.listBox.Width, e.Bounds.Height);
                }
            }

            // The text is drawn in item.Color, which turns gray for a disabled item.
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
            // Repaints after any item property change so that new text or color appears.
            this.listBox.Invalidate();
        }

        /// <summary>
        /// Handle the selection changed event of the colored listbox and invoke parent's selection changed event.
        /// </summary>
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raised with this control as sender, then the list repaints the changed selection.
            if (this._selectedIndexChanged != null)
            {
                this._selectedIndexChanged(this, EventArgs.Empty);
            }
            this.listBox.Invalidate();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Disposes designer components, if any, then the base control.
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
        /// OwnerDrawFixed routes painting through listBox_DrawItem, and double buffering is turned
        /// on for this control.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColoredListBox));
            this.listBox = new ListBox();
            this.SuspendLayout();
            resources.ApplyResources(this.listBox, "listBox");
            this.listBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox.FormattingEnabled = true;
            this.listBox.Name = "listBox";
            this.listBox.DrawItem += new DrawItemEventHandler(this.listBox_DrawItem);
            this.listBox.SelectedIndexChanged += new EventHandler(this.listBox_SelectedIndexChanged);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listBox);
            this.DoubleBuffered = true;
            this.Name = "ColoredListBox";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
