using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>The state of the keyboard's modifier keys.</summary>
    public static class Keyboard
    {
        /// <summary>Whether a Ctrl key is held down.</summary>
        public static bool IsControlKeyPressed
        {
            get { return (Control.ModifierKeys & Keys.Control) == Keys.Control; }
        }

        /// <summary>Whether a Shift key is held down.</summary>
        public static bool IsShiftKeyPressed
        {
            get { return (Control.ModifierKeys & Keys.Shift) == Keys.Shift; }
        }
    }
}
