using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>
    /// The localization services of named values, by their identifiers: the parts that name values
    /// register their services here, so that named values read from storage are shown localized again.
    /// </summary>
    public class LocalizationServiceFactory : Dictionary<string, ILocalizationService>
    {
        private static readonly LocalizationServiceFactory s_Instance = new LocalizationServiceFactory();

        private LocalizationServiceFactory()
            : base(StringComparer.Ordinal)
        {
        }

        public static LocalizationServiceFactory Instance
        {
            get { return s_Instance; }
        }

        /// <summary>The service registered under the identifier; null where none is.</summary>
        public ILocalizationService Find(string identifier)
        {
            ILocalizationService service;
            lock (this)
            {
                return identifier != null && TryGetValue(identifier, out service) ? service : null;
            }
        }
    }
}
