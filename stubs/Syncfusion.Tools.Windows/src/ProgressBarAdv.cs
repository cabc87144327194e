// Stand-in for Syncfusion.Windows.Forms.Tools.ProgressBarAdv and SuperToolTip (Syncfusion.Tools.Windows): a
// progress bar drawn as a filled bar between Minimum and Maximum with its custom text (or the percentage) over
// it; the look settings (gradients, tubes, segments) are kept as set and the bar is drawn in the tube colours.
// The super tool tip is made by its form and holds no tips here.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum ProgressBarStyles
    {
        Constant,
        Gradient,
        Tube,
        MultipleColors,
        WaitingGradient,
        Image
    }

    public enum ProgressBarTextStyles
    {
        Percentage,
        Value,
        Custom
    }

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
        private string m_CustomText = string.Empty;

        public ProgressBarAdv()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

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

        /// <summary>The bar's value, kept between Minimum and Maximum.</summary>
        public int Value
        {
            get { return m_Value; }
            set
            {
                m_Value = Math.Max(m_Minimum, Math.Min(m_Maximum, value));
                Invalidate();
            }
        }

        public int Step { get; set; }

        public string CustomText
        {
            get { return m_CustomText; }
            set { m_CustomText = value ?? string.Empty; Invalidate(); }
        }

        public ProgressBarTextStyles TextStyle { get; set; }

        public ProgressBarStyles ProgressStyle { get; set; }

        public ProgressBarBackgroundStyles BackgroundStyle { get; set; }

        public Color BackGradientStartColor { get; set; }

        public Color BackGradientEndColor { get; set; }

        public Color[] BackMultipleColors { get; set; }

        public bool BackSegments { get; set; }

        public Color BackTubeStartColor { get; set; }

        public Color BackTubeEndColor { get; set; }

        public Color BorderColor { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public bool CustomWaitingRender { get; set; }

        public Color FontColor { get; set; } = SystemColors.ControlText;

        public Image ForegroundImage { get; set; }

        public Color GradientStartColor { get; set; }

        public Color GradientEndColor { get; set; }

        public Color[] MultipleColors { get; set; }

        public int SegmentWidth { get; set; }

        public bool TextShadow { get; set; }

        public bool ThemesEnabled { get; set; }

        public Color TubeStartColor { get; set; } = SystemColors.Highlight;

        public Color TubeEndColor { get; set; } = SystemColors.Highlight;

        public int WaitingGradientWidth { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle client = ClientRectangle;
            int range = m_Maximum - m_Minimum;
            int width = range <= 0 ? 0 : (int)((long)client.Width * (m_Value - m_Minimum) / range);
            if (width > 0)
            {
                var bar = new Rectangle(client.Left, client.Top, width, client.Height);
                using (var brush = new LinearGradientBrush(client, TubeStartColor, TubeEndColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, bar);
                }
            }
            if (BorderStyle != BorderStyle.None)
            {
                using (var pen = new Pen(BorderColor))
                {
                    e.Graphics.DrawRectangle(pen, client.Left, client.Top, client.Width - 1, client.Height - 1);
                }
            }
            string text;
            switch (TextStyle)
            {
                case ProgressBarTextStyles.Custom:
                    text = m_CustomText;
                    break;
                case ProgressBarTextStyles.Value:
                    text = m_Value.ToString();
                    break;
                default:
                    text = range <= 0 ? string.Empty : string.Format("{0}%", 100L * (m_Value - m_Minimum) / range);
                    break;
            }
            TextRenderer.DrawText(e.Graphics, text, Font, client, FontColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>The rich tool tips of a form's controls (none are set here).</summary>
    public class SuperToolTip : Component
    {
        public SuperToolTip(Control owner)
        {
        }
    }
}
