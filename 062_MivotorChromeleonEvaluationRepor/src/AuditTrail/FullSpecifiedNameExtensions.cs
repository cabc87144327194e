using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// A class with extension methods to support full specified name operations.
    /// </summary>
    internal static class FullSpecifiedNameExtensions
    {
        /// <summary>
        /// A character to separate parts of a full specified name.
        /// </summary>
        public const char Separator = '.';

        /// <summary>
        /// Checks if the full specified path contains the sub name.
        /// </summary>
        /// <param name="fullSpecifiedPath">The full specified path.</param>
        /// <param name="subName">The sub name.</param>
        /// <returns>True, if the sub name is found inside the full specified path, otherwise false.</returns>
        public static bool ContainsSubName(this string fullSpecifiedPath, string subName)
        {
            // Null or empty arguments throw ArgumentException.
            ValidateParams(fullSpecifiedPath, subName);
            return ContainsSubName(fullSpecifiedPath, subName, 0);
        }
        
        /// <summary>
        /// Checks if the full specified path ends with the sub name.
        /// </summary>
        /// <param name="fullSpecifiedPath">The full specified path.</param>
        /// <param name="subName">The sub name.</param>
        /// <returns>True, if the end of the full specified path ends with the sub name, otherwise false.</returns>
        public static bool EndsWithSubName(this string fullSpecifiedPath, string subName)
        {
            ValidateParams(fullSpecifiedPath, subName);

            // Only the last occurrence is checked, so a subName that occurs earlier in the path
            // cannot produce a match on its own.
            int index = fullSpecifiedPath.LastIndexOf(subName, StringComparison.InvariantCultureIgnoreCase);
            if (index < 0)
            {
                return false;
            }

            if (index + subName.Length != fullSpecifiedPath.Length)
            {
                return false; // End not reached.
            }

            // The match must start a segment. For example, "A.BFlow" does not end with the sub
            // name "Flow".
            if ((index == 0) || (fullSpecifiedPath[index - 1] == Separator))
            {
                return true;
            }

            return false;
        }

        private static void ValidateParams(string fullSpecifiedPath, string subName)
        {
            if (string.IsNullOrEmpty(fullSpecifiedPath))
            {
                throw new ArgumentException("fullSpecifiedPath must not be null or empty");
            }
            if (string.IsNullOrEmpty(subName))
            {
                throw new ArgumentException("subName must not be null or empty");
            }
        }

        private static bool ContainsSubName(string fullSpecifiedPath, string subName, int startIndex)
        {
            // This checks whether subName fills a whole segment starting at startIndex, then
            // recurses to the start of the next segment. For example, "Pump.Flow.Nominal" contains
            // "Flow" but not "Flo".
            int endIndex = startIndex + subName.Length;
            if (endIndex > fullSpecifiedPath.Length)
            {
                return false; // Sub path does not fit anymore
            }
            if ((endIndex == fullSpecifiedPath.Length) || (fullSpecifiedPath[endIndex] == Separator))
            {
                string currentSubPath = fullSpecifiedPath.Substring(startIndex, subName.Length);
                if (currentSubPath.Equals(subName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            int index = fullSpecifiedPath.IndexOf(Separator, startIndex);
            if (index < 0)
            {
                return false;
            }

            return ContainsSubName(fullSpecifiedPath, subName, index + 1); 
        }
    }
}
