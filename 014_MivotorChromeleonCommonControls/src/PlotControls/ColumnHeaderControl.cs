/*
 * A label that paints its background as a vertical gradient, running from its BackColor to a
 * slightly darker shade, instead of a flat fill.
 */
namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;

  internal class ColumnHeaderControl : Label
  {

    //
    // Public Methods
    //

    public ColumnHeaderControl()
    {
    }

    //
    // Protected Methods
    //

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
      // Painting is skipped when the control has no area, because a gradient brush cannot be built
      // on an empty rectangle.
      if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
        return;
      using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(ClientRectangle, BackColor, ControlPaint.Dark(BackColor, .05f), 90f))
        pevent.Graphics.FillRectangle(linearGradientBrush, ClientRectangle);
    }
  }
}
