// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: reading ChemStation sample lists, methods, batches, sequences
// and spectral libraries into samples, methods and library spectra.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Brimerel.DataImport.ChemStationImportPlugin.Properties;

namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// Reads ChemStation files into <see cref="SampleInfoVec"/>, <see cref="MethodInfoVec"/> and
  /// <see cref="LibSpectrumVec"/>. Sample lists are text (comma separated, a header row of the
  /// sequence table's column names, fields in double quotes where they hold commas); data
  /// analysis methods, batches, sequences and spectral libraries are binary registry files whose
  /// layout the importer does not know, and are refused.
  /// </summary>
  public class CsImport
  {
    public CsImport()
    {
      MethodInfoVec = new List<CsMethodInfo>();
      SampleInfoVec = new List<CsSampleInfo>();
      LibSpectrumVec = new List<CsLibSpectrum>();
    }

    /// <summary>The folder holding the methods the samples name.</summary>
    public string strCsMethodPath { get; set; }

    public List<CsMethodInfo> MethodInfoVec { get; private set; }

    public List<CsSampleInfo> SampleInfoVec { get; private set; }

    public List<CsLibSpectrum> LibSpectrumVec { get; private set; }

    /// <summary>
    /// Reads a sample list: a sample a row, its columns by their names in the header row (case,
    /// blanks and punctuation aside): Sample Name (required), Vial or Location, Sample Type,
    /// Inj Volume (empty: as the method says), ISTD Amount, Dilution, Sample Info, Data File (a
    /// data folder, relative to the list's folder), Method Name, Cal Level, Sample Amount, Multiplier.
    /// </summary>
    public void ImportExternalSampleLists(string fileName)
    {
      List<string[]> rows = ReadCsv(File.ReadAllText(fileName, Encoding.UTF8));
      if (rows.Count == 0)
        throw new InvalidDataException(fileName);

      var columns = new Dictionary<string, int>();
      for (int i = 0; i < rows[0].Length; i++)
        columns[Normalize(rows[0][i])] = i;
      if (!columns.ContainsKey("samplename"))
        throw new InvalidDataException(fileName);

      string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
      foreach (string[] row in rows.Skip(1))
      {
        Func<string[], string> text = names =>
        {
          int index;
          string column = names.FirstOrDefault(columns.ContainsKey);
          return column != null && (index = columns[column]) < row.Length && row[index].Trim().Length > 0 ? row[index].Trim() : null;
        };
        Func<string[], double?> number = names =>
        {
          string value = text(names);
          return value == null ? null : double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        };

        string dataFile = text(new[] { "datafile" });
        SampleInfoVec.Add(new CsSampleInfo
        {
          SampleName = text(new[] { "samplename" }) ?? string.Empty,
          Vial = text(new[] { "vial", "location" }),
          SampleType = text(new[] { "sampletype" }),
          InjVolume = number(new[] { "injvolume", "injectionvolume" }),
          IstdAmount = number(new[] { "istdamount" }),
          Dilution = number(new[] { "dilution" }),
          SampleInfo = text(new[] { "sampleinfo", "comment" }),
          DataFile = dataFile == null ? null : Path.Combine(folder, dataFile),
          MethodName = text(new[] { "methodname", "method" }),
          CalLevel = number(new[] { "callevel", "level" }) ?? 0,
          SampleAmount = number(new[] { "sampleamount" }) ?? 0,
          Multiplier = number(new[] { "multiplier" }) ?? 1,
        });
      }
    }

    public void ImportQuantMethod(string methodFolder)
    {
      throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorFileKindNotRead, methodFolder, Resources.FileKindMethods));
    }

    public void ImportBatches(string fileName)
    {
      throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorFileKindNotRead, fileName, Resources.FileKindBatches));
    }

    public void ImportSequences(string fileName)
    {
      throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorFileKindNotRead, fileName, Resources.FileKindSequences));
    }

    public void ImportSpecLibs(string fileName)
    {
      throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorFileKindNotRead, fileName, Resources.FileKindSpectralLibraries));
    }

    private static string Normalize(string columnName)
    {
      return new string(columnName.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
    }

    /// <summary>The rows of comma separated text; a field in double quotes may hold commas, line breaks and doubled quotes.</summary>
    private static List<string[]> ReadCsv(string text)
    {
      var rows = new List<string[]>();
      var fields = new List<string>();
      var field = new StringBuilder();
      bool quoted = false;
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (quoted)
        {
          if (c != '"')
            field.Append(c);
          else if (i + 1 < text.Length && text[i + 1] == '"')
            field.Append(text[++i]);
          else
            quoted = false;
        }
        else if (c == '"')
        {
          quoted = true;
        }
        else if (c == ',')
        {
          fields.Add(field.ToString());
          field.Clear();
        }
        else if (c == '\r' || c == '\n')
        {
          if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
            i++;
          EndRow(rows, fields, field);
        }
        else
        {
          field.Append(c);
        }
      }
      EndRow(rows, fields, field);
      return rows;
    }

    private static void EndRow(List<string[]> rows, List<string> fields, StringBuilder field)
    {
      fields.Add(field.ToString());
      field.Clear();
      if (fields.Any(f => f.Trim().Length > 0))
        rows.Add(fields.ToArray());
      fields.Clear();
    }
  }
}
