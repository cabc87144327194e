// Stand-in for the cell types of the Syncfusion grid (Syncfusion.Grid.Windows): a cell model (one per cell
// type of a grid model) measures cells and creates the renderer that draws and edits them in a view.
// Built in here: text box (edited in a Windows Forms TextBox over the cell), static (never edited),
// header, check box and push button cells; a renderer may add buttons to its cells (GridCellButton).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public static class GridUtil
    {
        public static Rectangle CenterInRect(Rectangle rect, Size size)
        {
            return new Rectangle(rect.Left + (rect.Width - size.Width) / 2, rect.Top + (rect.Height - size.Height) / 2, size.Width, size.Height);
        }

        public static StringAlignment ConvertToStringAlignment(GridHorizontalAlignment alignment)
        {
            return alignment == GridHorizontalAlignment.Center ? StringAlignment.Center
                : alignment == GridHorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
        }

        public static StringAlignment ConvertToStringAlignment(GridVerticalAlignment alignment)
        {
            return alignment == GridVerticalAlignment.Middle ? StringAlignment.Center
                : alignment == GridVerticalAlignment.Bottom ? StringAlignment.Far : StringAlignment.Near;
        }
    }

    [Serializable]
    public abstract class GridCellModelBase : ISerializable, IDisposable
    {
        protected GridCellModelBase(GridModel grid)
        {
            Grid = grid;
            AllowFloating = true;
        }

        protected GridCellModelBase(SerializationInfo info, StreamingContext context)
        {
        }

        public GridModel Grid { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Frees what a model holds (nothing here; derived models free their own).</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>The size of each button a renderer adds to its cells.</summary>
        public Size ButtonBarSize { get; set; } = new Size(18, 18);

        public bool AllowFloating { get; set; }

        /// <summary>Whether cells of the model may merge with neighbours of equal value (kept as set: the stand-in merges no cells).</summary>
        public bool AllowMerging { get; set; } = true;

        /// <summary>The value of a cell of this model was changed by an edit (raised once the edit is saved).</summary>
        public event GridCellEventHandler ActiveTextChanged;

        protected internal virtual void OnActiveTextChanged(GridCellEventArgs e)
        {
            GridCellEventHandler handler = ActiveTextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public abstract GridCellRendererBase CreateRenderer(GridControlBase control);

        /// <summary>The text a cell of this kind shows for <paramref name="value"/>: the value formatted as the style says.</summary>
        public virtual string GetFormattedText(GridStyleInfo style, object value, int textInfo)
        {
            var formatted = new GridStyleInfo(style);
            formatted.ResetValue("Text");
            formatted.CellValue = value;
            var e = new GridCellTextEventArgs(style, value, formatted.Text);
            return Grid != null && Grid.RaiseQueryCellFormattedText(e) ? e.Text : formatted.Text;
        }

        /// <summary>Stores <paramref name="text"/> as the value of a cell of this kind; false where it is not taken.</summary>
        public virtual bool ApplyFormattedText(GridStyleInfo style, string text, int textInfo)
        {
            style.CellValue = text;
            return true;
        }

        /// <summary>The size the cell needs: its content (OnQueryPrefferedClientSize) and margins.</summary>
        public virtual Size CalculatePreferredCellSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            Size client = OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, queryBounds);
            return GridMargins.AddMargins(client, Grid.StyleInfoBordersToMargins(style));
        }

        protected virtual Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            string text = string.IsNullOrEmpty(style.Text) ? " " : style.Text;
            using (Font font = style.GdipFont)
            {
                Size size = g.MeasureString(text, font).ToSize();
                return new Size(size.Width + 4, size.Height + 2);
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    /// <summary>A button drawn in a cell (at the bounds its renderer lays out) that tells its renderer when clicked.</summary>
    public class GridCellButton
    {
        public GridCellButton(GridCellRendererBase control)
        {
            Renderer = control;
        }

        public GridCellRendererBase Renderer { get; private set; }

        public GridControlBase Grid
        {
            get { return Renderer.Grid; }
        }

        public Rectangle Bounds { get; set; }

        public string Text { get; set; }

        public bool FireClickOnMouseUp { get; set; }

        internal int Index { get; set; }

        public virtual void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            if (Bounds.Width <= 0 || Bounds.Height <= 0)
            {
                return;
            }
            ControlPaint.DrawButton(g, Bounds, bActive ? ButtonState.Pushed : ButtonState.Normal);
            if (!string.IsNullOrEmpty(Text))
            {
                TextRenderer.DrawText(g, Text, Control.DefaultFont, Bounds, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>Whether the mouse is over this button of the cell.</summary>
        public bool IsHovering(int rowIndex, int colIndex)
        {
            return Grid.IsMouseOverCell(rowIndex, colIndex) && Bounds.Contains(Grid.PointToClient(Control.MousePosition));
        }

        /// <summary>Whether the left mouse button is held down on this button of the cell.</summary>
        public bool IsMouseDown(int rowIndex, int colIndex)
        {
            return (Control.MouseButtons & MouseButtons.Left) != 0 && Grid.IsMouseDownInCell(rowIndex, colIndex) && IsHovering(rowIndex, colIndex);
        }

        /// <summary>Draws the button's face in the state given.</summary>
        public void DrawButton(Graphics g, Rectangle bounds, ButtonState state, GridStyleInfo style)
        {
            if (bounds.Width > 0 && bounds.Height > 0)
            {
                ControlPaint.DrawButton(g, bounds, state);
            }
        }

        internal void PerformClick(int rowIndex, int colIndex)
        {
            OnClicked(new GridCellEventArgs(rowIndex, colIndex));
        }

        protected virtual void OnClicked(GridCellEventArgs e)
        {
            Renderer.RaiseButtonClicked(e.RowIndex, e.ColIndex, Index);
        }
    }

    /// <summary>Draws the cells of one cell type in a view and edits its current cell.</summary>
    public abstract class GridCellRendererBase : IDisposable
    {
        private readonly List<GridCellButton> m_Buttons = new List<GridCellButton>();
        private string m_ControlText;
        private object m_ControlValue;

        protected GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel)
        {
            Grid = grid;
            Model = cellModel;
        }

        public GridControlBase Grid { get; private set; }

        public GridCellModelBase Model { get; private set; }

        public bool SupportsFocusControl { get; set; }

        /// <summary>Whether the cell can be edited (a renderer that only shows its cells turns it off).</summary>
        public bool SupportsEditing { get; set; } = true;

        /// <summary>Whether the renderer has been disposed.</summary>
        public bool IsDisposed { get; private set; }

        public bool AlwaysRaiseCellClick { get; set; }

        public GridCurrentCell CurrentCell
        {
            get { return Grid.CurrentCell; }
        }

        public int RowIndex
        {
            get { return CurrentCell.RowIndex; }
        }

        public int ColIndex
        {
            get { return CurrentCell.ColIndex; }
        }

        /// <summary>The style of the current cell.</summary>
        public GridStyleInfo StyleInfo
        {
            get { return Grid.Model[RowIndex, ColIndex]; }
        }

        /// <summary>The style of the cell the renderer shows now (the current cell's).</summary>
        public GridStyleInfo CurrentStyle
        {
            get { return StyleInfo; }
        }

        public bool IsEditing
        {
            get { return CurrentCell.IsEditing && CurrentCell.Renderer == this; }
        }

        /// <summary>The text being edited in the current cell.</summary>
        public virtual string ControlText
        {
            get { return m_ControlText ?? string.Empty; }
            set { m_ControlText = value; }
        }

        public virtual object ControlValue
        {
            get { return m_ControlValue; }
            set { m_ControlValue = value; }
        }

        /// <summary>The current cell's value: the edited one while editing, else the stored one.</summary>
        public virtual object GetCellValue()
        {
            if (IsEditing)
            {
                return ControlValue ?? ControlText;
            }
            return StyleInfo.CellValue;
        }

        protected IList<GridCellButton> Buttons
        {
            get { return m_Buttons; }
        }

        public void AddButton(GridCellButton button)
        {
            button.Index = m_Buttons.Count;
            m_Buttons.Add(button);
        }

        /// <summary>The button at the index, null where the cells have no such button.</summary>
        public GridCellButton GetButton(int index)
        {
            return index >= 0 && index < m_Buttons.Count ? m_Buttons[index] : null;
        }

        public void RemoveButton(GridCellButton button)
        {
            if (button != null && m_Buttons.Remove(button))
            {
                for (int index = 0; index < m_Buttons.Count; index++)
                {
                    m_Buttons[index].Index = index;
                }
            }
        }

        public virtual bool IsReadOnly()
        {
            return Grid.Model.ReadOnly || Grid.Model.GetCellInfo(RowIndex, ColIndex).ReadOnly;
        }

        /// <summary>Draws the cell: its background, its content and its buttons.</summary>
        public void Draw(Graphics g, Rectangle cellRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            Rectangle[] buttons;
            Rectangle client = Layout(rowIndex, colIndex, style, cellRectangle, out buttons);
            OnDraw(g, client, rowIndex, colIndex, style);
            for (int index = 0; index < m_Buttons.Count && index < buttons.Length; index++)
            {
                m_Buttons[index].Bounds = buttons[index];
                OnDrawCellButton(m_Buttons[index], g, rowIndex, colIndex, CurrentCell.RowIndex == rowIndex && CurrentCell.ColIndex == colIndex, style);
            }
        }

        /// <summary>Draws one of the cell's buttons.</summary>
        protected virtual void OnDrawCellButton(GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            button.Draw(g, rowIndex, colIndex, bActive, style);
        }

        internal Rectangle Layout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle cellRectangle, out Rectangle[] buttons)
        {
            Rectangle inner = GridMargins.RemoveMargins(cellRectangle, Grid.Model.StyleInfoBordersToMargins(style));
            buttons = new Rectangle[m_Buttons.Count];
            for (int index = 0; index < buttons.Length; index++)
            {
                buttons[index] = m_Buttons[index].Bounds;
            }
            return OnLayout(rowIndex, colIndex, style, inner, buttons);
        }

        /// <summary>Places the buttons at the right of the cell and gives the rest to the content.</summary>
        protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
        {
            if (!OnQueryShowButtons(rowIndex, colIndex, style))
            {
                for (int index = 0; index < buttonsBounds.Length; index++)
                {
                    buttonsBounds[index] = Rectangle.Empty;
                }
                return innerBounds;
            }
            int right = innerBounds.Right;
            for (int index = buttonsBounds.Length - 1; index >= 0; index--)
            {
                int width = Math.Min(Model.ButtonBarSize.Width, innerBounds.Height);
                buttonsBounds[index] = new Rectangle(right - width, innerBounds.Top, width, innerBounds.Height);
                right -= width;
            }
            return Rectangle.FromLTRB(innerBounds.Left, innerBounds.Top, right, innerBounds.Bottom);
        }

        /// <summary>Whether the buttons show: where the cell has some, as its style's ShowButtons says.</summary>
        protected virtual bool OnQueryShowButtons(int rowIndex, int colIndex, GridStyleInfo style)
        {
            if (m_Buttons.Count == 0)
            {
                return false;
            }
            bool current = CurrentCell.RowIndex == rowIndex && CurrentCell.ColIndex == colIndex;
            switch (style.ShowButtons)
            {
                case GridShowButtons.Hide:
                    return false;
                case GridShowButtons.ShowCurrentRow:
                    return CurrentCell.RowIndex == rowIndex;
                case GridShowButtons.ShowCurrentCell:
                    return current;
                case GridShowButtons.ShowCurrentCellEditing:
                    return current && CurrentCell.IsEditing;
                default:
                    return true;
            }
        }

        /// <summary>Draws the content: the cell's text (DrawCellDisplayText may replace or draw it).</summary>
        protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            Grid.DrawText(g, style.Text, clientRectangle, style, rowIndex, colIndex);
        }

        /// <summary>The renderer's pop-up (a list, a drop-down) is about to show.</summary>
        protected virtual void OnShowDropDown()
        {
        }

        protected virtual bool OnStartEditing()
        {
            return !IsReadOnly();
        }

        /// <summary>Stores the edited value in the cell.</summary>
        protected virtual bool OnSaveChanges()
        {
            if (ControlValue != null)
            {
                Grid.Model[RowIndex, ColIndex].CellValue = ControlValue;
                return true;
            }
            return Model.ApplyFormattedText(Grid.Model[RowIndex, ColIndex], ControlText, -1);
        }

        protected virtual void OnButtonClicked(int rowIndex, int colIndex, int button)
        {
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        protected virtual void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
        {
        }

        protected virtual bool NotifyCurrentCellChanging()
        {
            return true;
        }

        /// <summary>Marks the current cell as changed and tells the grid (its CurrentCellChanged).</summary>
        protected virtual void NotifyCurrentCellChanged()
        {
            CurrentCell.IsModified = true;
            Grid.RaiseCurrentCellChanged();
        }

        /// <summary>The part of a cell left for its content (without its buttons).</summary>
        public Rectangle GetCellClientRectangle(int rowIndex, int colIndex, GridStyleInfo style, bool margins)
        {
            Rectangle[] buttons;
            return Layout(rowIndex, colIndex, style, Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex)), out buttons);
        }

        /// <summary>Shows the editor of the current cell.</summary>
        protected virtual void OnShowEditor(Rectangle clientRectangle)
        {
        }

        protected virtual void OnHideEditor()
        {
        }

        /// <summary>The cell becomes the current cell (its renderer reads its value).</summary>
        protected internal virtual void OnInitialize(int rowIndex, int colIndex)
        {
        }

        /// <summary>The cell stops being the current cell (after its edit ended).</summary>
        protected internal virtual void OnDeactived(int rowIndex, int colIndex)
        {
        }

        protected internal virtual void OnKeyPress(KeyPressEventArgs e)
        {
        }

        protected internal virtual void OnMouseDown(int rowIndex, int colIndex, MouseEventArgs e)
        {
        }

        protected internal virtual void OnMouseUp(int rowIndex, int colIndex, MouseEventArgs e)
        {
        }

        /// <summary>A mouse operation in the cell ends without its mouse up (the mouse left the grid).</summary>
        protected internal virtual void OnCancelMode(int rowIndex, int colIndex)
        {
        }

        /// <summary>The cursor over the cell.</summary>
        protected internal virtual Cursor OnGetCursor(int rowIndex, int colIndex)
        {
            return Cursors.Default;
        }

        protected internal virtual void OnMouseHoverEnter(int rowIndex, int colIndex)
        {
        }

        protected internal virtual void OnMouseHoverLeave(int rowIndex, int colIndex, EventArgs e)
        {
        }

        /// <summary>Whether the mouse controller given may handle a click in the cell (0: no, else yes).</summary>
        protected internal virtual int OnHitTest(int rowIndex, int colIndex, MouseEventArgs e, IMouseController controller)
        {
            return 0;
        }

        /// <summary>The bounds inside the style's margins and borders.</summary>
        protected Rectangle RemoveMargins(Rectangle bounds, GridStyleInfo style)
        {
            return GridMargins.RemoveMargins(bounds, Grid.Model.StyleInfoBordersToMargins(style));
        }

        internal bool StartEditing()
        {
            if (!SupportsEditing || !OnStartEditing())
            {
                return false;
            }
            ControlValue = null;
            ControlText = StyleInfo.Text;
            OnInitialize(RowIndex, ColIndex);
            Rectangle[] buttons;
            Rectangle client = Layout(RowIndex, ColIndex, Grid.Model.GetCellInfo(RowIndex, ColIndex), Grid.RangeInfoToRectangle(GridRangeInfo.Cell(RowIndex, ColIndex)), out buttons);
            OnShowEditor(client);
            OnBeginEdit();
            return true;
        }

        internal bool SaveChanges()
        {
            return OnValidate() && OnSaveChanges();
        }

        internal void HideEditor()
        {
            OnHideEditor();
            OnEndEdit();
        }

        internal void RaiseKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        internal void RaiseActivated()
        {
            OnActivated();
        }

        /// <summary>The cell's editor has just shown.</summary>
        protected virtual void OnBeginEdit()
        {
        }

        /// <summary>The cell's editor has just hidden.</summary>
        protected virtual void OnEndEdit()
        {
        }

        /// <summary>The cell has just become the current cell.</summary>
        protected virtual void OnActivated()
        {
        }

        /// <summary>Whether the edited text may be saved (before <see cref="OnSaveChanges"/>).</summary>
        protected virtual bool OnValidate()
        {
            return true;
        }

        protected virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>The mouse wheel turned over the current cell; true when the renderer used it.</summary>
        public virtual bool ProcessMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        /// <summary>Sets the look of the cell before it is drawn.</summary>
        public virtual void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
        {
        }

        internal bool AllowCurrentCellChange()
        {
            return NotifyCurrentCellChanging();
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        internal void RaiseButtonClicked(int rowIndex, int colIndex, int button)
        {
            OnButtonClicked(rowIndex, colIndex, button);
            Grid.RaiseCellButtonClicked(new GridCellButtonClickedEventArgs(rowIndex, colIndex, button));
        }

        /// <summary>A mouse click on the cell: a button under the mouse is clicked; true when a button took it.</summary>
        internal bool HandleClick(int rowIndex, int colIndex, Point point, MouseEventArgs e)
        {
            Rectangle[] buttons;
            Layout(rowIndex, colIndex, Grid.Model.GetCellInfo(rowIndex, colIndex), Grid.RangeInfoToRectangle(GridRangeInfo.Cell(rowIndex, colIndex)), out buttons);
            for (int index = 0; index < buttons.Length && index < m_Buttons.Count; index++)
            {
                if (buttons[index].Contains(point))
                {
                    m_Buttons[index].PerformClick(rowIndex, colIndex);
                    return true;
                }
            }
            OnClick(rowIndex, colIndex, e);
            return false;
        }

        public virtual void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposing = true;
            Dispose(true);
            IsDisposing = false;
            IsDisposed = true;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public bool IsDisposing { get; private set; }

    }

    /// <summary>Text box cells: the text is edited in a TextBox laid over the cell.</summary>
    [Serializable]
    public class GridTextBoxCellModel : GridCellModelBase
    {
        public GridTextBoxCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridTextBoxCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridTextBoxCellRenderer(control, this);
        }
    }

    public class GridTextBoxCellRenderer : GridCellRendererBase
    {
        private TextBox m_TextBox;

        public GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        public TextBox TextBox
        {
            get { return m_TextBox; }
        }

        public override string ControlText
        {
            get { return m_TextBox != null && m_TextBox.Visible ? m_TextBox.Text : base.ControlText; }
            set
            {
                base.ControlText = value;
                if (m_TextBox != null && m_TextBox.Visible)
                {
                    m_TextBox.Text = value;
                }
            }
        }

        protected override void OnShowEditor(Rectangle clientRectangle)
        {
            if (m_TextBox == null)
            {
                m_TextBox = new TextBox { BorderStyle = BorderStyle.None, Visible = false };
                m_TextBox.KeyDown += OnTextBoxKeyDown;
                m_TextBox.TextChanged += (sender, e) => CurrentCell.IsModified = true;
                Grid.Controls.Add(m_TextBox);
            }
            m_TextBox.Bounds = clientRectangle;
            m_TextBox.MaxLength = StyleInfo.MaxLength > 0 ? StyleInfo.MaxLength : 32767;
            m_TextBox.Text = base.ControlText;
            m_TextBox.Visible = true;
            CurrentCell.IsModified = false;
            m_TextBox.Focus();
            m_TextBox.SelectAll();
        }

        protected override void OnHideEditor()
        {
            if (m_TextBox != null && m_TextBox.Visible)
            {
                base.ControlText = m_TextBox.Text;
                m_TextBox.Visible = false;
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (Grid.RaiseCurrentCellControlKeyMessage(e.KeyData))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                CurrentCell.EndEdit();
                Grid.Focus();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                CurrentCell.CancelEdit();
                Grid.Focus();
            }
            else
            {
                OnKeyDown(e);
            }
        }
    }

    /// <summary>Cells that show their text and are never edited.</summary>
    [Serializable]
    public class GridStaticCellModel : GridCellModelBase
    {
        public GridStaticCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridStaticCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridStaticCellRenderer(control, this);
        }
    }

    public class GridStaticCellRenderer : GridCellRendererBase
    {
        public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>Draws a text in the bounds as the style aligns it, in the font and color given.</summary>
        /// <summary>Draws the text as DrawText(g, text, font, bounds, style, textColor, rightToLeft) does; the grid's printing flag changes nothing here.</summary>
        public static void DrawText(Graphics g, string text, Font font, Rectangle bounds, GridStyleInfo style, Color textColor, bool printing, bool rightToLeft)
        {
            DrawText(g, text, font, bounds, style, textColor, rightToLeft);
        }

        public static void DrawText(Graphics g, string text, Font font, Rectangle bounds, GridStyleInfo style, Color textColor, bool rightToLeft)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                                    | (style.WrapText ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            flags |= style.HorizontalAlignment == GridHorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
                : style.HorizontalAlignment == GridHorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            flags |= style.VerticalAlignment == GridVerticalAlignment.Top ? TextFormatFlags.Top
                : style.VerticalAlignment == GridVerticalAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            if (rightToLeft)
            {
                flags |= TextFormatFlags.RightToLeft;
            }
            TextRenderer.DrawText(g, text, font ?? Control.DefaultFont, bounds, textColor.IsEmpty ? SystemColors.ControlText : textColor, flags);
        }

        /// <summary>Draws an image of the list at the left of the bounds (the right when right to left), centered vertically.</summary>
        public static void DrawImage(Graphics g, ImageList imageList, int imageIndex, Rectangle bounds, bool rightToLeft)
        {
            if (imageList == null || imageIndex < 0 || imageIndex >= imageList.Images.Count)
            {
                return;
            }
            Size size = imageList.ImageSize;
            int x = rightToLeft ? bounds.Right - size.Width : bounds.Left;
            int y = bounds.Top + (bounds.Height - size.Height) / 2;
            g.DrawImage(imageList.Images[imageIndex], new Rectangle(x, y, size.Width, size.Height));
        }

        protected override bool OnStartEditing()
        {
            return false;
        }
    }

    /// <summary>Row and column header cells, drawn as raised buttons.</summary>
    [Serializable]
    public class GridHeaderCellModel : GridStaticCellModel
    {
        public GridHeaderCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridHeaderCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridHeaderCellRenderer(control, this);
        }
    }

    public class GridHeaderCellRenderer : GridStaticCellRenderer
    {
        public GridHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            if (style.BackgroundImage != null)
            {
                Image image = style.BackgroundImage;
                switch (style.BackgroundImageMode)
                {
                    case GridBackgroundImageMode.StretchImage:
                        g.DrawImage(image, clientRectangle);
                        break;
                    case GridBackgroundImageMode.CenterImage:
                        g.DrawImage(image, clientRectangle.Left + (clientRectangle.Width - image.Width) / 2,
                            clientRectangle.Top + (clientRectangle.Height - image.Height) / 2);
                        break;
                    default:
                        g.DrawImage(image, clientRectangle.Left - (style.BorderMargins != null ? style.BorderMargins.Left : 0) + 2,
                            clientRectangle.Top + (clientRectangle.Height - image.Height) / 2);
                        break;
                }
            }
            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
        }
    }

    /// <summary>Check box cells: a Boolean value, switched by a click unless the cell is read-only.</summary>
    [Serializable]
    public class GridCheckBoxCellModel : GridCellModelBase
    {
        public GridCheckBoxCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridCheckBoxCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridCheckBoxCellRenderer(control, this);
        }
    }

    public class GridCheckBoxCellRenderer : GridCellRendererBase
    {
        public GridCheckBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            bool isChecked = IsChecked(style.CellValue);
            Rectangle box = GridUtil.CenterInRect(clientRectangle, new Size(13, 13));
            ControlPaint.DrawCheckBox(g, box, (isChecked ? ButtonState.Checked : ButtonState.Normal) | (style.Enabled ? 0 : ButtonState.Inactive));
        }

        protected override bool OnStartEditing()
        {
            return false;
        }

        protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
        {
            GridStyleInfo style = Grid.Model.GetCellInfo(rowIndex, colIndex);
            if (!Grid.Model.ReadOnly && !style.ReadOnly && style.Enabled)
            {
                Grid.Model[rowIndex, colIndex].CellValue = !IsChecked(style.CellValue);
                Grid.RaiseCheckBoxClick(new GridCellClickEventArgs(rowIndex, colIndex, e));
            }
        }

        private static bool IsChecked(object value)
        {
            return value is bool ? (bool)value : string.Equals(Convert.ToString(value), "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Push button cells: a click raises the grid's PushButtonClick.</summary>
    [Serializable]
    public class GridPushButtonCellModel : GridCellModelBase
    {
        public GridPushButtonCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridPushButtonCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridPushButtonCellRenderer(control, this);
        }
    }

    public class GridPushButtonCellRenderer : GridCellRendererBase
    {
        public GridPushButtonCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            ControlPaint.DrawButton(g, clientRectangle, style.Enabled ? ButtonState.Normal : ButtonState.Inactive);
            string text = string.IsNullOrEmpty(style.Description) ? style.Text : style.Description;
            TextRenderer.DrawText(g, text, Control.DefaultFont, clientRectangle, SystemColors.ControlText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override bool OnStartEditing()
        {
            return false;
        }

        protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
        {
            if (Grid.Model.GetCellInfo(rowIndex, colIndex).Enabled)
            {
                Grid.RaisePushButtonClick(rowIndex, colIndex);
            }
        }
    }

    /// <summary>Cells that show a Windows Forms control (the style's Control), drawn into the cell.</summary>
    [Serializable]
    public class GridGenericControlCellModel : GridCellModelBase
    {
        public GridGenericControlCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridGenericControlCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridGenericControlCellRenderer(control, this);
        }
    }

    public class GridGenericControlCellRenderer : GridStaticCellRenderer
    {
        public GridGenericControlCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>Draws the style's control (at the cell's size) into the cell; without one the cell has no content of its own (its renderer draws the text).</summary>
        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            Control control = style.Control;
            if (control == null || clientRectangle.Width <= 0 || clientRectangle.Height <= 0)
            {
                return;
            }
            control.Size = clientRectangle.Size;
            using (var image = new Bitmap(clientRectangle.Width, clientRectangle.Height))
            {
                control.DrawToBitmap(image, new Rectangle(Point.Empty, clientRectangle.Size));
                g.DrawImageUnscaled(image, clientRectangle.Location);
            }
        }
    }
}
