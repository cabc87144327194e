using System;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Tab control that swallows every exception from losing focus and from disposal, and lets
    /// mnemonics through only when Alt is held.
    /// </summary>
    internal class IgnoreExceptionsTabControlAdv : TabControlAdv
    {
        protected override void OnLostFocus(EventArgs e)
        { 
            try
            {
                // Ignore exceptions
                base.OnLostFocus(e);
            }
            catch
            {
                // Resharper disable once EmptyGeneralCatchClause
                // Ignore Syncfusion bug Ticket #770222 
            }
        }

        /// <summary>
        /// ModifierKeys must equal Alt exactly. Alt with Shift or Ctrl, or no modifier, returns
        /// false without calling the base.
        /// </summary>
        protected override bool ProcessMnemonic(char charCode)
        {
            // Prevent the behavior that causes the active tab of a Syncfusion TabControlAdv to toggle when the
            // 'x' key is pressed, with Tab Menu mode turned on and an empty context menu specified for the tab menu
            // See Issue #61024, Ticket #545424
            // NOTE: Mnemonic assignment is mostly superfluous since we do not have mnemonics on tab headers
            // NOTE: Toggling also occurs when 'Alt' is pressed, but we preclude this behavior so that we can
            // still use 'Alt' to access mnemonics on parent/child controls
            return ModifierKeys == Keys.Alt && base.ProcessMnemonic(charCode);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch
            {
                // Resharper disable once EmptyGeneralCatchClause
                // Ignore Syncfusion bug Ticket #770222 
            }
        }
    }
}
