/*
 * Localizes detection-related enum keys from the resource set "Interfaces.Resources.Detection" in
 * the namespace of IDataItem, and adds one extra key, "<Initial>", which is served from the
 * resource entry "Initial". GetLocalizedString sends that key to the "Initial" entry, and GetKeys
 * performs the reverse mapping. A shared instance is created under a lock on first access, but the
 * constructor is public, so separate instances can also be made.
 */
namespace Mivotor.Chromeleon.Data
{
  using System.Collections.Generic;
  
  internal class DetectionLocalizationService : EnumLocalizationServiceBase
  {
    public const string InitialRetentionTimeName = "<Initial>";
    private const string InitialRetentionTimeResourceKey = "Initial";
    private const string DetectionLocalizationServiceId = "DetectionLocalizationService";
    private static DetectionLocalizationService s_Instance;
    private static readonly object s_SyncRoot = new object();

    public DetectionLocalizationService()
    {
    }

    public static DetectionLocalizationService Instance
    {
      get
      {
        // Both the null check and the creation sit inside the lock, so concurrent first calls
        // still produce a single shared instance.
        lock (s_SyncRoot)
        {
          if (s_Instance == null)
          {
            s_Instance = new DetectionLocalizationService();
          }
        }

        return s_Instance;
      }
    }

    public override IList<string> GetKeys(string localizedValue)
    {
      var keys = base.GetKeys(localizedValue);
      // The keys found by the base lookup are kept, and "<Initial>" is appended after them only
      // when the text equals what the "Initial" entry localizes to.
      if (string.Equals(localizedValue, base.GetLocalizedString(InitialRetentionTimeResourceKey)))
      {
        keys.Add(InitialRetentionTimeName);
      }

      return keys;
    }

    public override string GetLocalizedString(string key)
    {
      // The match is ordinal and ignores case, so "<initial>" is treated the same as "<Initial>".
      if (InitialRetentionTimeName.Equals(key, System.StringComparison.OrdinalIgnoreCase))
      {
        return base.GetLocalizedString(InitialRetentionTimeResourceKey);
      }
      else
      {
        return base.GetLocalizedString(key);
      }
    }

    protected override string ResourceBaseName => typeof(IDataItem).Namespace + ".Interfaces.Resources.Detection";


    public override string Identifier => DetectionLocalizationServiceId;
  }
}
