// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: a spectrum of a spectral library as its callers take it.
using System;
using System.Collections.Generic;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// A library spectrum: values from <see cref="WavelengthMin"/> (1/10 nm) on in steps of the
  /// wavelength increment, retention time in 1/100 s.
  /// </summary>
  public class CsLibSpectrum
  {
    public CsLibSpectrum()
    {
      DataPoints = new List<float>();
    }

    public string Name { get; set; }

    public string Comment { get; set; }

    public string Dimension { get; set; }

    public string XDimension { get; set; }

    public string DetectorName { get; set; }

    public double RetentionTime { get; set; }

    public double WavelengthMin { get; set; }

    public double WavelengthIncrement { get; set; }

    public List<float> DataPoints { get; private set; }

    public DateTime OpTime { get; set; }

    public string OpId { get; set; }

    public double GetWavelengthIncrementAsDouble()
    {
      return WavelengthIncrement;
    }
  }
}
