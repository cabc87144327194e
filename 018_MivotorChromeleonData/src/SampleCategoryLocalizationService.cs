using System;

namespace Mivotor.Chromeleon.Data
{
    internal class SampleCategoryLocalizationService : EnumLocalizationServiceBase
    {
        private const string SampleCategoryLocalizationServiceId = "SampleCategoryLocalizationService";
        private SampleCategoryLocalizationService() { }
        private static readonly Object s_SyncRoot = new Object();
        
        private static SampleCategoryLocalizationService s_Instance;
        public override string Identifier
        {
            get
            {
                return SampleCategoryLocalizationServiceId;
            }
        }

        public override System.Collections.Generic.IList<string> GetKeys(string localizedValue)
        {
            var keys = base.GetKeys(localizedValue);
            // Keys for numbered unknown categories are "Unknown" plus a number. For example, a
            // localized value of the unknown text followed by " 3" loses the unknown text, " 3"
            // parses as 3, and the base keys get "3" appended.
            if (keys.Count == 0)
            {
                // Not found, this can be because we added an optional number to the "unknown sample type" string
                var localizedUnknownSampleTypeString = base.GetLocalizedString(SampleCategory.Unknown.ToString());

                // Check if it contains the localized "unkown sample type" and an additional numeric value
                if (localizedValue.Contains(localizedUnknownSampleTypeString))
                {
                    int index;
                    var key = localizedValue.Replace(localizedUnknownSampleTypeString, string.Empty);
                    // The remainder must parse as an integer, so plain text around the unknown
                    // string yields no keys.
                    if (int.TryParse(key, out index))
                    {
                        // It's worth looking for this key
                        keys = base.GetKeys(localizedUnknownSampleTypeString);
                        for (int i = 0; i < keys.Count; i++)
                        {
                            // Keep the numeric value of the original key
                            keys[i] = keys[i] + index.ToString();
                        }
                    }
                }
            }
            return keys;
        }

        public override string GetLocalizedString(string key)
        {
            var localizedString = key;
            // This matches any key, other than the plain "Unknown" key, that contains the text
            // "Unknown". If the rest does not parse as an integer, the key is returned
            // untranslated.
            if (key != SampleCategory.Unknown.ToString() && key.Contains(SampleCategory.Unknown.ToString()))
            {
                // Check if it contains the "unkown sample type" value and an additional numeric value
                int index;
                var keyForTranslation = key.Replace(SampleCategory.Unknown.ToString(), string.Empty);
                if (int.TryParse(keyForTranslation, out index))
                {
                    // Localize the unknown sample type and append the numeric value
                    localizedString = base.GetLocalizedString(SampleCategory.Unknown.ToString()) + " " + index.ToString();
                }
            }
            else
            {
                localizedString = base.GetLocalizedString(key);
            }
            return localizedString;
        }

        public static SampleCategoryLocalizationService Instance
        {
            get
            {
                // The lock guards lazy creation, so all threads get the same single instance.
                lock(s_SyncRoot)
                {
                        if (s_Instance == null)
                    {
                        s_Instance = new SampleCategoryLocalizationService();
                            
                    }
            
                    return s_Instance;
                }
            }
        }
    }
}
