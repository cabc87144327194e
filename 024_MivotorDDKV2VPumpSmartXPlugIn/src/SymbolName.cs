/*
 * Holds symbol names as constants, each string equal to its own identifier.
 */
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
  static class SymbolName
  {
    public const string PurgeViaSampler = "PurgeViaSampler";
    public const string SamplerDevice = "SamplerDevice";
    public const string ModelVariant = "ModelVariant";
  }
}
