// Stands in for the ChemStation data reader library the plug-in names (Brimerel.DataImport.CsDataReader),
// which is not part of the first commit: one sample (row) of a sample list.
namespace Brimerel.DataImport.CsDataReader
{
  /// <summary>
  /// A sample of a ChemStation sample list; the values with <see cref="CustomFieldAttribute"/> have
  /// no place of their own in an injection and are kept as custom fields.
  /// </summary>
  public class CsSampleInfo
  {
    public CsSampleInfo()
    {
      Multiplier = 1;
    }

    public string SampleName { get; set; }

    public string Vial { get; set; }

    public string SampleType { get; set; }

    /// <summary>The injection volume (µl); null where the list leaves it to the method.</summary>
    public double? InjVolume { get; set; }

    public double? IstdAmount { get; set; }

    public double? Dilution { get; set; }

    public string SampleInfo { get; set; }

    /// <summary>The full path of the sample's data folder (*.D); null where the list names none.</summary>
    public string DataFile { get; set; }

    [CustomField("MethodName")]
    public string MethodName { get; set; }

    [CustomField("CalLevel")]
    public double CalLevel { get; set; }

    [CustomField("SampleAmount")]
    public double SampleAmount { get; set; }

    [CustomField("Multiplier")]
    public double Multiplier { get; set; }
  }
}
