using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The themed text box of the dialogs (a Syncfusion text box whose theme the designer sets).
    /// </summary>
    public class TextBoxAdv : TextBoxExt
    {
    }
}
