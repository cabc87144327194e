using System.Globalization;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Names of the properties defined by the interface <see cref="IMassTraceSettings"/>.
    /// </summary>
    public static class MassTraceSettingsPropertyNames
    {
        /// <summary>
        /// Name of the chromatogram extraction property.
        /// </summary>
        public static readonly string SignalExtraction = "SignalExtraction";

        /// <summary>
        /// Name of the detection property.
        /// </summary>
        public static readonly string Detection = "Detection";

        /// <summary>
        /// Name of the smoothing property.
        /// </summary>
        public static readonly string Smoothing = "Smoothing";

        /// <summary>
        /// Name of the use default smoothing property.
        /// </summary>
        public static readonly string UseDefaultSmoothing = "UseDefaultSmoothing";

        /// <summary>
        /// Name of the use default property.
        /// </summary>
        public static readonly string UseDefaultDetection = "UseDefaultDetection";

        /// <summary>
        /// Name of the peak ratio property.
        /// </summary>
        public static readonly string PeakRatio = "PeakRatio";
    }

    /// <summary>
    /// Provides helper methods for mass trace settings.
    /// </summary>
    public static class MassTraceSettingsHelper
    {
        /// <summary>
        /// Gets a description for the settings that can be used in the user interface.
        /// </summary>
        public static string GetDescription(this IMassTraceSettings settings)
        {
            MSTraceType traceType = settings.SignalExtraction.TraceType;
            string type = EnumHelper.GetEnumDescription(traceType);
            // SIM traces are described by their mass description; all other trace types by their
            // auto filter.
            string filter = (traceType == MSTraceType.SIM)
                ? settings.SignalExtraction.MassDescription : settings.SignalExtraction.AutoFilter;
            // Uses the current culture, so the text is for display only and not for storage or
            // comparison.
            return string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", type, filter);
        }

        /// <summary>
        /// Gets a short description for the settings that can be used in the user interface.
        /// </summary>
        public static string GetShortDescription(this IMassTraceSettings settings)
        {
            return settings.SignalExtraction.MassDescription;
        }

        /// <summary>
        /// Determines whether two instances of mass trace settings are equal. Two mass trace settings are equal if they contain the same values.
        /// </summary>
        /// <param name="original">A mass trace settings instance.</param>
        /// <param name="other">The other mass trace settings instance.</param>
        /// <returns><c>true</c> if both mass trace settings instances are equal.</returns>
        public static bool IsEqual(this IMassTraceSettings original, IMassTraceSettings other)
        {
            // Covers the case where both are null, which counts as equal.
            if (ReferenceEquals(original, other))
            {
                return true;
            }

            if (original == null || other == null)
            {
                return false;
            }

            // When a default is used the detailed detection or smoothing settings are ignored, so
            // two instances that differ only there still compare equal.
            if (original.UseDefaultDetection != other.UseDefaultDetection ||
                (!original.UseDefaultDetection && !original.Detection.IsEqual(other.Detection)))
            {
                return false;
            }

            if (original.UseDefaultSmoothing != other.UseDefaultSmoothing ||
                (!original.UseDefaultSmoothing && !original.Smoothing.IsEqual(other.Smoothing)))
            {
                return false;
            }

            // Peak ratio and signal extraction are always compared, whatever the default flags
            // say.
            return original.PeakRatio.IsEqual(other.PeakRatio) &&
                   original.SignalExtraction.IsEqual(other.SignalExtraction);
        }

        /// <summary>
        /// Gets the hash code of some settings
        /// that fulfills the contract that for two equal mass trace settings
        /// the hash code of both settings is the same.
        /// </summary>
        /// <param name="settings">The original settings.</param>
        public static int GetComparerHashCode(this IMassTraceSettings settings)
        {
            // Null hashes to 0, consistent with IsEqual treating two nulls as equal.
            if (settings == null)
            {
                return 0;
            }
            // Distinct constants per flag keep the flag combinations apart: for example both
            // defaults on give 2 ^ 8 = 10, both off give 1 ^ 4 = 5.
            var hashCode = (settings.UseDefaultDetection ? 2 : 1)
                           ^ (settings.UseDefaultSmoothing ? 8 : 4)
                           ^ settings.PeakRatio.GetComparerHashCode()
                           ^ settings.SignalExtraction.GetComparerHashCode();
            // Detection and smoothing only enter the hash when IsEqual compares them; mixing in
            // ignored values would give equal settings different hashes.
            if (!settings.UseDefaultDetection)
            {
                hashCode ^= settings.Detection.GetComparerHashCode();
            }
            if (!settings.UseDefaultSmoothing)
            {
                hashCode ^= settings.Smoothing.GetComparerHashCode();
            }
            return hashCode;
        }
    }

    /// <summary>
    /// Comparer class to compare mass trace settings.
    /// </summary>
    public class MassTraceSettingsComparer : System.Collections.Generic.IEqualityComparer<IMassTraceSettings>
    {
        /// <summary>
        /// Checks if the passed mass trace settings are equal.
        /// </summary>
        public bool Equals(IMassTraceSettings original, IMassTraceSettings other)
        {
            // Delegates so the comparer and the extension method can never disagree about
            // equality.
            return MassTraceSettingsHelper.IsEqual(original, other);
        }

        /// <summary>
        /// Gets the hash code of the passed mass trace settings.
        /// </summary>
        public int GetHashCode(IMassTraceSettings settings)
        {
            // Unlike Equals, this calls an extension method on the argument, which returns 0 for
            // null rather than throwing.
            return settings.GetComparerHashCode();
        }
    }
}
