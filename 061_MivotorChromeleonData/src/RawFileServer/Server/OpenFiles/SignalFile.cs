using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.SharedStreams;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
  /// <summary>Manages one 'Signal' RawFile</summary>
  internal class SignalFile : FileEntity
  {
    private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName());

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float",
      Justification = "float (32bit) is a well defined type and often used in this code.")]
    public SignalFormat Format { get; set; }

    // dictionary with temporary read file streams per target format
    internal readonly System.Collections.Generic.Dictionary<SignalFormat, TempReadFile> m_TempReadStreams =
      new System.Collections.Generic.Dictionary<SignalFormat, TempReadFile>();

    /// <summary>
    /// When a stream is passed it is the already open handle of the same file, which lets an
    /// undecided file be re-typed without reopening.
    /// </summary>
    internal SignalFile(InstalledDatasource datasource, FileIdentification file, string fullName,
      System.IO.FileStream stream = null)
      : base(datasource, file, fullName, stream)
    {
      Init();
    }

    private void Init()
    {
      // An empty main file has no header yet, so Format stays null until the first AddRawData
      // reads one from the sent data.
      if (MainFile.Length == 0)
      {
        Format = null;
        return;
      }
      var mainStream = MainFile.GetOrOpen();
      try
      {
        // Reading the header leaves the shared main stream positioned after it; every later reader
        // seeks explicitly before use.
        var signalHeader = SignalHeader.ReadFrom(mainStream);
        Format = signalHeader.SignalFormat;
      }
      catch (InvalidDataException ex)
      {
        // exception message already contains the path => log only to the old log,
        // since a java listing would most probably fail reading the file-path.
        s_Log.Warn("error reading " + MainFile.FullName, ex);
        // We fall back to an unknown signature with a default encoding in case of an invalid signal file.
        Format = new SignalFormat(1, -3);
      }
      catch (RawDataException ex)
      {
        // exception message already contains the path => log only to the old log,
        // since a java listing would most probably fail reading the file-path.
        s_Log.Warn("error reading " + MainFile.FullName, ex);
        // We fall back to an unknown signature with a default encoding in case of an invalid signal file.
        Format = new SignalFormat(1, -3);
      }

    }

    internal override void Close()
    {
      lock (SyncObject)
      {
        base.Close();
        // Temporary conversion files are closed after the base entity, under the same lock, so no
        // reader can reopen one in between.
        CloseTempStreams();
      }
    }

    private void CloseTempStreams()
    {
      foreach (var tempFile in m_TempReadStreams.Values)
      {
        tempFile.Close();
      }
      m_TempReadStreams.Clear();
    }

    /// <summary>
    /// Deleted or appended files drop their converted copies, because the converted content no
    /// longer matches the main file.
    /// </summary>
    public override void PrepareCommit()
    {
      base.PrepareCommit();
      if (Deleted)
      {
        CloseTempStreams();
      }
      else
      {
        if (Appended) 
        {
          CloseTempStreams();
        }
      }
    }


    /// <summary>
    /// A created file has no committed state, so its conversions are simply closed; otherwise each
    /// conversion is cut back to the length recorded when it was produced.
    /// </summary>
    public override void Rollback()
    {
      if (Created)
      {
        CloseTempStreams();
      }
      else
      {
        // undo any writes to temporary files!
        // a rollback might occur even for append operations!
        foreach (var tempFile in m_TempReadStreams.Values)
        {
          tempFile.SetLength(tempFile.LastCommittedLength);
        }
      }
      base.Rollback();
    }


    public override long GetSize(FileIdentification.FileTypeEx requestedFileTypeEx, Guid transactionId,
      out int itemCount)
    {
      itemCount = -1;
      lock (SyncObject)
      {
        // Format is null for a file that never got data, and an empty main file converts to
        // nothing, so both report size 0.
        if (Format == null || MainFile.Length == 0)
        {
          return 0;
        }
        SignalFormat targetFormat;
        // The target format is agreed per client connection, so two clients can see different
        // sizes and bytes for the same file.
        var getTarget = ServerOperationContext.Current.AgreedSignalTransformations.TryGetValue(FileId, out targetFormat); 
        // Without an agreement, or when the agreed format equals the stored one, the main file is
        // served unchanged.
        if (!getTarget || Format.Equals(targetFormat))
        {
          return base.GetSize(requestedFileTypeEx, transactionId, out itemCount);
        }
        var tempFile = GetOrOpenTempRead(targetFormat);
        var size = tempFile.Length;
        return size;
      }
    }

    /// <summary>
    /// Builds each target format at most once per open file and keeps it until commit, rollback or
    /// close discards it.
    /// </summary>
    private TempReadFile GetOrOpenTempRead(SignalFormat targetFormat)
    {
      TempReadFile tempFile;
      if (!m_TempReadStreams.TryGetValue(targetFormat, out tempFile))
      {
        tempFile = new TempReadFile();
        // The entry is registered before the conversion runs; a conversion that throws removes and
        // closes it again, so the next request converts anew.
        m_TempReadStreams.Add(targetFormat, tempFile);
        try
        {
          var source = MainFile.GetOrOpen();
          source.Seek(0, SeekOrigin.Begin); // Make sure all bytes are read during conversion.
          Stream sourceStream = source; 
          // While appending, only the committed prefix is converted, so other transactions see a
          // result that does not depend on how the uncommitted data was chunked.
          if (Appended && m_CommittedLength != null)
          {
            // In case of appending there may be new data in the stream which was not already read from the disk/flushed. 
            // Furthermore, if the conversion is large rest of the data could also be written to the disk (e.g. eventlog).
            // Without this if clause, the committed length would not have a meaning and the generated data might differ
            // according to the chunking. 
            sourceStream = new SubStream(source, m_CommittedLength.Value);
          }

          // Unittest_Convert is a special conversion for testing TransferSegmentHandler#Read without the wcf implementation.
          if (Format.Encoding == -1)
          {
            Unittest_Convert(sourceStream, tempFile.GetOrOpen());
          }
          else
          {
            SignalStreamConverter.Convert(sourceStream, null, tempFile.GetOrOpen(), targetFormat.Encoding);
          }
        }
        catch
        {
          m_TempReadStreams.Remove(targetFormat);
          tempFile.Close();
          throw;
        }
        // Remember status at export, assuming everything in a file before is unchanged. 
        tempFile.LastCommittedLength = tempFile.Length;
      }
      return tempFile;
    }

    /// <summary>Get file data of specific file.</summary>
    /// <param name="requestedFileTypeEx">File type to be read from the file.</param>
    /// <param name="startPosition">File position to start reading.</param>
    /// <param name="maxNumberOfBytes">Maximal number of bytes to read.</param>
    /// <param name="transactionId">Id of transaction for reading file data.</param>
    /// <returns>The raw file data.</returns>
    public override byte[] GetFileData(FileIdentification.FileTypeEx requestedFileTypeEx,
      long startPosition, long maxNumberOfBytes, Guid transactionId)
    {
      lock (SyncObject)
      {
        // Unlike GetSize, this checks only the length, so a null Format is never reached here once
        // data exists.
        if (MainFile.Length == 0)
        {
          return new byte[0];
        }
        SignalFormat targetFormat;
        var getTarget = ServerOperationContext.Current.AgreedSignalTransformations.TryGetValue(FileId, out targetFormat);
        if (!getTarget || Format.Equals(targetFormat))
        {
          return base.GetFileData(requestedFileTypeEx, startPosition, maxNumberOfBytes, transactionId);
        }
        var tempFile = GetOrOpenTempRead(targetFormat);
        return GetFileDataCore(tempFile.GetOrOpen(), startPosition, maxNumberOfBytes);
      }
    }

    /// <summary>Store specific file data.</summary>
    /// <param name="fileTypeEx">File type to be written to the file.</param>
    /// <param name="dataStream">Stream providing the raw file data </param>
    /// <remarks>For transactions it is possible to call this method multiple times</remarks>
    public override void AddRawData(FileIdentification.FileTypeEx fileTypeEx, Stream dataStream)
    {
      lock (SyncObject)
      {
        var stream = MainFile.GetOrOpen();
        // Only the first chunk of a new file carries the signal header; later appended chunks are
        // passed through without inspection.
        if (stream.Length == 0)
        {
          try
          {
            // Reading the header advances dataStream, so the base class must be able to handle a
            // stream that is no longer at position 0.
            var signalHeader = SignalHeader.ReadFrom(dataStream);
            Format = signalHeader.SignalFormat;
          }
          catch (InvalidDataException ex)
          {
            // exception message already contains the path => log only to the old log,
            // since a java listing would most probably fail reading the file-path.
            s_Log.Warn("error analysing sent data for " + MainFile.FullName, ex);
            // We fall back to an unknown signature with a default encoding in case of an invalid signal file.
            Format = new SignalFormat(1, -3);
          }
          catch (RawDataException ex)
          {
            // exception message already contains the path => log only to the old log,
            // since a java listing would most probably fail reading the file-path.
            s_Log.Warn("error analysing sent data for " + MainFile.FullName, ex);
            // We fall back to an unknown signature with a default encoding in case of an invalid signal file.
            Format = new SignalFormat(1, -3);
          }
        }

        base.AddRawData(fileTypeEx, dataStream);
      }
    }

    /// <summary> This function can be used to simulate a signal stream conversion without the need 
    /// for actual implemented encoding. Please remember endianness!</summary>
    /// <param name="source">source stream containing the signal data</param>
    /// <param name="target">target stream receiving the copied data with a modified field</param>
    private static void Unittest_Convert(Stream source, Stream target)
    {
      source.Seek(0, SeekOrigin.Begin);
      // Appending to whatever the target already holds keeps earlier converted data in front of
      // the copy.
      target.Seek(0, SeekOrigin.End); // Make sure we are at the end in case of appending (existing data).
      source.CopyTo(target);
      // Offset 29 is where the rewritten field sits after the header; the field is written with
      // the SignalHeader encoder so the byte layout stays the same.
      target.Seek(29, SeekOrigin.Begin); // Skip header (see SignalHeader.cs)
      var signalHeader = new SignalHeader(false, target);
      signalHeader.Write7BitEncodedInt64(1); // Q Field
    }
  }
}
