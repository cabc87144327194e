// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: a spectra file (*.uv) of a ChemStation data folder.
using System;
using System.Collections.Generic;
using Brimerel.DataImport.ChemStationImportPlugin.Properties;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// A ChemStation spectra file (*.uv, format "131"): the header of <see cref="CsRawFile"/>, the
  /// number of spectra (big-endian int32) at 0x116, the factor that turns stored values into the
  /// unit (big-endian double) at 0xC0D, the unit (UTF-16 text) at 0xC15; the spectra from 0x1000,
  /// each a record (numbers little-endian) of its length in bytes (uint16), its time (ms, uint32),
  /// its first and last wavelength and their step (1/20 nm, uint16 each), 8 bytes not used, and a
  /// value a wavelength as the difference to the previous one (int16), where -32768 is followed by
  /// a value itself (int32).
  /// </summary>
  public class CsRawRead3D : CsRawFile
  {
    private const int SpectrumCountOffset = 0x116;
    private const int FactorOffset = 0xC0D;
    private const int UnitOffset = 0xC15;

    private static readonly string[] SpectraVersions = { "131" };

    public CsRawRead3D(string fileName)
      : base(fileName)
    {
    }

    public string Unit { get; private set; }

    public IList<CsSpectrum> Spectra { get; private set; }

    protected override ICollection<string> Versions
    {
      get { return SpectraVersions; }
    }

    protected override int DataOffset
    {
      get { return 0x1000; }
    }

    protected override string NotOfThisFormatMessage
    {
      get { return Resources.ErrorNotChemStationSpectraFile; }
    }

    protected override void ReadData()
    {
      Unit = ReadText(UnitOffset);
      double factor = ReadDoubleBigEndian(FactorOffset);
      int count = ReadInt32BigEndian(SpectrumCountOffset);

      var spectra = new List<CsSpectrum>(count);
      int record = DataOffset;
      for (int s = 0; s < count && record + 22 <= m_Bytes.Length; s++)
      {
        int length = BitConverter.ToUInt16(m_Bytes, record);
        double time = BitConverter.ToUInt32(m_Bytes, record + 2) / 60000.0;
        int first = BitConverter.ToUInt16(m_Bytes, record + 6);
        int last = BitConverter.ToUInt16(m_Bytes, record + 8);
        int step = BitConverter.ToUInt16(m_Bytes, record + 10);
        int points = step == 0 ? 1 : (last - first) / step + 1;

        var spectrum = new CsSpectrum(time, new double[points], new double[points]);
        int offset = record + 20;
        long value = 0;
        for (int i = 0; i < points; i++)
        {
          short difference = BitConverter.ToInt16(m_Bytes, offset);
          offset += 2;
          if (difference == short.MinValue)
          {
            value = BitConverter.ToInt32(m_Bytes, offset);
            offset += 4;
          }
          else
          {
            value += difference;
          }
          spectrum.Wavelengths[i] = (first + i * step) / 20.0;
          spectrum.Values[i] = value * factor;
        }

        spectra.Add(spectrum);
        record += length;
      }

      Spectra = spectra;
    }
  }

  /// <summary>One spectrum of a spectra file: its time (minutes), wavelengths (nm) and values.</summary>
  public class CsSpectrum
  {
    public CsSpectrum(double time, double[] wavelengths, double[] values)
    {
      Time = time;
      Wavelengths = wavelengths;
      Values = values;
    }

    public double Time { get; private set; }

    public double[] Wavelengths { get; private set; }

    public double[] Values { get; private set; }
  }
}
