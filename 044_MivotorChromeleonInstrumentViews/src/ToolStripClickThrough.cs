using System.ComponentModel;
using System.Linq;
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

        /// <summary>
        /// Under Mono an item that comes back from the overflow is handed back to the strip after the strip
        /// has placed it, and the overflow's drop-down, laid out again with its former items, moves it to its
        /// place in the drop-down: it is drawn over the first items of the strip. The strip is then laid out
        /// once more, so that every item stands at its own place.
        /// </summary>
        protected override void OnLayout( LayoutEventArgs e )
        {
            var overflowItems = Items.Cast<ToolStripItem>().Where( item => item.Placement == ToolStripItemPlacement.Overflow ).ToList();
            base.OnLayout( e );
            if( overflowItems.Any( item => item.Placement == ToolStripItemPlacement.Main ) )
            {
                base.OnLayout( e );
            }
        }
    }
}
