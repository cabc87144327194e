// Stand-in for Syncfusion.Windows.Forms.Tools.ProgressBarAdv (Syncfusion.Tools.Windows): a progress bar that shows
// a text on it. Here a plain bar drawn in the foreground colour with the text (CustomText when TextStyle is
// Custom, else the percentage) centred on it; the gradient, tube and segment settings are kept as set.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum ProgressBarStyles
    {
        Constant,
        Gradient,
        Tube,
        Segment,
        WaitingGradient,
    }

    public enum ProgressBarTextStyles
    {
        Percentage,
        Value,
        Custom,
    }

    public class ProgressBarValueChangedEventArgs : EventArgs
    {
        public ProgressBarValueChangedEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    public delegate void ProgressBarValueChangedEventHandler(object sender, ProgressBarValueChangedEventArgs e);

    public enum ProgressBarBackgroundStyles
    {
        None,
        Gradient,
        VerticalGradient,
        Tube
    }

    public class ProgressBarAdv : Control, ISupportInitialize
    {
        private int m_Minimum;
        private int m_Maximum = 100;
        private int m_Value;
        private string m_CustomText;

        public ProgressBarAdv()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            ForeColor = SystemColors.Highlight;
        }

        public event ProgressBarValueChangedEventHandler ValueChanged;

        public int Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; Invalidate(); }
        }

        public int Value
        {
            get { return m_Value; }
            set
            {
                int clamped = Math.Max(m_Minimum, Math.Min(m_Maximum, value));
                if (clamped == m_Value)
                    return;
                m_Value = clamped;
                Invalidate();
                ValueChanged?.Invoke(this, new ProgressBarValueChangedEventArgs(clamped));
            }
        }

        public string CustomText
        {
            get { return m_CustomText; }
            set { m_CustomText = value; Invalidate(); }
        }

        public ProgressBarTextStyles TextStyle { get; set; }

        public ProgressBarBackgroundStyles BackgroundStyle { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public int Step { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public ProgressBarStyles ProgressStyle { get; set; }

        public bool ThemesEnabled { get; set; }

        public Color FontColor { get; set; } = SystemColors.ControlText;

        public Color BorderColor { get; set; } = SystemColors.ControlDark;

        public Color BackGradientStartColor { get; set; }

        public Color BackGradientEndColor { get; set; }

        public Color[] BackMultipleColors { get; set; }

        public bool BackSegments { get; set; }

        public Color BackTubeStartColor { get; set; }

        public Color BackTubeEndColor { get; set; }

        public bool CustomWaitingRender { get; set; }

        public bool ForeSegments { get; set; }

        public Image ForegroundImage { get; set; }

        public Color GradientStartColor { get; set; }

        public Color GradientEndColor { get; set; }

        public Color[] MultipleColors { get; set; }

        public int SegmentWidth { get; set; }

        public bool TextShadow { get; set; }

        public Color TubeStartColor { get; set; }

        public Color TubeEndColor { get; set; }

        public int WaitingGradientWidth { get; set; }

        private string DisplayText
        {
            get
            {
                if (TextStyle == ProgressBarTextStyles.Custom)
                    return m_CustomText ?? Text;
                if (TextStyle == ProgressBarTextStyles.Value)
                    return m_Value.ToString(CultureInfo.CurrentCulture);
                int range = m_Maximum - m_Minimum;
                return range <= 0 ? string.Empty : ((m_Value - m_Minimum) * 100 / range).ToString(CultureInfo.CurrentCulture) + " %";
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle bounds = ClientRectangle;
            int range = m_Maximum - m_Minimum;
            int width = range <= 0 ? 0 : (int)((long)(bounds.Width - 2) * (m_Value - m_Minimum) / range);
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.FillRectangle(brush, bounds.X + 1, bounds.Y + 1, width, bounds.Height - 2);
            using (var pen = new Pen(BorderColor))
                e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            TextRenderer.DrawText(e.Graphics, DisplayText, Font, bounds, FontColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
