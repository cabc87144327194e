/*
 * Declares a nested enum with three format painter modes, None, Single and Multiple, visible only
 * within this assembly.
 */
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
    public partial class FormattingTab : UserControl {
        internal enum FormatPainterMode {
            None,
            Single,
            Multiple,
        }
    }
}
