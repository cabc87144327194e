// Stand-in for Syncfusion.Windows.Forms.Tools.RadioButtonAdv and CheckBoxAdv (Syncfusion.Tools.Windows):
// themed radio buttons and check boxes. Here they are the plain Windows Forms buttons; the theme settings
// are kept but draw nothing of their own. CheckChanged follows the base control's CheckedChanged;
// GroupCheckChanged is raised on every radio button of a container when one of them gets checked.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum RadioButtonAdvStyle
    {
        Standard,
        Office12,
        Office2003,
        Office2007,
        Metro,
        Red,
        ShellOptionCheck,
        Default,
        Optimistic,
        UseXPStyles,
    }

    public enum CheckBoxAdvStyle
    {
        Standard,
        WXP,
        Flat,
        Office2007,
        Metro,
        Office,
        UseXPStyles,
        Windows2000,
        Office2010,
    }

    public class RadioButtonAdv : RadioButton, ISupportInitialize
    {
        public RadioButtonAdvStyle Style { get; set; }

        public Office2007Theme Office2007ColorScheme { get; set; }

        public bool ThemesEnabled { get; set; }

        public Color MetroColor { get; set; }

        public bool AutoHeight { get; set; }

        public Color BorderColor { get; set; }

        public Color HotBorderColor { get; set; }

        public Color GradientStart { get; set; }

        public Color GradientEnd { get; set; }

        public Color ShadowColor { get; set; }

        public Point ShadowOffset { get; set; }

        public Size ImageCheckBoxSize { get; set; }

        /// <summary>Raised when this button's check state changed.</summary>
        public event EventHandler CheckChanged;

        /// <summary>Raised, with the container as sender, when a radio button of this button's container got checked.</summary>
        public event EventHandler GroupCheckChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            CheckChanged?.Invoke(this, e);
            if (Checked && Parent != null)
            {
                foreach (Control sibling in Parent.Controls)
                {
                    var button = sibling as RadioButtonAdv;
                    button?.GroupCheckChanged?.Invoke(Parent, EventArgs.Empty);
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool isChecked)
        {
            Checked = isChecked;
        }

        public bool Checked { get; }
    }

    public delegate void CheckedChangedEventHandler(object sender, CheckedChangedEventArgs e);

    public class CheckBoxAdv : CheckBox, ISupportInitialize
    {
        public CheckBoxAdvStyle Style { get; set; }

        public Office2007Theme Office2007ColorScheme { get; set; }

        public bool ThemesEnabled { get; set; }

        public Color MetroColor { get; set; }

        public bool AutoHeight { get; set; }

        public Color BorderColor { get; set; }

        public Color HotBorderColor { get; set; }

        public Color GradientStart { get; set; }

        public Color GradientEnd { get; set; }

        public Color ShadowColor { get; set; }

        public Point ShadowOffset { get; set; }

        public Size ImageCheckBoxSize { get; set; }

        /// <summary>Whether the text wraps within the box's width.</summary>
        public bool WrapText
        {
            get { return !AutoSize; }
            set { AutoSize = !value; }
        }

        /// <summary>Raised when the check state changed.</summary>
        public new event CheckedChangedEventHandler CheckedChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(Checked));
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
