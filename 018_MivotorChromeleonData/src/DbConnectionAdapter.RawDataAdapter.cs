/*
 * Forwards spectra, raw-data, version-list, access-control and mass-spectrometry requests to
 * mapper objects that ItemAdapter resolves, either from an item instance or from an interface
 * type. Most public methods run a private ...Internal counterpart inside RetryQuery and hand
 * results out through captured locals. On failure they build an adapter exception with
 * ExceptionHelper, log it with the connection id and the item, and rethrow. GetFileData and
 * ReserveFilePath retry without a catch, and GetRawDataStatistic, CheckWriteCompatibility,
 * DeleteIntermediateRawFile and LoadMSRawData call the mapper directly, so their exceptions reach
 * callers as raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Client;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.RawData;
using log4net;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Encapsulates a connection to a data vault database (= SQL source)
  /// </summary>
  internal partial class DbConnectionAdapter : BaseDataSourceConnectionAdapter
  {
    #region Implementation of ISupportDataBaseQuery
    /// <summary>
    /// Runs LoadFieldSpectraInternal under RetryQuery. The anonymous delegate cannot return a
    /// value, so it writes into the captured local pair, which starts as
    /// ValuePair&lt;int&gt;.Empty.
    /// </summary>
    public ValuePair<int> LoadFieldSpectra(ISpectralField field, int required)
    {
      try
      {
        ValuePair<int> pair = ValuePair<int>.Empty;
        RetryQuery(
          delegate
          {
            pair = this.LoadFieldSpectraInternal(field, required);
          },
          false);
        return pair;
      }
      catch (Exception ex)
      {
        // Every failure lands here, including the argument checks in the internal method. The log
        // line puts the connection id in slot 0, the extended message in slot 1 and the field in
        // slot 2.
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadFieldSpectra, field);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadFieldSpectra Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), field);
        // When CreateAdapterException hands back the same object, a bare throw keeps its original
        // stack trace; otherwise the newly built exception is thrown instead. The other wrappers
        // below follow the same rule.
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// Validates inside the retried delegate, so a null field or a negative count reaches the
    /// caller through LoadFieldSpectra's catch rather than directly. Example: required = 0 passes,
    /// and required = -1 throws ArgumentException. The mapper is looked up by the ISpectralField
    /// type rather than by the instance, and the field is passed down as SpectralField.
    /// </summary>
    private ValuePair<int> LoadFieldSpectraInternal(ISpectralField field, int required)
    {
      if (field == null)
        throw new ArgumentNullException("field");
      if (required < 0)
        throw new ArgumentException();

      SpectralFieldMapper mapper = ItemAdapter(typeof(ISpectralField)) as SpectralFieldMapper;
      ValuePair<int> pair;
      // The timer is disposed when the using ends, so the measured span covers only the mapper
      // call. It is labelled with the operation name and the field's string form.
      using (new PerformanceTimer("LoadFieldSpectra", field.ToString(), PerformanceLog))
        pair = mapper.LoadFieldSpectra(field as SpectralField, required);
      return pair;
    }

    /// <summary>
    /// Has the same retry-and-wrap shape as LoadFieldSpectra but returns nothing, so any loaded
    /// data reaches callers only through what LoadRetentionTimes does with the field. Errors carry
    /// the CannotLoadData message.
    /// </summary>
    public void LoadSpectraRetentionTimes(ISpectralField field)
    {
      try
      {
        RetryQuery(
          delegate
          {
            this.LoadSpectraRetentionTimesInternal(field);
          },
          false);
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, field);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadSpectraRetentionTimes Item=\"{2}\"\r\n{1}",
          this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), field);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private void LoadSpectraRetentionTimesInternal(ISpectralField field)
    {
      if (field == null)
        throw new ArgumentNullException("field");
      SpectralFieldMapper mapper = ItemAdapter(typeof(ISpectralField)) as SpectralFieldMapper;
      using (new PerformanceTimer("LoadSpectraRetentionTimes", field.ToString(), PerformanceLog))
        mapper.LoadRetentionTimes(field);
    }

    /// <summary>
    /// Unlike the load methods, this checks item and writer before the try, so an
    /// ArgumentNullException reaches the caller unwrapped and unlogged. RetryQuery gets true here,
    /// as in the create, insert and reserve methods, while the plain loads pass false.
    /// </summary>
    public void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
    {
      if (item == null)
        throw new ArgumentNullException("item");
      if (writer == null)
        throw new ArgumentNullException("writer");
      try
      {
        RetryQuery(
          delegate
          {
            this.WriteRawDataHashToHashStreamInternal(item, writer);
          },
          true);
      }
      catch (Exception exception)
      {
        // The message depends on the failure. ServiceTooOldForHashException gets the
        // CannotHashDataItem text, and SignatureException keeps its own message. A
        // RawFileServerFault fault found as the inner exception contributes its fault message, and
        // anything else falls back to CannotLoadData. Only InnerException is tested for the fault,
        // so a fault thrown directly takes the fallback.
        string msg;
        if (exception is ServiceTooOldForHashException)
          msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotHashDataItem, item);
        else if (exception is SignatureException)
          msg = exception.Message;
        else if (exception.InnerException is FaultException<RawFileServerFault>)
        {
          FaultException<RawFileServerFault> detailException = exception.InnerException as FaultException<RawFileServerFault>;
          msg = detailException.Message;
        }
        else
          msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, item);
        
        var dataVaultException = this.ExceptionHelper.CreateAdapterException(msg, exception);
        // The error is logged under the name GetRawDataHash, matching the timer label in the
        // internal method rather than this method's own name.
        Log.ErrorFormat("[{0}] GetRawDataHash Item=\"{2}\"\r\n{1}",
          this.ConnectionManager.ConnectionId, dataVaultException.ExtendedMessage(Environment.StackTrace), item);
        if (dataVaultException == exception)
          throw;
        throw dataVaultException;
      }
    }

    /// <summary>
    /// Resolves the mapper from the item instance. It repeats no null checks because the public
    /// method has already made them.
    /// </summary>
    private void WriteRawDataHashToHashStreamInternal(IRawDataItem item, IHashWriter writer)
    {
      CacheItemMapper mapper = this.ItemAdapter(item);
      using (new PerformanceTimer("GetRawDataHash", item.ToString(), PerformanceLog))
        mapper.WriteRawDataHashToHashStream(item, writer);
    }

    /// <summary>
    /// Has no RetryQuery and no catch, so mapper failures propagate as raised. The timer label uses
    /// the mapper's string form, not the data item's, and fileIdentifications goes to the mapper
    /// unchanged.
    /// </summary>
    public IRawDataStatistic GetRawDataStatistic(IDataItem dataItem, IDictionary<IDataItem, FileIdentificationExtended> fileIdentifications)
    {
      var mapper = this.ItemAdapter(dataItem);
      using (new PerformanceTimer("GetRawDataStatistic", mapper.ToString(), PerformanceLog))
        return mapper.GetRawDataStatistic(dataItem, fileIdentifications);
    }
    #endregion

    #region Implementation of IDataSourceAdapter
    /// <summary>
    /// Returns string.Empty rather than null when no Chromeleon7Settings are present.
    /// </summary>
    public string GetRawServerFolderPath()
    {
      if (this.Chromeleon7Settings == null)
        return string.Empty;
      return this.Chromeleon7Settings.FileRootPath;
    }

    public long GetAvailableRawFileDriveSpace()
    {
      long availableDriveSpace = -1;
      try
      {
        // newly introduced in Cm 7.2.2 - not available before
        if (ServerVersion >= new Version(7, 2, 2, 0))
        {
          // The command names this data source and sets IncludeDriveSpace before the call. The
          // call runs inside a RawFileOperationScope that is disposed right after the value is
          // read.
          GetDatasourceInformationCommand command = new GetDatasourceInformationCommand(this.DataSourceInfo.Name);
          command.IncludeDriveSpace = true;
          using (new RawFileOperationScope())
          {
            GetDatasourceInformationResult res = this.RawFileServerClient.GetDatasourceInformation(command);
            availableDriveSpace = res.AvailableDriveSpace;
          }
        }
      }
      catch (ActionNotSupportedException)
      {
        // ok, backwards compatibility
      }
      catch (Exception ex)
      {
        // Any other failure is logged and replaced by a DataVaultServiceException built from the
        // resource message and the caught exception.
        Log.Error("The amount of available free space on the raw data drive cannot be determined.", ex);
        throw new DataVaultServiceException(Properties.Resources.ErrorGetRawDataDriveFreeSpaceFailed, ex);
      }

      return availableDriveSpace;
    }
    #endregion Implementation of IDataSourceAdapter

    #region Implementation of IRawDataAdapter
    /// <summary>
    /// Has the same retry-and-wrap shape as LoadFieldSpectra. The sequence is returned as the
    /// mapper produced it, so if it is lazily evaluated, errors raised while the caller enumerates
    /// it occur outside this retry and catch.
    /// </summary>
    public IEnumerable<byte[]> LoadFieldSpectraByIndices(ISpectralField field, IEnumerable<int> indices)
    {
      try
      {
        IEnumerable<byte[]> spectra = null;
        RetryQuery(
          delegate
            {
              spectra = LoadFieldSpectraByIndicesInternal(field, indices);
            },
          false);
        return spectra;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadFieldSpectra, field);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadFieldSpectraByIndices Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), field);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// The null checks run inside the retried delegate. An empty indices sequence is not rejected
    /// here and goes to the mapper as it is.
    /// </summary>
    private IEnumerable<byte[]> LoadFieldSpectraByIndicesInternal(ISpectralField field, IEnumerable<int> indices)
    {
      if (field == null)
        throw new ArgumentNullException("field");
      if (indices == null)
        throw new ArgumentNullException("indices");

      SpectralFieldMapper mapper = this.ItemAdapter(typeof(ISpectralField)) as SpectralFieldMapper;
      IEnumerable<byte[]> spectra;
      using (new PerformanceTimer("LoadFieldSpectraByIndices", field.ToString(), PerformanceLog))
        spectra = mapper.LoadFieldSpectraByIndices(field as SpectralField, indices);
      return spectra;
    }

    /// <summary>
    /// same as IDataItemAdapter.LoadAccessControl, but repeated due to precondition in Mivotor.Live.CacheAdapter.RawDataAdapter.LoadAccessControl
    /// </summary>
    public IList<IAccessControlEntry> LoadAccessControl(ISecurableItem item)
    {
      try
      {
        IList<IAccessControlEntry> list = null;
        RetryQuery(
          delegate
          {
            list = LoadAccessControlInternal(item);
          },
          false);
        return list;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadAccessControl, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadAccessControl Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// The mapper must be a SecurableItemMapper. For any other mapper the as-cast yields null and
    /// ArgumentException is thrown, which LoadAccessControl then wraps with the
    /// CannotLoadAccessControl message.
    /// </summary>
    private IList<IAccessControlEntry> LoadAccessControlInternal(ISecurableItem item)
    {
      var mapper = this.ItemAdapter(item) as SecurableItemMapper;
      if (mapper == null)
        throw new ArgumentException();
      IList<IAccessControlEntry> list;
      using (new PerformanceTimer("LoadAccessControl", item.ToString(), PerformanceLog))
        list = mapper.LoadAccessControl(item);
      return list;
    }

    /// <summary>
    /// Calls SQL to load version info list of the given item
    /// </summary>
    public IList<IDataItemVersionInfo> LoadVersionInfoList(IDataItem item)
    {
      try
      {
        IList<IDataItemVersionInfo> list = null;
        RetryQuery(
          delegate
          {
            list = LoadVersionInfoListInternal(item);
          },
          false);
        return list;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadVersionList, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadVersionInfoList Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// Throws ArgumentException when ItemAdapter yields no mapper for the item; otherwise the list
    /// comes straight from the mapper.
    /// </summary>
    private IList<IDataItemVersionInfo> LoadVersionInfoListInternal(IDataItem item)
    {
      var mapper = this.ItemAdapter(item);
      if (mapper == null)
        throw new ArgumentException();
      IList<IDataItemVersionInfo> list;
      using (new PerformanceTimer("LoadVersionInfoList", item.ToString(), PerformanceLog))
        list = mapper.LoadVersionInfoList(item);
      return list;
    }

    /// <summary>
    /// Returns the version lists for a parent's children as one dictionary keyed by Guid. Failures
    /// reuse the CannotLoadVersionList message, formatted with the parent.
    /// </summary>
    public IDictionary<Guid, IList<IDataItemVersionInfo>> LoadChildrenVersionInfoLists(IParentItem parent)
    {
      try
      {
        IDictionary<Guid, IList<IDataItemVersionInfo>> lists = null;
        RetryQuery(
          delegate
          {
            lists = LoadChildrenVersionInfoListsInternal(parent);
          },
          false);
        return lists;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadVersionList, parent);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadChildrenVersionInfoLists Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), parent);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// A null mapper raises ArgumentException inside the retry, which the public method then wraps.
    /// </summary>
    private IDictionary<Guid, IList<IDataItemVersionInfo>> LoadChildrenVersionInfoListsInternal(IParentItem parent)
    {
      var mapper = this.ItemAdapter(parent);
      if (mapper == null)
        throw new ArgumentException();
      IDictionary<Guid, IList<IDataItemVersionInfo>> lists;
      using (new PerformanceTimer("LoadChildrenVersionInfoLists", parent.ToString(), PerformanceLog))
        lists = mapper.LoadChildrenVersionInfoLists(parent);
      return lists;
    }
    #endregion

    /// <summary>
    /// Retries but has no catch, so errors leaving RetryQuery reach the caller without an adapter
    /// message or a log entry.
    /// </summary>
    public byte[] GetFileData(IAssociatedFile item)
    {
      byte[] data = null;
      RetryQuery(
        delegate
        {
          data = GetFileDataInternal(item);
        },
        false);
      return data;
    }

    /// <summary>
    /// The mapper is found by the IAssociatedFile type. The timer is labelled with the connection
    /// id rather than with the item.
    /// </summary>
    private byte[] GetFileDataInternal(IAssociatedFile item)
    {
      AssociatedFileMapper mapper = this.ItemAdapter(typeof(IAssociatedFile)) as AssociatedFileMapper;
      byte[] data;
      using (new PerformanceTimer("GetFileData", this.ConnectionManager.ConnectionId, PerformanceLog))
        data = mapper.GetFileData(item);
      return data;
    }

    /// <summary>
    /// Calls the mapper directly with no retry or wrapping, so whatever CheckWriteCompatibility
    /// throws reaches the caller unchanged.
    /// </summary>
    public void CheckWriteCompatibility(IDataItem item)
    {
      CacheItemMapper mapper = this.ItemAdapter(item);
      mapper.CheckWriteCompatibility(item);
    }

    #region Implementation of IRawDataAdapter
    /// <summary>
    /// fileId is declared before the try so the delegate can assign it. Like the other write paths
    /// it retries with true, and any failure is wrapped with the CannotCreateRawFile message.
    /// </summary>
    public string CreateRawDataFile(IRawDataItem item)
    {
      string fileId = null;
      try
      {
        RetryQuery(
          delegate
          {
            fileId = CreateRawDataFileInternal(item);
          },
          true);
        return fileId;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateRawFile, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] CreateRawDataFile Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private string CreateRawDataFileInternal(IRawDataItem item)
    {
      // The item's mapper creates the raw file and returns its id string, which CreateRawDataFile
      // passes back.
      return ItemAdapter(item).CreateRawFile(item);
    }

    /// <summary>
    /// Calls the mapper directly, unlike CreateRawDataFile, so it has no retry, no adapter message
    /// and no log entry.
    /// </summary>
    public void DeleteIntermediateRawFile(IRawDataItem item)
    {
      CacheItemMapper mapper = this.ItemAdapter(item);
      mapper.DeleteIntermediateRawFile(item);
    }

    /// <summary>
    /// RawDataException is caught first, logged and rethrown unchanged, so it keeps its type and
    /// stack trace. Every other exception is wrapped with CannotLoadRawData, which also names the
    /// signal's runtime type.
    /// </summary>
    public void LoadSignalData(ISignal signal, bool deserialize)
    {
      try
      {
        RetryQuery(
          delegate
          {
            LoadSignalDataInternal(signal, deserialize);
          },
          false);
      }
      catch (RawDataException ex)
      {
        Log.ErrorFormat("[{0}] LoadSignalData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, ex.ExtendedMessage(Environment.StackTrace), signal);
        throw;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, signal, signal.GetType().Name);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadSignalData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), signal);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private void LoadSignalDataInternal(ISignal signal, bool deserialize)
    {
      // The mapper for the signal is cast to SignalMapper, and the deserialize flag is passed
      // straight through.
      SignalMapper mapper = ItemAdapter(signal) as SignalMapper;
      mapper.LoadSignalData(signal, deserialize);
    }

    /// <summary>
    /// Shares the CannotCreateRawFile message with CreateRawDataFile, so only the InsertRawData
    /// name in the log entry tells the two apart.
    /// </summary>
    public void InsertRawData(IRawDataItem item, string fileId)
    {
      try
      {
        RetryQuery(
          delegate
          {
            InsertRawDataInternal(item, fileId);
          },
          true);
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateRawFile, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] InsertRawData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private void InsertRawDataInternal(IRawDataItem item, string fileId)
    {
      CacheItemMapper mapper = ItemAdapter(item);
      mapper.InsertFileData(item, fileId);
    }

    /// <summary>
    /// The raw file client and data vault name come from the caller instead of from this
    /// connection. seqId and txnId are forwarded unchanged to the mapper.
    /// </summary>
    public void InsertTempRawData(IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
    {
      try
      {
        RetryQuery(
          delegate
          {
            InsertTempRawDataInternal(fileClient, dataVaultName, redirected, item, seqId, txnId);
          },
          true);
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateRawFile, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] InsertTempRawData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private void InsertTempRawDataInternal(IRawFileClient fileClient, string dataVaultName, bool redirected, IRawDataItem item, Guid seqId, Guid txnId)
    {
      CacheItemMapper mapper = ItemAdapter(item);
      var rfClientIdent = new RawFileClientIdent(fileClient, dataVaultName, redirected);
      // The mapper takes a collection of client identities, so the one client, vault name and
      // redirected flag are packed into a one-element array.
      mapper.InsertTempFileData(new[] {rfClientIdent}, item, seqId, txnId);
    }

    /// <summary>
    /// C# forbids using out parameters inside an anonymous method, so the delegate writes to locals
    /// that are copied to fileId and absolutePath after RetryQuery returns. There is no catch, so
    /// failures reach the caller unwrapped.
    /// </summary>
    public void ReserveFilePath(out string fileId, out string absolutePath)
    {
      string fileIdLocal = null;
      string absolutePathLocal = null;
      RetryQuery(
        delegate
        {
          ReserveFilePathInternal(out fileIdLocal, out absolutePathLocal);
        },
        true);
      fileId = fileIdLocal;
      absolutePath = absolutePathLocal;
    }

    private void ReserveFilePathInternal(out string fileId, out string absolutePath)
    {
      // Uses DataSourceAdapter rather than an item mapper; no item is involved in reserving a
      // path.
      this.DataSourceAdapter.ReserveRawFile(out fileId, out absolutePath);
    }
    #endregion

    #region Implementation of IMSRawDataAdapter
    public void InsertMSRawData(IMSRawItem item, Stream data)
    {
      try
      {
        // RawFileServerClient, DataSourceInfo.Name and the UploadState are read or built once
        // before retrying, so every attempt gets the same client, name and UploadState instance.
        IRawFileClient fileClient = this.RawFileServerClient;
        string dataSourceName = this.DataSourceInfo.Name;
        UploadState uploadState = new UploadState(data);
        RetryQuery(
          () =>
          {
            // useTempFile is false and both Guids are Guid.Empty here, whereas InsertTempMSRawData
            // passes true and the caller's ids.
            InsertMSDataInternal(fileClient, dataSourceName, item, uploadState, false, default(Guid), default(Guid));
          },
          true);
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateRawFile, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] InsertMSRawData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    public void InsertTempMSRawData(IRawFileClient fileClient, string dataVaultName, IMSRawItem item, Stream data, Guid seqId, Guid txnId)
    {
      try
      {
        // This is the temporary-file variant. The caller supplies the client and vault name, and
        // one UploadState built here is shared by all retry attempts.
        UploadState uploadState = new UploadState(data);
        RetryQuery(
          () =>
          {
            InsertMSDataInternal(fileClient, dataVaultName, item, uploadState, true, seqId, txnId);
          },
          true);
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateRawFile, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] InsertTempMSRawData Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// Both MS insert paths end here. The explicit cast to MSRawItem throws InvalidCastException
    /// for any other IMSRawItem implementation, and the calling method's catch then wraps it.
    /// </summary>
    private void InsertMSDataInternal(IRawFileClient fileClient, string dataVaultName, IMSRawItem item, UploadState data, bool useTempFile, Guid seqId, Guid txnId)
    {
      MSRawItemMapper mapper = this.ItemAdapter(item) as MSRawItemMapper;
      mapper.SaveStreamToFile(fileClient, dataVaultName, (MSRawItem)item, data, useTempFile, seqId, txnId);
    }

    public bool CheckFileExists(IMSRawItem item)
    {
      try
      {
        // fileExists starts false and is overwritten by the delegate. Errors are wrapped with the
        // CannotLoadData message.
        bool fileExists = false;
        RetryQuery(
          () =>
          {
            fileExists = CheckFileExistsInternal(item);
            
          },
            false);
        return fileExists;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, item);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] CheckFileExists Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private bool CheckFileExistsInternal(IMSRawItem item)
    {
      MSRawItemMapper mapper = this.ItemAdapter(item) as MSRawItemMapper;
      return mapper.CheckExists((MSRawItem)item);
    }

    /// <summary>
    /// Has no retry and no catch, so the stream comes straight from the mapper and failures reach
    /// the caller unwrapped.
    /// </summary>
    public Stream LoadMSRawData(IMSRawItem item)
    {
      MSRawItemMapper mapper = this.ItemAdapter(item) as MSRawItemMapper;
      return mapper.GetStreamFromFile((MSRawItem)item);
    }

    /// <summary>
    /// Has the same shape as CheckFileExists, but errors use CannotLoadRawData with the item and
    /// its runtime type name.
    /// </summary>
    public MSFileHeader LoadFileHeader(IMSRawItem item)
    {
      try
      {
        MSFileHeader fileHeader = null;
        RetryQuery(
          () =>
          {
            fileHeader = LoadFileHeaderInternal(item);
          },
            false);
        return fileHeader;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] LoadFileHeader Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private MSFileHeader LoadFileHeaderInternal(IMSRawItem item)
    {
      MSRawItemMapper mapper = this.ItemAdapter(item) as MSRawItemMapper;
      return mapper.LoadFileHeader((MSRawItem)item);
    }

    /// <summary>
    /// Wraps the parameters in a one-element array and reuses the multi-signal path. Single
    /// enumerates inside the retried delegate and demands exactly one result. Example: a parameter
    /// set that yields two signals throws InvalidOperationException instead of returning the first,
    /// and that exception is wrapped like any other failure.
    /// </summary>
    public MSSignal ExtractMSSignal(IMSRawItem item, IMSSignalExtractionParameters parameters)
    {
      try
      {
        MSSignal result = null;
        RetryQuery(
          () =>
          {
            result = this.ExtractMSSignalsInternal(item, new [] { parameters }).Single();
          },
            false);
        return result;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] ExtractMSSignal Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    /// <summary>
    /// Returns the mapper's sequence without enumerating it, so unlike ExtractMSSignal, any
    /// deferred work in it runs after RetryQuery and the catch have finished.
    /// </summary>
    public IEnumerable<MSSignal> ExtractMSSignals(IMSRawItem item, IEnumerable<IMSSignalExtractionParameters> parameters)
    {
      try
      {
        IEnumerable<MSSignal> result = null;
        RetryQuery(
          () =>
          {
            result = ExtractMSSignalsInternal(item, parameters);
          },
            false);
        return result;
      }
      catch (Exception ex)
      {
        var msg = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadRawData, item, item.GetType().Name);
        var exception = this.ExceptionHelper.CreateAdapterException(msg, ex);
        Log.ErrorFormat("[{0}] ExtractMSSignals Item=\"{2}\"\r\n{1}", this.ConnectionManager.ConnectionId, exception.ExtendedMessage(Environment.StackTrace), item);
        if (exception == ex)
          throw;
        throw exception;
      }
    }

    private IEnumerable<MSSignal> ExtractMSSignalsInternal(IMSRawItem item, IEnumerable<IMSSignalExtractionParameters> parameters)
    {
      // Shared by both extract methods. The item is cast to MSRawItem before the mapper call, so
      // another IMSRawItem implementation throws InvalidCastException.
      MSRawItemMapper mapper = this.ItemAdapter(item) as MSRawItemMapper;
      return mapper.ExtractMSSignals((MSRawItem)item, parameters);
    }

    #endregion
  }
}
