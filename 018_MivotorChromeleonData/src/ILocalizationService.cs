namespace Mivotor.Chromeleon.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Translates between keys and their localized texts for one set of values, named by Identifier.
    /// </summary>
    internal interface ILocalizationService
    {
        string Identifier { get; }

        /// <summary>
        /// Returns every key whose localized text is the given value; empty where none is.
        /// </summary>
        IList<string> GetKeys(string localizedValue);

        /// <summary>
        /// Returns the localized text of the key, or the key itself where none is found.
        /// </summary>
        string GetLocalizedString(string key);
    }
}
