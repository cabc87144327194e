using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Library Search Extensions
    /// </summary>
    public static class MsLibraryScreeningExtensions
    {
        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="searchType">The search type.</param>
        /// <returns>A localized string.</returns>
        public static string ToLocalizedString( this MSSearchType searchType )
        {
            // An unmapped search type shows its enum name.
            switch ( searchType )
            {
                case MSSearchType.Identity:
                    // The resource key is spelled this way, and that spelling must match the
                    // resource file.
                    return Enums.MsSearchType_Identitiy;
                case MSSearchType.Similarity:
                    return Enums.MsSearchType_Similarity;
                case MSSearchType.UnknownEnumValue:
                    return Enums.MsSearchType_UnknownEnumValue;
                default:
                    return searchType.ToString();
            }
        }


        /// <summary>
        /// Implements a static toString method. - Gets the localized description according to the current locale.
        /// </summary>
        /// <param name="searchMode">The search mode.</param>
        /// <returns>A localized string.</returns>
        public static string ToLocalizedString( this MSSearchMode searchMode )
        {
            // Any mode not listed here falls back to its enum name.
            switch ( searchMode )
            {
                case MSSearchMode.Normal:
                    return Enums.MsSearchMode_Normal;
                case MSSearchMode.Quick:
                    return Enums.MsSearchMode_Quick;
                case MSSearchMode.Penalize:
                    return Enums.MsSearchMode_Penalize;
                case MSSearchMode.Simple:
                    return Enums.MsSearchMode_Simple;
                case MSSearchMode.Loss:
                    return Enums.MsSearchMode_Loss;
                case MSSearchMode.Hybrid:
                    return Enums.MsSearchMode_Hybrid;
                case MSSearchMode.Peptide:
                    return Enums.MsSearchMode_Peptide;
                case MSSearchMode.UnknownEnumValue:
                    return Enums.MsSearchMode_UnknownEnumValue;
                default:
                    return searchMode.ToString();
            }
        }
    }
}
