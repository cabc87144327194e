/*
 * Represents a raw file whose type is not yet known; it refuses raw data and hashing, and its
 * Transform methods replace it with an audit-trail, signal or unknown-file entity that reuses the
 * same path and open stream and takes over the pending transaction state.
 */
using System;
using System.IO;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
  /// <summary>Manages one 'Undecided' RawFile</summary>
  internal class UndecidedRawFile : FileEntity
  {
    public UndecidedRawFile(InstalledDatasource datasource, FileIdentification file, string fullName, 
      FileStream stream = null)
      : base(datasource, file, fullName, stream)
    {
    }

    public AuditTrailFile TransformToAuditTrail(FileIdentification.FileTypeEx fileTypeEx)
    {
      var newEntity = new AuditTrailFile(Datasource,
        new FileIdentification(FileId.Datasource, FileId.FileId, FileId.RawFileHash, fileTypeEx),
        MainFile.FullName, MainFile.GetOrOpen());
      TranferMemberValues(newEntity);
      return newEntity;
    }

    public SignalFile TransformToSignal()
    {
      var newEntity = new SignalFile(Datasource,
        new FileIdentification(FileId.Datasource, FileId.FileId, FileId.RawFileHash,
          FileIdentification.FileTypeEx.Signal),
        MainFile.FullName, MainFile.GetOrOpen());
      TranferMemberValues(newEntity);
      return newEntity;
    }

    public UnknownFile TransformToUnknownFile()
    {
      var newEntity = new UnknownFile(Datasource,
        new FileIdentification(FileId.Datasource, FileId.FileId, FileId.RawFileHash,
          FileIdentification.FileTypeEx.UnknownEnumValue),
        MainFile.FullName, MainFile.GetOrOpen());
      TranferMemberValues(newEntity);
      return newEntity;
    }

    /// <summary>
    /// Copies the creation, append and deletion flags and the committed main-file length, so the
    /// new entity commits or rolls back the same pending changes.
    /// </summary>
    private void TranferMemberValues(FileEntity newEntity)
    {
      newEntity.Created = Created;
      newEntity.Appended = Appended;
      newEntity.Deleted = Deleted;
      newEntity.m_CommittedLength = m_CommittedLength;
    }

    /// <summary>
    /// Data is accepted only once the file has been transformed into a concrete type; until then
    /// adding data or hashing throws.
    /// </summary>
    public override void AddRawData(FileIdentification.FileTypeEx fileTypeEx, Stream dataStream)
    {
      throw new InvalidOperationException();
    }

    protected override byte[] ComputeRawFileHash(int size)
    {
      throw new InvalidOperationException();
    }
  }
}
