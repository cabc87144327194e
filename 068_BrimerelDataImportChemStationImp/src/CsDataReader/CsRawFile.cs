// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: the raw data files a ChemStation data folder (*.D) holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// A ChemStation raw data file (signal *.ch, spectra *.uv). The file begins with its format
  /// version as a length byte and ASCII text ("179", "130", "131", ...); its header holds the run's
  /// texts as a length byte (characters) and UTF-16 text: sample name at 0x35A, operator at 0x758,
  /// run date ("02-Jan-24, 10:30:00") at 0x957, method at 0xA0E. Numbers in the header are big-endian.
  /// </summary>
  public abstract class CsRawFile
  {
    private const int SampleNameOffset = 0x35A;
    private const int OperatorOffset = 0x758;
    private const int DateOffset = 0x957;
    private const int MethodOffset = 0xA0E;

    private static readonly string[] DateFormats = { "dd-MMM-yy, HH:mm:ss", "d-MMM-yy, HH:mm:ss", "dd-MMM-yyyy, HH:mm:ss" };

    protected byte[] m_Bytes;

    protected CsRawFile(string fileName)
    {
      FileName = fileName;
    }

    public string FileName { get; private set; }

    /// <summary>The format version the file begins with.</summary>
    public string FileVersion { get; private set; }

    public string SampleName { get; private set; }

    public string Operator { get; private set; }

    public string MethodName { get; private set; }

    /// <summary>The run's start (local time of the instrument's computer); null when the header has none.</summary>
    public DateTime? RunDate { get; private set; }

    /// <summary>The format versions this kind of file is written in.</summary>
    protected abstract ICollection<string> Versions { get; }

    /// <summary>Where the header ends and the data begin.</summary>
    protected abstract int DataOffset { get; }

    /// <summary>The message a file of another format is refused with ({0}: the file's name).</summary>
    protected abstract string NotOfThisFormatMessage { get; }

    /// <summary>Reads the header and the data; a file of another format is refused with an <see cref="InvalidDataException"/>.</summary>
    public void Open()
    {
      m_Bytes = File.ReadAllBytes(FileName);
      FileVersion = m_Bytes.Length > 1 && m_Bytes[0] <= 3 && m_Bytes.Length > m_Bytes[0] ? Encoding.ASCII.GetString(m_Bytes, 1, m_Bytes[0]) : null;
      if (FileVersion == null || !Versions.Contains(FileVersion) || m_Bytes.Length < DataOffset)
        throw new InvalidDataException(string.Format(CultureInfo.CurrentCulture, NotOfThisFormatMessage, Path.GetFileName(FileName)));

      SampleName = ReadText(SampleNameOffset);
      Operator = ReadText(OperatorOffset);
      MethodName = ReadText(MethodOffset);
      DateTime runDate;
      if (DateTime.TryParseExact(ReadText(DateOffset), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out runDate))
        RunDate = runDate;
      ReadData();
    }

    protected abstract void ReadData();

    /// <summary>A header text: its length in characters, then UTF-16 (little-endian) characters.</summary>
    protected string ReadText(int offset)
    {
      int length = m_Bytes[offset];
      return Encoding.Unicode.GetString(m_Bytes, offset + 1, 2 * length).Trim();
    }

    protected int ReadInt32BigEndian(int offset)
    {
      return (m_Bytes[offset] << 24) | (m_Bytes[offset + 1] << 16) | (m_Bytes[offset + 2] << 8) | m_Bytes[offset + 3];
    }

    protected short ReadInt16BigEndian(int offset)
    {
      return (short)((m_Bytes[offset] << 8) | m_Bytes[offset + 1]);
    }

    protected float ReadSingleBigEndian(int offset)
    {
      return BitConverter.ToSingle(BigEndian(offset, 4), 0);
    }

    protected double ReadDoubleBigEndian(int offset)
    {
      return BitConverter.ToDouble(BigEndian(offset, 8), 0);
    }

    private byte[] BigEndian(int offset, int count)
    {
      var bytes = new byte[count];
      Array.Copy(m_Bytes, offset, bytes, 0, count);
      if (BitConverter.IsLittleEndian)
        Array.Reverse(bytes);
      return bytes;
    }
  }
}
