/*
 * A label that fills its background with a faint horizontal gradient and can draw a second string
 * turned a quarter turn counterclockwise, centred in the control. Changing VerticalText repaints
 * the control. Painting lets the label draw its normal Text first, then moves the origin to the
 * centre and draws the vertical string on top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
    class RowHeaderControl : Label
    {
        #region Member variables
        private string m_VerticalText = string.Empty;
        #endregion // Member variables

        #region Constructor
        public RowHeaderControl()
            : base()
        {
        }
        #endregion // Constructor

        [DefaultValue("")]
        public string VerticalText
        {
            get { return m_VerticalText; }
            set
            {
                // Repaints only when the text really changes; the static String.Equals also copes
                // with null on either side.
                if (!String.Equals(value, m_VerticalText))
                {
                    m_VerticalText = value;
                    Invalidate();
                }
            }
        }

        #region Overrides
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // A gradient brush cannot be built from an empty rectangle, so a collapsed control
            // paints no background.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;
            // At angle 180 the gradient runs right to left, from BackColor on the right to a
            // slightly darker shade on the left.
            using (LinearGradientBrush b = new LinearGradientBrush(ClientRectangle, BackColor, ControlPaint.Dark(BackColor, 0.05f), 180))
            {
                pevent.Graphics.FillRectangle(b, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!String.IsNullOrEmpty(VerticalText))
            {
                using (Brush b = new SolidBrush(ForeColor))
                {
                    // Centring the origin, using integer halves (width 25 gives 12), then rotating
                    // by -90 makes text read bottom to top; centre alignment at (0,0) keeps it
                    // centred.
                    e.Graphics.TranslateTransform(Width / 2, Height / 2);
                    e.Graphics.RotateTransform(-90);

                    using (StringFormat sf = new StringFormat())
                    {
                        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Trimming = StringTrimming.EllipsisCharacter;

                        e.Graphics.DrawString(VerticalText, Font, b, 0, 0, sf);
                    }
                }
            }
        }
        #endregion // Overrides
    }
}
