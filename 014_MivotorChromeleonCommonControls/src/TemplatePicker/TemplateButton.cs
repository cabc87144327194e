/*
 * Template picker button with standard click and double-click handling turned on.
 */
using Syncfusion.Windows.Forms;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    /// <summary>
    /// Strictly for 'TemplatePickerBrowser' use only
    /// </summary>
    internal class TemplateButton : ButtonAdv
    {
        public TemplateButton()
        {
            SetStyle(ControlStyles.StandardClick, true);
            // StandardDoubleClick takes effect only because StandardClick is also set.
            SetStyle(ControlStyles.StandardDoubleClick, true);
        }
    }
}
