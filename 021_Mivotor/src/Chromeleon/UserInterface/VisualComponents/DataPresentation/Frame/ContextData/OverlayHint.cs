using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Wraps an item to be overlaid and marks it as permanent or temporary. The one-argument
    /// constructor leaves m_Permanent false, so the hint is temporary.
    /// </summary>
    public class OverlayHint<T>
    {
        public T OverlayItem
        {
            get { return m_OverlayItem; }
        }
        public bool IsPermanent
        {
            get { return m_Permanent; }
        }
        public bool IsTemporary
        {
            get { return !m_Permanent; }
        }
        /// <summary>
        /// The permanent flag keeps its default of false, so this hint is temporary.
        /// </summary>
        public OverlayHint(T overlayItem)
        {
            this.m_OverlayItem = overlayItem;
        }

        public OverlayHint(T selectionItem, bool permanent)
        {
            this.m_OverlayItem = selectionItem;
            this.m_Permanent = permanent;
        }

        private T m_OverlayItem;

        // If Permanent = true indicates that this selection item should not
        // be cleared from the list based on new selection items. In other words,
        // once added this will remain in the list until the client explictly
        // removes it. A typical scenario would be to highlight the apex points
        // of all the peaks.
        //
        // If Permanent = false indicates that when some clients add new selection
        // items, this selection item will be cleared from the list. In other words,
        // once added the selection will remain in the list until the client explicity
        // clears it OR some new client adds new selection peak. A typical scenario would
        // be to highlight the peaks that are selected by user.
        private bool m_Permanent;
    }
}
