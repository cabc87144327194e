using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A split button that picks a color: its drop-down holds a color picker; a picked color becomes
    /// the button's color, which a click on the button applies again.
    /// </summary>
    public class ToolStripSplitButtonColorPicker : ToolStripSplitButton
    {
        private readonly ColorPickerUIAdv m_ColorPicker;

        public ToolStripSplitButtonColorPicker()
        {
            m_ColorPicker = new ColorPickerUIAdv();
            m_ColorPicker.Picked += (sender, args) =>
            {
                Color = args.Color;
                DropDown.Close();
            };
            DropDown = new ToolStripDropDown();
            DropDown.Items.Add(new ToolStripControlHost(m_ColorPicker) { AutoSize = false, Size = m_ColorPicker.Size });
        }

        /// <summary>The picker in the drop-down.</summary>
        public ColorPickerUIAdv ColorPicker
        {
            get { return m_ColorPicker; }
        }

        /// <summary>The color picked last (the one a click on the button applies).</summary>
        public Color Color { get; set; }

        /// <summary>Offers the colors of the palette in the picker.</summary>
        public void InitializeColorPalette(Color[] colors)
        {
            m_ColorPicker.SetColors(colors);
            DropDown.Items[0].Size = m_ColorPicker.Size;
        }
    }
}
