// Work in progress: types that 062 names and no part declares, declared here only in the shape 062's
// declarations need so that its method bodies can be compiled and counted. Each one leaves this file when it
// is written for real in the part (or new part) whose namespace it continues:
// - Mivotor.Chromeleon.Evaluation.Spectrum (092): spectrum evaluators and filters, library search hits, purity;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    public interface ISpectrumEvaluator
    {
    }

    public class SpectrumFilter : ISpectrumFilter
    {
    }

    public class SearchHitCollection : Collection<SearchHit>
    {
    }

    public class PeakPurityResults
    {
    }
}

