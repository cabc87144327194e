/*
 * Creates a new Cm6CustomSpectraFilterBuilder, with an empty And-joined model, on each call.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  internal class Cm6CustomSpectraFilterBuilderFactory : ICm6CustomSpectraFilterBuilderFactory
  {
    public ICm6CustomSpectraFilterBuilder CreateBuilder()
    {
      return new Cm6CustomSpectraFilterBuilder();
    }
  }
}
