using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class ToolStripClickThrough : Syncfusion.Windows.Forms.Tools.ToolStripEx
    {
        const int WM_MOUSEACTIVATE = 0x0021;
        const int MA_ACTIVATEANDEAT = 0x0002;
        const int MA_ACTIVATE = 0x0001;

        /// <summary>
        /// Gets or sets whether ToolStrip item click or mouse wheel when inactive first activates the parent form and eats the event or doesn't eat it.  Many apps (e.g. Word and even in native Windows apps like Explorer) do activate the parent form AND eat the event (MA_ACTIVATEANDEAT).  In those
        /// apps switching away from them activates them, and then you need to click again on the control to get the click handler to happen (a stock .Net Framework would behave that way).
        /// Some apps (e.g. Outlook) don't activate the form but do eat the event (MA_ACTIVATE), but the click or wheel still goes to your control.
        /// For Control Panel type app icons such as EgtWindow we want ClickThrough=true to get one click action of the control even if we are inactive (MA_ACTIVATE).  But for a popup menu, for example, we would want ClickThough=false so that the first click gets eaten and
        /// just activates the app.
        /// </summary>
        [DefaultValue( false )]
        public bool ClickThrough { get; set; }

        /// <summary>
        /// The base handler runs first so its answer can be inspected. When ClickThrough is set, an
        /// "activate and eat" answer to WM_MOUSEACTIVATE becomes plain "activate", so one click on
        /// an inactive window both activates it and reaches the toolstrip item. With ClickThrough
        /// off, the base result is left unchanged.
        /// </summary>
        protected override void WndProc( ref System.Windows.Forms.Message message )
        {
            base.WndProc( ref message );

            if( ( ClickThrough )
                && ( message.Msg == WM_MOUSEACTIVATE )
                && ( message.Result == (System.IntPtr) MA_ACTIVATEANDEAT ) )
            {
                message.Result = (System.IntPtr) MA_ACTIVATE;
            }
        }
    }
}
