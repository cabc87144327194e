using System;
using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// ToolStripComboBoxEx with notification when ESC key is pressed
    /// </summary>
    internal class ToolStripComboBoxWithEscapeKeyHandling : ToolStripComboBoxEx
    {
        /// <summary>
        /// Raised when ESC key is pressed
        /// </summary>
        public event EventHandler EscapeKeyPressed;

        /// <summary>
        /// Getting called when pressing keys while in combo box
        /// </summary>
        /// <param name="keyData">The key to process.</param>
        /// <returns>true if the key was processed</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Listeners are notified only for Escape; every other key goes straight to the base
            // class.
            if (keyData == Keys.Escape && EscapeKeyPressed != null)
                EscapeKeyPressed(this, new EventArgs());
            // The event is raised before the base handling, and the key is still passed on, so
            // Escape keeps its normal dialog behaviour as well.
            return base.ProcessDialogKey(keyData);
        }
    }
}
