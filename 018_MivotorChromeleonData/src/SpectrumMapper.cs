namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Implements the IDataItemMapper interface for data items of the type Spectrum. Basically that's the same
  /// as SpectrumMapperBase
  /// </summary>
  internal class SpectrumMapper : SpectrumMapperBase
  {
    /// <summary>
    /// Initializes a new instance of the DataItemMapper class for data items of type Spectrum
    ///  </summary>
    /// <param name="connectionAdapter">Database connection adapter.</param>
    public SpectrumMapper(DbConnectionAdapter connectionAdapter)
      : base(connectionAdapter, typeof(IReferenceSpectrum))
    {
    }
  }
}
