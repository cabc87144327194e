/*
 * Declares three empty internal classes deriving from MassParameters, each tagged with a
 * GlobalizedType attribute that gives all three the same BaseName string.
 */
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    /// <summary>
    /// Adds no members, so only the type itself and this attribute set it apart from
    /// MassParameters.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    internal class NoiseParameters : MassParameters
    {

    }

    /// <summary>
    /// Same BaseName as the other two classes.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    internal class BaselineParameters : MassParameters
    {

    }

    /// <summary>
    /// Same BaseName as the other two classes.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.MassSpectrumResources")]
    internal class SignalToNoiseParameters : MassParameters
    {

    }
}
