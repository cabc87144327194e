// Stand-in for the cell style of the Syncfusion grid (Syncfusion.Grid.Windows: GridStyleInfo, GridFontInfo,
// GridMarginsInfo and the alignment and drop-down enumerations). A style holds only the values set on it;
// ModifyStyle lays one style over another, which is how a cell takes the values of its table, column and
// row styles before its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridHorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum GridVerticalAlignment
    {
        Top,
        Middle,
        Bottom,
    }

    public enum GridBackgroundImageMode
    {
        /// <summary>At its size, at the left of the cell.</summary>
        Normal,
        StretchImage,
        CenterImage,
    }

    public enum GridCellAppearance
    {
        Flat,
        Raised,
        Sunken,
    }

    public enum GridDropDownStyle
    {
        Editable,
        Exclusive,
        AutoComplete,
    }

    /// <summary>The names of the built-in cell types.</summary>
    public static class GridCellTypeName
    {
        public const string TextBox = "TextBox";
        public const string Static = "Static";
        public const string Header = "Header";
        public const string ComboBox = "ComboBox";
        public const string CheckBox = "CheckBox";
        public const string PushButton = "PushButton";
    }

    /// <summary>One border line of a cell.</summary>
    public class GridBorder
    {
        public GridBorder()
        {
        }

        /// <summary>A border of the style in the grid's line color.</summary>
        public GridBorder(GridBorderStyle style)
            : this(style, SystemColors.ControlLight)
        {
        }

        public GridBorder(GridBorderStyle style, Color color)
        {
            Style = style;
            Color = color;
        }

        public GridBorder(GridBorderStyle style, Color color, GridBorderWeight weight)
            : this(style, color)
        {
            Weight = weight;
        }

        public GridBorderWeight Weight { get; set; } = GridBorderWeight.Thin;

        public static GridBorder Empty
        {
            get { return new GridBorder(GridBorderStyle.None, Color.Empty); }
        }

        public GridBorderStyle Style { get; set; }

        public Color Color { get; set; }
    }

    /// <summary>Where a cell whose style was composed lies.</summary>
    public class GridStyleInfoIdentity
    {
        public int RowIndex { get; protected set; }

        public int ColIndex { get; protected set; }
    }

    public class GridBordersInfo
    {
        /// <summary>Whether the borders' drawing objects are kept between paints (the stand-in makes them each paint).</summary>
        public bool CacheValues { get; set; } = true;

        public GridBorder Top { get; set; }

        public GridBorder Bottom { get; set; }

        public GridBorder Left { get; set; }

        public GridBorder Right { get; set; }

        public GridBorder All
        {
            set
            {
                Top = value;
                Bottom = value;
                Left = value;
                Right = value;
            }
        }
    }

    /// <summary>Space between a cell's border and its text.</summary>
    public class GridMarginsInfo
    {
        public GridMarginsInfo()
        {
        }

        public GridMarginsInfo(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }

    public static class GridMargins
    {
        public static Size AddMargins(Size size, GridMarginsInfo margins)
        {
            return margins == null ? size : new Size(size.Width + margins.Left + margins.Right, size.Height + margins.Top + margins.Bottom);
        }

        public static Rectangle RemoveMargins(Rectangle bounds, GridMarginsInfo margins)
        {
            return margins == null
                ? bounds
                : Rectangle.FromLTRB(bounds.Left + margins.Left, bounds.Top + margins.Top, bounds.Right - margins.Right, bounds.Bottom - margins.Bottom);
        }
    }

    /// <summary>The font of a cell: only the settings made on it replace those of the styles below.</summary>
    public class GridFontInfo
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public bool Bold
        {
            get { return Get("Bold", false); }
            set { m_Values["Bold"] = value; }
        }

        public bool Italic
        {
            get { return Get("Italic", false); }
            set { m_Values["Italic"] = value; }
        }

        public bool Underline
        {
            get { return Get("Underline", false); }
            set { m_Values["Underline"] = value; }
        }

        public bool Strikeout
        {
            get { return Get("Strikeout", false); }
            set { m_Values["Strikeout"] = value; }
        }

        public float Size
        {
            get { return Get("Size", Control.DefaultFont.Size); }
            set { m_Values["Size"] = value; }
        }

        public string Facename
        {
            get { return Get("Facename", Control.DefaultFont.Name); }
            set { m_Values["Facename"] = value; }
        }

        public Font GdipFont
        {
            get
            {
                FontStyle style = (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0)
                                  | (Underline ? FontStyle.Underline : 0) | (Strikeout ? FontStyle.Strikeout : 0);
                return new Font(Facename, Size, style);
            }
        }

        internal void ModifyFont(GridFontInfo other)
        {
            foreach (var pair in other.m_Values)
            {
                m_Values[pair.Key] = pair.Value;
            }
        }

        private T Get<T>(string name, T defaultValue)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }
    }

    /// <summary>The look and value of one cell, or of a group of cells.</summary>
    public class GridStyleInfo
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private GridFontInfo m_Font;

        public GridStyleInfo()
        {
        }

        public GridStyleInfo(GridStyleInfo style)
        {
            if (style != null)
            {
                ModifyStyle(style);
            }
        }

        /// <summary>The most characters the cell's text may have (0: no limit).</summary>
        public int MaxLength
        {
            get { return Get("MaxLength", 0); }
            set { Set("MaxLength", value); }
        }

        /// <summary>The rule a cell's edited text must meet (a number, within a range).</summary>
        public GridCellValidateValueInfo ValidateValue
        {
            get
            {
                GridCellValidateValueInfo info = Get<GridCellValidateValueInfo>("ValidateValue", null);
                if (info == null)
                {
                    info = new GridCellValidateValueInfo();
                    Set("ValidateValue", info);
                }
                return info;
            }
            set { Set("ValidateValue", value); }
        }

        public string CellType
        {
            get { return Get("CellType", GridCellTypeName.TextBox); }
            set { Set("CellType", value); }
        }

        public object CellValue
        {
            get { return Get<object>("CellValue", null); }
            set { Set("CellValue", value); }
        }

        /// <summary>The control a generic control cell shows.</summary>
        public Control Control
        {
            get { return Get<Control>("Control", null); }
            set { Set("Control", value); }
        }

        public RightToLeft RightToLeft
        {
            get { return Get("RightToLeft", RightToLeft.Inherit); }
            set { Set("RightToLeft", value); }
        }

        /// <summary>The name of the base style (GridBaseStyle) the style builds on (kept as set).</summary>
        public string BaseStyle
        {
            get { return Get<string>("BaseStyle", null); }
            set { Set("BaseStyle", value); }
        }

        public bool HasCellValue
        {
            get { return m_Values.ContainsKey("CellValue"); }
        }

        public Type CellValueType
        {
            get { return Get<Type>("CellValueType", null); }
            set { Set("CellValueType", value); }
        }

        /// <summary>Whether the grid keeps the cell's value instead of asking for it again (kept as set).</summary>
        public bool CacheValues
        {
            get { return Get("CacheValues", true); }
            set { Set("CacheValues", value); }
        }

        /// <summary>The values a check box cell stands for and whether it keeps them.</summary>
        public GridCheckBoxCellInfo CheckBoxOptions
        {
            get
            {
                var options = Get<GridCheckBoxCellInfo>("CheckBoxOptions", null);
                if (options == null)
                {
                    options = new GridCheckBoxCellInfo();
                    Set("CheckBoxOptions", options);
                }
                return options;
            }
            set { Set("CheckBoxOptions", value); }
        }

        /// <summary>The shown text: as set, or the cell value formatted.</summary>
        public string Text
        {
            get
            {
                object text;
                if (m_Values.TryGetValue("Text", out text))
                {
                    return (string)text ?? string.Empty;
                }
                return FormatValue(CellValue);
            }
            set { Set("Text", value); }
        }

        public string FormattedText
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Format
        {
            get { return Get("Format", string.Empty); }
            set { Set("Format", value); }
        }

        public CultureInfo CultureInfo
        {
            get { return Get("CultureInfo", CultureInfo.CurrentCulture); }
            set { Set("CultureInfo", value); }
        }

        public string Description
        {
            get { return Get("Description", string.Empty); }
            set { Set("Description", value); }
        }

        public string CellTipText
        {
            get { return Get("CellTipText", string.Empty); }
            set { Set("CellTipText", value); }
        }

        public GridHorizontalAlignment HorizontalAlignment
        {
            get { return Get("HorizontalAlignment", GridHorizontalAlignment.Left); }
            set { Set("HorizontalAlignment", value); }
        }

        public GridVerticalAlignment VerticalAlignment
        {
            get { return Get("VerticalAlignment", GridVerticalAlignment.Middle); }
            set { Set("VerticalAlignment", value); }
        }

        public BrushInfo Interior
        {
            get { return Get<BrushInfo>("Interior", null); }
            set { Set("Interior", value); }
        }

        public Color BackColor
        {
            get { return Interior != null ? Interior.BackColor : Color.Empty; }
            set { Interior = new BrushInfo(value); }
        }

        public Color TextColor
        {
            get { return Get("TextColor", Color.Empty); }
            set { Set("TextColor", value); }
        }

        public GridFontInfo Font
        {
            get { return m_Font ?? (m_Font = new GridFontInfo()); }
            set { m_Font = value; }
        }

        public Font GdipFont
        {
            get { return Font.GdipFont; }
        }

        public bool ReadOnly
        {
            get { return Get("ReadOnly", false); }
            set { Set("ReadOnly", value); }
        }

        public bool Enabled
        {
            get { return Get("Enabled", true); }
            set { Set("Enabled", value); }
        }

        public bool Clickable
        {
            get { return Get("Clickable", true); }
            set { Set("Clickable", value); }
        }

        public bool AllowEnter
        {
            get { return Get("AllowEnter", false); }
            set { Set("AllowEnter", value); }
        }

        public bool WrapText
        {
            get { return Get("WrapText", false); }
            set { Set("WrapText", value); }
        }

        public bool AutoSize
        {
            get { return Get("AutoSize", false); }
            set { Set("AutoSize", value); }
        }

        /// <summary>How the background image fills the cell.</summary>
        public GridBackgroundImageMode BackgroundImageMode
        {
            get { return Get("BackgroundImageMode", GridBackgroundImageMode.Normal); }
            set { Set("BackgroundImageMode", value); }
        }

        public Image BackgroundImage
        {
            get { return Get<Image>("BackgroundImage", null); }
            set { Set("BackgroundImage", value); }
        }

        public GridBordersInfo Borders
        {
            get
            {
                var borders = Get<GridBordersInfo>("Borders", null);
                if (borders == null)
                {
                    borders = new GridBordersInfo();
                    m_Values["Borders"] = borders;
                }
                return borders;
            }
            set { Set("Borders", value); }
        }

        /// <summary>The space between the cell's border and its text.</summary>
        public GridMarginsInfo TextMargins
        {
            get
            {
                var margins = Get<GridMarginsInfo>("TextMargins", null);
                if (margins == null)
                {
                    margins = new GridMarginsInfo();
                    m_Values["TextMargins"] = margins;
                }
                return margins;
            }
            set { Set("TextMargins", value); }
        }

        /// <summary>How text too long for the cell is cut.</summary>
        public StringTrimming Trimming
        {
            get { return Get("Trimming", StringTrimming.EllipsisCharacter); }
            set { Set("Trimming", value); }
        }

        /// <summary>How the cell's area is drawn (flat, raised or sunken).</summary>
        public GridCellAppearance CellAppearance
        {
            get { return Get("CellAppearance", GridCellAppearance.Flat); }
            set { Set("CellAppearance", value); }
        }

        /// <summary>The space inside the cell's border (made when first asked for, as the text margins).</summary>
        public GridMarginsInfo BorderMargins
        {
            get
            {
                var margins = Get<GridMarginsInfo>("BorderMargins", null);
                if (margins == null)
                {
                    margins = new GridMarginsInfo();
                    m_Values["BorderMargins"] = margins;
                }
                return margins;
            }
            set { Set("BorderMargins", value); }
        }

        /// <summary>When the cell shows its buttons.</summary>
        public GridShowButtons ShowButtons
        {
            get { return Get("ShowButtons", GridShowButtons.Show); }
            set { Set("ShowButtons", value); }
        }

        /// <summary>How the combo box of the cell completes typed text from its list.</summary>
        public GridComboSelectionOptions AutoCompleteInEditMode
        {
            get { return Get("AutoCompleteInEditMode", GridComboSelectionOptions.None); }
            set { Set("AutoCompleteInEditMode", value); }
        }

        /// <summary>How an ampersand in the cell's text is drawn.</summary>
        public System.Drawing.Text.HotkeyPrefix HotkeyPrefix
        {
            get { return Get("HotkeyPrefix", System.Drawing.Text.HotkeyPrefix.None); }
            set { Set("HotkeyPrefix", value); }
        }

        /// <summary>The model of the cell's type registered in the grid the style was composed for (null for a style not composed by a grid, or a type the grid has not made a model of yet).</summary>
        public GridCellModelBase CellModel { get; set; }

        /// <summary>Where the cell is (the grid's own identity type; null for a style not composed for a cell).</summary>
        public object Identity { get; protected set; }

        /// <summary>The row and column of the cell (null for a style not composed for a cell).</summary>
        public GridStyleInfoIdentity CellIdentity
        {
            get { return Identity as GridStyleInfoIdentity; }
        }

        public GridDropDownStyle DropDownStyle
        {
            get { return Get("DropDownStyle", GridDropDownStyle.Editable); }
            set { Set("DropDownStyle", value); }
        }

        public StringCollection ChoiceList
        {
            get { return Get<StringCollection>("ChoiceList", null); }
            set { Set("ChoiceList", value); }
        }

        public object DataSource
        {
            get { return Get<object>("DataSource", null); }
            set { Set("DataSource", value); }
        }

        public string DisplayMember
        {
            get { return Get("DisplayMember", string.Empty); }
            set { Set("DisplayMember", value); }
        }

        public string ValueMember
        {
            get { return Get("ValueMember", string.Empty); }
            set { Set("ValueMember", value); }
        }

        public object Tag
        {
            get { return Get<object>("Tag", null); }
            set { Set("Tag", value); }
        }

        public GridImageSizeMode ImageSizeMode
        {
            get { return Get("ImageSizeMode", GridImageSizeMode.Normal); }
            set { Set("ImageSizeMode", value); }
        }

        /// <summary>Whether the cell is drawn in the system's visual style.</summary>
        public bool Themed
        {
            get { return Get("Themed", false); }
            set { Set("Themed", value); }
        }

        public int ImageIndex
        {
            get { return Get("ImageIndex", -1); }
            set { Set("ImageIndex", value); }
        }

        public ImageList ImageList
        {
            get { return Get<ImageList>("ImageList", null); }
            set { Set("ImageList", value); }
        }

        /// <summary>Lays the values set on the other style over this one's.</summary>
        public void ModifyStyle(GridStyleInfo style)
        {
            if (style == null)
            {
                return;
            }
            foreach (var pair in style.m_Values)
            {
                m_Values[pair.Key] = pair.Value;
            }
            if (style.m_Font != null)
            {
                Font.ModifyFont(style.m_Font);
            }
        }

        public void ResetValue(string name)
        {
            m_Values.Remove(name);
        }

        /// <summary>The text as the cell stores it: here the text as entered.</summary>
        public string GetFormattedText(string text)
        {
            return text ?? string.Empty;
        }

        public GridStyleInfo Clone()
        {
            return new GridStyleInfo(this);
        }

        private string FormatValue(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return string.Empty;
            }
            var formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(Format))
            {
                return formattable.ToString(Format, CultureInfo);
            }
            return Convert.ToString(value, CultureInfo);
        }

        private T Get<T>(string name, T defaultValue)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        private void Set(string name, object value)
        {
            m_Values[name] = value;
            if (Changed != null)
            {
                Changed(name, value);
            }
        }

        /// <summary>Told of each value set on this style (a cell's style writes its value back to where the cell's data lives).</summary>
        internal Action<string, object> Changed { get; set; }
    }

    /// <summary>The options of a check box cell.</summary>
    public class GridCheckBoxCellInfo
    {
        public string CheckedValue { get; set; } = "True";

        public string UncheckedValue { get; set; } = "False";

        public bool CacheValues { get; set; } = true;

        /// <summary>Whether the box is drawn flat instead of 3D.</summary>
        public bool FlatLook { get; set; }
    }

    /// <summary>The rule a cell's edited text must meet: a number (where required) between Minimum and Maximum.</summary>
    public class GridCellValidateValueInfo
    {
        public bool NumberRequired { get; set; }

        public double Minimum { get; set; } = double.NaN;

        public double Maximum { get; set; } = double.NaN;

        public string ErrorMessage { get; set; }

        public bool HasMinimum
        {
            get { return !double.IsNaN(Minimum); }
        }

        public bool HasMaximum
        {
            get { return !double.IsNaN(Maximum); }
        }

        /// <summary>Whether <paramref name="text"/> meets the rule.</summary>
        public bool IsValid(string text)
        {
            if (!NumberRequired && double.IsNaN(Minimum) && double.IsNaN(Maximum))
            {
                return true;
            }
            double value;
            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value))
            {
                return !NumberRequired && string.IsNullOrEmpty(text);
            }
            return (double.IsNaN(Minimum) || value >= Minimum) && (double.IsNaN(Maximum) || value <= Maximum);
        }
    }

    /// <summary>How a combo box cell completes typed text: appends the rest of a matching item, suggests the matching items.</summary>
    [Flags]
    public enum GridComboSelectionOptions
    {
        None = 0,
        AutoComplete = 1,
        AutoSuggest = 2,
    }
}
