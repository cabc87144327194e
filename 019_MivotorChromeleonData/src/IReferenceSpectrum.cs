namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A spectrum stored as a reference for spectra comparison.
    /// </summary>
    public interface IReferenceSpectrum : ISelfContainedSpectrum
    {
    }
}
