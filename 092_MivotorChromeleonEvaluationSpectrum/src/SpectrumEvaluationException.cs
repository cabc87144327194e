using System;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>A spectrum cannot be evaluated: the injection has no spectral field of the detector asked for.</summary>
    [Serializable]
    public class SpectrumEvaluationException : Exception
    {
        public SpectrumEvaluationException(string message)
            : base(message)
        {
        }
    }
}
