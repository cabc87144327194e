/*
 * Maps SampleType names to localized strings and back, using a table built once in the static
 * constructor from every SampleType value except Template__. Each entry stores the enum name and
 * the text localized at type initialization. GetKeys compares against that stored text, while
 * GetLocalizedString localizes the value again on each call. Unknown input yields an empty list or
 * null.
 */
namespace Mivotor.Chromeleon.Data.Utilities
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  
  /// <summary>
  /// Provides static methods for mapping Sample Types to localized strings and vice-versa.
  /// </summary>
  internal abstract class InjectionTypeLocalizationServiceBase : EnumLocalizationServiceBase
  {
    private static readonly List<InjectionTypeData> s_InjectionTypes = new List<InjectionTypeData>();

    static InjectionTypeLocalizationServiceBase()
    {
      lock (s_InjectionTypes)
      {
        // Template__ is left out, so it can be neither localized nor looked up through this
        // service.
        var injectionTypes = from item in Enum.GetValues(typeof(SampleType)).Cast<SampleType>() where item != SampleType.Template__ select item;
        var injectionTypeDatas = from item in injectionTypes select new InjectionTypeData(item);
        s_InjectionTypes.AddRange(injectionTypeDatas);
      }
    }

    protected InjectionTypeLocalizationServiceBase()
    {
    }

    public override IList<string> GetKeys(string localizedString)
    {
      // String == is ordinal and case-sensitive. At most one key is returned, from the first
      // matching entry, and the list is empty when nothing matches.
      var injectionTypeData = s_InjectionTypes.FirstOrDefault(item => item.LocalizedString == localizedString);
      var name = injectionTypeData?.Name;

      var keys = new List<string>();
      if (!string.IsNullOrEmpty(name))
      {
        keys.Add(name);
      }

      return keys;
    }

    public override string GetLocalizedString(string name)
    {
      // The name must match the enum's ToString exactly. An unknown or null name returns null.
      var injectionTypeData = s_InjectionTypes.FirstOrDefault(item => item.Name == name);
      var localizedString = injectionTypeData?.InjectionType.ToLocalizedString();

      return localizedString;
    }

    /// <summary>
    /// One entry per sample type, holding the enum value, its name and its localized text, all
    /// fixed at construction.
    /// </summary>
    private class InjectionTypeData
    {
      public InjectionTypeData(SampleType injectionType)
      {
        InjectionType = injectionType;
        Name = InjectionType.ToString();
        LocalizedString = InjectionType.ToLocalizedString();
      }

      public SampleType InjectionType { get; private set; }

      public string Name { get; private set; }

      public string LocalizedString { get; private set; }
    }
  }
}
