/*
 * A data-contract record describing temporary spectra storage: location and length of a data file
 * and of an index file, whether the files exist, the spectrum count and the size of each spectrum.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
  [DataContract( Namespace = "http://schemas.lab-vendor.example/namespaces/chromeleon" )]
  [SuppressMessage( "Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays" )]
  public class TempSpectraInformation : ICmExtensibleDataObject
  {
    [DataMember]
    public string DataFileLocation { get; set; }

    [DataMember]
    public long DataFileLength { get; set; }

    [DataMember]
    public bool FilesExist { get; set; }

    [DataMember]
    public string IndexFileLocation { get; set; }

    [DataMember]
    public long IndexFileLength { get; set; }

    [DataMember]
    public int SpectrumCount { get; set; }

    /// <summary>
    /// No code here ties the length of SpectraSizes to SpectrumCount. Both are plain settable
    /// members.
    /// </summary>
    [DataMember]
    public int[] SpectraSizes { get; set; }

    public CmExtensionDataObject ExtensionData { get; set; }
  }
}
