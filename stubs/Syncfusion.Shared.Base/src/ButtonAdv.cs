// Stand-in for Syncfusion.Windows.Forms.ButtonAdv (Syncfusion.Shared.Base): the themed button. Here it
// is a plain Windows Forms Button; the theme settings are kept but draw nothing of their own.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum ButtonAppearance
    {
        Classic,
        Office,
        Gray,
        Office2007,
        Metro,
        ThemesOffice2007,
        ThemesOffice2007DarkBlue,
        Office2010,
        Flat,
        Office2003,
        Standard,
        WindowsXP,
    }

    public enum ButtonAdvBorderStyle
    {
        Default,
        None,
        Flat,
        Solid,
        Raised,
        Sunken,
        Office,
    }

    public enum Office2007Theme
    {
        Blue,
        Silver,
        Black,
        Managed,
        Aqua,
        Custom,
        Document,
        ExplorerBlue,
        Ocean,
        Office2007Black,
        Office2007White,
        Professional,
        Teal,
        VS2003,
        Violet,
        VistaGlass,
        None,
        NormalColor,
        White,
        VistaGlassExtended,
        Office2010Silver,
        Gray,
        Metro,
        Default = Blue,
        Black2007,
        Black2007r2,
        Black2010,
        Blue2007,
        Blue2007r2,
        Blue2010,
        DesktopAlternative,
        LunaBlue,
        LunaOlive,
        LunaSilver,
        Office2007_SilverGreen,
        Office2007_VistaGlass,
        Office2007_White,
        PowerPoint2007,
        Silver2007,
        Silver2007r2,
        Silver2010,
        Unknown,
        VistaBlack,
        Colorful,
        AutoAccentColor,
        Normal,
    }

    /// <summary>The states a themed button draws: the mouse over it, pressed, selected (focused or default).</summary>
    [System.Flags]
    public enum ButtonAdvState
    {
        Default = 0,
        Hot = 1,
        Pressed = 2,
        Selected = 4,
    }

    public enum Office2007ColorScheme
    {
        Blue,
        Silver,
        Black,
        Managed,
        Aqua,
        Default = Blue,
    }

    public enum Office2010ColorScheme
    {
        Blue,
        Silver,
        Black,
        Managed,
        Default = Blue,
    }

    public enum OfficeScrollBars
    {
        None,
        Single,
        Office2007,
        Office2010,
        Metro,
        Default = None,
        /// <summary>The plain scroll bars.</summary>
        Standard = None,
    }

    public class ButtonAdv : Button
    {
        public ButtonAppearance Appearance { get; set; }

        /// <summary>The kind of button: a drop-down button draws its arrow on the right (its owner opens the drop-down on click).</summary>
        public Syncfusion.Windows.Forms.Tools.ButtonTypes ButtonType { get; set; }

        public Office2007Theme Office2007ColorScheme { get; set; }

        public bool UseVisualStyle { get; set; }

        public ButtonAdvBorderStyle BorderStyleAdv { get; set; }

        public bool KeepFocusRectangle { get; set; }

        /// <summary>The state the button draws, kept from the mouse and the focus.</summary>
        protected ButtonAdvState State { get; set; }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (ButtonType != Syncfusion.Windows.Forms.Tools.ButtonTypes.DropDown)
                return;
            int x = Width - 12, y = Height / 2 - 1;
            using (var brush = new System.Drawing.SolidBrush(Enabled ? ForeColor : System.Drawing.SystemColors.GrayText))
                pevent.Graphics.FillPolygon(brush, new[] { new System.Drawing.Point(x - 3, y - 1), new System.Drawing.Point(x + 4, y - 1), new System.Drawing.Point(x, y + 3) });
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            State |= ButtonAdvState.Hot;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            State &= ~(ButtonAdvState.Hot | ButtonAdvState.Pressed);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            State |= ButtonAdvState.Pressed;
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            State &= ~ButtonAdvState.Pressed;
            base.OnMouseUp(mevent);
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            State |= ButtonAdvState.Selected;
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            State &= ~ButtonAdvState.Selected;
            base.OnLostFocus(e);
        }
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>The kinds of <see cref="Syncfusion.Windows.Forms.ButtonAdv"/>.</summary>
    public enum ButtonTypes
    {
        Normal,
        DropDown,
    }
}
