namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.ServiceModel;
	using System.Xml;
	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Common.DataTypes;
	using Mivotor.Chromeleon.Common.TxpCreation.Data;
	using Mivotor.Chromeleon.Common.UserManagement.Logon;
	using Mivotor.Chromeleon.Data.Common.Exceptions;
	using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
	using Mivotor.Chromeleon.Data.Common.Utilities;
	using Mivotor.Chromeleon.Data.Exceptions;
	using Mivotor.Chromeleon.RawData;
	using Mivotor.Common.CmLzma;
	using Mivotor.Common.Serialization;

#endregion

	/// <summary>
	/// Implements the extended <see cref="IRawFileClient" /> interface.
	/// This class uses a <see cref="ClientConnectionExt"/> object to communicate with the
	/// server. The client is capable of failing over from one server to another. This
	/// requires all the servers to provide the same sets of resources. E.g. it must not be
	/// attempted to fail over to another server if one file was created on and thus physically
	/// only resides on one server.
	/// </summary>
	internal class RawFileClientExt : IRawFileClient, IDisposable
	{
    #region Types

    #region Fields

    /// <summary>
    /// This logger receives the decompression and deserialization timings and the temp-data result
    /// messages.
    /// </summary>
    private static readonly log4net.ILog s_PerfLog = log4net.LogManager.GetLogger(LogNames.PerformanceName<RawFileClientExt>());

    #endregion

    #endregion // End of Types

    #region Construction

    public RawFileClientExt(IDataVaultLoadBalancer balancer, System.Version serverVersion, InstallDatasourceCommand installCommand, ApplicationHint application)
    {
      m_Connection = new ClientConnectionExt(balancer, serverVersion, installCommand, application);
    }

    /// <summary>
    /// Use for unittests only (by protected sub classes as well).
    /// </summary>
    /// <param name="connectionExt">Cannot be null, not ensured by this ctor.</param>
    protected RawFileClientExt(ClientConnectionExt connectionExt)
    {
      m_Connection = connectionExt;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Maximum data chunk size to be used in all calls to the server that return a byte array.
    /// </summary>
    public int MaxDataChunkSize
    {
      // At 1024 * 1024 the limit is 1,048,576 bytes per byte-array reply. This is a fixed value,
      // not a configurable one.
      get 
      {
        return 1024 * 1024 /* 1024 kB */; 
      }
    }

    /// <summary>
    /// Gets the load balancer
    /// </summary>
    public IDataVaultLoadBalancer LoadBalancer
    {
      get { return m_Connection.DataVaultLoadBalancer; }
    }

    /// <summary>
    /// Gets the load balancer in use.
    /// </summary>
    public LoadBalancer LoadBalancerInUse
    {
      get { return m_Connection.LoadBalancerInUse; }
    }

    /// <summary>
    /// Opens the connection without calling a service operation.
    /// </summary>
    public void ForceOpenAndInstall()
    {
      m_Connection.EnsureConnected();
    }

    /// <summary>
    /// Open the connection and install the datasource without calling a service operation.
    /// </summary>
    /// <param name="command">Install command matching the primary datasource</param>
    public void ForceOpenAndInstall(InstallDatasourceCommand command)
    {
      m_Connection.EnsureConnected(command);
    }

    /// <summary>
    /// Test if an install command is effective for this server
    /// i.e. is access to the root folder specified by the command possible for the service account
    /// and are the client rights sufficient to make this call.
    /// 1) Test server access (installCommand != null)
    /// 2) Client access with given credentials
    /// 3) Client user in Chromeleon-Users
    /// </summary>
    public AccessTestResult TestAccess(InstallDatasourceCommand installCommand)
    {
      return m_Connection.TestAccess(installCommand);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Requests access status to devices for the specified datasource file.
    /// </summary>
    /// <param name="command">Request parameters including file id and device information</param>
    /// <returns>Accessibility status for each requested device.</returns>
    public GetDatasourceInformationResult GetDatasourceInformation(GetDatasourceInformationCommand command)
    {
      CheckNotNull(command, "command");

      // The command is wrapped in an XML serialization adapter for transport, and the reply's
      // DataObject is unwrapped.
      GetDatasourceInformationResult result = WrapCall(command, (channel, cmd) => channel.GetDatasourceInformation(new XmlSerializationAdapter<GetDatasourceInformationCommand>(cmd)).DataObject);

      return result;
    }

    /// <summary>
    /// Gets the hash value of a file's data as computed by the server.
    /// </summary>
    public void GetDataHash(FileIdentification fileId, 
                            ItemHashAlgorithm algorithm, 
                            ItemHashMethod method, 
                            ItemHashOptions options, 
                            System.Version submitServerVersion, 
                            bool isVerifying, 
                            RawFileContentType rawFileContentType,
                            out byte[] hash, 
                            out ItemHashMethod neededVersion)
    {
      // The server's hash and the method version it needs come back together, through the out
      // parameters.
      var cmd = new GetDataHashCommand(fileId, algorithm, method, options, submitServerVersion, isVerifying, rawFileContentType);
      GetDataHashResult result = WrapCall(cmd, (channel, command) => channel.GetDataHash(new XmlSerializationAdapter<GetDataHashCommand>(command)).DataObject);
      hash = result.Hash;
      neededVersion = result.NeededMethod;
    }

    #region IRawFileClient implementation

    /// <summary>
    /// Gets the hash value of the raw file.
    /// </summary>
    /// <param name="fileId">
    /// The file identification as used with all other raw file API functions.
    /// </param>
    /// <returns>
    /// The hash value of the raw file, or null if raw data verification is disabled or an error occurred.
    /// </returns>
    public byte[] GetRawFileHash(FileIdentification fileId)
    {
      // Every failure is swallowed, so null means either that verification is disabled by policy
      // or that the hash could not be obtained. Callers cannot tell the two apart.
      try
      {
        // re-check policy
        bool skipIntegrityCheck = false;
        CheckRawDataVerificationPolicy(ref skipIntegrityCheck);
        if (!skipIntegrityCheck)
        {
          // The request flag is set on the caller's own FileIdentification instance, so the
          // information call also returns the hash. It is cleared again afterwards. The hash
          // itself stays on fileId.RawFileHash for the caller.
          fileId.GetRawFileHash = true;

          // The skip argument is left at its default, so the file information call applies the
          // same policy check again.
          IFileInformation fileInfo = GetFileInfo(fileId, Guid.Empty, false);
          fileId.RawFileHash = fileInfo.RawFileHash;

          fileId.GetRawFileHash = false;

          return fileId.RawFileHash;
        }
        return null;
      }
      catch (System.Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Gets information about a file.
    /// </summary>
    /// <param name="fileId">File to get information about.</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file.
    /// Set <see cref="System.Guid.Empty"/> to reference the file on disk,
    /// independent of any transactions.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>Information.</returns>
    public IFileInformation GetFileInfo(FileIdentification fileId, Guid transactionId, bool saveRead, bool skipIntegrityCheck = false)
    {
      CheckNotNull(fileId, "fileId");

      // Any caller's request to skip verification is kept. Otherwise the global policy may still
      // switch verification off. The command takes the opposite flag, meaning "verify".
      CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

      var cmd = new GetFileInformationCommand(fileId, transactionId, !skipIntegrityCheck);
      IFileInformation result = WrapCall(cmd, (channel, command) => channel.GetFileInformation(new XmlSerializationAdapter<GetFileInformationCommand>(command)).DataObject);

      // A missing file is reported with the NoRawFileToUnvalidate detail. FileExists relies on
      // this exact detail to tell "missing" from other raw-data errors.
      if (!result.Exists)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.RawFileNotFound, fileId.FileId);
        throw new InvalidRawDataException(msg, InvalidRawDataDetail.NoRawFileToUnvalidate);
      }
      // The server sets the failure flag, but this client only acts on it when verification was
      // requested.
      if (!skipIntegrityCheck && result.IntegrityCheckFailed)
      {
        RawFileClientHelper.IntegrityCheckFailed(fileId);
      }

      return result;
    }

    /// <summary>
    /// Checks wether a file exists.
    /// </summary>
    /// <param name="saveRead">Ignored</param>
    /// <returns>
    /// True if the File exists, false if it does not exist or an error occurred when trying to check for its existence.
    /// </returns>
    public bool FileExists(FileIdentification fileId, bool saveRead)
    {
      try
      {
        // Existence is tested with the integrity check skipped, so a corrupt file still counts as
        // present.
        IFileInformation info = GetFileInfo(fileId, Guid.Empty, saveRead, true);
        return info.Exists;
      }
      catch (DataAdapterException)
      {
        return false;
      }
      catch (InvalidRawDataException ex)
      {
        return ex.Detail != InvalidRawDataDetail.NoRawFileToUnvalidate;
      }
    }

    /// <summary>
    /// Gets the size of a file. If the function fails for any reason, -1 is returned.
    /// </summary>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file. Set <see cref="System.Guid.Empty"/> to query the file on disk
    /// independent of any transaction.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>
    /// Size in bytes. If the size could not be determined as well as under all error conditions -1 is returned.
    /// </returns>
    public long FileSize(FileIdentification fileId, Guid transactionId, bool saveRead)
    {
      // try to determine the file size
      try
      {
        // Integrity is not checked for a size query. A missing file and every handled error both
        // give -1.
        IFileInformation info = GetFileInfo(fileId, transactionId, saveRead, true);
        // -1 is the only "unknown" value. An existing empty file returns 0.
        return info.Exists ? info.Size : -1;
      }
      catch (DataAdapterException)
      {
        return -1;
      }
      catch (InvalidRawDataException)
      {
        return -1;
      }
    }

    /// <summary>
    /// Gets the signal information
    /// </summary>
    /// <param name="forceOriginal">Ignored</param>
    /// <param name="knownFormats">Ignored</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file. Set <see cref="System.Guid.Empty"/> to query the file on disk
    /// independent of any transaction.
    /// </param>
    public GetSignalInformationResult GetSignalInformation(FileIdentification fileId, bool forceOriginal, SignalFormats knownFormats, Guid transactionId, bool skipIntegrityCheck = false)
    {
      CheckNotNull(fileId, "fileId");

      // The same skip and policy rule as GetFileInfo applies here, and the existence and integrity
      // results are read from the embedded file information.
      CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

      var cmd = new GetSignalInformationCommand(fileId, knownFormats, forceOriginal, transactionId, !skipIntegrityCheck);
      GetSignalInformationResult result = WrapCall(cmd, (channel, command) => channel.GetSignalInformation(new XmlSerializationAdapter<GetSignalInformationCommand>(command)).DataObject);

      if (!result.FileInformation.Exists)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.RawFileNotFound, fileId.FileId);
        throw new InvalidRawDataException(msg, InvalidRawDataDetail.NoRawFileToUnvalidate);
      }
      if (!skipIntegrityCheck && result.FileInformation.IntegrityCheckFailed)
      {
        RawFileClientHelper.IntegrityCheckFailed(fileId);
      }

      return result;
    }

    #region NET Test Clients

    /// <summary>
    /// Creates a file or folder inside the specified data source.
    /// </summary>
    /// <param name="datasourceName">File's data source. </param>
    /// <param name="transactionId">
    /// If <see cref="System.Guid.Empty"/>, the file or folder is created immediately. 
    /// If not <see cref="System.Guid.Empty"/> and not a transactional folder, the file or folder the transaction refers to
    /// is created immediately, otherwise the file or folder is created after the transaction commits.
    /// The transactionId is updated to the actually used transaction, which might be the same or another one.
    /// </param>
    /// <param name="fileType"><see cref="FileIdentification.FileType"/> of the file to be created.</param>
    /// <param name="fileTypeEx"><see cref="FileIdentification.FileTypeEx"/> of the file to be created.</param>
    /// <returns>
    /// Identification of the newly created file or folder.
    /// </returns>
    public FileIdentification CreateFile(string datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx)
    {
      var cmd = new CreateFileCommand(datasourceName, transactionId, fileType, fileTypeEx);

      CreateFileResult result = WrapCall(cmd, (channel, command) => channel.CreateFile(new XmlSerializationAdapter<CreateFileCommand>(command)).DataObject);

      // Clients need to know the transaction to use for rollback/further operations.
      // So we update the transactionId to return to the caller of the interface.
      transactionId = result.TransactionId;
            
      return result.NewFile;
    }

    /// <summary>
    /// CreateFile is obsolete, use CreateFile without last parameter
    /// </summary>
    public FileIdentification CreateFile(string datasourceName, ref Guid transactionId, FileIdentification.FileType fileType, FileIdentification.FileTypeEx fileTypeEx, Guid copiedId)
    {
      // The copied id is ignored. The call behaves exactly like the four-argument overload.
      return this.CreateFile(datasourceName, ref transactionId, fileType, fileTypeEx);
    }

    /// <summary>
    /// Gets the spectra responsible for the given item id and raw file id.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source.</param>
    /// <param name="itemId">Chromeleon item id.</param>
    /// <param name="transactionPackageId">Chromeleon transaction package id.</param>
    /// <param name="rawFileId">Spectral file id.</param>
    /// <param name="startIndex">Start index of the spectra in <c>TempSpectra</c> file.</param>
    /// <param name="numberOfSpectra">Number of spectra to return from the <c>TempSpectra</c> file.</param>
    /// <returns>A list of <see cref="FileSpectrumData"/>.</returns>
    public FileSpectrumData[] GetTempSpectra(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startIndex, int numberOfSpectra)
    {
      // Temp-data operations go through the chunked tunnel, so results of any size are reassembled
      // by DeserializeChunks. An empty data source name is rejected here.
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");

      var command = new GetTempSpectraCommand(dataSourceName, transactionPackageId, itemId, rawFileId, startIndex, numberOfSpectra);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      GetTempSpectraResult result = DeserializeChunks<GetTempSpectraResult>(chunks, head);

      return result.Data;
    }

    /// <summary>
    /// Stores the given spectra data in the <c>TempSpectra</c> file and updates the <c>TempSpectraIndex</c> accordingly.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source.</param>
    /// <param name="itemId">Chromeleon item id.</param>
    /// <param name="transactionPackageId">Chromeleon transaction package id.</param>
    /// <param name="rawFileId">Spectral file id.</param>
    /// <param name="startIndex">Start index where to save spectra.</param>
    /// <param name="data">A list of <see cref="FileSpectrumData"/> objects to save.</param>
    public void AddTempSpectra(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, int startIndex, FileSpectrumData[] data)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");
      // A null array is rejected locally. An empty array is passed to the server as it is.
      CheckNotNull(data, "data");

      var command = new AddTempSpectraCommand(dataSourceName, transactionPackageId, itemId, rawFileId, startIndex, data);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      // The result is only used for the performance log. A failure surfaces as an exception from
      // the tunnel or from deserialization.
      AddTempSpectraResult result = DeserializeChunks<AddTempSpectraResult>(chunks, head);

      s_PerfLog.InfoFormat("Temporary raw data created in: {0} and {1}", result.TempIndexFilePath, result.TempSpectraFilePath);
    }

    /// <summary>
    /// Stores the given file data in TempData file.
    /// </summary>
    public void AddTempFileData(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long offset, byte[] data)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");
      // The offset is not checked locally. Its range is left to the server.
      CheckNotNull(data, "data");

      var command = new AddTempFileDataCommand(dataSourceName, transactionPackageId, itemId, rawFileId, offset, data);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      AddTempFileDataResult result = DeserializeChunks<AddTempFileDataResult>(chunks, head);

      s_PerfLog.InfoFormat("Temporary raw data created in: {0}", result.TempDataFilePath);
    }

    /// <summary>
    /// Retrieves the data stored in the <c>TempData</c> file.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source.</param>
    /// <param name="itemId">Chromeleon item id.</param>
    /// <param name="transactionPackageId">Chromeleon transaction package id.</param>
    /// <param name="rawFileId">Spectral file id.</param>
    /// <param name="startPosition">Position in the <c>TempData</c> file from which to read.</param>
    /// <param name="maxNumberOfBytes">Maximum number of bytes to read.</param>
    /// <returns>Temp file data.</returns>
    public byte[] GetTempFileData(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId, long startPosition, long maxNumberOfBytes)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");

      var command = new GetTempFileDataCommand(dataSourceName, transactionPackageId, itemId, rawFileId, startPosition, maxNumberOfBytes);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      GetTempFileDataResult result = DeserializeChunks<GetTempFileDataResult>(chunks, head);

      // Null data from the server is logged as 0 bytes and returned to the caller as null.
      s_PerfLog.InfoFormat("Bytes received: {0}", result.Data == null ? 0 : result.Data.Length);

      return result.Data;
    }

    /// <summary>
    /// Returns file information about the TempData file.
    /// </summary>
    public Mivotor.Chromeleon.Data.Common.RawFileService.Replication.TempFileInformation GetTempFileInformation(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");

      var command = new GetTempFileInformationCommand(dataSourceName, transactionPackageId, itemId, rawFileId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      GetTempFileInformationResult result = DeserializeChunks<GetTempFileInformationResult>(chunks, head);

      s_PerfLog.InfoFormat("File information returned: {0}", result.Information);

      return result.Information;
    }

    /// <summary>
    /// Returns information about the stored spectra data in the <c>TempSpectraIndex</c> and <c>TempSpectra</c> files.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source.</param>
    /// <param name="itemId">Chromeleon item id.</param>
    /// <param name="transactionPackageId">Chromeleon transaction package id.</param>
    /// <param name="rawFileId">Spectral file id.</param>
    /// <returns>Information about the temporary spectra.</returns>
    public TempSpectraInformation GetTempSpectraInformation(string dataSourceName, Guid itemId, Guid transactionPackageId, Guid rawFileId)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");

      var command = new GetTempSpectraInformationCommand(dataSourceName, transactionPackageId, itemId, rawFileId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      GetTempSpectraInformationResult result = DeserializeChunks<GetTempSpectraInformationResult>(chunks, head);

      s_PerfLog.InfoFormat("Spectra information returned: {0}", result.Information);

      return result.Information;
    }

    /// <summary>
    /// Removes temporary data for a specific item id.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source</param>
    /// <param name="itemId">The item id</param>
    public void RemoveTempData(string dataSourceName, Guid itemId)
    {
      // The overload without a package passes Guid.Empty as the transaction package id.
      RemoveTempData(dataSourceName, itemId, Guid.Empty);
    }    
 
    /// <summary>
    /// Removes temporary data for a specific item id within a transaction package.
    /// </summary>
    /// <param name="dataSourceName">Name of the current data source</param>
    /// <param name="itemId">The item id</param>
    /// <param name="transactionPackageId">The transaction package id</param>
    public void RemoveTempData(string dataSourceName, Guid itemId, Guid transactionPackageId)
    {
      CheckNotNullOrEmpty(dataSourceName, "dataSourceName");

      var command = new RemoveTempDataCommand(dataSourceName, itemId, transactionPackageId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(command, out head, out chunks);
      RemoveTempDataResult result = DeserializeChunks<RemoveTempDataResult>(chunks, head);

      // Successful is only logged. A false value does not raise an error.
      s_PerfLog.InfoFormat("Temp storage cleared successfully: {0}", result.Successful);
    }

    /// <summary>
    /// Reserves a file in the data source without creating it and returns its absolute path.
    /// </summary>
    public FileIdentification ReserveFile(string dataSourceName, FileIdentification.FileType rawFile, FileIdentification.FileTypeEx fileTypeEx, out string absolutePath)
    {
      // The transaction id is always Guid.Empty here. ReserveOnly asks the server for a path
      // without creating the file.
      var cmd = new CreateFileCommand(dataSourceName, Guid.Empty, rawFile, fileTypeEx)
      {
        ReserveOnly = true,
      };

      CreateFileResult result = WrapCall(cmd, (channel, c) => channel.CreateFile(new XmlSerializationAdapter<CreateFileCommand>(c)).DataObject);

      absolutePath = result.Location;

      // A reservation is useless without a path, so a missing Location is treated as invalid
      // server data. The reserved file id is then not returned.
      if (absolutePath == null)
      {
        throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
      }

      return result.NewFile;
    }


    /// <summary>
    /// Gets the number of spectra in a file.
    /// </summary>
    /// <param name="fileId">File identification of the <c>SPECTRA.CM</c> file.</param>
    /// <param name="transactionId">
    /// If <see cref="System.Guid.Empty"/> returns the number of spectra in the committed file.
    /// If not <see cref="System.Guid.Empty"/> and the given transaction is running, the current 
    /// number of spectra of this transaction will be returned.
    /// </param>
    /// <returns>Number of spectra in the file.</returns>
    public int GetSpectraCount(FileIdentification fileId, Guid transactionId)
    {
      // The spectra count uses the command form without an index range. The retention-time and
      // size queries use the ranged form.
      var cmd = new GetSpectraInformationCommand(fileId, transactionId);

      GetSpectraInformationResult result = WrapCall(cmd, (channel, command) => channel.GetSpectraInformation(new XmlSerializationAdapter<GetSpectraInformationCommand>(command)).DataObject);

      return result.SpectraCount;
    }

    /// <summary>
    /// Gets the list of retention times.
    /// </summary>
    /// <param name="fileId">File identification of the <c>SPECTRA.CM</c> file.</param>
    /// <param name="spectrumIndexFrom">Start of index range.</param>
    /// <param name="spectrumIndexTo">End of index range.</param>
    /// <param name="transactionId">
    /// If <see cref="System.Guid.Empty"/> queries the committed file.
    /// If not <see cref="System.Guid.Empty"/> and the given transaction is running, the current 
    /// list of retention times of this transaction will be returned.
    /// </param>
    /// <returns>List of retention times.</returns>
    public double[] GetSpectraRetentionTimes(FileIdentification fileId, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId)
    {
      var cmd = new GetSpectraInformationCommand(fileId, spectrumIndexFrom, spectrumIndexTo, transactionId);

      GetSpectraInformationResult result = WrapCall(cmd, (channel, command) => channel.GetSpectraInformation(new XmlSerializationAdapter<GetSpectraInformationCommand>(command)).DataObject);

      return result.RetentionTimes;
    }

    /// <summary>
    /// Gets an array of spectra sizes in bytes.
    /// </summary>
    /// <param name="fileId">File identification of the <c>SPECTRA.CM</c> file.</param>
    /// <param name="spectrumIndexFrom">Start of index range (seen wether or not reordering is applied).</param>
    /// <param name="spectrumIndexTo">End of index range (seen wether or not reordering is applied).</param>
    /// <param name="transactionId">
    /// If <see cref="System.Guid.Empty"/> queries the committed file.
    /// If not <see cref="System.Guid.Empty"/> and the given transaction is running, the current 
    /// list of spectra sizes of this transaction will be returned.
    /// </param>
    /// <returns>List of spectra sizes.</returns>
    public int[] GetSpectraSizes(FileIdentification fileId, int spectrumIndexFrom, int spectrumIndexTo, Guid transactionId)
    {
      var cmd = new GetSpectraInformationCommand(fileId, spectrumIndexFrom, spectrumIndexTo, transactionId);

      GetSpectraInformationResult result = WrapCall(cmd, (channel, command) => channel.GetSpectraInformation(new XmlSerializationAdapter<GetSpectraInformationCommand>(command)).DataObject);

      return result.SpectraSizes;
    }

    /// <summary>
    /// Deletes a file or folder from a datasource.
    /// </summary>
    /// <param name="file">File or folder to delete.</param>
    /// <param name="transactionId">
    /// If <see cref="System.Guid.Empty"/>, the file or folder is deleted immediately.
    /// If not <see cref="System.Guid.Empty"/> and not a transactional folder, the file or folder the transaction refers to
    /// is deleted immediately. Otherwise the transactional files or folders are removed from the transaction filesystem.
    /// </param>
    /// <param name="copiedId">
    /// Used to specify the corresponding file id for the file to be deleted, only interesting when doing a permanent deletion
    /// on a transactional file or folder.
    /// </param>
    public void DeleteFile(FileIdentification file, ref Guid transactionId, Guid copiedId)
    {
      CheckNotNull(file, "file");

      var cmd = new DeleteFileCommand(copiedId, file, transactionId);

      DeleteFileResult result = WrapCall(cmd, (channel, command) => channel.DeleteFile(new XmlSerializationAdapter<DeleteFileCommand>(command)).DataObject);

      // The caller's transaction id is replaced by the one the server actually used, which may
      // differ from the id that was passed in.
      transactionId = result.TransactionId;
    }


    /// <summary>
    /// Commits a transaction, i.e. changes will be made permanent.
    /// </summary>
    /// <param name="datasource">Specifies the datasource for the filesystem to commit</param>
    /// <param name="transactionId">Transaction id as received from file creation, transactions are automatically created if needed</param>
    /// <param name="rollbackOnError">
    /// If true, the transaction will be rolled back if Commit fails.
    /// Set to true to ensure no stalled transaction remains. But then a Commit error must be expected.
    /// </param>
    /// <remarks>
    /// There is a default timeout for formerly long running transactions
    /// after which a transaction is automatically rolled back.
    /// This timeout is implicitly checked: You may Commit/Rollback/Add/Remove files.
    /// The Rollback will succeed only if it's been called soon enough.
    /// </remarks>
    public void Commit(string datasource, Guid transactionId, bool rollbackOnError)
    {
      // The third argument marks this as a commit. The fourth argument decides whether a failed
      // commit rolls the transaction back.
      var cmd = new FinishTransactionCommand(datasource, transactionId, true, rollbackOnError);

      this.WrapCall(cmd, (channel, command) => channel.FinishTransaction(new XmlSerializationAdapter<FinishTransactionCommand>(command)).DataObject);
    }

    /// <summary>
    /// Rolls back a transaction. Files created since the last Commit will be deleted.
    /// </summary>
    /// <param name="datasource">Specifies the datasource for the filesystem to commit</param>
    /// <param name="transactionId">Transaction id as received from file creation, transactions are automatically created if needed</param>
    /// <exception cref="DataAdapterException">If the transaction could not be rolled back.</exception>
    /// <remarks>
    /// There is a default timeout for formerly long running transactions
    /// after which a transaction is automatically rolled back.
    /// This timeout is implicitly checked: You may Commit/Rollback/Add/Remove files.
    /// The Rollback will succeed only if it's been called soon enough.
    /// </remarks>
    public void Rollback(string datasource, Guid transactionId)
    {
      // Committing is false, and rollback-on-error is always true for a rollback.
      var cmd = new FinishTransactionCommand(datasource, transactionId, false, true);

      this.WrapCall(cmd, (channel, command) => channel.FinishTransaction(new XmlSerializationAdapter<FinishTransactionCommand>(command)).DataObject);
    }

    /// <summary>
    /// Gets file data.
    /// </summary>
    /// <param name="file">File to access.</param>
    /// <param name="startPosition">read offset</param>
    /// <param name="maxNumberOfBytes">read up to x bytes (positive)</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file.
    /// Set <see cref="System.Guid.Empty"/> to reference the file on disk,
    /// independent of any transactions.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>File data.</returns>
    /// <exception cref="DataAdapterException">If file information could not be retrieved.</exception>
    public byte[] GetFileData(FileIdentification file, long startPosition, long maxNumberOfBytes, Guid transactionId, bool saveRead)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");

      var cmd = new GetFileDataCommand(file, startPosition, maxNumberOfBytes, transactionId);

      GetFileDataResult result = WrapCall(cmd, (channel, command) => channel.GetFileData(command));

      return result.Data;
    }

    /// <summary>
    /// Adds file data to an existing file.
    /// </summary>
    /// <param name="file">File to add data to.</param>
    /// <param name="data">Data to add.</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file.
    /// If <see cref="System.Guid.Empty"/> and the file is part of a transactional filesystem, a new transaction will be opened and the filelock will be released after this call.
    /// If not <see cref="System.Guid.Empty"/> and not a transactional filesystem, the file the transaction refers to
    /// is had data added immediately.
    /// Otherwise the files are changed transactionally.
    /// The transactionId will be set to the actually used transaction, which might be the same or another one.
    /// </param>
    /// <exception cref="DataAdapterException">
    /// Thrown if any problem occurs during the add operation.
    /// </exception>
    public void AddFileData(FileIdentification file, byte[] data, ref Guid transactionId)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");
      CheckNotNull(data, "data");

      var addFileDataCommand = new AddFileDataCommand(file, transactionId, data);

      AddFileDataResult result = WrapCall(addFileDataCommand, (channel, command) => channel.AddFileData(addFileDataCommand));

      // Clients need to know the transaction to use for further operations (if working transactional). 
      // So we update the transactionId to return to the caller of the interface.
      transactionId = result.TransactionId;
    }

    /// <summary>
    /// Gets the spectra data within an index range.
    /// </summary>
    /// <param name="file">File to access.</param>
    /// <param name="indexFrom">First index to get.</param>
    /// <param name="indexTo">Last index to get.</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file. Set <see cref="System.Guid.Empty"/> to query the file on disk
    /// independent of any transaction.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>
    /// An array of spectra, with the length <code>indexTo - indexFrom + 1</code>.
    /// </returns>
    public FileSpectrumData[] GetSpectraByIndexRange(FileIdentification file, int indexFrom, int indexTo, Guid transactionId, bool saveRead)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");

      // The file type is checked before any server call. Only spectra files are accepted, and
      // anything else throws ArgumentException without touching the connection.
      if (file.Type != FileIdentification.FileType.SpectraField)
      {
        throw new ArgumentException("Invalid file type.");
      }

      var getSpectraByIndexRangeCommand = new GetSpectraByIndexRangeCommand(file, transactionId, indexFrom, indexTo);

      GetSpectraDataResult result = WrapCall(getSpectraByIndexRangeCommand, (channel, command) => channel.GetSpectraByIndexRange(getSpectraByIndexRangeCommand));

      return result.FileSpectrumDatas;
    }

    /// <summary>
    /// Gets the spectra data within an retention time range.
    /// </summary>
    /// <param name="file">File to access.</param>
    /// <param name="timeFrom">First retention time value to fetch.</param>
    /// <param name="timeTo">Last retention time value to fetch.</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file. Set <see cref="System.Guid.Empty"/> to query the file on disk
    /// independent of any transaction.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>
    /// An array of spectra, containing each spectra between <c>timeFrom</c> and <c>timeTo</c> which could be found during the
    /// search operation.
    /// </returns>
    public FileSpectrumData[] GetSpectraByRetentionTimeRange(FileIdentification file, double timeFrom, double timeTo, Guid transactionId, bool saveRead)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");

      // As with the index range query, non-spectra files are rejected locally.
      if (file.Type != FileIdentification.FileType.SpectraField)
      {
        throw new ArgumentException("Invalid file type.");
      }

      var cmd = new GetSpectraByTimeRangeCommand(file, transactionId, timeFrom, timeTo);

      GetSpectraDataResult result = WrapCall(cmd, (channel, command) => channel.GetSpectraByRetentionTimeRange(command));

      return result.FileSpectrumDatas;
    }

    /// <summary>
    /// Gets the spectra data there were requested by index. 
    /// </summary>
    /// <param name="file">File to access.</param>
    /// <param name="indices">
    /// Indices to read, valid index values are 0 .. (spectra count - 1).
    /// </param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file. Set <see cref="System.Guid.Empty"/> to query the file on disk
    /// independent of any transaction.
    /// </param>
    /// <param name="saveRead">Ignored</param>
    /// <returns>
    /// An array of spectra, where each item with <c>index</c> is the <see cref="FileSpectrumData"/> of the <see cref="SpectrumId"/> 
    /// <c>indices[index]</c>.
    /// As many spectra are read as possible, but at least one. It is indeed possible for the number of results to be less than the
    /// number of requested values, having no guarantee about which are returned.
    /// </returns>
    public FileSpectrumData[] GetSpectraByIndexes(FileIdentification file, int[] indices, Guid transactionId, bool saveRead)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");

      // The indices are not checked locally. Null and out-of-range values are left for the server
      // to reject.
      if (file.Type != FileIdentification.FileType.SpectraField)
      {
        throw new ArgumentException("Invalid file type.");
      }

      var cmd = new GetSpectraByIndicesCommand(file, transactionId, indices);

      GetSpectraDataResult result = WrapCall(cmd, (channel, command) => channel.GetSpectraByIndices(command));

      return result.FileSpectrumDatas;
    }

    /// <summary>
    /// Adds spectra to an existing file.
    /// </summary>
    /// <param name="file">File to append data to.</param>
    /// <param name="spectrumData">Data to add.</param>
    /// <param name="transactionId">
    /// Specifies an ongoing transaction in which to work on the file.
    /// If <see cref="System.Guid.Empty"/> and the file is part of a transactional filesystem, a new transaction
    /// will be created automatically to add the spectra. The transaction will remain open and the raw data file
    /// will be locked until the transaction is committed or rolled back.
    /// If not <see cref="System.Guid.Empty"/> and not a transactional filesystem, the file is changed immediately.
    /// Otherwise (<paramref name="transactionId"/> is not <see cref="System.Guid.Empty"/> and the file is transactional)
    /// the spectra are added transactionally.
    /// The transactionId will be set to the actually used transaction, which might be the same as given or another one.
    /// </param>
    /// <exception cref="DataAdapterException">
    /// Thrown if any problem occurs during the add operation.
    /// </exception>
    public void AddSpectra(FileIdentification file, FileSpectrumData[] spectrumData, ref Guid transactionId)
    {
      CheckNotNull(file, "file");
      CheckNotNull(file.Datasource, "file.Datasource");
      CheckNotNull(file.FileId, "file.FileId");
      CheckNotNull(spectrumData, "spectrumData");

      // Non-spectra files are rejected before anything is sent. The transaction id is only
      // replaced after a successful call.
      if (file.Type != FileIdentification.FileType.SpectraField)
      {
        throw new ArgumentException("Invalid file type.");
      }

      var cmd = new AddSpectraCommand(file, transactionId, spectrumData);

      AddSpectraResult result = WrapCall(cmd, (channel, command) => channel.AddSpectra(command));

      // The id may now refer to a transaction the server opened automatically. That transaction
      // keeps the file locked until it is committed or rolled back.
      transactionId = result.TransactionId;
    }

    #endregion

    #region MS Test Clients

    /// <summary>
    /// Gets the Mass spectrometer information contained in the <c>SIGNALS.CM</c> and <c>SPECTRA.CM</c>
    /// files.
    /// </summary>
    /// <param name="fileId">File identification of either the <c>SIGNAL.CM</c> or a <c>SPECTRA.CM</c> file.</param>
    /// <param name="skipIntegrityCheck">If true, the file integrity is not verified.</param>
    /// <returns>Mass spectrometer file information.</returns>
    public MSFileInformationResult GetMSFileInformation(FileIdentification fileId, bool skipIntegrityCheck = false)
    {
      CheckNotNull(fileId, "fileId");

      // The integrity result is evaluated before the payload check. A failed verification is
      // therefore reported even when the sample information is also missing.
      CheckRawDataVerificationPolicy(ref skipIntegrityCheck);

      var cmd = new MSFileInformationCommand(fileId, !skipIntegrityCheck);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      MSFileInformationResult result = DeserializeChunks<MSFileInformationResult>(chunks, head);

      if (!skipIntegrityCheck && result.FileIntegrityCheckFailed)
      {
        RawFileClientHelper.IntegrityCheckFailed(fileId);
      }

      // Without sample information the result is unusable, so this is treated as invalid server
      // data instead of returning a partial result.
      if (result.SampleInformation == null)
      {
        throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
      }

      return result;
    }

    /// <summary>
    /// Extracts a signal by applying signal settings to spectra contained in the <c>SPECTRA.CM</c>
    /// file and storing it in the <c>SIGNALS.CM</c> within the same directory as the spectra.
    /// </summary>
    /// <param name="fileId">File identification of either the <c>SIGNAL.CM</c> or a <c>SPECTRA.CM</c> file.</param>
    /// <param name="deviceId">Device id to use.</param>
    /// <param name="settings">The signal settings to use.</param>
    /// <returns>Extracted signal.</returns>
    public MSSignal ExtractMSSignal(FileIdentification fileId, DeviceIdentification deviceId, SignalSettings settings, CmMassOptions options)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");
      CheckNotNull(settings, "settings");

      var cmd = new ExtractSignalCommand(fileId, deviceId, settings, options);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractSignalResult result = DeserializeChunks<ExtractSignalResult>(chunks, head);

      return result.Signal;
    }

    /// <summary>
    /// Extracts a list of signals by applying a list of signal settings to spectra contained in the <c>SPECTRA.CM</c>
    /// file and storing them in the <c>SIGNALS.CM</c> within the same directory as the spectra.
    /// </summary>
    /// <param name="fileId">File identification of either the <c>SIGNAL.CM</c> or a <c>SPECTRA.CM</c> file.</param>
    /// <param name="deviceId">Device id to use.</param>
    /// <param name="settings">The signal settings to use.</param>
    /// <returns>Extracted signals.</returns>
    public IEnumerable<MSSignal> ExtractMSSignals(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<SignalSettings> settings, CmMassOptions options)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");
      CheckNotNull(settings, "settings");

      var cmd = new ExtractSignalsCommand(fileId, deviceId, settings, options);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractSignalsResult result = DeserializeChunks<ExtractSignalsResult>(chunks, head);

      return result.Signals;
    }

    /// <summary>
    /// Extracts scans within the specified scan range filtered by scan types.
    /// </summary>
    /// <param name="fileId">File to extract scan from</param>
    /// <param name="deviceId">Device identification to use.</param>
    /// <param name="scanNumberRange">Scan number to search within</param>
    /// <param name="filter">Filter scans to search within</param>
    /// <param name="massOptions">Mass options to use for centroiding.</param>
    /// <returns>A list of extracted <see cref="CmScan"/></returns>
    public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, IRange<int> scanNumberRange, string filter, CmMassOptions massOptions, double delayTime)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new ExtractAverageScanCommand(fileId, deviceId, scanNumberRange, filter, massOptions, delayTime);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractAverageScanResult result = DeserializeChunks<ExtractAverageScanResult>(chunks, head);

      return result.ExtractedScan;
    }

    /// <summary>
    /// Extract the average scan.
    /// </summary>
    /// <param name="fileId">File to extract scan from</param>
    /// <param name="deviceId">Device identification to use.</param>
    /// <param name="scanNumbers">An enumerable of scan numbers to extract.</param>
    /// <returns>A list of extracted <see cref="CmScan"/></returns>
    public CmScan ExtractAverageScan(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, double delayTime)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new ExtractAverageScanCommand(fileId, deviceId, scanNumbers, delayTime);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractAverageScanResult result = DeserializeChunks<ExtractAverageScanResult>(chunks, head);

      return result.ExtractedScan;
    }

    /// <summary>
    /// Extracts scans.
    /// </summary>
    /// <param name="fileId">File to extract scan from</param>
    /// <param name="deviceId">Device identification to use.</param>
    /// <param name="scanNumbers">An enumerable of scan numbers to extract.</param>
    /// <param name="extractOption">Scan extract options.</param>
    /// <returns>A list of extracted <see cref="CmScan"/></returns>
    public List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new ExtractScanCommand(fileId, deviceId, scanNumbers, extractOption);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractScanResult result = DeserializeChunks<ExtractScanResult>(chunks, head);

      return result.ExtractedScans;
    }

    /// <summary>
    /// Extract scans.
    /// </summary>
    /// <param name="fileId">File to extract scan from</param>
    /// <param name="deviceId">Device identification to use.</param>
    /// <param name="scanFilter">filter text</param>
    /// <param name="extractOption">Scan extract options.</param>
    /// <returns>A list of extracted <see cref="CmScan"/></returns>
    public List<CmScan> ExtractScans(FileIdentification fileId, DeviceIdentification deviceId, string scanFilter, ExtractScanOptions extractOption)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");
      // A null filter is rejected, but an empty filter string is passed through to the server.
      CheckNotNull(scanFilter, "scanFilter");

      var cmd = new ExtractScansByFilterCommand(fileId, deviceId, scanFilter, extractOption);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractScanResult result = DeserializeChunks<ExtractScanResult>(chunks, head);

      return result.ExtractedScans;
    }

    /// <summary>
    /// Extract the nearest scan around a specific time.
    /// </summary>
    /// <param name="fileId">The <see cref="FileIdentification"/>.</param>
    /// <param name="deviceId">The <see cref="DeviceIdentification"/>.</param>
    /// <param name="scanFilter">The scan type.</param>
    /// <param name="time">The time.</param>
    /// <param name="lowerLimit">The lower time limit.</param>
    /// <param name="upperLimit">The upper time limit.</param>
    /// <param name="options">The scan options.</param>
    /// <returns>A <see cref="CmScan"/>. Will be or <c>null</c> if no scan could be found.</returns>
    public CmScan ExtractNearestScan(FileIdentification fileId, DeviceIdentification deviceId, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");
      CheckNotNull(scanFilter, "scanFilter");

      var cmd = new NearestScanCommand(fileId, deviceId, scanFilter, time, lowerLimit, upperLimit, options);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      NearestScanResult result = DeserializeChunks<NearestScanResult>(chunks, head);

      return result.Scan;
    }

    /// <summary>
    /// Gets the mass calibration and tune data.
    /// </summary>
    /// <param name="fileId">File to retrieve the mass calibration from</param>
    /// <param name="deviceId">Specifies the device for which the mass calibration is requested</param>
    /// <returns>Mass calibration/tune entries.</returns>
    public GetTuneDataResult GetTuneData(FileIdentification fileId, DeviceIdentification deviceId)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new GetTuneDataCommand(fileId, deviceId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      GetTuneDataResult result = DeserializeChunks<GetTuneDataResult>(chunks, head);

      return result;
    }

    /// <summary>
    /// Gets the status log.
    /// </summary>
    /// <param name="fileId">File to retrieve the log from.</param>
    /// <param name="deviceId">Specifies the device for which the status log is requested.</param>
    /// <returns>Status log entries.</returns>
    public GetStatusLogResult GetStatusLog(FileIdentification fileId, DeviceIdentification deviceId)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new GetStatusLogCommand(fileId, deviceId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      GetStatusLogResult result = DeserializeChunks<GetStatusLogResult>(chunks, head);

      return result;
    }

    /// <summary>
    /// Gets the instrument methods.
    /// </summary>
    /// <param name="fileId">File to retrieve the instrument methods from.</param>
    /// <param name="deviceId">Specifies the device for which the instrument methods are requested.</param>
    /// <returns>Instrument methods.</returns>
    public List<string> GetInstrumentMethods(FileIdentification fileId, DeviceIdentification deviceId)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new GetInstrumentMethodCommand(fileId, deviceId);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      GetInstrumentMethodResult result = DeserializeChunks<GetInstrumentMethodResult>(chunks, head);

      return result.InstrumentMethods;
    }

    /// <summary>
    /// Gets valid MS device information
    /// </summary>
    /// <param name="fileId">File identification object</param>
    /// <returns>Mass spectrometer specific device identification</returns>
    public DeviceIdentification GetSlimMSFileInformation(FileIdentification fileId)
    {
      CheckNotNull(fileId, "fileId");

      var cmd = new SlimFileInformationCommand(fileId);

      // This call is a direct service call, not a tunneled one, so its result is not chunked.
      SlimFileInformationResult result = this.WrapCall(cmd, (channel, command) => channel.GetSlimFileInformation(command));

      return result.ValidMSDevice;
    }

    /// <summary>
    /// Gets instrument properties
    /// </summary>
    /// <param name="fileId">File identification object</param>
    /// <param name="deviceId">Device identification object</param>
    /// <returns>String array of auto filter name properties</returns>
    public string[] GetSlimInstrumentInformation(FileIdentification fileId, DeviceIdentification deviceId)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new SlimInstrumentInformationCommand(fileId, deviceId);

      SlimInstrumentInformationResult result = this.WrapCall(cmd, (channel, command) => channel.GetSlimInstrumentInformation(command));

      return result.AutoFilters;
    }

    /// <summary>
    /// Extract Latest scan.
    /// </summary>
    /// <returns>A extracted CmScan</returns>    
    public CmScan ExtractLatestScan(FileIdentification fileId, DeviceIdentification deviceId, string scanFilter, double searchRange, ExtractScanOptions extractOption)
    {
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");
      CheckNotNull(scanFilter, "scanFilter");

      var cmd = new LatestScanCommand(fileId, deviceId, scanFilter, searchRange, extractOption);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      LatestScanResult result = DeserializeChunks<LatestScanResult>(chunks, head);

      return result.Scan;
    }

    /// <summary>
    /// Gets the instrument information for a file and device.
    /// </summary>
    /// <param name="fileId">The <see cref="FileIdentification"/>.</param>
    /// <param name="deviceIdentification">The <see cref="DeviceIdentification"/>.</param>
    /// <returns>An <see cref="InstrumentInformation"/>.</returns>
    public InstrumentInformation GetInstrumentInformation(FileIdentification fileId, DeviceIdentification deviceIdentification)
    {
      // The device identification is not checked here. It is passed to the server as given, and
      // may be null.
      CheckNotNull(fileId, "fileId");

      var cmd = new GetInstrumentInformationCommand(fileId, deviceIdentification);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      GetInstrumentInformationResult result = DeserializeChunks<GetInstrumentInformationResult>(chunks, head);

      // The server returns a list. An empty or missing list is treated as invalid data, and only
      // the first entry is returned.
      if (result.Information == null || result.Information.Count == 0)
      {
        throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
      }

      return result.Information.First();
    }

		/// <summary>
		/// Extract scan statistics
		/// </summary>
		/// <param name="fileId">File identification</param>
		/// <param name="deviceId">Device identification</param>
		/// <param name="scanNumbers">scan numbers (!= indices)</param>
		/// <returns>List of scan statistics</returns>
		public List<CmScanStatistics> ExtractScanStatistics(FileIdentification fileId, DeviceIdentification deviceId, IEnumerable<int> scanNumbers)
		{
      CheckNotNull(fileId, "fileId");
      CheckNotNull(deviceId, "deviceId");

      var cmd = new ExtractScanStatisticsCommand(fileId, deviceId, scanNumbers);

      ResultHeaderBase head;
      List<Chunk> chunks;
      TunnelCall(cmd, out head, out chunks);
      ExtractScanStatisticsResult result = DeserializeChunks<ExtractScanStatisticsResult>(chunks, head);

      return result.ExtractedScanStatistics;
		}

		/// <summary>
		/// Returns statistics for several files in one tunneled call. A null list is rejected, and
		/// an empty list is sent as it is.
		/// </summary>
		public GetStatisticResult GetStatistic(List<FileIdentificationExtended> whichFiles)
		{
			CheckNotNull(whichFiles, "whichFiles");

			var cmd = new GetStatisticCommand(whichFiles);
			ResultHeaderBase head;
			List<Chunk> chunks;

			this.TunnelCall(cmd, out head, out chunks);

			GetStatisticResult result = DeserializeChunks<GetStatisticResult>(chunks, head);

			return result;
		}

		#endregion

		#endregion

		#endregion

		#region Tunneled Commands

		/// <summary>
		/// Runs a command through the DoOperation tunnel. The first call submits the command with
		/// NewCommand. Every later call polls the same server-side operation by its CommandId until
		/// the chunk marked IsLast arrives. The chunks come back in arrival order, together with
		/// the stream header.
		/// </summary>
		private void TunnelCall(object innerCommand, out ResultHeaderBase resultHeader, out List<Chunk> chunks)
    {
      CheckNotNull(innerCommand, "innerCommand");

      var cmd = new DoOperationCommand(innerCommand, OperationTypeEnum.NewCommand);

      DoOperationResult nextResult = WrapCall(cmd, (channel, input) => channel.DoOperation(input));

      // This is the start of the idle period used for the five-minute limit. It is reset only when
      // a chunk arrives, never while the server keeps answering NotReady.
      DateTime lastCheck = DateTime.Now;

      chunks = new List<Chunk>();
      resultHeader = null;

      while (true)
      {
        switch (nextResult.ResultType)
        {
          case OperationResultTypeEnum.NotReady:
            // A NotReady answer is only usable if it names the operation to poll. Without a
            // CommandId there is nothing to send on the next call.
            if (!nextResult.CommandId.HasValue)
            {
              throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
            }

            // If more than five minutes pass without a chunk, counted from the first call or from
            // the last chunk, the call gives up with ServerInternalError. For example, a chunk at
            // minute 3 followed by NotReady until minute 8 still succeeds, because the idle time
            // is only five minutes. A longer wait fails.
            if ((DateTime.Now - lastCheck).TotalMinutes > 5)
            {
              throw new DataVaultServiceException(DataVaultError.ServerInternalError);
            }

            break;

          case OperationResultTypeEnum.Chunked:
            if (nextResult.Chunk == null)
            {
              throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
            }

            chunks.Add(nextResult.Chunk);

            // if not null, it contains the head for this chunked stream
            if (nextResult.StreamHeader != null)
            {
              resultHeader = nextResult.StreamHeader;
            }

            // if it's the last chunk we're done
            if (nextResult.Chunk.IsLast)
            {
              return;
            }

            lastCheck = DateTime.Now;
            break;

          // Any other result type ends the loop. The partially collected chunks are dropped.
          default:
            throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
        }

        // Follow-up polls carry only the CommandId. The inner command was sent once, with the
        // first call.
        var doOperationCommand = new DoOperationCommand(nextResult.CommandId.Value);

        nextResult = WrapCall(doOperationCommand, (channel, input) => channel.DoOperation(input));
      }
    }

		/// <summary>
		/// Reassembles a tunneled result: checks that the chunks form one gap-free stream,
		/// decompresses it if the header says so, and reads it as a binary-XML data contract of
		/// type TResult. The chunks must be in arrival order, which is the order TunnelCall added
		/// them.
		/// </summary>
		internal static TResult DeserializeChunks<TResult>(List<Chunk> chunks, ResultHeaderBase header)
    {
      // sanity check if the chunks are complete
      long contentLength = 0;

      // Each chunk's Position must equal the total length of the chunks before it. For example,
      // chunks of 1048576, 1048576 and 300 bytes must carry positions 0, 1048576 and 2097152,
      // which gives a content length of 2097452. A gap, an overlap or a reordered chunk throws
      // ErrorInconsistentStream before anything is read. An empty list gives a length of 0.
      foreach (Chunk chunk in chunks)
      {
        if (chunk.Position != contentLength)
        {
          throw new DataVaultServiceException(ErrorMessages.ErrorInconsistentStream);
        }

        contentLength += chunk.Bytes.LongLength;
      }

      var streamLength = contentLength;

      // The enumerator is shared with the pull delegate below. Each time the stream needs more
      // bytes, it takes the next chunk in list order.
      var enumerator = chunks.GetEnumerator();

      // prepare the stream, make sure it's for reading only, so the stream can request resends
      using (var stream = new PullingStream(streamLength, delegate
      {
        // The stream length is the exact sum of all chunk lengths, so asking for a chunk after the
        // last one means the stream and the chunks disagree. That case is reported as invalid
        // server data.
        bool moreChunks = enumerator.MoveNext();
        if (!moreChunks)
        {
          throw new DataVaultServiceException(ErrorMessages.ErrorInvalidDataFromServer);
        }

        return enumerator.Current.Bytes;
      }))
      {
        Stream decompressedStream;

        // The header decides the encoding. Format 0 is the raw serialized bytes and format 1 is
        // LZMA-compressed. Any other value is rejected instead of being read as format 0.
        switch (header.ChunkFormat)
        {
          case 0:
            {
              // no need for decompression
              decompressedStream = stream;
              break;
            }
          case 1:
            {
              // decompress the result
              decompressedStream = new MemoryStream();
              using (PerformanceTimer timer = new PerformanceTimer("DeserializeChunks", "Decompress", s_PerfLog))
              {
                var decompressor = new LzmaDecompressor();
                decompressor.Uncompress(stream, decompressedStream);
                // The decompressor leaves the memory stream positioned at its end. Without this
                // rewind, the reader would start at the end and find no data.
                decompressedStream.Position = 0;
              }
              break;
            }
          default:
            {
              throw new DataVaultServiceException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ErrorInvalidChunkFormatFromServer, header.ChunkFormat));
            }
        }

        // Deserialize into the given return type.
        using (PerformanceTimer timer = new PerformanceTimer("DeserializeChunks", "Deserialize", s_PerfLog))
        {
          // Max quotas lift the default reader limits on string length, array length and depth.
          // Without them, large spectra or scan results would fail to deserialize.
          var quotas = XmlDictionaryReaderQuotas.Max;
          XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(decompressedStream, quotas);
          var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(TResult));
          // TResult must match the contract the server serialized. A mismatch surfaces here as a
          // serialization exception, not as a DataVaultServiceException.
          var result = (TResult)serializer.ReadObject(reader);
          reader.Close();

          return result;
        }
      }
    }

    #endregion // End of Tunneled Commands

    #region Helpers

    /// <summary>
    /// Every server call goes through here. On any failure the channel is closed, so that the next
    /// EnsureConnected opens a fresh one instead of reusing a faulted channel. Callers only ever
    /// see DataVaultServiceException. Service exceptions pass through unchanged. Communication
    /// errors and timeouts become CommunicationException errors, and everything else, including
    /// exceptions thrown by the delegate itself, becomes UnknownError with the original as inner
    /// exception.
    /// </summary>
    private TOut WrapCall<TIn, TOut>(TIn input, Func<IRawFileServiceExt, TIn, TOut> delg)
    {
      try
      {
        // The connection is opened, or reopened after an earlier failure, on each call.
        IRawFileServiceExt channel = m_Connection.EnsureConnected();
        return delg(channel, input);
      }
      catch (DataVaultServiceException)
      {
        m_Connection.CloseChannel();
        throw;
      }
      catch (CommunicationException x)
      {
        m_Connection.CloseChannel();
        throw new DataVaultServiceException(DataVaultError.CommunicationException, x);
      }
      catch (TimeoutException x)
      {
        m_Connection.CloseChannel();
        throw new DataVaultServiceException(DataVaultError.CommunicationException, x);
      }
      catch (Exception ex)
      {
        m_Connection.CloseChannel();    // we don't know what whent wrong, safer to close the channel
        throw new DataVaultServiceException(DataVaultError.UnknownError, ex);
      }
    }

    /// <summary>
    /// Throws an <see cref="ArgumentNullException"/> if the given object is null.
    /// </summary>
    /// <param name="o">Object to check.</param>
    /// <param name="name">Name of the object (used in <c>ArgumentNullException</c>).</param>
    private static void CheckNotNull(object o, string name)
    {
      if (o == null)
      {
        throw new ArgumentNullException(name);
      }
    }

    /// <summary>
    /// Checks a string params if it is null or empty.
    /// </summary>
    /// <param name="argument">Argument to check.</param>
    /// <param name="name">Name of the parameter.</param>
    private static void CheckNotNullOrEmpty(string argument, string name)
    {
      if (string.IsNullOrEmpty(argument))
      {
        throw new StringArgumentNullOrEmptyException(name);
      }
    }

    #endregion // End of Helpers

    /// <summary>
    /// Turns verification off when the policy disables raw data verification. A caller's request to
    /// skip is never overridden, and the policy is only read when the caller wants verification. If
    /// the policy cannot be read, verification stays on.
    /// </summary>
    private void CheckRawDataVerificationPolicy(ref bool skipIntegrityCheck)
    {
      if (!skipIntegrityCheck)
      {
        try
        {
          skipIntegrityCheck = !LogonData.GlobalPoliciesOfCommonOrgUnit.RawDataEnableVerification;
        }
        catch (System.Exception)
        {
          skipIntegrityCheck = false;
        }
      }
    }

    #region Dispose

    public bool Disposed
    {
      get;
      private set;
    }

    /// <summary>
    /// Disposal can be called more than once. The connection is disposed once and then dropped, and
    /// later calls do nothing.
    /// </summary>
    public void Dispose()
    {
      if (!Disposed)
      {
        if (m_Connection != null)
        {
          m_Connection.Dispose();
          m_Connection = null;
        }

        Disposed = true;
      }
    }

    #endregion // End of Dispose

    #region Members

    private ClientConnectionExt m_Connection;

    #endregion // End of Members

    #region Unittest

    /// <summary>
    /// Accessor for <c>ClientConnectionExt</c> for unittesting.
    /// </summary>
    internal ClientConnectionExt Unittest_ClientConnection
    {
      get { return m_Connection; }
      // Replacing the connection does not dispose the previous one.
      set { m_Connection = value; }
    }

    /// <summary>
    /// Accessor for <see cref="WrapCall{TIn,TOut}"/> method for unittesting.
    /// </summary>
    internal TOut Unittest_WrapCall<TIn, TOut>(TIn input, Func<IRawFileServiceExt, TIn, TOut> delg)
    {
      return WrapCall(input, delg);
    }

    #endregion // End of Unittest
  }
}
