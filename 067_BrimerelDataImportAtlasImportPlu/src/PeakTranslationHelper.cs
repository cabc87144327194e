/*
 * Turns numeric peak flags from Atlas into short display text. TranslateFeatures builds a peak
 * type code from PeakFeaturesValues flags. TranslateUserEquationWarnings lists which user
 * equations, numbered 1 to 5, carry a warning bit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal static class PeakTranslationHelper
    {
        private const int MaxUserEquations = 5;
        private const int LowByteShift = 8;

        public static string TranslateFeatures(PeakFeaturesValues features)
        {
            string featuresString = string.Empty;
            bool isAllPeaks = true;
            // Enum.GetValues returns members sorted by value, so display names are appended in
            // that order.
            foreach (PeakFeaturesValues enumField in Enum.GetValues(typeof(PeakFeaturesValues)))
            {
                // When both BLOB and BUNCHED are set, they are written once as BB at the BLOB
                // member, and the BUNCHED member is skipped below.
                if (enumField == PeakFeaturesValues.BLOB
                    && features.HasFlag(PeakFeaturesValues.BLOB) && features.HasFlag(PeakFeaturesValues.BUNCHED))
                {
                    featuresString += "BB";
                    isAllPeaks = false;
                    continue;
                }

                // Handle vice versa in the case of Bunched Blob
                if (enumField == PeakFeaturesValues.BUNCHED
                    && features.HasFlag(PeakFeaturesValues.BLOB) && features.HasFlag(PeakFeaturesValues.BUNCHED))
                {
                    continue;
                }

                if (!features.HasFlag(enumField))
                {
                    continue;
                }

                string displayName = EnumDisplayNameAttribute.GetDisplayName(enumField, ',');
                // The containment check stops a display name from being added twice, whether
                // several members share it or it already appears inside the string.
                if (!featuresString.Contains(displayName))
                {
                    featuresString += displayName;
                }

                // This test ignores enumField, so any iteration that reaches here with one of
                // these four flags set in features clears isAllPeaks.
                if (features.HasFlag(PeakFeaturesValues.BLOB)
                    || features.HasFlag(PeakFeaturesValues.BUNCHED)
                    || features.HasFlag(PeakFeaturesValues.NOIDEALIZE_IDEALIZE)
                    || features.HasFlag(PeakFeaturesValues.NOIDEALIZE_NOIDEALIZE))
                {
                    isAllPeaks = false;
                }
            }

            if (isAllPeaks)
            {
                // Features without any of those four flags get a VV prefix.
                featuresString = "VV" + featuresString;
            }

            return featuresString;
        }

        public static string TranslateUserEquationWarnings(uint userEqWarning)
        {
            var warningText = "No Error";
            if (((QuantWarningValues)userEqWarning).HasFlag(QuantWarningValues.USER_EQUATION_WARNING))
            {
                var warningBuilder = new StringBuilder();
                warningBuilder.Append("E(");
                // XOR clears the USER_EQUATION_WARNING bit, which is known to be set here, and the
                // shift moves the per-equation bits down. For example, remaining bits 0x0500
                // become 0b101, giving E(1,3).
                var warningFlags = (userEqWarning ^ (uint)QuantWarningValues.USER_EQUATION_WARNING) >> LowByteShift;
                var isFooterNeeded = false;
                // Only the lowest five bits are read; with none of them set the result is E().
                for (var i = 0; i < MaxUserEquations; i++)
                {
                    if (((warningFlags >> i) & 1) != 0)
                    {
                        if (isFooterNeeded)
                        {
                            warningBuilder.Append(",");
                        }

                        warningBuilder.Append((i + 1).ToString(CultureInfo.InvariantCulture));
                        isFooterNeeded = true;
                    }
                }

                warningBuilder.Append(")");
                warningText = warningBuilder.ToString();
            }
            return warningText;
        }
    }
}
