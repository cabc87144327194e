/*
 * Returns the requested spectra as an array of FileSpectrumData, each holding a retention time and
 * its spectrum bytes.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  [DataContract( Namespace = RawFileServiceDiscovery.Namespace )]
  public class GetSpectraDataResult
  {
    public GetSpectraDataResult( FileSpectrumData[] spectrumDatas )
    {
      FileSpectrumDatas = spectrumDatas;
    }

    [DataMember]
    public FileSpectrumData[] FileSpectrumDatas { get; set; }
  }
}
