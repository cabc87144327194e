namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Names of the properties defined by the interface <see cref="IMassTraceExtractionSettings"/>
    /// </summary>
    public static class MassTraceExtractionSettingsPropertyNames
    {
        /// <summary>
        /// The name of the extraction window property.
        /// </summary>
		public static string ExtractionWindow = "ExtractionWindow";

        /// <summary>
        /// The name of the mass trace settings list property.
        /// </summary>
		public static string MassTraceSettingsList = "MassTraceSettingsList";

        /// <summary>
        /// The name of the quantitation peak property.
        /// </summary>
		public static string QuanPeak = "QuanPeak";
    }

    /// <summary>
    /// Provides helper methods for mass trace extraction settings.
    /// </summary>
    public static class MassTraceExtractionSettingsHelper
    {
        /// <summary>
        /// One shared comparer is enough because the comparer holds no state.
        /// </summary>
        private static readonly MassTraceSettingsComparer s_Comparer = new MassTraceSettingsComparer();

        /// <summary>
        /// Determines whether two instances of mass trace extraction settings are equal.
        /// Two mass trace extraction settings are equal if they contain the same values.
        /// </summary>
        /// <param name="original">A mass trace extraction window.</param>
        /// <param name="other">The other mass trace extraction window.</param>
        /// <returns><c>true</c> if both mass trace extraction windows are equal.</returns>
        public static bool IsEqual(this IMassTraceExtractionSettings original, IMassTraceExtractionSettings other)
        {
            if (ReferenceEquals(original, other))
            {
                return true;
            }
            if ((original == null) || (other == null))
            {
                return false;
            }
            // The list comparison is ordered: the same traces in a different order are not equal.
            return original.ExtractionWindow.IsEqual(other.ExtractionWindow)
                   && System.Linq.Enumerable.SequenceEqual(original.MassTraceSettingsList,
                                                           other.MassTraceSettingsList, s_Comparer)
                   && original.HasSameQuanPeak(other);
        }

        /// <summary>
        /// Determines whether the passed settings have equal quan peaks.
        /// </summary>
        /// <param name="original">Mass trace extraction settings to compare with <paramref name="other"/>.</param>
        /// <param name="other">Mass trace extraction settings to compare with <paramref name="original"/>.</param>
        private static bool HasSameQuanPeak(this IMassTraceExtractionSettings original, IMassTraceExtractionSettings other)
        {
            // Quan peaks are compared by their position in each list rather than by reference,
            // because each instance holds its own settings objects.
            return (original.QuanPeak == null && other.QuanPeak == null)
                   || (original.QuanPeak != null && other.QuanPeak != null
                       && original.MassTraceSettingsList.IndexOf(original.QuanPeak) == other.MassTraceSettingsList.IndexOf(other.QuanPeak));
        }

        /// <summary>
        /// Gets the hash code of some settings
        /// that fulfills the contract that for two equal mass trace settings
        /// the hash code of both settings is the same.
        /// </summary>
        /// <param name="settings">The original settings.</param>
        public static int GetComparerHashCode(this IMassTraceExtractionSettings settings)
        {
            if (settings == null)
            {
                return 0;
            }
            // XOR of the item hashes ignores order, unlike IsEqual; that still holds the hash
            // rule, since equal settings hash equally and reordered ones merely collide.
            var hashCode = settings.ExtractionWindow.GetComparerHashCode();
            foreach (var singleSetting in settings.MassTraceSettingsList)
            {
                hashCode ^= singleSetting.GetComparerHashCode();
            }
            if (settings.QuanPeak != null)
            {
                // The +1 keeps a quan peak at index 0 from adding nothing; for example index 0
                // mixes in 1 and index 2 mixes in 3.
                hashCode ^= settings.MassTraceSettingsList.IndexOf(settings.QuanPeak)+1;
            }
            return hashCode;
        }
    }
}
