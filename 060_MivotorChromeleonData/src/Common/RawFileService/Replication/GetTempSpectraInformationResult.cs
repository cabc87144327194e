/*
 * A data-contract result that wraps one TempSpectraInformation.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
  [DataContract( Namespace = "http://schemas.lab-vendor.example/namespaces/chromeleon" )]
  public class GetTempSpectraInformationResult : ICmExtensibleDataObject
  {
    /// <summary>
    /// A null info throws ArgumentNullException.
    /// </summary>
    public GetTempSpectraInformationResult( TempSpectraInformation info )
    {
      if ( info == null )
      {
        throw new ArgumentNullException( "info" );
      }

      Information = info;
    }


    /// <summary>
    /// The parameterless constructor starts with an empty, non-null TempSpectraInformation.
    /// </summary>
    public GetTempSpectraInformationResult()
    {
      Information = new TempSpectraInformation();
    }


    [DataMember]
    public TempSpectraInformation Information { get; set; }

    public CmExtensionDataObject ExtensionData { get; set; }
  }
}
