/*
 * Seekable stream over a remote raw file that fetches the file chunk by chunk from IRawFileClient
 * within one transaction. PullingStream calls DoProvide for more data. Each call requests up to
 * MaxDataChunkSize bytes starting at m_ReadPosition and advances that position by the number of
 * bytes returned.
 */
using System;
using System.IO;
using log4net;
using JetBrains.Annotations;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Utilities;
using Mivotor.Common.CmLzma;

namespace Mivotor.Chromeleon.Data
{
  internal class DownloadState : PullingStream
  {
    [NotNull] private readonly FileIdentification m_FileIdentification;
    [NotNull] private readonly IRawFileClient     m_FileClient;
    private readonly Guid m_TransactionId;

    private long m_ReadPosition = 0;

    public DownloadState(long length, [NotNull] FileIdentification fileIdentification, [NotNull] IRawFileClient fileClient, Guid transactionId)
      : base(length)
    {
      this.m_FileClient = fileClient;
      this.m_TransactionId = transactionId;
      this.m_FileIdentification = fileIdentification;
    }

    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName());

    public override bool CanSeek => true;

    /// <summary>
    /// Computes the new absolute position (with Length 100, Seek(-10, End) gives 90) and passes it
    /// to ResetBufferAndPos; the next DoProvide then fetches from that offset.
    /// </summary>
    public override long Seek(long offset, SeekOrigin origin)
    {
      switch (origin)
      {
        case SeekOrigin.Begin:
          this.m_ReadPosition = offset;
          break;

        case SeekOrigin.Current:
          this.m_ReadPosition += offset;
          break;

        case SeekOrigin.End:
          this.m_ReadPosition = this.Length + offset;
          break;
      }

      this.ResetBufferAndPos(this.m_ReadPosition);
      return this.m_ReadPosition;
    }

    protected override byte[] DoProvide()
    {
      try
      {
        return this.PerformCall();
      }
      catch (Exception ex)
      {
        s_Log.ErrorFormat("fileId=\"{0}\"\r\n{1}", this.m_FileIdentification, ex.ExtendedMessage(Environment.StackTrace));
        return this.PerformCall();
      }
    }

    private byte[] PerformCall()
    {
      byte[] buffer = this.m_FileClient.GetFileData(this.m_FileIdentification, this.m_ReadPosition, this.m_FileClient.MaxDataChunkSize, this.m_TransactionId, false);
      // Advancing by the returned length keeps requests contiguous: after a 65536-byte chunk read
      // from 0, the next request starts at 65536.
      this.m_ReadPosition += buffer.Length;
      return buffer;
    }
  }
}
