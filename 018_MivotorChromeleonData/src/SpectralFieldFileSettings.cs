namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Stores the settings of loading a spectra file (XLD or SP)
  /// </summary>
  internal class SpectralFieldFileSettings
  {
    public SpectralFieldFileSettings()
    {
      // Null FileId and -1 mark settings where no file and no load-size limit have been given.
      FileId = null;
      SpectraPerLoadOperation = -1;
    }

    /// <summary>
    /// Gets or sets the identifier of the source file
    /// </summary>
    public string FileId { get; set; }

    internal byte[] RawFileHash { get; set; }

    /// <summary>
    /// Gets or sets the maximum number of spectra to load at once
    /// </summary>
    public int SpectraPerLoadOperation { get; set; }
  }
}
