/*
 * Adds command ids for three chromatogram-specific link options. Each factory wraps a boolean
 * old/new pair in a ChangeCommand<bool>, passing its id twice and one resource string twice.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class ChromatogramLinkSettingsCommands : LinkSettingsCommands
    {
        /// <summary>
        /// These ids differ from the base class's CommandId_ChangeLinkedSource, so a target can
        /// tell a change of these options apart from a change of linked source.
        /// </summary>
        public const string CommandId_ChangeLinkByChromatogramZoomArea = "ChangeLinkByChromatogramZoomArea_Chromatogram";
        public const string CommandId_ChangeLinkByChromatogramOverlays = "ChangeLinkByChromatogramOverlays_Chromatogram";
        public const string CommandId_ChangeLinkByMultiplePeakSelection = "ChangeLinkByMultiplePeakSelection_Chromatogram";
        /// <summary>
        /// Callers pass oldValue first, but the constructor receives newValue before oldValue. All
        /// three factories, and the base class's factory, follow this order.
        /// </summary>
        internal static IChangeCommand CreateChangeLinkByChromatogramZoomArea(bool oldValue, bool newValue)
        {
            return new ChangeCommand<bool>(CommandId_ChangeLinkByChromatogramZoomArea, CommandId_ChangeLinkByChromatogramZoomArea, Frame.Properties.Resources.ChangeCommand_LinkByChromatogramZoomArea, Frame.Properties.Resources.ChangeCommand_LinkByChromatogramZoomArea, newValue, oldValue);
        }

        internal static IChangeCommand CreateChangeLinkByChromatogramOverlays(bool oldValue, bool newValue)
        {
            return new ChangeCommand<bool>(CommandId_ChangeLinkByChromatogramOverlays, CommandId_ChangeLinkByChromatogramOverlays, Frame.Properties.Resources.ChangeCommand_LinkByChromatogramOverlays, Frame.Properties.Resources.ChangeCommand_LinkByChromatogramOverlays, newValue, oldValue);
        }

        internal static IChangeCommand CreateChangeLinkByMultiplePeakSelection(bool oldValue, bool newValue)
        {
            return new ChangeCommand<bool>(CommandId_ChangeLinkByMultiplePeakSelection, CommandId_ChangeLinkByMultiplePeakSelection, Frame.Properties.Resources.ChangeCommand_LinkByMultiplePeakSelection, Frame.Properties.Resources.ChangeCommand_LinkByMultiplePeakSelection, newValue, oldValue);
        }
    }
}
