using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    // Specialized navigator item interface necessary
    // to show the correct injection state within the
    // injection navigator code behind UI control in case
    // of displayed chromatogram overlays.
    public interface IUpdateableInjectionNavigatorItem
    {
        /// <summary>
        /// Both methods take the current overlay data, so the injection state shown stays
        /// consistent with the overlay.
        /// </summary>
        void UpdateSelectedState(ChromatogramOverlayData overlayData);

        void UpdateOverlayState(ChromatogramOverlayData overlayData);
    }
}
