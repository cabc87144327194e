/*
 * Keeps one overlay view per instrument in m_Overlays, a dictionary keyed by instrument and
 * guarded by a lock. ShowOverlayView reuses the current overlay when it already shows the
 * requested panel set. Otherwise it disposes this instrument's overlay through CloseOverlayViews
 * and registers a new one. SwitchOverlayViews hides the previous instrument's overlay, records
 * whether it was showing, and reshows the new instrument's overlay only if that flag is set.
 */
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class InstrumentView
    {
        /// <summary>
        /// Called once to initialize our display of the desired URL, and all subsequent times to move to a 
        /// new panel to display (that is, the URL has changed).
        /// </summary>
        /// <param name="viewInfo">A struct containing info about which panel to load and the specified CP to display.</param>
        private void ShowOverlayView(OverlayViewInfo viewInfo)
        {
            OverlayView overlayView = CurrentOverlay as OverlayView;

            // check to see if we are changing the panels that we're looking at
            if (overlayView == null || overlayView.PanelSet != viewInfo.PanelSet)
            {
                // The dictionary entry is overwritten below, so the old overlay must be disposed
                // first or it would stay parented to this view with nothing referring to it.
                CloseOverlayViews();

                overlayView = new OverlayView
                {
                    BackgroundImageProvider = m_TabInstrumentView,
                    Parent = this,
                };

                lock (m_Overlays)
                {
                    // ShouldRestoreVisible starts true so that switching away and back reshows the
                    // overlay.
                    m_Overlays[Instrument] = new OverlayManager { Overlay = overlayView, ShouldRestoreVisible = true };
                }
            }

            overlayView.ShowPanel(viewInfo);

            overlayView.BringToFront();
            overlayView.Visible = true;
        }

        private void CloseOverlayViews()
        {
            // Instrument is read once, so the null check and the dictionary lookup use the same
            // instance.
            IInstrument instrument = Instrument;
            if (instrument != null)
            {
                Mivotor.Common.Controls.FauxTranslucentPanel overlay = null;
                // The overlay is detached under the lock and hidden and disposed outside it; the
                // wrapper stays in the dictionary with a null Overlay.
                lock (m_Overlays)
                {
                    if (m_Overlays.ContainsKey(instrument))
                    {
                        OverlayManager overlayWrapper = m_Overlays[instrument];
                        if (overlayWrapper != null)
                        {
                            overlay = overlayWrapper.Overlay;
                            overlayWrapper.Overlay = null;
                        }
                    }
                }

                if (overlay != null)
                {
                    overlay.Visible = false;
                    overlay.Dispose();
                }
            }
        }

        private void SwitchOverlayViews(IInstrument previousInstrument)
        {
            IInstrument instrument = Instrument;
            lock (m_Overlays)
            {
                if (previousInstrument != null && m_Overlays.ContainsKey(previousInstrument))
                {
                    OverlayManager overlayWrapper = m_Overlays[previousInstrument];
                    if (overlayWrapper != null && overlayWrapper.Overlay != null)
                    {
                        // The current visibility is saved, so an overlay that was hidden before
                        // the switch stays hidden on return.
                        overlayWrapper.ShouldRestoreVisible = overlayWrapper.Overlay.Visible;
                        overlayWrapper.Overlay.Visible = false;
                    }
                }

                if (instrument != null && m_Overlays.ContainsKey(instrument))
                {
                    OverlayManager overlayWrapper = m_Overlays[instrument];
                    if (overlayWrapper != null && overlayWrapper.Overlay != null && overlayWrapper.ShouldRestoreVisible)
                    {
                        overlayWrapper.Overlay.Visible = true;
                    }
                }
            }
        }
    }
}
