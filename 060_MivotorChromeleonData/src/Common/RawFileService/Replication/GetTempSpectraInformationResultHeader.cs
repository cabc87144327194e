/*
 * A data-contract result header type for the temporary spectra information call, adding nothing to
 * ResultHeaderBase.
 */
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
  [DataContract( Namespace = "http://schemas.lab-vendor.example/namespaces/chromeleon" )]
  public class GetTempSpectraInformationResultHeader : ResultHeaderBase
  {
  }
}
