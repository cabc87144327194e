// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: a signal file (*.ch) of a ChemStation data folder.
using System.Collections.Generic;
using Brimerel.DataImport.ChemStationImportPlugin.Properties;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// A ChemStation signal file (*.ch): the header of <see cref="CsRawFile"/>, the unit (UTF-16 text)
  /// at 0x104C, the signal's description ("DAD1 A, Sig=254,4 Ref=360,100") at 0x1075, the first and
  /// last point's time (ms, big-endian float) at 0x11A and 0x11E, the factor that turns stored
  /// values into the unit (big-endian double) at 0x127C; the points, equally spaced, from 0x1800:
  /// in format "179" little-endian doubles, in formats "130" and "181" differences to the previous
  /// value (big-endian int16) in blocks of a byte not used and a byte counting the block's values,
  /// where -32768 is followed by a value itself (big-endian int32).
  /// </summary>
  public class CsRawRead : CsRawFile
  {
    private const int StartTimeOffset = 0x11A;
    private const int EndTimeOffset = 0x11E;
    private const int UnitOffset = 0x104C;
    private const int SignalOffset = 0x1075;
    private const int FactorOffset = 0x127C;

    private static readonly string[] ChannelVersions = { "179", "130", "181" };

    public CsRawRead(string fileName)
      : base(fileName)
    {
    }

    public string SignalName { get; private set; }

    public string Unit { get; private set; }

    /// <summary>The points' times (minutes).</summary>
    public double[] Times { get; private set; }

    /// <summary>The points' values (in <see cref="Unit"/>).</summary>
    public double[] Values { get; private set; }

    protected override ICollection<string> Versions
    {
      get { return ChannelVersions; }
    }

    protected override int DataOffset
    {
      get { return 0x1800; }
    }

    protected override string NotOfThisFormatMessage
    {
      get { return Resources.ErrorNotChemStationSignalFile; }
    }

    protected override void ReadData()
    {
      Unit = ReadText(UnitOffset);
      SignalName = ReadText(SignalOffset);
      double factor = ReadDoubleBigEndian(FactorOffset);

      var values = new List<double>();
      if (FileVersion == "179")
      {
        for (int offset = DataOffset; offset + 8 <= m_Bytes.Length; offset += 8)
          values.Add(System.BitConverter.ToDouble(m_Bytes, offset) * factor);
      }
      else
      {
        long value = 0;
        int offset = DataOffset;
        while (offset + 2 <= m_Bytes.Length)
        {
          int count = m_Bytes[offset + 1];
          offset += 2;
          for (int i = 0; i < count && offset + 2 <= m_Bytes.Length; i++)
          {
            short difference = ReadInt16BigEndian(offset);
            offset += 2;
            if (difference == short.MinValue)
            {
              value = ReadInt32BigEndian(offset);
              offset += 4;
            }
            else
            {
              value += difference;
            }
            values.Add(value * factor);
          }
        }
      }

      Values = values.ToArray();
      double start = ReadSingleBigEndian(StartTimeOffset) / 60000.0;
      double end = ReadSingleBigEndian(EndTimeOffset) / 60000.0;
      Times = new double[Values.Length];
      for (int i = 0; i < Times.Length; i++)
        Times[i] = Times.Length == 1 ? start : start + i * (end - start) / (Times.Length - 1);
    }
  }
}
