/*
 * Turns a scoring type value into its text through EnumHelper's enum description lookup.
 */
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    public static class ScoringTypeExtensions
    {
        public static string ToLocalizedString(this ScoringType value)
        {
            return EnumHelper.GetEnumDescription(value);
        }
    }
}
