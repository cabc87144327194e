/*
 * Value equality and a matching hash for ISmartDetectionSetting, plus an IEqualityComparer wrapper
 * so that LINQ calls such as SequenceEqual in SmartDetectionHelper can use them.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    public static class SmartDetectionSettingHelper
    {
        public static bool IsEqual(this ISmartDetectionSetting original, ISmartDetectionSetting other)
        {
            if (Object.ReferenceEquals(original, other))
                return true;

            if (original == null || other == null)
                return false;

            // The parameter name is checked first; the remaining fields are left to
            // DetectionSettingBaseHelper.
            return original.ParameterName == other.ParameterName &&
                   DetectionSettingBaseHelper.IsEqual(original, other);
        }

        public static int GetComparerHashCode(this ISmartDetectionSetting setting)
        {
            if (setting == null)
                return 0;

            // + binds tighter than ^, so this is (name hash + 1) XOR the base hash.
            return setting.ParameterName.GetHashCode() + 1 ^ DetectionSettingBaseHelper.GetComparerHashCode(setting);
        }
    }

    public class SmartDetectionSettingComparer : IEqualityComparer<ISmartDetectionSetting>
    {
        public bool Equals(ISmartDetectionSetting original, ISmartDetectionSetting other)
        {
            // Works for a null original too, because IsEqual is an extension method and is called
            // statically.
            return original.IsEqual(other);
        }

        public int GetHashCode(ISmartDetectionSetting obj)
        {
            return obj.GetComparerHashCode();
        }
    }
}
