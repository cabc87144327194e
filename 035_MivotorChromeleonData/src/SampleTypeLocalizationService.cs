/*
 * Localizes sample type values and adds one extra key, Any, which maps to the AnySampleType
 * resource in both directions, ignoring case. A single lazily created instance is exposed through
 * Instance, and DetectionSettingListBase registers it under its Identifier.
 */
namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Chromeleon.Data.Utilities;
    using System;
    using System.Collections.Generic;

    internal class SampleTypeLocalizationService : InjectionTypeLocalizationServiceBase
    {
        private static readonly Lazy<SampleTypeLocalizationService> m_Instance = new Lazy<SampleTypeLocalizationService>(() => { return new SampleTypeLocalizationService(); });
        
        private SampleTypeLocalizationService()
            :
            base()
        {
        }

        public override String Identifier
        {
            get { return "SampleTypeLocalizationService"; }
        }

        public static SampleTypeLocalizationService Instance
        {
            get { return m_Instance.Value; }
        }

        public override IList<String> GetKeys(String localizedValue)
        {
            IList<String> keys = base.GetKeys(localizedValue);
            // Base keys come first, and Any is appended when the text equals the AnySampleType
            // resource ignoring case. localizedValue must not be null.
            if (localizedValue.Equals(Resources.AnySampleType, StringComparison.InvariantCultureIgnoreCase))
            {
                keys.Add("Any");
            }
            return keys;
        }

        public override String GetLocalizedString(String key)
        {
            String localized;
            // Any in any letter case maps to the resource; every other key goes to the base, and
            // key must not be null.
            if (key.Equals("Any", StringComparison.InvariantCultureIgnoreCase))
            {
                localized = Resources.AnySampleType;
            }
            else
            {
                localized = base.GetLocalizedString(key);
            }
            return localized;
        }
    }
}
