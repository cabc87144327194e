/*
 * Supplies display labels from Resources.Detection for three enums: rider detection modes,
 * baseline types and smart detection parameter names. The parameter names come in a full form and
 * a shortened form, the short one read from entries suffixed _Short. Each method is an independent
 * switch with no shared state, and anything not listed returns the enum's name, or its number if
 * undefined. The two parameter-name switches list the same 25 members in the same order, so a
 * member added to one must be added to the other, or it will show its raw name in that form.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class SmartDetectionSettingExtensions
    {
        /// <summary>
        /// Reads Resources.Detection rather than Resources.Enums, unlike the procedure, sample and
        /// spectra converters, so these labels live in a different resource table.
        /// </summary>
        public static string ToLocalizedString(this RiderDetection type)
        {
            switch (type)
            {
                case RiderDetection.FrontOnly:
                    return Resources.Detection.FrontOnly;
                case RiderDetection.Off:
                    return Resources.Detection.Off;
                case RiderDetection.On:
                    return Resources.Detection.On;
                case RiderDetection.TailOnly:
                    return Resources.Detection.TailOnly;
                // An out-of-range RiderDetection cast from an integer lands here and shows as
                // digits.
                default:
                    return type.ToString();
            }
        }

        /// <summary>
        /// Labels BaselineType values; the BaselineType member of SmartDetectionParameterName has
        /// its own separate resource entry, so the two texts are edited independently.
        /// </summary>
        public static string ToLocalizedString(this BaselineType type)
        {
            switch (type)
            {
                // Four baseline types have labels; extending BaselineType without adding a case
                // here shows the new member's code name.
                case BaselineType.ValleyToValley:
                    return Resources.Detection.ValleyToValley;
                case BaselineType.DropPerpendicular:
                    return Resources.Detection.DropPerpendicular;
                case BaselineType.LockAtCurrentLevel:
                    return Resources.Detection.LockAtCurrentLevel;
                case BaselineType.LockAtGlobalMinimum:
                    return Resources.Detection.LockAtGlobalMinimum;
                default:
                    return type.ToString();
            }
        }

        /// <summary>
        /// Full-length label for a parameter name; ToShortenedLocalizedString returns the compact
        /// form of the same 25 names.
        /// </summary>
        public static string ToLocalizedString(this SmartDetectionParameterName parameter)
        {
            switch (parameter)
            {
                // Every case returns the Resources.Detection property named exactly like the enum
                // member, so a new member needs a resource entry of that name and another of that
                // name plus _Short.
                case SmartDetectionParameterName.InhibitIntegration:
                    return Resources.Detection.InhibitIntegration;
                case SmartDetectionParameterName.BaselineType:
                    return Resources.Detection.BaselineType;
                case SmartDetectionParameterName.BaselinePoint:
                    return Resources.Detection.BaselinePoint;
                case SmartDetectionParameterName.MinimumBaselineBoxWidth:
                    return Resources.Detection.MinimumBaselineBoxWidth;
                case SmartDetectionParameterName.MinimumArea:
                    return Resources.Detection.MinimumArea;
                case SmartDetectionParameterName.MinimumHeight:
                    return Resources.Detection.MinimumHeight;
                case SmartDetectionParameterName.MinimumSignalNoiseRatio:
                    return Resources.Detection.MinimumSignalNoiseRatio;
                case SmartDetectionParameterName.MinimumRelativeHeight:
                    return Resources.Detection.MinimumRelativeHeight;
                case SmartDetectionParameterName.MinimumRelativeArea:
                    return Resources.Detection.MinimumRelativeArea;
                // MaximumWidth and MinimumWidth, like MinimumRiderRatio and MaximumRiderRatio
                // below, are separate members with separate entries, so each limit has its own
                // label.
                case SmartDetectionParameterName.MaximumWidth:
                    return Resources.Detection.MaximumWidth;
                case SmartDetectionParameterName.MinimumWidth:
                    return Resources.Detection.MinimumWidth;
                case SmartDetectionParameterName.DetectShoulderPeaks:
                    return Resources.Detection.DetectShoulderPeaks;
                case SmartDetectionParameterName.DetectNegativePeaks:
                    return Resources.Detection.DetectNegativePeaks;
                case SmartDetectionParameterName.MinimumRiderRatio:
                    return Resources.Detection.MinimumRiderRatio;
                case SmartDetectionParameterName.MaximumRiderRatio:
                    return Resources.Detection.MaximumRiderRatio;
                case SmartDetectionParameterName.RiderSkimming:
                    return Resources.Detection.RiderSkimming;
                case SmartDetectionParameterName.FrontingSensitivityFactor:
                    return Resources.Detection.FrontingSensitivityFactor;
                case SmartDetectionParameterName.TailingSensitivityFactor:
                    return Resources.Detection.TailingSensitivityFactor;
                // PeakGroupStart and PeakGroupEnd are distinct members, so each end of the group
                // gets its own text.
                case SmartDetectionParameterName.PeakGroupStart:
                    return Resources.Detection.PeakGroupStart;
                case SmartDetectionParameterName.PeakGroupEnd:
                    return Resources.Detection.PeakGroupEnd;
                // This is the label for the parameter named RiderDetection; the text for its
                // values comes from the RiderDetection overload above.
                case SmartDetectionParameterName.RiderDetection:
                    return Resources.Detection.RiderDetection;
                case SmartDetectionParameterName.SnapBaseline:
                    return Resources.Detection.SnapBaseline;
                // ConsiderVoidPeak, SmoothingWidth and BaselineNoiseRange share names with the
                // ISmartDetection members that SmartDetectionHelper compares (the smoothing one
                // there is CobraSmoothingWidth).
                case SmartDetectionParameterName.ConsiderVoidPeak:
                    return Resources.Detection.ConsiderVoidPeak;
                case SmartDetectionParameterName.SmoothingWidth:
                    return Resources.Detection.SmoothingWidth;
                case SmartDetectionParameterName.BaselineNoiseRange:
                    return Resources.Detection.BaselineNoiseRange;
                // An unlisted or undefined name shows as its code name or digits.
                default:
                    return parameter.ToString();
            }
        }

        
        /// <summary>
        /// Takes the same 25 members in the same order as ToLocalizedString and maps each to the
        /// entry of the same name with _Short appended.
        /// </summary>
        public static string ToShortenedLocalizedString(this SmartDetectionParameterName parameter)
        {
            switch (parameter)
            {
                case SmartDetectionParameterName.InhibitIntegration:
                    return Resources.Detection.InhibitIntegration_Short;
                case SmartDetectionParameterName.BaselineType:
                    return Resources.Detection.BaselineType_Short;
                case SmartDetectionParameterName.BaselinePoint:
                    return Resources.Detection.BaselinePoint_Short;
                case SmartDetectionParameterName.MinimumBaselineBoxWidth:
                    return Resources.Detection.MinimumBaselineBoxWidth_Short;
                case SmartDetectionParameterName.MinimumArea:
                    return Resources.Detection.MinimumArea_Short;
                case SmartDetectionParameterName.MinimumHeight:
                    return Resources.Detection.MinimumHeight_Short;
                case SmartDetectionParameterName.MinimumSignalNoiseRatio:
                    return Resources.Detection.MinimumSignalNoiseRatio_Short;
                case SmartDetectionParameterName.MinimumRelativeHeight:
                    return Resources.Detection.MinimumRelativeHeight_Short;
                case SmartDetectionParameterName.MinimumRelativeArea:
                    return Resources.Detection.MinimumRelativeArea_Short;
                case SmartDetectionParameterName.MaximumWidth:
                    return Resources.Detection.MaximumWidth_Short;
                case SmartDetectionParameterName.MinimumWidth:
                    return Resources.Detection.MinimumWidth_Short;
                case SmartDetectionParameterName.DetectShoulderPeaks:
                    return Resources.Detection.DetectShoulderPeaks_Short;
                case SmartDetectionParameterName.DetectNegativePeaks:
                    return Resources.Detection.DetectNegativePeaks_Short;
                case SmartDetectionParameterName.MinimumRiderRatio:
                    return Resources.Detection.MinimumRiderRatio_Short;
                case SmartDetectionParameterName.MaximumRiderRatio:
                    return Resources.Detection.MaximumRiderRatio_Short;
                case SmartDetectionParameterName.RiderSkimming:
                    return Resources.Detection.RiderSkimming_Short;
                case SmartDetectionParameterName.FrontingSensitivityFactor:
                    return Resources.Detection.FrontingSensitivityFactor_Short;
                case SmartDetectionParameterName.TailingSensitivityFactor:
                    return Resources.Detection.TailingSensitivityFactor_Short;
                case SmartDetectionParameterName.PeakGroupStart:
                    return Resources.Detection.PeakGroupStart_Short;
                case SmartDetectionParameterName.PeakGroupEnd:
                    return Resources.Detection.PeakGroupEnd_Short;
                case SmartDetectionParameterName.RiderDetection:
                    return Resources.Detection.RiderDetection_Short;
                case SmartDetectionParameterName.SnapBaseline:
                    return Resources.Detection.SnapBaseline_Short;
                case SmartDetectionParameterName.ConsiderVoidPeak:
                    return Resources.Detection.ConsiderVoidPeak_Short;
                case SmartDetectionParameterName.SmoothingWidth:
                    return Resources.Detection.SmoothingWidth_Short;
                case SmartDetectionParameterName.BaselineNoiseRange:
                    return Resources.Detection.BaselineNoiseRange_Short;
                // The fallback is the enum name, not the full label, so an unlisted member shows
                // the same raw text in both forms.
                default:
                    return parameter.ToString();
            }
        }
    }
}
