/*
 * A data-contract request that names the temporary spectra of one raw file by data source name,
 * transaction package id, item id and raw file id.
 */
using System;
using System.Runtime.Serialization;

using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
  [DataContract( Namespace = "http://schemas.lab-vendor.example/namespaces/chromeleon" )]
  public class GetTempSpectraInformationCommand : ICmExtensibleDataObject
  {
    /// <summary>
    /// A null or empty data source name throws StringArgumentNullOrEmptyException. The Guid
    /// arguments are not checked, so Guid.Empty is accepted. Because the setters are public, the
    /// name can still be changed later without this check.
    /// </summary>
    public GetTempSpectraInformationCommand( string dataSourceName, Guid transactionPackageId, Guid itemId, Guid rawFileId )
    {
      if ( string.IsNullOrEmpty( dataSourceName ) )
      {
        throw new StringArgumentNullOrEmptyException( "dataSourceName" );
      }

      RawFileId = rawFileId;
      DataSourceName = dataSourceName;
      TransactionPackageId = transactionPackageId;
      ItemId = itemId;
    }


    [DataMember]
    public string DataSourceName { get; set; }

    [DataMember]
    public Guid TransactionPackageId { get; set; }

    [DataMember]
    public Guid ItemId { get; set; }

    [DataMember]
    public Guid RawFileId { get; set; }

    public CmExtensionDataObject ExtensionData { get; set; }
  }
}
