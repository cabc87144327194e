namespace Mivotor.Chromeleon.RawData
{
    /// <summary>Enumerates the kinds of raw spectra.</summary>
    public enum RawSpectraKind
    {
        /// <summary>The UnknownEnumValue enum value.</summary>
        UnknownEnumValue = 0,
        /// <summary>CompleteSpectra enum value.</summary>
        /// <remarks>Every spectrum has the same number of points, and the same value
        /// on the X axis for each point.</remarks>
        CompleteSpectra =1,
        /// <summary>The scans of an MS raw file; each may have its own number of points.</summary>
        MS = 2,
        /// <summary>Spectra taken one by one (a library's spectra): each has its own points.</summary>
        Individual = 3,
        /// <summary>The older data system's name for complete spectra (its 3D data array).</summary>
        Array = CompleteSpectra,
    }
}
