/*
 * Value equality and hashing for ISmartDetection, covering three scalar settings plus the ordered
 * list of detection settings. The list is compared item by item through a shared
 * SmartDetectionSettingComparer.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    public static class SmartDetectionHelper
    {
        /// <summary>
        /// SmartDetectionSettingComparer has no fields, so one instance serves every comparison.
        /// </summary>
        private static readonly SmartDetectionSettingComparer s_Comparer = new SmartDetectionSettingComparer();
            
        public static bool IsEqual(this ISmartDetection original, ISmartDetection other)
        {
            if (Object.ReferenceEquals(original, other))
                return true;

            if (original == null || other == null)
                return false;

            // SequenceEqual needs the same count and the same order of settings, so a reordered
            // list is unequal.
            return original.BaselineNoiseRange.IsEqual(other.BaselineNoiseRange) &&
                   original.CobraSmoothingWidth.IsEqualValue(other.CobraSmoothingWidth) &&
                   original.ConsiderVoidPeak.IsEqualValue(other.ConsiderVoidPeak) &&
                   original.SmartDetectionSettings.SequenceEqual(other.SmartDetectionSettings, s_Comparer);
        }

        public static int GetComparerHashCode(this ISmartDetection detection)
        {
            if (detection == null)
                return 0;

            int result = detection.BaselineNoiseRange.GetComparerHashCode() ^ 
                         detection.CobraSmoothingWidth.GetValueHashCode() ^ 
                         detection.ConsiderVoidPeak.GetValueHashCode();

            // XOR over the settings ignores their order; equal lists still get equal hashes,
            // because equality is the stricter test.
            foreach (var setting in detection.SmartDetectionSettings)
            {
                result ^= setting.GetComparerHashCode();
            }

            return result;
        }
    }
}
