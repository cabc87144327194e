/*
 * Maps each identification status to the localized caption used for navigator groups and to the
 * image shown beside a component. Both switches fall back for values they do not list. The caption
 * falls back to the enum name and the image falls back to the generic component image.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public static class IdentificationStatus_Extensions
    {
        /// <summary>
        /// ScoringFailed and NotConfirmed share the same caption, so the two groups built from them
        /// show the same text.
        /// </summary>
        public static string ToLocalizedCaptionName(this IdentificationStatus status)
        {
            switch (status)
            {
                case IdentificationStatus.None: return Resources.GROUP_COMPONENT_NOT_EVALUATED;
                case IdentificationStatus.NotDetected: return Resources.NAME_GROUP_COMPONENT_NOT_DETECTED;
                case IdentificationStatus.Detected: return Resources.NAME_GROUP_COMPONENT_DETECTED;
                case IdentificationStatus.ScoringFailed: return Resources.NAME_GROUP_COMPONENT_NOT_CONFIRMED;
                case IdentificationStatus.NotConfirmed: return Resources.NAME_GROUP_COMPONENT_NOT_CONFIRMED;
                case IdentificationStatus.Confirmed: return Resources.NAME_GROUP_COMPONENT_CONFIRMED;
                case IdentificationStatus.NotExpected: return Resources.NAME_GROUP_COMPONENT_NOT_EXPECTED;
                case IdentificationStatus.ScorePending: return Resources.NAME_GROUP_COMPONENT_SCORE_PENDING;
                default: return status.ToString();
            }
        }

        /// <summary>
        /// None and ScorePending share the plain component image, which is also the image for any
        /// unlisted status.
        /// </summary>
        public static Image ToImage(this IdentificationStatus status)
        {
            switch (status)
            {
                case IdentificationStatus.None:
                case IdentificationStatus.ScorePending: return NavigationImages.Component;
                case IdentificationStatus.NotDetected: return NavigationImages.ComponentNotFound;
                case IdentificationStatus.Detected: return NavigationImages.ComponentFound;
                case IdentificationStatus.ScoringFailed: return NavigationImages.CompositeScoringFailed;
                case IdentificationStatus.NotConfirmed: return NavigationImages.ComponentUnconfirmed;
                case IdentificationStatus.Confirmed: return NavigationImages.ComponentConfirmed;
                case IdentificationStatus.NotExpected: return NavigationImages.ComponentUnexpected;
                default: return NavigationImages.Component;
            }
        }
    }
}
