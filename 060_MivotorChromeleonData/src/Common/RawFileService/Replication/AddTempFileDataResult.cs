namespace Mivotor.Chromeleon.Data.Common.RawFileService.Replication
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.Serialization;
  using Mivotor.Common.Serialization;

  #region AddTempFileDataCommand

  /// <summary>
  /// This is the AddTempFileDataCommand used to add file from stream to the temporary folder located in the raw file vault.
  /// </summary>
  [DataContract(Namespace = "http://www.mivotor.example/namespaces/chromeleon")]
  public class AddTempFileDataCommand : ICmExtensibleDataObject
  {
    /// <summary>
    /// Command to add the data to the raw database
    /// </summary>
    /// <param name="dataSourceName">The data source name.</param>
    /// <param name="transactionPackageId">The transaction package ID.</param>
    /// <param name="itemId">The item ID of the CR5-6 file.</param>
    /// <param name="rawFileId">The raw file ID.</param>
    /// <param name="startPosition">The number of bytes to add from file. In other words it's the end position of the chunk the current call is adding.</param>
    /// <param name="data"> The data containing the file content.</param>
    public AddTempFileDataCommand(string dataSourceName, Guid transactionPackageId, Guid itemId, Guid rawFileId, long startPosition, byte[] data)
    {
      // Both checks run before any field is set, so a rejected command never exists half-filled.
      // An empty byte array passes; only a null one is refused.
      if (string.IsNullOrEmpty(dataSourceName))
      {
        throw new Mivotor.Chromeleon.Data.Exceptions.StringArgumentNullOrEmptyException("dataSourceName");
      }

      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      // StartPosition is stored as given and never checked against Data.Length. Its documentation
      // treats it as the chunk's end offset, so for a 4096-byte chunk written after 8192 bytes it
      // would be 12288.
      this.RawFileId = rawFileId;
      this.DataSourceName = dataSourceName;
      this.TransactionPackageId = transactionPackageId;
      this.ItemId = itemId;
      this.Data = data;
      this.StartPosition = startPosition;
    }

    /// <summary>
    /// Gets or sets the name of the data source for this command.
    /// </summary>
    /// <value>The name of the data source for this command.</value>
    [DataMember]
    public string DataSourceName { get; set; }

    /// <summary>
    /// Gets or sets the Transaction ID
    /// </summary>
    /// <value>The Transaction ID.</value>
    [DataMember]
    public Guid TransactionPackageId { get; set; }

    /// <summary>
    /// Gets or sets the Item ID
    /// </summary>
    /// <value>The Item ID.</value>
    [DataMember]
    public Guid ItemId { get; set; }

    /// <summary>
    /// Gets the raw data file ID
    /// </summary>
    /// <value>The raw data file Id</value>
    [DataMember]
    public Guid RawFileId { get; set; }

    /// <summary>
    /// Gets or sets the data file content.
    /// </summary>
    /// <value>The the file content.</value>
    [DataMember]
    public byte[] Data { get; set; }

    /// <summary>
    /// Gets or sets the number of bytes to add from stored file. In other words the end position of the chunk the current call is adding.
    /// </summary>
    /// <value>File position.</value>
    [DataMember]
    [SuppressMessage("Microsoft.Globalization", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
    public long StartPosition { get; set; }

    /// <summary> Gets or sets the cm extension data value. </summary>
    /// <value> The cm extension data. </value>
    public CmExtensionDataObject ExtensionData { get; set; }
  }

  #endregion

  #region AddTempFileDataResult

  /// <summary>
  /// AddTempFileDataResult
  /// </summary>
  [DataContract(Namespace = "http://www.mivotor.example/namespaces/chromeleon")]
  public class AddTempFileDataResult : ICmExtensibleDataObject
  {
    /// <summary>
    /// Result of adding the data to the temporary file.
    /// </summary>
    /// <param name="filePath">The file path to the temporary file that was added.</param>
    public AddTempFileDataResult(string filePath)
    {
      // The path is stored unchecked, so a null path is kept and sent as is.
      this.TempDataFilePath = filePath;
    }

    /// <summary>
    /// Gets or sets the path of the temporary file the data was written to.
    /// </summary>
    /// <value>The path of the temporary data file.</value>
    [DataMember]
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "This type is a DTO for WCF. Since it's for processing only a string is sufficient.")]
    public string TempDataFilePath { get; set; }

    /// <summary> Gets or sets the cm extension data value. </summary>
    /// <value> The cm extension data. </value>
    public CmExtensionDataObject ExtensionData { get; set; }
  }

  #endregion

  #region AddTempDataResultHeader

  /// <summary>
  /// AddTempDataResultHeader
  /// </summary>
  [DataContract(Namespace = "http://www.mivotor.example/namespaces/chromeleon")]
  public class AddTempDataResultHeader : ResultHeaderBase
  {
  }

  #endregion
}
