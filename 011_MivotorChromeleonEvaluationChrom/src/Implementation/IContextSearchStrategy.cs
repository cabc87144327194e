/*
 * Looks up the injection, raw signal reader and signal that belong to a given chromatogram.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
  interface IContextSearchStrategy
  {
    IInjection FindInjection(IChromatogram chromatogram);
    ISignalReader FindRawSignalReader(IChromatogram chromatogram);
    ISignal FindSignal(IChromatogram chromatogram);
  }
}
