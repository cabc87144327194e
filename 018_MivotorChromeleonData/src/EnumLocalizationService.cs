/*
 * Provides the shared general-purpose enum localization service. It is created once on first
 * access under a lock and adds only its identifier to the base class behaviour.
 */
namespace Mivotor.Chromeleon.Data
{
  internal class EnumLocalizationService : EnumLocalizationServiceBase
  {
    private const string EnumLocalizationServiceId = "EnumLocalizationService";
    private static EnumLocalizationService s_Instance;
    private static readonly object s_SyncRoot = new object();

    /// <summary>
    /// The private constructor leaves Instance as the only way to obtain the service.
    /// </summary>
    private EnumLocalizationService()
    {
    }

    public static EnumLocalizationService Instance
    {
      get
      {
        lock (s_SyncRoot)
        {
          if (s_Instance == null)
          {
            s_Instance = new EnumLocalizationService();
          }
        }

        return s_Instance;
      }
    }

    public override string Identifier => EnumLocalizationServiceId;
  }
}
