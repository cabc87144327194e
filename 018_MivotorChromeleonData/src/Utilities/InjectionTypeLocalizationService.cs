/*
 * Exposes the single shared injection type localization service. Lazy<T> creates it thread-safely
 * on the first read of Instance, and it supplies only the identifier to the base class.
 */
namespace Mivotor.Chromeleon.Data.Utilities
{
  using System;
  
  internal class InjectionTypeLocalizationService : InjectionTypeLocalizationServiceBase
  {
    private static readonly Lazy<InjectionTypeLocalizationService> s_Instance = new Lazy<InjectionTypeLocalizationService>(() => new InjectionTypeLocalizationService());
    private static readonly string s_Identifier = "InjectionTypeLocalizationService";

    private InjectionTypeLocalizationService()
    {
    }

    public override string Identifier => s_Identifier;

    public static InjectionTypeLocalizationService Instance => s_Instance.Value;
  }
}
