/*
 * Enumerations for the kinds of chromatogram overlay item and for how a peak is matched.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    public enum ChromatogramOverlayItemType
    {
        CurrentChromatogram,
        CurrentChannelFixedInjection,
        FixedChannelCurrentInjection,
        FixedChromatogram,
    }

    public enum PeakMatch
    {
        /// <summary>
        /// default(PeakMatch) yields this value, so First starts at 1.
        /// </summary>
        UnknownEnumValue = 0,
        First,
        Greatest,
        Nearest,
    }
}
