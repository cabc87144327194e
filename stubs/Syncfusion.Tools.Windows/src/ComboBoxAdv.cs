// Stand-in for Syncfusion.Windows.Forms.Tools.ComboBoxAdv (Syncfusion.Tools.Windows): the themed combo box
// with an image for each item. Here it is a plain Windows Forms ComboBox; the theme settings are kept but
// draw nothing of their own. With an image list and ShowImagesInComboListBox, the list draws each item's
// image (ItemsImageIndexes) before its text.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class ComboBoxAdv : ComboBox, ISupportInitialize
    {
        /// <summary>The image shown for one item of the list.</summary>
        public class ImageIndexItem
        {
            public ImageIndexItem(ComboBoxAdv owner, object item)
            {
                Owner = owner;
                Item = item;
            }

            public ImageIndexItem(ComboBoxAdv owner, object item, int imageIndex)
                : this(owner, item)
            {
                ImageIndex = imageIndex;
            }

            public ComboBoxAdv Owner { get; }

            public object Item { get; }

            public int ImageIndex { get; set; } = -1;
        }

        private bool m_ShowImagesInComboListBox;

        public VisualStyle Style { get; set; }

        public Office2007Theme Office2007ColorTheme { get; set; }

        public bool AllowNewText { get; set; } = true;

        /// <summary>Completes the typed text from the items of the list.</summary>
        public bool AutoComplete
        {
            get { return AutoCompleteMode != AutoCompleteMode.None; }
            set
            {
                AutoCompleteSource = value ? AutoCompleteSource.ListItems : AutoCompleteSource.None;
                AutoCompleteMode = value ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            }
        }

        public bool UseOffice2007ColorsInActiveMode { get; set; }

        public bool IgnoreThemeBackground { get; set; }

        public Color MetroColor { get; set; }

        public ImageList ImageList { get; set; }

        public bool ShowImageInTextBox { get; set; }

        public bool ShowImagesInComboListBox
        {
            get { return m_ShowImagesInComboListBox; }
            set
            {
                m_ShowImagesInComboListBox = value;
                DrawMode = value ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
            }
        }

        public List<ImageIndexItem> ItemsImageIndexes { get; } = new List<ImageIndexItem>();

        /// <summary>The image of each item by its index (drawn as ItemsImageIndexes are).</summary>
        public ImageIndexCollection ImageIndexes
        {
            get { return new ImageIndexCollection(this); }
        }

        public class ImageIndexCollection
        {
            private readonly ComboBoxAdv m_Owner;

            internal ImageIndexCollection(ComboBoxAdv owner)
            {
                m_Owner = owner;
            }

            public int this[int index]
            {
                get { return index < m_Owner.ItemsImageIndexes.Count ? m_Owner.ItemsImageIndexes[index].ImageIndex : -1; }
                set
                {
                    while (m_Owner.ItemsImageIndexes.Count <= index)
                    {
                        m_Owner.ItemsImageIndexes.Add(new ImageIndexItem(m_Owner, null));
                    }
                    m_Owner.ItemsImageIndexes[index].ImageIndex = value;
                    m_Owner.Invalidate();
                }
            }
        }

        /// <summary>A read-only combo box takes no typed text and cannot be dropped down.</summary>
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; DropDownStyle = value ? ComboBoxStyle.DropDownList : DropDownStyle; }
        }

        private bool m_ReadOnly;

        /// <summary>Sets the text of the combo box (raising TextChanged when it changes; <paramref name="raiseEvents"/> is kept for the callers).</summary>
        protected void SetText(string text, bool raiseEvents)
        {
            base.Text = text;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            UpdateText(true);
        }

        /// <summary>Shows the text of the selected item; false where no item is selected and the text stays.</summary>
        public virtual bool UpdateText(bool fireEvent)
        {
            if (SelectedIndex < 0)
            {
                return false;
            }
            SetText(GetItemText(SelectedItem), fireEvent);
            return true;
        }

        /// <summary>Whether a typed text is taken: any text where new text is allowed, else the text of an item.</summary>
        protected virtual bool IsTextValid(string text)
        {
            return AllowNewText || FindStringExact(text) >= 0;
        }

        /// <summary>A typed text that is not taken keeps the combo box from being left.</summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (DropDownStyle != ComboBoxStyle.DropDownList && !IsTextValid(Text))
            {
                e.Cancel = true;
            }
        }

        private TextPart m_TextPart;

        /// <summary>
        /// The text part of the combo box: its text is the box's own (set without the box's Text, which a derived box
        /// may override to set this part's text too), its loss of focus the box's.
        /// </summary>
        public ComboBox TextBox
        {
            get { return m_TextPart ?? (m_TextPart = new TextPart(this)); }
        }

        private sealed class TextPart : ComboBox
        {
            private readonly ComboBoxAdv m_Owner;

            internal TextPart(ComboBoxAdv owner)
            {
                m_Owner = owner;
                owner.LostFocus += (sender, e) => OnLostFocus(e);
            }

            public override string Text
            {
                get { return m_Owner.GetBaseText(); }
                set { m_Owner.SetText(value, true); }
            }
        }

        private string GetBaseText()
        {
            return base.Text;
        }

        /// <summary>The list part of the combo box (the combo box itself here).</summary>
        public ComboBox ListControl
        {
            get { return this; }
        }

        /// <summary>The list box of the combo box's items (the combo box itself here).</summary>
        public ComboBoxAdv ListBox
        {
            get { return this; }
        }

        /// <summary>The button that drops the list down: the right end of the box.</summary>
        public DropDownButtonPart DropDownButton
        {
            get { return new DropDownButtonPart(this); }
        }

        /// <summary>The drop-down button of a combo box: where it is drawn.</summary>
        public class DropDownButtonPart
        {
            private readonly ComboBoxAdv m_Owner;

            internal DropDownButtonPart(ComboBoxAdv owner)
            {
                m_Owner = owner;
            }

            public Rectangle Bounds
            {
                get
                {
                    int width = SystemInformation.VerticalScrollBarWidth;
                    return new Rectangle(m_Owner.Width - width, 0, width, m_Owner.Height);
                }
            }
        }

        public Color FlatBorderColor { get; set; }

        public Border3DStyle Border3DStyle { get; set; }

        /// <summary>The look of the box: flat draws it as the flat Windows Forms combo box.</summary>
        public new ComboFlatStyle FlatStyle
        {
            get { return base.FlatStyle == System.Windows.Forms.FlatStyle.Flat ? ComboFlatStyle.Flat : base.FlatStyle == System.Windows.Forms.FlatStyle.System ? ComboFlatStyle.System : ComboFlatStyle.Standard; }
            set { base.FlatStyle = value == ComboFlatStyle.Flat ? System.Windows.Forms.FlatStyle.Flat : value == ComboFlatStyle.System ? System.Windows.Forms.FlatStyle.System : System.Windows.Forms.FlatStyle.Standard; }
        }

        protected override void OnDropDown(System.EventArgs e)
        {
            if (m_ReadOnly)
            {
                DroppedDown = false;
                return;
            }
            base.OnDropDown(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                var left = e.Bounds.Left;
                var imageIndex = e.Index < ItemsImageIndexes.Count ? ItemsImageIndexes[e.Index].ImageIndex : -1;
                if (ImageList != null && imageIndex >= 0 && imageIndex < ImageList.Images.Count)
                {
                    ImageList.Draw(e.Graphics, left, e.Bounds.Top, imageIndex);
                    left += ImageList.ImageSize.Width + 2;
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font,
                    new Rectangle(left, e.Bounds.Top, e.Bounds.Right - left, e.Bounds.Height), e.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public enum ComboFlatStyle
    {
        Standard,
        Flat,
        System,
    }
}
